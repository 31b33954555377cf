using System.Windows.Documents;
using System.Windows.Navigation;
using Shared;
using Shared.UI;

namespace GalvaRia.UI
{
    /// <summary>
    /// The view model for the sync cleanup dialog. It holds the image, button, text and progress
    /// state that the dialog binds to, along with the commands for its buttons.
    /// </summary>
    class LandeLinDlgViewModel : Shared.UI.NotifyPropertyChangedBase
    {
        public enum ImageMode
        { 
            None,
            Folder,
            Uninstall,
            Spinner
        }

        /// <summary>
        /// Every field starts at its neutral value, so a new dialog shows no image, no buttons,
        /// empty text and no percentage.
        /// </summary>
        private ImageMode imageMode = ImageMode.None;

        private LandeLinDlgButtonMode buttonMode = LandeLinDlgButtonMode.None;

        private string headerText = string.Empty;

        private string descriptionText = string.Empty;

        private string infoText = string.Empty;

        private int progressMax = 0;

        private int progress = 0;

        
        /// <summary>
        /// Initializes a new instance of the <see cref="LandeLinDlgViewModel"/> class.
        /// </summary>
        internal LandeLinDlgViewModel()
        {
            // Each command delegates to one handler below. Retry and Continue both run the same
            // uninstall.
            RetryCommand = new BasicCommand(OnRetryCommand);
            ReviewCommand = new BasicCommand(OnReviewCommand);
            ContinueCommand = new BasicCommand(OnContinueCommand);
            CloseCommand = new BasicCommand(OnCloseCommand);
        }

        /// <summary>
        /// Gets Command for the Retry button.
        /// </summary>
        public BasicCommand RetryCommand { get; }

        /// <summary>
        /// Gets Command for the Review button.
        /// </summary>
        public BasicCommand ReviewCommand { get; }

        /// <summary>
        /// Gets Command for the Continue button.
        /// </summary>
        public BasicCommand ContinueCommand { get; }

        /// <summary>
        /// Gets Command for the Close button.
        /// </summary>
        public BasicCommand CloseCommand { get; }

        /// <summary>
        ///  Gets and sets the ImageMode.
        /// </summary>
        public ImageMode Image
        {
            get
            {
                return imageMode;
            }

            set
            {
                // Each setter returns early on an unchanged value, so redundant assignments
                // neither log nor raise PropertyChanged.
                if (imageMode == value)
                {
                    return;
                }
                
                Logger.Info($"value: {value}");
                imageMode = value;
                OnPropertyChanged(nameof(Image));
            }
        }

        /// <summary>
        ///  Gets and sets the ButtonMode.
        /// </summary>
        public LandeLinDlgButtonMode Button
        {
            get
            {
                return buttonMode;
            }

            set
            {
                if (buttonMode == value)
                {
                    return;
                }
                
                Logger.Info($"value: {value}");
                buttonMode = value;
                OnPropertyChanged(nameof(Button));
            }
        }

        /// <summary>
        ///  Gets and sets the HeaderText.
        /// </summary>
        public string HeaderText
        {
            get
            {
                return headerText;
            }

            set
            {
                // String comparison here is by value, and null is only equal to null. Assigning
                // null is therefore a change from the initial empty string.
                if (headerText == value)
                {
                    return;
                }
                
                Logger.Info("value: " + value);
                headerText = value;
                OnPropertyChanged(nameof(HeaderText));
            }
        }

        /// <summary>
        ///  Gets and sets the DescriptionText.
        /// </summary>
        public string DescriptionText
        {
            get
            {
                return descriptionText;
            }

            set
            {
                if (descriptionText == value)
                {
                    return;
                }
                
                Logger.Info("value: " + value);
                descriptionText = value;
                OnPropertyChanged(nameof(DescriptionText));
            }
        }

        /// <summary>
        ///  Gets and sets the InfoText.
        /// </summary>
        public string InfoText
        {
            get
            {
                return infoText;
            }

            set
            {
                if (infoText == value)
                {
                    return;
                }
                
                Logger.Info("value: " + value);
                infoText = value;
                OnPropertyChanged(nameof(InfoText));
            }
        }

