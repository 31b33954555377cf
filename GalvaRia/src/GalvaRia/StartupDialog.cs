/*
 * Decides which first-run notification, if any, to show at startup, and records which ones have
 * been seen as per-user boolean flags. A singleton holds one Feature per notification. Each
 * Feature is built once with its flag name and with whether it applies under the current engine
 * feature switches. ShowNext tries the features in AllFeatures order and stops at the first one
 * whose dialog gets shown. The static Closed event lets callers run follow-up work when a startup
 * dialog flow finishes. ForceShow temporarily overrides every feature's need-to-show state so
 * chosen notifications appear regardless of their stored flags.
 */
using GalvaRia.Model;
using GalvaRia.UI;
using Shared;
using Shared.UI;
using System;
using System.Collections.Generic;
using System.Windows;

using static Shared.RegistryUtils;

namespace GalvaRia
{
    internal class StartupDialog
    {
        /// <summary>
        /// The field initializer runs the private constructor, which reads EngineFeatures.Features.
        /// Each feature's availability is therefore fixed when the type is first initialized and is
        /// readonly from then on.
        /// </summary>
        private static readonly StartupDialog instance = new StartupDialog();

        internal readonly Feature WelcomeFeature;
        internal readonly Feature CoAuthoringOnboardingFeature;
        internal readonly Feature CloudFilesFeature;
        internal readonly Feature SendToSignFeature;
        internal readonly Feature HideUnhideFeature;
        internal readonly Feature FolderRedirectionFeature;

        private readonly List<Feature> AllFeatures;
        /// <summary>
        /// Features displayed through the FTUXDlg slides instead of their own dialog; only Welcome
        /// is in this list.
        /// </summary>
        private readonly List<Feature> FeaturesShownAsSlides;

        private bool IsCoauthOnboardingEnabled()
        {
            // Either onboarding switch is enough. A null Features object counts as false for both.
            return EngineFeatures.Features?.CoAuthOnboardingEnabled == true ||
                   EngineFeatures.Features?.CoAuthOnboardingWithDeepLinkEnabled == true;
        }

        private bool IsFolderRedirectionEnabled()
        {
            try
            {
                return PathUtils.IsKnownFolderRedirectionEnabled();
            }
            catch (Exception ex)
            {
                // Failures are logged and treated as disabled, so building the singleton, which
                // calls this check, doesn't throw.
                Logger.LogException(Logger.LogLevel.Error, ex, "Failed to check folder redirection");
                return false;
            }
        }

        private StartupDialog()
        {
            // The constructor arguments are the flag name, availability and whether to open the
            // drive root afterwards. Welcome is always available and is the only feature that
            // opens the drive root; the rest depend on engine switches.
            WelcomeFeature = new Feature("SeenFTUX", true, true);
            CoAuthoringOnboardingFeature = new Feature("CompletedCoauthOnboarding",
            (EngineFeatures.Features?.CoAuthEnabled == true && IsCoauthOnboardingEnabled()), false);
            SendToSignFeature = new Feature("SeenSendToSignFTUX", EngineFeatures.Features?.SendToSignEnabled == true, false);
            HideUnhideFeature = new Feature("SeenHideUnhideFTUX", EngineFeatures.Features?.HideUnhideEnabled == true, false);
            CloudFilesFeature = new Feature("SeenCloudFilesFTUX", EngineFeatures.Features?.CFEnabled == true, false);
            // Folder redirection applies only when cloud files is on and the known-folder
            // redirection check succeeds.
            FolderRedirectionFeature = new Feature("SeenFolderRedirectionFTUX",
        (EngineFeatures.Features?.CFEnabled == true && IsFolderRedirectionEnabled()), false);

            // This order is the priority ShowNext uses, so Welcome is tried first and Hide/Unhide
            // last.
            AllFeatures = new List<Feature>()
            {
                WelcomeFeature,
                CloudFilesFeature,
                FolderRedirectionFeature,
                CoAuthoringOnboardingFeature,
                SendToSignFeature,
                HideUnhideFeature
            };

            FeaturesShownAsSlides = new List<Feature>()
            {
                WelcomeFeature
            };
        }

