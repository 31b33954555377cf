/*
 * Drives the two-step co-authoring onboarding walkthrough shown by the dialog. The view model
 * keeps an ordered step list and, for each step, three instructions that pair an image name with
 * localized text, some of it formatted with the service name. The Next and Previous commands move
 * the current step along that list. Changing the step raises notifications for every property
 * derived from it, so the header, instruction list and button captions refresh together. The
 * dialog also stores its trigger and user-action flags here for its close metric.
 */
using System.Linq;
using System.Collections.Generic;
using Shared.UI;
using System;
using Shared;

namespace GalvaRia.UI
{
    /// <summary>
    /// Navigation follows the order of the steps list, not the enum values; FirstStep is also the
    /// default value of the current step.
    /// </summary>
    internal enum CoauthOnboardingStep { FirstStep, SecondStep }

    /// <summary> What opened the co-authoring onboarding: the start-up sequence or the closing of an Office file. </summary>
    internal enum CoauthOnboardingTrigger { Startup, FileClose }

    /// <summary>
    /// Immutable image and text for one instruction row; DescriptionText defaults to an empty
    /// string when omitted.
    /// </summary>
    public struct CoauthOnboardingInstruction
    {
        public string ImageName { get; }
        public string HeaderText { get; }
        public string DescriptionText { get; }

        public CoauthOnboardingInstruction(
            string imageName,
            string headerText,
            string descriptionText = "")
        {
            ImageName = imageName;
            HeaderText = headerText;
            DescriptionText = descriptionText;
        }
    }

    class CoauthOnboardingDlgViewModel : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Ordered navigation sequence; First() and Last() on it decide when Previous stops and
        /// when Next closes the dialog.
        /// </summary>
        private List<CoauthOnboardingStep> steps;
        /// <summary>
        /// Has an entry for each defined step, so the Instructions lookup finds a list for any
        /// defined step.
        /// </summary>
        private Dictionary<CoauthOnboardingStep, List<CoauthOnboardingInstruction>> stepsInstructions;

        internal CoauthOnboardingDlgViewModel()
        {
            steps = new List<CoauthOnboardingStep>
            {
                CoauthOnboardingStep.FirstStep,
                CoauthOnboardingStep.SecondStep
            };

            var FirstStepFirstInstruction = new CoauthOnboardingInstruction(
                "CoAuthOnboardingOfficeApps",
                global::GalvaRia.Properties.Resources.CoauthOnboardingOfficeAppsInstruction,
                global::GalvaRia.Properties.Resources.CoauthOnboardingOfficeAppsComment
            );

            var FirstStepSecondInstruction = new CoauthOnboardingInstruction(
                "CoAuthOnboardingOpen",
                global::GalvaRia.Properties.Resources.CoauthOnboardingOpenInstruction,
                ""
            );

            // SafeFormat fills the resource template with the service name; the second-step
            // instructions below build their headers the same way.
            var FirstStepThirdInstruction = new CoauthOnboardingInstruction(
                "CoAuthOnboardingOtheLocations",
                global::GalvaRia.Properties.Resources.CoauthOnboardingOtherLocationsInstruction,
                StringUtils.SafeFormat(global::GalvaRia.Properties.Resources.CoauthOnboardingOtherLocationsComment, global::GalvaRia.Properties.Resources.ServiceName)
            );

            var SecondStepFirstInstruction = new CoauthOnboardingInstruction(
                "CoAuthOnboardingAddPlace",
                StringUtils.SafeFormat(global::GalvaRia.Properties.Resources.CoauthOnboardingAddPlaceInstruction, global::GalvaRia.Properties.Resources.ServiceName),
                ""
            );

            var SecondStepSecondInstruction = new CoauthOnboardingInstruction(
                "CoAuthOnboardingSignIn",
                StringUtils.SafeFormat(global::GalvaRia.Properties.Resources.CoauthOnboardingSignInInstruction, global::GalvaRia.Properties.Resources.ServiceName),
                ""
            );

            var SecondStepThirdInstruction = new CoauthOnboardingInstruction(
                "CoAuthOnboardingOfficeAppsAndMilaren",
                StringUtils.SafeFormat(global::GalvaRia.Properties.Resources.CoauthOnboardingIsFinished, global::GalvaRia.Properties.Resources.ServiceName),
                ""
            );

            stepsInstructions = new Dictionary<CoauthOnboardingStep, List<CoauthOnboardingInstruction>>
            {
                { CoauthOnboardingStep.FirstStep, new List<CoauthOnboardingInstruction>
                    {
                        FirstStepFirstInstruction,
                        FirstStepSecondInstruction,
                        FirstStepThirdInstruction
                    }
                },
                 { CoauthOnboardingStep.SecondStep, new List<CoauthOnboardingInstruction>
                    {
                        SecondStepFirstInstruction,
                        SecondStepSecondInstruction,
                        SecondStepThirdInstruction
                    }
                }
            };

            PreviousCommand = new BasicCommand(OnPreviousCommand);
            NextCommand = new BasicCommand(OnNextCommand);
        }

