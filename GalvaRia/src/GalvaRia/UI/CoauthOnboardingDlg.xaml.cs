/*
 * Shows the co-authoring onboarding popup and, when it closes, reports one count metric describing
 * how it ended. Callers record the trigger and user actions on the shared view model through the
 * internal setters. The Loaded handler records whether the window actually appeared, and the
 * Closed handler turns all of that state into metric tags. The static helpers let callers check
 * and schedule a follow-up showing under the same stored key that the close metric reads to mark a
 * follow-up.
 */
using Shared;
using Shared.UI;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace GalvaRia.UI
{
    public partial class CoauthOnboardingDlg : PopupDialog
    {
        /// <summary>
        /// Created with the dialog and used as its DataContext; every flag the close metric reads
        /// is held here.
        /// </summary>
        internal CoauthOnboardingDlgViewModel ViewModel { get; } = new CoauthOnboardingDlgViewModel();
        /// <summary>
        /// Stays false if the window closes before Loaded fires, which the close metric reports as
        /// the "overview" category.
        /// </summary>
        private bool WasShown = false;

        public CoauthOnboardingDlg() : base(false, false, false)
        {
            // Assigned before InitializeComponent so the bindings created there find the view
            // model at once.
            DataContext = ViewModel;
            Title = global::GalvaRia.Properties.Resources.ProductName;
            InitializeComponent();
            Loaded += (s, e) => Logger.Info("Loaded");
            Loaded += (s, e) => WasShown = true;
            // Closed handlers run in subscription order, so the metric is sent before the "Closed"
            // log line.
            Closed += (s, e) => SendCloseMetric();
            Closed += (s, e) => Logger.Info("Closed");
        }

        /// <summary>
        /// Shared by the too-early check, follow-up planning and the close metric, so all three
        /// refer to the same stored follow-up.
        /// </summary>
        private static readonly String PlannedFollowupKeyName = "CoAuthOnboardingFollowupPlanned";

        private static readonly UInt32 FollowupDelayDays = 7;

        internal void InitializeData(CoauthOnboardingTrigger showTrigger)
        {
            ViewModel.ShowTrigger = showTrigger;
        }

        internal void SetUpButtonClicked()
        {
            ViewModel.SetUpButtonClicked = true;
        }

        internal void SetDeepLinkToOfficeAppUsedStatus()
        {
            ViewModel.DeepLinkToOfficeAppUsed = true;
        }

        internal static bool IsSetupCompleted()
        {
            return Model.IPC.IsCoAuthoringSetupCompleted();
        }

        private void SendCloseMetric()
        {
            Dictionary<String, String> tags = new Dictionary<String, String>();

            // Both defined triggers set the reason here; the follow-up suffix below appends with
            // +=, which needs this entry to exist already.
            switch (ViewModel.ShowTrigger)
            {
                case CoauthOnboardingTrigger.Startup:
                    tags["metric_tags_reason"] = "startup";
                    break;
                case CoauthOnboardingTrigger.FileClose:
                    tags["metric_tags_reason"] = "file_close";
                    break;
            }

            if (FollowupUtils.IsFollowupPlanned(PlannedFollowupKeyName))
            {
                tags["metric_tags_reason"] += "_(followup)";
            }

            // When Loaded never fired, the category is "overview" and the step is ignored; the Set
            // Up/Close response is added only when the deep-link feature flag is on, and a null
            // feature set counts as off.
            if (!WasShown)
            {
                tags["metric_tags_category"] = "overview";
            
                if (Model.EngineFeatures.Features?.CoAuthOnboardingWithDeepLinkEnabled ?? false)
                {
                    tags["user_response"] = ViewModel.SetUpButtonClicked ? "Set Up" : "Close";
                }
            }
            else
            {
                switch (ViewModel.Step)
                {
                    case CoauthOnboardingStep.FirstStep:
                        tags["metric_tags_category"] = "first_step";
                            break;
                    case CoauthOnboardingStep.SecondStep:
                        tags["metric_tags_category"] = "second_step";
                        break;
                    default:
                        break;
                }
            }

            // Status checks run in priority order, so a used deep link wins over completed setup.
            // Example: trigger FileClose, follow-up planned, dialog shown, on SecondStep, setup
            // done, no deep link gives reason "file_close_(followup)", category "second_step" and
            // status "completed".
            if (ViewModel.DeepLinkToOfficeAppUsed)
            {
                tags["metric_tags_status"] = "deep_link_used";
            }
            else if (IsSetupCompleted())
            {
                tags["metric_tags_status"] = "completed";
            }
            else
            {
                tags["metric_tags_status"] = "not_completed";
            }

            Model.IPC.SendCountMetric("COAUTH_ONBOARDING_CLOSED", 1, tags);
        }

        internal static bool CheckTooEarlyToShow()
        {
            return FollowupUtils.CheckTooEarlyToShow(PlannedFollowupKeyName);
        }

        /// <summary>
        /// Schedules the follow-up under the shared key with a delay of FollowupDelayDays, which is
        /// 7.
        /// </summary>
        internal static bool PlanFollowup()
        {
            return FollowupUtils.PlanFollowup(PlannedFollowupKeyName, FollowupDelayDays);
        }
    }
}