        public static StartupDialog Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Holds one notification's stored flag name, its availability, and an override used by
        /// ForceShow.
        /// </summary>
        internal class Feature
        {
            internal readonly string SeenKeyName;
            internal readonly bool IsAvailable;
            internal readonly bool OpenDriveRootAfterShow;

            /// <summary>
            /// Null means there is no override. True forces the notification to show, and false
            /// suppresses it.
            /// </summary>
            internal bool? OverriddenNeedToShow;

            public Feature(string seenKeyName, bool isAvailable, bool openDriveRootAfterShow)
            {
                SeenKeyName = seenKeyName;
                IsAvailable = isAvailable;
                OpenDriveRootAfterShow = openDriveRootAfterShow;
            }

            /// <summary>
            /// Returns true when nothing should be shown, and an override decides first. Without
            /// one, an unavailable feature counts as completed; otherwise the stored flag decides,
            /// read with a default of false. For example, an available feature whose flag was never
            /// written returns false and so gets shown.
            /// </summary>
            public bool IsDisplayingFtuxCompleted()
            {
                if (OverriddenNeedToShow != null)
                {
                    return !(bool)OverriddenNeedToShow;
                }

                bool IsSeen()
                {
                    return GetCurrentUserBool(SeenKeyName, false);
                }

                return !IsAvailable || IsSeen();
            }
        }

        /// <summary>
        /// Raised when the slides flow finishes (after any chained folder redirection dialog) and
        /// when the co-authoring dialog closes.
        /// </summary>
        internal delegate void ClosedEvent();
        internal static event ClosedEvent Closed;

        /// <summary>
        /// Returns true at the first feature that is shown, so each call starts at most one flow.
        /// For a feature with OpenDriveRootAfterShow, a handler that opens the root folder is added
        /// to Closed and runs whenever Closed is raised.
        /// </summary>
        internal static bool ShowNext()
        {
            Logger.Enter();

            foreach (Feature feature in Instance.AllFeatures)
            {
                if (Show(feature))
                {
                    if (feature.OpenDriveRootAfterShow)
                    {
                        Closed += delegate ()
                        {
                            Logger.Info("Opening root folder");

                            PathUtils.OpenSylaRioRoot();
                        };
                    }

                    return true;
                }
            }

            Logger.Info("Startup interactions are not needed");

            return false;
        }

        /// <summary>
        /// Picks the branch by feature identity. Each Show* helper rechecks completion and reports
        /// whether it queued a dialog; a false result falls through to the log and returns false.
        /// </summary>
        private static bool Show(Feature feature)
        {
            Logger.Enter();

            if (!feature.IsDisplayingFtuxCompleted())
            {
                if (Instance.FeaturesShownAsSlides.Contains(feature))
                {
                    Logger.Info("Displaying startup slides");

                    SingletonDialog<FTUXDlg>.Close();

                    // The handler is attached to the slides dialog's Closed event, so every flag
                    // below is written only after the user closes the slides.
                    SingletonDialog<FTUXDlg>.Show().Closed += delegate
                    {
                        foreach (var slideFeature in Instance.FeaturesShownAsSlides)
                        {
                            if (!slideFeature.IsDisplayingFtuxCompleted())
                            {
                                SetSeen(slideFeature.SeenKeyName);

                                // With cloud files enabled, finishing the slides also marks the
                                // cloud files flag seen, so ShowNext won't later show that dialog
                                // separately.
                                if (EngineFeatures.Features?.CFEnabled == true)
                                {
                                    SetSeen(Instance.CloudFilesFeature.SeenKeyName);
                                }
                            }
                        }

                        if (Instance.FolderRedirectionFeature.IsAvailable)
                        {
                            // Closed and Discoverability run from this callback only when the
                            // folder redirection dialog itself is shown and then closed.
                            ShowFolderRedirectionFTUX(delegate
                            {
                                Closed?.Invoke();

                                Discoverability.TryShowWithDelay();
                            });
                        }
                        else
                        {
                            Closed?.Invoke();

                            Discoverability.TryShowWithDelay();
                        }
                    };

                    return true;
                }
                else if (feature == Instance.CoAuthoringOnboardingFeature && ShowCoauthOnboarding(true))
                {
                    return true;
                }
                else if (feature == Instance.SendToSignFeature && ShowSendToSignFTUX())
                {
                    return true;
                }
                else if (feature == Instance.HideUnhideFeature && ShowHideUnhideFTUX())
                {
                    return true;
                }
                else if (feature == Instance.CloudFilesFeature && ShowCloudFilesFTUX())
                {
                    // Cloud files is marked seen as soon as its dialog is queued. The folder
                    // redirection dialog is queued right after it when available, and its result
                    // doesn't change the return value.
                    SetSeen(feature.SeenKeyName);

                    if (Instance.FolderRedirectionFeature.IsAvailable)
                    {
                        ShowFolderRedirectionFTUX();
                    }

                    return true;
                }
                else if (feature == Instance.FolderRedirectionFeature && ShowFolderRedirectionFTUX())
                {
                    return true;
                }
            }

            Logger.Info($"Feature {feature.SeenKeyName} wasn't displayed");

            return false;
        }

