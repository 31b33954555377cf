/*
 * Drives a three-step first-run walkthrough from an ordered page list and a current page. Header,
 * description, link text, image name, animation flag, progress text and button text are all
 * computed from the current page. The Page setter raises change notifications for each of them so
 * that bound controls refresh together. The Previous and Next commands move through the list, and
 * Next on the last page closes the dialog passed as the command parameter. SendCloseMetric reports
 * which page the user was on when the dialog closed.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

using GalvaRia.Model;
using GalvaRia.Properties;

using Shared;
using Shared.UI;

namespace GalvaRia.UI
{
    internal enum FTUXPage { Explorer, Shortcut, AITools }

    /// <summary>
    /// This class holds data for FTUXDlg to bind XAML controls' values to it.
    /// </summary>
    internal class FTUXDlgViewModel : NotifyPropertyChangedBase
    {
        /// <summary>
        /// The order of this list sets the navigation order, the progress numbers, and which pages
        /// count as first and last.
        /// </summary>
        private List<FTUXPage> pages;
        private FTUXPage page;

        private const string AIToolsLinkUrl = "https://docs.example/drive/getting-started/connecting-ai-apps";

        internal FTUXDlgViewModel()
        {
            this.pages = new()
            {
                FTUXPage.Explorer,
                FTUXPage.Shortcut,
                FTUXPage.AITools,
            };
            // The page field already defaults to Explorer, the first enum value. So this
            // assignment hits the setter's early return and raises no notifications or log line.
            // If the list started with another page, the assignment would log and notify instead.
            this.Page = this.pages[0];

            this.PreviousCommand = new BasicCommand(OnPreviousCommand);
            this.NextCommand = new BasicCommand(OnNextCommand);
            this.OpenAIToolsLinkCommand = new BasicCommand(OnOpenAIToolsLinkCommand);
        }

        public BasicCommand PreviousCommand { get; }

        public BasicCommand NextCommand { get; }

        public BasicCommand OpenAIToolsLinkCommand { get; }

        public bool IsFirstPage => page == pages[0];

        public bool IsLastPage => page == pages[pages.Count - 1];

        public FTUXPage Page
        {
            get => page;

            set
            {
                // Skipping identical values avoids redundant logging and a burst of notifications
                // for nothing.
                if (page == value)
                {
                    return;
                }

                Logger.Info($"value: {value}");

                page = value;

                // Every property derived from page must be notified here. A new derived property
                // left out of this list would keep showing the old page's value in the view.
                OnPropertyChanged(nameof(Page));
                OnPropertyChanged(nameof(IsFirstPage));
                OnPropertyChanged(nameof(IsLastPage));
                OnPropertyChanged(nameof(HeaderText));
                OnPropertyChanged(nameof(DescriptionText));
                OnPropertyChanged(nameof(IsImageAnimated));
                OnPropertyChanged(nameof(ImageSourceName));
                OnPropertyChanged(nameof(InImageLabels));
                OnPropertyChanged(nameof(ProgressText));
                OnPropertyChanged(nameof(NextButtonText));
                OnPropertyChanged(nameof(AIToolsLinkText));
            }
        }

        public string HeaderText
        {
            get
            {
                switch (page)
                {
                    case FTUXPage.Explorer:
                        return Resources.FTUXHeaderExplorerUpdated;

                    case FTUXPage.Shortcut:
                        return Resources.FTUXHeaderShortcutUpdated;

                    case FTUXPage.AITools:
                        return Resources.FTUXHeaderAITools;

                    default:
                        return string.Empty;
                }
            }
        }

        public string DescriptionText
        {
            get
            {
                switch (page)
                {
                    case FTUXPage.Explorer:
                        return Resources.FTUXDescriptionExplorerUpdated.SafeFormat(
                            Resources.ServiceName, Resources.MilarenAIFeatureName);

                    case FTUXPage.Shortcut:
                        return Resources.FTUXDescriptionShortcutUpdated.SafeFormat(
                            Resources.ServiceName);

                    case FTUXPage.AITools:
                        return Resources.FTUXDescriptionAITools.SafeFormat(
                            Resources.ServiceName, Resources.ProductName);

                    default:
                        return string.Empty;
                }
            }
        }

        public string AIToolsLinkText
        {
            get
            {
                // Every page except the AI tools page gets an empty string, so no link text is
                // bound on those pages.
                if (page != FTUXPage.AITools)
                {
                    return string.Empty;
                }

                return Resources.FTUXDescriptionAIToolsLink.SafeFormat(Resources.ProductName);
            }
        }

        public string ImageSourceName
        {
            get
            {
                switch (page)
                {
                    case FTUXPage.Explorer:
                        return "ftux_explorer";

                    case FTUXPage.Shortcut:
                        return "ftux_shortcut";

                    case FTUXPage.AITools:
                        return "ftux_ai_tools";

                    default:
                        return string.Empty;
                }
            }
        }

        public bool IsImageAnimated
        {
            get
            {
                switch (page)
                {
                    // The first two pages use animated images and the AI tools page does not.
                    case FTUXPage.Explorer:
                    case FTUXPage.Shortcut:
                        return true;

                    case FTUXPage.AITools:
                        return false;

                    default:
                        return false;
                }
            }
        }

        public ObservableCollection<InImageLabel> InImageLabels
        {
            get
            {
                // Each read returns a new empty collection, so there are never any labels to bind
                // on any page.
                return new ObservableCollection<InImageLabel>();
            }
        }

        public string ProgressText
        {
            get
            {
                // IndexOf is zero-based, so one is added to it. For example, on Shortcut the index
                // is 1, which passes 2 and 3 to the format.
                return Resources.FTUXPageIndicator.SafeFormat(pages.IndexOf(page) + 1, pages.Count);
            }
        }

        public string NextButtonText
        {
            get
            {
                // The finish text is shown only on the last page, where IncrementPage closes the
                // dialog instead of advancing.
                return this.IsLastPage ? Resources.FTUXFinishAndOpenMilarenButton.SafeFormat(Resources.ServiceName) : Resources.NextButton;
            }
        }

        /// <summary>
        /// This method is to be called when the FTUX dialog is closed by the user
        /// either in the middle of FTUX or at the very end (when X is clicked,
        /// or the finish button is clicked).
        /// </summary>
        internal void SendCloseMetric()
        {
            Logger.Enter();

            // The track tag is fixed, and fq_rm names the page the user was on. A page missing
            // from the switch would send only the track tag.
            var dictionary = new Dictionary<string, string>();
            dictionary["track"] = "welcome";
            switch (this.page)
            {
                case FTUXPage.Explorer:
                    dictionary["fq_rm"] = "explorer";
                    break;
                case FTUXPage.Shortcut:
                    dictionary["fq_rm"] = "search";
                    break;
                case FTUXPage.AITools:
                    dictionary["fq_rm"] = "ai_tools";
                    break;
            }

            IPC.SendCountMetric("ftux_closed", 1, dictionary);
        }

        /// <summary>
        /// The parameter is cast with as, and DecrementPage does not use it.
        /// </summary>
        private void OnPreviousCommand(object parameter)
        {
            Logger.Enter();
            this.DecrementPage(parameter as FTUXDlg);
        }

        private void OnNextCommand(object parameter)
        {
            Logger.Enter();
            this.IncrementPage(parameter as FTUXDlg);
        }
        private void OnOpenAIToolsLinkCommand(object parameter)
        {
            Logger.Enter();
            // The address is fixed, and it is opened with the Browser action type rather than the
            // login one.
            new OpenInSystemBrowser().OpenUrl(AIToolsLinkUrl, BelleLin.OpenUrlActionType.Browser);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0060:Remove unused parameter", Justification = "Keeps BasicCommand construction simpler.")]
        private void DecrementPage(FTUXDlg dlg)
        {
            Logger.Info($"begin page: {page}");
            // On the first page the index becomes -1, so the page stays put and both log lines
            // show the same value.
            var index = this.pages.IndexOf(this.page) - 1;
            if (index >= 0)
            {
                this.Page = this.pages[index];
            }

            Logger.Info($"end page: {page}");
        }

        private void IncrementPage(FTUXDlg dlg)
        {
            Logger.Info($"begin page: {page}");
            // For example, from AITools the index is 2 + 1 = 3, which equals Count, so the dialog
            // is closed instead. This branch needs a non-null dlg.
            var index = this.pages.IndexOf(this.page) + 1;
            if (index < this.pages.Count)
            {
                this.Page = this.pages[index];
            }
            else
            {
                dlg.Close();
            }

            Logger.Info($"end page: {page}");
        }
    }
}