        public BasicCommand PreviousCommand { get; }

        public BasicCommand NextCommand { get; }

        CoauthOnboardingTrigger showTrigger;
        public CoauthOnboardingTrigger ShowTrigger
        {
            get => showTrigger;
            set
            {
                // Equal assignments are ignored, so no redundant change notification is raised.
                if (showTrigger == value) return;
                showTrigger = value;
                OnPropertyChanged("ShowTrigger");
            }
        }

        public bool DeepLinkToOfficeAppUsed { get; set; }

        public bool SetUpButtonClicked { get; set; }

        CoauthOnboardingStep currentStep;

        public CoauthOnboardingStep Step
        {
            get => currentStep;
            set
            {
                if (currentStep == value) return;
                Logger.Info($"value: {value}");
                currentStep = value;
                // Raised for each computed property that reads Step; without these, the bound
                // header, instructions and button captions would keep showing the previous step.
                OnPropertyChanged("Step");
                OnPropertyChanged("HeaderText");
                OnPropertyChanged("Instructions");
                OnPropertyChanged("BackButtonText");
                OnPropertyChanged("NextButtonText");
            }
        }

        public string HeaderText
        {
            get
            {
                switch (Step)
                {
                    case CoauthOnboardingStep.FirstStep:
                        return global::GalvaRia.Properties.Resources.CoauthOnboardingHeaderFirstStep;
                    case CoauthOnboardingStep.SecondStep:
                        return global::GalvaRia.Properties.Resources.CoauthOnboardingHeaderSecondStep;
                    default:
                        return string.Empty;
                }
            }
        }

        private const string instructionUrl = "https://support.example/hc/articles/5954058378899";
        public string LearnMoreText => StringUtils.SafeFormat(global::GalvaRia.Properties.Resources.CoauthOnboardingLearnMore, instructionUrl);

        /// <summary>
        /// Returns the stored list itself for the current step.
        /// </summary>
        public List<CoauthOnboardingInstruction> Instructions => stepsInstructions[Step];

        public string BackButtonText
        {
            get
            {
                // With two steps the back caption is non-empty only on the second step; on the
                // first step it is empty.
                if (Step == steps.Last()) return global::GalvaRia.Properties.Resources.BackButtonNoShortcut;
                else return "";
            }
        }

        public string NextButtonText
        {
            get
            {
                // On the last step Next reads as Finish, matching IncrementStep, which closes the
                // dialog there.
                if (Step == steps.Last()) return global::GalvaRia.Properties.Resources.CoauthOnboardingFinishButton;
                else return global::GalvaRia.Properties.Resources.NextButton;
            }
        }

        private void OnPreviousCommand(object parameter)
        {
            Logger.Enter();
            DecrementStep();
        }

        private void OnNextCommand(object parameter)
        {
            Logger.Enter();
            // The command parameter must be the dialog: on the last step IncrementStep calls Close
            // on it, while earlier steps ignore it.
            IncrementStep(parameter as CoauthOnboardingDlg);
        }

        private void DecrementStep()
        {
            Logger.Info($"begin step: {Step}");
            // Does nothing on the first step.
            if (Step != steps.First())
            {
                Step = steps[steps.IndexOf(Step) - 1];
            }
            Logger.Info($"end step: {Step}");
        }

        private void IncrementStep(CoauthOnboardingDlg dlg)
        {
            Logger.Info($"begin step: {Step}");
            if (Step != steps.Last())
            {
                // Example: from FirstStep (index 0) this sets steps[1], SecondStep; a second Next
                // on SecondStep takes the else branch and closes the dialog.
                Step = steps[steps.IndexOf(Step) + 1];
            }
            else
            {
                dlg.Close();
            }
            Logger.Info($"end step: {Step}");
        }
    }
}
