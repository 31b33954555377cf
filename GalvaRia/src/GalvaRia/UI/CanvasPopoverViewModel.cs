/*
 * Backs the Canvas popover with resource-based header, body and button texts. The benefits and
 * try-now texts have the fixed service name "Canvas" inserted through StringUtils.SafeFormat.
 * Callers can record the user's choice or an error in plain flags, and the close command shuts
 * whichever popover is passed to it.
 */
using Shared;

namespace GalvaRia.UI
{
    using Shared.UI;
    using System.Diagnostics.CodeAnalysis;

    internal class CanvasPopoverViewModel : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Dialog View Model
        /// </summary>
        internal CanvasPopoverViewModel()
        {
            // The command receives its parameter from the binding, so the view must pass the
            // popover instance it wants closed.
            CloseDialogCommand = new BasicCommand(this.OnCloseCommand);
        }

        public BasicCommand CloseDialogCommand { get; }


        public string ServiceName => "Canvas";

        public bool IsFollowup { get; set; }

        public bool TryCanvasNowButtonClicked { get; set; }
        public bool CloseButtonClicked { get; set; }
        public bool ErrorOccurred { get; set; }

        /// <summary>
        /// Each text is rebuilt from resources on every read, not cached.
        /// </summary>
        public string CanvasPopoverAdvertisingText => StringUtils.SafeFormat(Properties.Resources.CanvasPopoverAdvertisingText);

        public string HeaderText => CanvasPopoverAdvertisingText;

        public string CanvasPopoverBenefitsText => StringUtils.SafeFormat(Properties.Resources.CanvasPopoverBenefitsText, ServiceName);

        public string BodyText => CanvasPopoverBenefitsText;

        public string CloseButtonText => Properties.Resources.CanvasPopoverCloseButtonText;

        public string TryCanvasNowButtonText => StringUtils.SafeFormat(Properties.Resources.CanvasPopoverTryCanvasNowButtonText, ServiceName);


        #region Commands
        /// <summary>
        /// Closes the popover passed as the command parameter
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        private void OnCloseCommand(object parameter)
        {
            Logger.Enter();
            // The popover is reached only through the command parameter, since the view model
            // keeps no reference to its view.
            CanvasPopover dialog = (parameter as CanvasPopover);
            dialog.Close();
        }
        #endregion
    }
}
