/*
 * Builds and shows modal confirmation prompts for hide and unhide changes. Cancel is the default
 * button, and only the second button returns true. The apply prompt's header is chosen from the
 * hide and unhide counts, and its message from their total and an MFO item count. The last prompt
 * shown is kept in a static field so it can be closed from elsewhere.
 */
using GalvaRia.UI;
using GalvaRia.Properties;
using Shared.UI;

namespace GalvaRia.UI
{
	public class HideUnhideConfirmationPrompt
	{
		/// <summary>
		/// This holds only the most recently created prompt. A later Show call replaces it, and it
		/// is not cleared after that prompt closes.
		/// </summary>
		private static PromptDlg confirmationPromptDlg;

		public static void CloseHideUnhideConfirmationPrompt()
		{
			// Does nothing if no prompt has been shown yet.
			confirmationPromptDlg?.Close();
		}

		/// <summary>
		/// Returns true when the user chooses to close without applying, and false for Cancel, the
		/// default button, or when the prompt is dismissed.
		/// </summary>
		public static bool ShowCancelConfirmationPrompt()
		{
			string title = Resources.CompanyName;
			string message = Resources.HideUnhideCancelConfirmationPromptMessage;
			string header = Resources.HideUnhideCancelConfirmationPromptHeader;
			string defaultButtonText = Resources.CancelButton;
			string alternateButtonText = Resources.CloseWithoutApplyingButton;

			confirmationPromptDlg = new PromptDlg(message, title, header, button2: alternateButtonText, defaultButton: defaultButtonText);
			confirmationPromptDlg.ShowDialog();

			// Any outcome other than the alternate button, including dismissing the window, keeps
			// the dashboard open.
			return confirmationPromptDlg.Result.ButtonClicked == PromptDlg.PromptResult.Button.Button2;
		}

		public static bool ShowApplyConfirmationPrompt(int hideCount, int unhideCount, int mfoCount)
		{
			string header = GetHeaderTextForApplyPrompt(hideCount, unhideCount);
			string title = Resources.CompanyName;
			string message = GetMessageTextForApplyPrompt(hideCount, unhideCount, mfoCount);
			string defaultButtonText = Resources.CancelButton;
			string alternateButtonText = Resources.ApplyChangesButton;

			confirmationPromptDlg = new PromptDlg(message, title, header, button2: alternateButtonText, defaultButton: defaultButtonText);
			confirmationPromptDlg.ShowDialog();

			// True means the user chose to apply the changes; Cancel, the default button, and
			// dismissing the window give false.
			return confirmationPromptDlg.Result.ButtonClicked == PromptDlg.PromptResult.Button.Button2;
		}

		public static string GetMessageTextForApplyPrompt(int hideCount, int unhideCount, int mfoCount)
		{
			// A combined total of 20 or more selects the many-items message; for example, 15
			// hidden plus 5 unhidden.
			string message = (hideCount + unhideCount) >= 20 ? Resources.HideUnhideApplyConfirmationPromptMessageManyItems : Resources.HideUnhideApplyConfirmationPromptMessage;

			// The MFO text is appended after a blank line: singular for exactly one item, plural
			// for more. Zero or a negative count adds nothing.
			if (mfoCount > 0)
			{
				message += "\n\n";
				message += mfoCount == 1 ? Resources.HideUnhideOneMFOItemMessage
										 : Resources.HideUnhideMultipleMFOItemsMessage;
			}

			return message;
		}

		public static string GetHeaderTextForApplyPrompt(int hideCount, int unhideCount)
		{
			// The checks run in order. Any pair not matched by a named branch, including 0 and 0
			// or negative counts, falls to the last format with both numbers. Example: 3 hidden
			// and 1 unhidden selects HideItemsUnhideOneItem formatted with 3.
			if (hideCount == 0 && unhideCount == 1) return Resources.UnhideOneItem;
			else if (hideCount == 0 && unhideCount > 1) return StringUtils.SafeFormat(Resources.UnhideItems, unhideCount);
			else if (hideCount == 1 && unhideCount == 0) return Resources.HideOneItem;
			else if (hideCount > 1 && unhideCount == 0) return StringUtils.SafeFormat(Resources.HideItems, hideCount);
			else if (hideCount == 1 && unhideCount == 1) return Resources.HideOneItemUnhideOneItem;
			else if (hideCount == 1 && unhideCount > 1) return StringUtils.SafeFormat(Resources.HideOneItemUnhideItems, unhideCount);
			else if (hideCount > 1 && unhideCount == 1) return StringUtils.SafeFormat(Resources.HideItemsUnhideOneItem, hideCount);
			else return StringUtils.SafeFormat(Resources.HideItemsUnhideItems, hideCount, unhideCount);
		}
	}
}
