/*
 * Hosts the transfers list and keeps its group captions and scroll position in step with the bound
 * data. Each time the binding target updates, OnTargetUpdated recounts downloads, uploads and
 * problem items from ItemsSource. It then scrolls back to the offset that the ScrollChanged
 * handler last recorded, so refreshing the list does not jump the view. The link handler raises
 * ProblemItemsDialogRequested for the problem-items hyperlink.
 */
using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Navigation;
namespace GalvaRia.UI
{
    public partial class DownloadUploadItemListView
    {
        public event EventHandler ProblemItemsDialogRequested; // Event for solving problems with items

        public bool ExpandDownloadsSection { get; set; } = true;

        public bool ExpandUploadsSection { get; set; } = true;

        public bool ExpandUnsuccessfulTransfersSection { get; set; } = true;

        public DownloadUploadItemListView()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(DownloadUploadItemListView));

        public IEnumerable ItemsSource
        {
            get { return GetValue(ItemsSourceProperty) as IEnumerable; }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// These captions read the counters as they stood after the last OnTargetUpdated and show
        /// zero until then.
        /// </summary>
        public string ActiveUploadsGroupText { get { return Shared.UI.StringUtils.SafeFormat(Properties.Resources.TransfersUploadingItemsTitle, activeUploads);} }
        public string ActiveDownloadsGroupText { get { return Shared.UI.StringUtils.SafeFormat(Properties.Resources.TransfersDownloadingItemsTitle, activeDownloads); } }
        public string ProblemItemsGroupText { get { return Shared.UI.StringUtils.SafeFormat(Properties.Resources.TransfersProblemItemsTitle, problemItems); } }

        private int activeDownloads = 0;
        private int activeUploads = 0;
        private int problemItems = 0;
        /// <summary>
        /// Updated on every scroll change and reapplied after each data update.
        /// </summary>
        private double verticalScrollOffset = 0;

        public void OnTargetUpdated(object sender, DataTransferEventArgs e)
        {
            try
            {
                //Check model for changes
                var collection = ItemsSource?.Cast<Model.DownloadUploadListItem>();
                // Cast is lazy, so an item of another type throws during the loop below and is
                // logged by the general handler; a null ItemsSource skips the whole update.
                if (collection != null)
                {
                    // Counters are reset before each recount so that repeated updates do not
                    // accumulate.
                    activeDownloads = 0;
                    activeUploads = 0;
                    problemItems = 0;

                    foreach (Model.DownloadUploadListItem item in collection)
                    {
                        switch (item.TransferAction)
                        {
                            case Model.TransferAction.Downloading:
                                activeDownloads++;
                                break;
                            case Model.TransferAction.Uploading:
                                activeUploads++;
                                break;
                            case Model.TransferAction.Error:
                                // Assigned, not incremented: the error item carries the total, and
                                // with several error items the last one wins. Example: two
                                // downloading items, one uploading item and an error item with
                                // count 5 give 2, 1 and 5.
                                problemItems = item.ProblemItemsCount;
                                break;
                            default:
                                break;
                        }
                    }
                    // The list's first visual child is expected to be a Border wrapping the
                    // ScrollViewer; GetChild throws ArgumentOutOfRangeException when the template
                    // has produced no children yet, which is handled below.
                    var border = (Border)VisualTreeHelper.GetChild(InternalListView, 0);
                    var scrollViewer = VisualTreeHelper.GetChild(border, 0) as ScrollViewer;
                    if (scrollViewer != null)
                    {
                        scrollViewer.ScrollToVerticalOffset(verticalScrollOffset);
                    }
                }
            }
            catch (ArgumentOutOfRangeException)
            {
                // the scroll is not in the current visual tree, no need to handle the error
                Shared.Logger.Info("There is no scroll");
            }
            catch (Exception ex)
            {
                Shared.Logger.LogException(Shared.Logger.LogLevel.Error, ex, "Failed grouping collection");
            }
        }

        private void OnLinkClicked(object sender, RequestNavigateEventArgs e)
        {
            // Only a hyperlink whose Tag is exactly "PROBLEMITEMS" raises the event; other links
            // and non-hyperlink senders are ignored.
            if ((sender as Hyperlink)?.Tag as string == "PROBLEMITEMS")
            {
                ProblemItemsDialogRequested?.Invoke(this, EventArgs.Empty);
            }
        }

        private void InternalListView_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            verticalScrollOffset = e.VerticalOffset;
        }
    }
}
