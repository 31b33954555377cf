/*
 * Drives a four-page walkthrough. The page order lives in a list, the current page is one of its
 * values, and the Next and Back commands step through it. Every page change goes through the
 * CurrentPage setter, which logs the change and raises notifications for all derived properties.
 * That way the bound header, description, image name and button text update together. On the last
 * page, Next closes the dialog passed as the command parameter instead of advancing.
 */
using System.Collections.Generic;
using System.ComponentModel;
using GalvaRia.Source;
using Shared;
using Shared.UI;

namespace GalvaRia.UI
{
    /// <summary>
    /// Navigation does not use the enum order; the list built in the constructor sets the sequence.
    /// </summary>
    internal enum CloudFilesPage { WhatsNew, NewIcons, AccessIndividualFilesOffline, SeeDownloadProgress }

    internal class CloudFilesNotificationDlgViewModel : NotifyPropertyChangedBase
    {
        /// <summary>
        /// IsFirstPage, IsLastPage and the index steps all read this list, so reordering or
        /// trimming it changes navigation without touching the commands.
        /// </summary>
        List<CloudFilesPage> pages;
        CloudFilesPage currentPage;

        internal CloudFilesNotificationDlgViewModel()
        {
            this.pages = new List<CloudFilesPage> { CloudFilesPage.WhatsNew, CloudFilesPage.NewIcons, CloudFilesPage.AccessIndividualFilesOffline, CloudFilesPage.SeeDownloadProgress };
            // The walkthrough starts on the first list entry, so Back does nothing until Next has
            // run.
            this.currentPage = this.pages[0];

            this.NextCommand = new BasicCommand(this.OnNextCommand);
            this.BackCommand = new BasicCommand(this.OnBackCommand);
        }

        public BasicCommand NextCommand { get; }

        public BasicCommand BackCommand { get; }

        public CloudFilesPage CurrentPage
        {
            get
            {
                return this.currentPage;
            }

            set
            {
                // Assigning the current page again does nothing: no log line and no notifications.
                if (this.currentPage != value)
                {
                    Logger.Info($"Changing page from {this.currentPage} to {value}");
                    this.currentPage = value;
                    this.RefreshProperties();
                }
            }
        }

        public bool IsFirstPage
        {
            get
            {
                return this.currentPage == this.pages[0];
            }
        }

        /// <summary>
        /// With a single page in the list, first and last would be the same page, so Next would
        /// close immediately.
        /// </summary>
        public bool IsLastPage
        {
            get
            {
                return this.currentPage == this.pages[pages.Count - 1];
            }
        }

        public string NextButtonText
        {
            get
            {
                // The last page shows the Done label and every other page shows Continue.
                // RefreshProperties re-raises this property on each page change.
                return this.IsLastPage ? Properties.Resources.DoneButton : Properties.Resources.ContinueButton;
            }
        }

        public string ContentHeaderText
        {
            get
            {
                // Each page maps to a resource string, and the WhatsNew header has the product
                // name formatted into it. The default branch only applies to values outside the
                // four enum members.
                switch (this.currentPage)
                {
                    case CloudFilesPage.WhatsNew:
                        return StringUtils.SafeFormat(Properties.Resources.CloudFilesNotificationDlgWhatsNewHeader, Properties.Resources.ProductName);
                    case CloudFilesPage.NewIcons:
                        return Properties.Resources.CloudFilesNotificationDlgNewIconsHeader;
                    case CloudFilesPage.AccessIndividualFilesOffline:
                        return Properties.Resources.CloudFilesNotificationDlgAccessIndividualFilesOfflineHeader;
                    case CloudFilesPage.SeeDownloadProgress:
                        return Properties.Resources.CloudFilesNotificationDlgSeeDownloadProgressHeader;
                    default:
                        return string.Empty;
                }
            }
        }