        /// <summary>
        /// Gets and sets the Progress value.
        /// </summary>
        public int Progress
        {
            get
            {
                return progress;
            }

            set
            {
                if (progress == value)
                {
                    return;
                }
                
                Logger.Info($"value: {value}");
                progress = value;
                OnPropertyChanged(nameof(Progress));
                // Complete and PercentText are derived from Progress and ProgressMax and have no
                // setters of their own. The bindings only refresh them through these extra
                // notifications, and ProgressMax raises the same pair.
                OnPropertyChanged(nameof(Complete));
                OnPropertyChanged(nameof(PercentText));
            }
        }

        /// <summary>
        /// Gets or sets the value we consider to be complete.
        /// </summary>
        public int ProgressMax
        {
            get
            {
                return progressMax;
            }

            set
            {
                if (progressMax == value)
                {
                    return;
                }
                
                Logger.Info($"value: {value}");
                progressMax = value;
                OnPropertyChanged(nameof(ProgressMax));
                OnPropertyChanged(nameof(Complete));
                OnPropertyChanged(nameof(PercentText));
            }
        }

        /// <summary>
        /// Gets the percent complete text.
        /// </summary>
        public string PercentText
        {
            get
            {
                // Once the work is complete the text is blanked instead of showing 100%. It is
                // also blank while no max is set, which keeps the division away from zero.
                if (Complete)
                {
                    return string.Empty;
                }

                if (progressMax > 0)
                {
                    // Integer division truncates toward zero, and the multiply happens first so
                    // small ratios aren't lost. For example, progress 2 of max 3 gives 200 / 3 =
                    // 66%. A progress value near int.MaxValue / 100 would overflow the
                    // multiplication.
                    return $"{(progress * 100) / progressMax}%";
                }

                return string.Empty;
            }
        }
        
        /// <summary>
        /// Gets a value indicating whether the work has completed.
        /// </summary>
        public bool Complete => (progressMax > 0) && (progress > 0) && !(progress < progressMax);

        /// <summary>
        /// Marks the work as complete.
        /// </summary>
        internal void SetComplete()
        {
            // Setting both values to 1 meets every condition in Complete whatever the earlier max
            // was. The max is set first, so an old larger progress never briefly reads as complete
            // against a stale max.
            ProgressMax = 1;
            Progress = 1;
        }

        /// <summary>
        /// Allow us to open the Root of the SylaRio folder.
        /// </summary>
        /// <param name="sender">The clicked sender.</param>
        /// <param name="e">The navigation event data.</param>
        internal void OnLinkClicked(object sender, RequestNavigateEventArgs e)
        {
            if (sender is Hyperlink link)
            {
                if (link.Tag is string select)
                {
                    // Only a hyperlink whose Tag is the exact string "ROOTFOLDER" opens the drive
                    // root and stops here. Every other link, including one with a non-string tag,
                    // falls through to the shared prompt link handling.
                    if (select == "ROOTFOLDER")
                    {
                        PathUtils.OpenSylaRioRoot();
                        return;
                    }
                }
            }

            PromptParser.OnLinkClicked(sender, e);
        }

        /// <summary>
        /// Retry method to run the RalleLin uninstall again.
        /// </summary>
        /// <param name="parameter">Button parameter.</param>
        private void OnRetryCommand(object parameter)
        {
            Logger.Enter();
            LandeLin.UninstallRalleLin();
        }

        /// <summary>
        /// Review method to review the old RalleLin folder and close the dialog window.
        /// </summary>
        /// <param name="parameter">Button parameter.</param>
        private void OnReviewCommand(object parameter)
        {
            Logger.Enter();
            // The dialog is expected as the command parameter. If any other object arrives, the
            // cast yields null and Close throws after the review has already started.
            LandeLin.ReviewOldSyncFolder();
            (parameter as LandeLinDlg).Close();
        }

        /// <summary>
        /// Continue method to run the RalleLin uninstall.
        /// </summary>
        /// <param name="parameter">Button parameter.</param>
        private void OnContinueCommand(object parameter)
        {
            Logger.Enter();
            LandeLin.UninstallRalleLin();
        }

        /// <summary>
        /// Close method to close the dialog window.
        /// </summary>
        /// <param name="parameter">Button parameter.</param>
        private void OnCloseCommand(object parameter)
        {
            // The same parameter rule applies here: the bound parameter must be the dialog itself.
            Logger.Enter();
            (parameter as LandeLinDlg).Close();
        }
    }
}
