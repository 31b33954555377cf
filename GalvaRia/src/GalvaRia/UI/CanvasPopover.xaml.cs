using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Shared;
using Shared.UI;
using GalvaRia.Model;
using Microsoft.Win32;
using System.Diagnostics.CodeAnalysis;

namespace GalvaRia.UI
{
    /// <summary>
    /// Popover for first time canvas use experience
    /// </summary>
    public partial class CanvasPopover : PopupDialog
    {
        internal CanvasPopoverViewModel ViewModel { get; } = new CanvasPopoverViewModel();

        private const string IsCompletedKeyName = "CanvasPopoverDisplayCompleted";
        private static string PlannedFollowupKeyName = "CanvasPopoverFollowupPlanned";
        private static string ErrorAppearedKeyName = "CanvasPopoverError";
        private static uint FollowupDelayDays = 14;

        public CanvasPopover() : base(false, false, false)
        {
            // DataContext is set before InitializeComponent so the XAML bindings resolve against
            // the view model from the start.
            DataContext = ViewModel;
            Title = GalvaRia.Properties.Resources.ProductName;
            InitializeComponent();

            Loaded += (s,e) => Logger.Info("Loaded");

            Loaded += (s, e) => IPC.SendCountMetric("CANVAS_POPOVER_SHOWN");

            Loaded += (s, e) =>
            {
                // IsFollowup is set only here, from the stored follow-up plan, so it is false
                // until the window has loaded. The button handlers and the close metric all read
                // it.
                if (FollowupUtils.IsFollowupPlanned(PlannedFollowupKeyName))
                {
                    SetIsFollowup();
                }
            };

            SetupNotification();
            Closed += (s, e) => Logger.Info("Closed");

            // Closing fires on every close path, including closing the window without a button.
            // HandleClose stores the registry state, and SendCloseMetric reports only closes that
            // came from a button.
            Closing += (s, e) =>
            {
                HandleClose();
                SendCloseMetric();
            };
        }

        internal void SetIsFollowup()
        {
            ViewModel.IsFollowup = true;
        }

        internal void TryCanvasNowButtonClicked()
        {
            ViewModel.TryCanvasNowButtonClicked = true;
        }

        internal void CloseButtonClicked()
        {
            ViewModel.CloseButtonClicked = true;
        }

        internal void ErrorOccurred()
        {
            ViewModel.ErrorOccurred = true;
        }

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal System.Windows.Controls.Button closeButton;

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal System.Windows.Controls.Button tryCanvasNowButton;

        /// <summary>
        /// Handler when the try canvas now button is clicked, creates a canvas file and closes the popup dialog
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTryCanvasNowButtonClicked(object sender, RoutedEventArgs e)
        {
            Hide();
            // The flag must be set before Close below, or HandleClose would treat this as a close
            // without a button click and run the error path a second time.
            TryCanvasNowButtonClicked();

            if (!IPC.CreateCanvasFile())
            {
                // If we couldn't create a new or use an existing canvas file, that means there are no files in canvas
                // and creating a new file failed
                Logger.Warning("Engine failed to create new canvas file.");
                ErrorOccurred();

                // A first failure only records the error flag and leaves the display uncompleted,
                // so the popup can appear again. A repeat failure plans a follow-up, or ends the
                // sequence if this already is the follow-up.
                if (CanvasPopoverErrorAppearedBefore())
                {
                    // Error dialog appeared before so either plan another followup or mark display completed if already followup
                    if (ViewModel.IsFollowup)
                    {
                        // Skip 3rd+ display when error appears
                        SetDisplayCompleted();
                    }
                    else
                    {
                        PlanFollowup();
                    }
                }
                else
                {
                    // Error dialog not before, set dialog error appeared in order to determine 2nd display to show in case this error confused with normal behavior
                    Shared.RegistryUtils.SetCurrentUserBool(ErrorAppearedKeyName, true);
                }
            }
            else
            {
                // Success ends the sequence, and SetDisplayCompleted also clears any error flag
                // left from an earlier attempt.
                SetDisplayCompleted();
            }

            Close();
        }

        /// <summary>
        /// Handler when the close button is clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCloseButtonClick(object sender, RoutedEventArgs e)
        {
            // This is set before any close so HandleClose skips its error path.
            CloseButtonClicked();

            if (ViewModel.IsFollowup)
            {
                SetDisplayCompleted();
                Close();
                return;
            }

            // Dismissing the first display schedules one follow-up. Dismissing the follow-up marks
            // the display completed.
            PlanFollowup();
            Close();
        }

        internal static bool CheckTooEarlyToShow()
        {
            return FollowupUtils.CheckTooEarlyToShow(PlannedFollowupKeyName);
        }

        internal static bool PlanFollowup()
        {
            return FollowupUtils.PlanFollowup(PlannedFollowupKeyName, FollowupDelayDays);
        }

        internal static bool IsDisplayCompleted()
        {
            return Shared.RegistryUtils.GetCurrentUserBool(IsCompletedKeyName);
        }

        internal static void SetDisplayCompleted()
        {
            // Completion also removes the error flag so no error state stays behind once the popup
            // is done.
            Shared.RegistryUtils.SetCurrentUserBool(IsCompletedKeyName, true);

            if (Shared.RegistryUtils.CheckCurrentUserValueSet(ErrorAppearedKeyName))
            {
                Shared.RegistryUtils.DeleteCurrentUserValue(ErrorAppearedKeyName);
            }
        }

        internal static bool CanvasPopoverErrorAppearedBefore()
        {
            return Shared.RegistryUtils.GetCurrentUserBool(ErrorAppearedKeyName);
        }

        private void HandleClose()
        {
            // If closed without a button click, treat it like an error display
            if (!ViewModel.TryCanvasNowButtonClicked && !ViewModel.CloseButtonClicked)
            {
                ErrorOccurred();

                if (CanvasPopoverErrorAppearedBefore())
                {
                    // Error dialog appeared before so either plan another followup or mark display completed if already followup
                    if (ViewModel.IsFollowup)
                    {
                        // Skip 3rd+ display when error appears
                        SetDisplayCompleted();
                    }
                    else
                    {
                        PlanFollowup();
                        // The flag stays set so a later failure or unclicked close on the
                        // follow-up marks the display completed.
                        Shared.RegistryUtils.SetCurrentUserBool(ErrorAppearedKeyName, true);
                    }
                }
                else
                {
                    // Error dialog not before, set dialog error appeared in order to determine 2nd display to show in case this error confused with normal behavior
                    Shared.RegistryUtils.SetCurrentUserBool(ErrorAppearedKeyName, true);
                }
            }
        }

        private void SendCloseMetric()
        {
            if (ViewModel.TryCanvasNowButtonClicked || ViewModel.CloseButtonClicked)
            {
                Dictionary<string, string> tags = new Dictionary<string, string>();
                // For example, the follow-up gives "startup_(followup)" with user_response
                // "Close".
                tags["metric_tags_reason"] = "startup";
                if (ViewModel.IsFollowup)
                {
                    tags["metric_tags_reason"] += "_(followup)";
                }

                tags["user_response"] = ViewModel.TryCanvasNowButtonClicked ? "Try Canvas Now" : "Close";

                if (ViewModel.TryCanvasNowButtonClicked)
                {
                    // Status is tagged only for the try path, because only that path calls the
                    // engine.
                    tags["status"] = ViewModel.ErrorOccurred ? "failure" : "success";
                }
                
                IPC.SendCountMetric("CANVAS_POPOVER_CLOSED", 1, tags);
            }
        }
    }
}