        /// <summary>
        /// onStartup only selects the trigger passed to the dialog. Without a forced override, the
        /// checks run in this order: an active dialog, too early to show, an unsupported Office
        /// version, then setup already completed. A completed setup also marks onboarding
        /// completed, so it isn't tried again.
        /// </summary>
        internal static bool ShowCoauthOnboarding(bool onStartup = false)
        {
            Func<bool> TryShowCoauthOnboarding = delegate ()
            {
                if (!IPC.OfficeVersionSupportsCoAuth())
                {
                    return false;
                }

                if (IPC.IsCoAuthoringSetupCompleted())
                {
                    SetCoauthOnboardingCompleted();
                    return false;
                }

                {
                    return true;
                }
            };

            if (!Instance.CoAuthoringOnboardingFeature.IsDisplayingFtuxCompleted())
            {
                // True only when ForceShow set the override. In that case all of the checks are
                // skipped and no completion flag is written when the dialog closes.
                bool justShow = Instance.CoAuthoringOnboardingFeature.OverriddenNeedToShow ?? false;

                if (!justShow)
                {
                    if (SingletonDialog<CoauthOnboardingNotificationDlg>.Active)
                    {
                        Logger.Info("Co-Authoring onboarding is not closed yet");
                        return false;
                    }

                    if (CoauthOnboardingDlg.CheckTooEarlyToShow())
                    {
                        Logger.Info("Co-Authoring onboarding is skipped for later");
                        return false;
                    }

                    if (!TryShowCoauthOnboarding())
                    {
                        Logger.Info("Co-Authoring onboarding is not needed in this environment");
                        return false;
                    }
                }

                Logger.Info("Displaying Co-Authoring onboarding dialog");


                SingletonDialog<CoauthOnboardingNotificationDlg>.Close();

                var trigger = onStartup ?
                    CoauthOnboardingTrigger.Startup :
                    CoauthOnboardingTrigger.FileClose;

                CoauthOnboardingNotificationDlg dialog = SingletonDialog<CoauthOnboardingNotificationDlg>.Dialog();

                dialog.InitializeData(trigger);

                // Unless the dialog was forced, onboarding is marked completed only when
                // PlanFollowup returns false. Closed is raised in every case.
                dialog.Closed += delegate
                {
                    if (!justShow && !CoauthOnboardingDlg.PlanFollowup())
                    {
                        SetCoauthOnboardingCompleted();
                    }
                    Closed?.Invoke();
                };

                PopupDialogManager.ShowOrQueueDialog(dialog);

                return true;
            }

            return false;
        }

        /// <summary>
        /// This method, ShowHideUnhideFTUX and ShowCloudFilesFTUX only queue their dialog when it
        /// isn't completed; none of them writes the seen flag itself.
        /// </summary>
        internal static bool ShowSendToSignFTUX()
        {
            if (!Instance.SendToSignFeature.IsDisplayingFtuxCompleted())
            {
                Logger.Info("Displaying Send to Sign FTUX notification dialog");

                SingletonDialog<SendToSignNotificationDlg>.Close();

                PopupDialogManager.ShowOrQueueDialog(
                    SingletonDialog<SendToSignNotificationDlg>.Dialog()
                    );

                return true;
            }

            return false;
        }