        public string ContentDescriptionText
        {
            get
            {
                switch (this.currentPage)
                {
                    case CloudFilesPage.WhatsNew:
                        return StringUtils.SafeFormat(Properties.Resources.CloudFilesNotificationDlgWhatsNewDescription, Properties.Resources.ProductName);
                    case CloudFilesPage.NewIcons:
                        return StringUtils.SafeFormat(Properties.Resources.CloudFilesNotificationDlgNewIconsDescription, Properties.Resources.ProductName);
                    case CloudFilesPage.AccessIndividualFilesOffline:
                        // This page's description embeds the text returned by
                        // SystemTranslations.AlwaysKeepOnThisDevice().
                        return StringUtils.SafeFormat(Properties.Resources.CloudFilesNotificationDlgAccessIndividualFilesOfflineDescription, SystemTranslations.AlwaysKeepOnThisDevice());
                    case CloudFilesPage.SeeDownloadProgress:
                        return Properties.Resources.CloudFilesNotificationDlgSeeDownloadProgressDescription;
                    default:
                        return string.Empty;
                }
            }
        }

        public string ContentImageSourceName
        {
            get
            {
                // Each name is the CloudFilesNotificationDlg prefix plus the page name; for
                // example, SeeDownloadProgress gives CloudFilesNotificationDlgSeeDownloadProgress.
                switch (this.currentPage)
                {
                    case CloudFilesPage.WhatsNew:
                        return "CloudFilesNotificationDlgWhatsNew";
                    case CloudFilesPage.NewIcons:
                        return "CloudFilesNotificationDlgNewIcons";
                    case CloudFilesPage.AccessIndividualFilesOffline:
                        return "CloudFilesNotificationDlgAccessIndividualFilesOffline";
                    case CloudFilesPage.SeeDownloadProgress:
                        return "CloudFilesNotificationDlgSeeDownloadProgress";
                    default:
                        return string.Empty;
                }
            }
        }

        private void OnNextCommand(object parameter)
        {
            Logger.Enter();
            // On the last page, Next closes the dialog only if the command parameter is a
            // CloudFilesNotificationDlg. With null or any other object it does nothing.
            if (this.IsLastPage)
            {
                (parameter as CloudFilesNotificationDlg)?.Close();
            }
            else
            {
                this.IncrementPage();
            }
        }

        private void OnBackCommand(object parameter)
        {
            Logger.Enter();
            // Back on the first page is ignored; navigation does not wrap around.
            if (!this.IsFirstPage)
            {
                this.DecrementPage();
            }
        }

        private void IncrementPage()
        {
            // This repeats the caller's check, so a direct call on the last page cannot index past
            // the end of the list.
            if (this.IsLastPage)
            {
                return;
            }
            // Example: on AccessIndividualFilesOffline the index is 2, so the next page is list
            // entry 3, SeeDownloadProgress. IndexOf returns the first match, so a page listed
            // twice would jump back to its first position.
            int currentpageindex = this.pages.IndexOf(this.currentPage);
            this.CurrentPage = this.pages[currentpageindex + 1];
        }

        private void DecrementPage()
        {
            if (this.IsFirstPage)
            {
                return;
            }
            int currentpageindex = this.pages.IndexOf(this.currentPage);
            this.CurrentPage = this.pages[currentpageindex - 1];
        }

        /// <summary>
        /// Raises a change notification for each property derived from the current page, so
        /// bindings re-read the new texts, image name and first/last flags.
        /// </summary>
        private void RefreshProperties()
        {
            this.OnPropertyChanged(nameof(this.RefreshProperties));
            this.OnPropertyChanged(nameof(this.CurrentPage));
            this.OnPropertyChanged(nameof(this.IsFirstPage));
            this.OnPropertyChanged(nameof(this.IsLastPage));
            this.OnPropertyChanged(nameof(this.NextButtonText));
            this.OnPropertyChanged(nameof(this.ContentHeaderText));
            this.OnPropertyChanged(nameof(this.ContentDescriptionText));
            this.OnPropertyChanged(nameof(this.ContentImageSourceName));
        }
    }
}