        internal static bool ShowHideUnhideFTUX()
        {
            if (!Instance.HideUnhideFeature.IsDisplayingFtuxCompleted())
            {
                Logger.Info("Displaying Hide/Unhide FTUX notification dialog");

                SingletonDialog<HideUnhideNotificationDlg>.Close();

                PopupDialogManager.ShowOrQueueDialog(
                    SingletonDialog<HideUnhideNotificationDlg>.Dialog()
                    );

                return true;
            }

            return false;
        }

        /// <summary>
        /// The callback is attached to the dialog's Closed event, so it never runs when the dialog
        /// isn't shown because its flag is already set.
        /// </summary>
        internal static bool ShowFolderRedirectionFTUX(ClosedEvent closed = null)
        {
            if (!Instance.FolderRedirectionFeature.IsDisplayingFtuxCompleted())
            {
                Logger.Info("Displaying Folder Redirection FTUX notification dialog");

                SingletonDialog<FolderRedirectionNotificationDlg>.Close();

                FolderRedirectionNotificationDlg dialog = SingletonDialog<FolderRedirectionNotificationDlg>.Dialog();
                if (closed != null)
                {
                    dialog.Closed += delegate
                    {
                        closed();
                    };
                }

                PopupDialogManager.ShowOrQueueDialog(dialog);

                return true;
            }

            return false;
        }

        internal static bool ShowCloudFilesFTUX()
        {
            if (!Instance.CloudFilesFeature.IsDisplayingFtuxCompleted())
            {
                Logger.Info("Displaying Cloud Files FTUX notification dialog");

                SingletonDialog<CloudFilesNotificationDlg>.Close();

                PopupDialogManager.ShowOrQueueDialog(
                    SingletonDialog<CloudFilesNotificationDlg>.Dialog()
                    );

                return true;
            }

            return false;
        }

        /// <summary>
        /// Takes comma-separated names; any unrecognized name, including one with spaces or
        /// different casing, maps to Welcome. For example, "SendToSign,HideUnhide" forces those two
        /// and suppresses the rest. ShowNext then skips Welcome through FolderRedirection and shows
        /// SendToSign only. The overrides are cleared once ShowNext returns, so they affect only
        /// the checks made during this call.
        /// </summary>
        internal static bool ForceShow(string features)
        {
            Feature FromName(string name)
            {
                switch (name)
                {
                    case "Welcome":
                        return Instance.WelcomeFeature;
                    case "CoAuthoringOnboarding":
                        return Instance.CoAuthoringOnboardingFeature;
                    case "SendToSign":
                        return Instance.SendToSignFeature;
                    case "HideUnhide":
                        return Instance.HideUnhideFeature;
                    case "FolderRedirection":
                        return Instance.FolderRedirectionFeature;
                    case "CloudFiles":
                        return Instance.CloudFilesFeature;
                    default:
                        return Instance.WelcomeFeature;
                }
            }

            Logger.Enter();

            List<Feature> filtered = new List<Feature>();
            foreach (string name in features.Split(','))
            {
                filtered.Add(FromName(name));
            }

            foreach (Feature feature in Instance.AllFeatures)
            {
                feature.OverriddenNeedToShow = filtered.Contains(feature);
            }

            bool result = ShowNext();

            foreach (Feature feature in Instance.AllFeatures)
            {
                feature.OverriddenNeedToShow = null;
            }

            return result;
        }

        private static void SetSeen(string name, bool seen = true)
        {
            Logger.Info($"name: {name}, seen: {seen}");

            // A failed write is only logged. The flag then stays unset, so the same notification
            // counts as not completed on the next check.
            if (!SetCurrentUserBool(name, seen))
            {
                Logger.Error($"Setting {name} failed");
            }
        }

        internal static void SetCoauthOnboardingCompleted()
        {
            SetSeen(Instance.CoAuthoringOnboardingFeature.SeenKeyName);
        }
    }
}
