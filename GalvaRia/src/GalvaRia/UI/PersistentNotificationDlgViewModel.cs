using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using GalvaRia.Model;
using IPC = GalvaRia.Model.IPC;
using Shared;
using Shared.UI;
using IO = System.IO;
using GalvaRia.Properties;

namespace GalvaRia.UI
{
    /// <summary>
    /// This viewmodel class associates PersistentNotification Window with PersistentNotificationDlgViewModel.
    /// Written in MVML framework.
    /// </summary>
    internal class PersistentNotificationDlgViewModel : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Static, so it is shared by every instance: only the first view model created is a
        /// summary, and every later one is a detailed notification.
        /// </summary>
        private static bool createAsSummaryNotification = true;

        private List<string> uploadProblemItems;
        private int itemsCount;
        private bool isSummaryNotification = true;


        internal PersistentNotificationDlgViewModel()
        {
            itemsCount = 0;
            // Snapshot taken at construction; IsSummary keeps this value even after Process turns
            // the static flag off.
            isSummaryNotification = createAsSummaryNotification;

            CloseDialogCommand = new BasicCommand(OnCloseCommand);
            UploadProblemItems = new ObservableCollection<NotificationProblemItem>();
        }

        /// <summary>
        /// The close command
        /// </summary>
        public BasicCommand CloseDialogCommand { get; }

        /// <summary>
        /// Maximum items it accepts for Uploadttem
        /// </summary>
        public int MaxProblemItems
        {
            get
            { return 5; }
        }

        /// <summary>
        /// Maximum number of characters in file name
        /// </summary>
        public int MaxFileNameLength
        {
            get
            { return 35; }
        }

        /// <summary>
        /// List of Problem Items containing files and folders to be displayed
        /// </summary>
        public ObservableCollection<NotificationProblemItem> UploadProblemItems { get; }

        /// <summary>
        /// Event to Open a new Window for Problem Item Dialog
        /// </summary>
        public event EventHandler ProblemItemsDialogRequested;

        /// <summary>
        /// Header of window to be displayed
        /// </summary>
        public string Header
        {
            get
            {
                // The header reads Count, not the length of Source, so Count should be set before
                // Source for the header to match the list.
                if (Count == 1)
                {
                    // Message for a failure notification in case of single Item
                    return Resources.PersistentNotification_1;
                }
                // Message for a failure notification in case of multiple Items
                return StringUtils.SafeFormat(Resources.PersistentNotification_N, Count);
            }
        }

        /// <summary>
        /// Relative paths of the failed files and folders
        /// </summary>
        public List<string> Source
        {
            // Assigning Source rebuilds UploadProblemItems immediately, so Count must already hold
            // the final value.
            get
            {
                return uploadProblemItems;
            }
            set
            {
                uploadProblemItems = value;
                Process();
            }
        }
        /// <summary>
        /// Number of items in Uploading Problem
        /// </summary>
        public int Count
        {
            get
            {
                return itemsCount;
            }
            set
            {
                itemsCount = value;
                this.OnPropertyChanged("Header");
            }
        }

        /// <summary>
        /// Text to be displayed on single action button
        /// </summary>
        public string CloseButtonText
        {
            get
            {
                return Resources.ShowProblemItemsDlgButton;
            }
        }

        /// <summary>
        /// true if it is summary notification
        /// </summary>

        public bool IsSummary
        {
            get { return isSummaryNotification; }
        }

        public static void SwitchSummaryNotificationOff()
        {
            createAsSummaryNotification = false;
        }

        /// <summary>
        /// processes delivered message
        /// </summary>
        private void Process()
        {
            // With no engine features nothing is rebuilt, no metric is sent and the summary flag
            // stays on.
            if (EngineFeatures.Features == null)
            {
                return;
            }
            UploadProblemItems.Clear();
            // Items are listed only for a detailed notification with at most 5 failures; a summary
            // or a larger batch shows just the header.
            if (Count <= MaxProblemItems && !createAsSummaryNotification)
            {
                string milarenRootPath = EngineFeatures.Features.MilarenRootPath;
                foreach (string path in uploadProblemItems)
                {
                    string fullPath = IO.Path.Combine(milarenRootPath, path);
                    string Name = IO.Path.GetFileName(fullPath);
                    var type = ItemIdentifier.ItemType.File;

                    // Keeps the first 20 and last 10 characters around "(...)". A 50-character
                    // name becomes 20 + 5 + 10 = 35 characters, matching MaxFileNameLength.
                    if (Name.Length > MaxFileNameLength)
                    {
                        string substringAtEndOfName = Name.Substring(Name.Length - 10);
                        Name = Name.Substring(0, MaxFileNameLength - 15) + "(...)" + substringAtEndOfName;
                    }
                    try
                    {
                        // An item that cannot be read (for example already removed) is logged and
                        // kept as a File rather than dropped.
                        IO.FileAttributes fileAttributes = IO.File.GetAttributes(fullPath);
                        if (fileAttributes.HasFlag(IO.FileAttributes.Directory))
                        {
                            type = ItemIdentifier.ItemType.Folder;
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.LogException(Logger.LogLevel.Error, ex);
                    }

                    var itemIdentifier = new ItemIdentifier(Name, type, ItemIdentifier.FileSystem.Local);
                    var item = new NotificationProblemItem(Name, fullPath, itemIdentifier);
                    UploadProblemItems.Add(item);

                }

            }
            // Reads the flag before it is cleared below, so the summary metric is sent once at
            // most.
            if (createAsSummaryNotification)
            {
                IPC.SendMetric("PersistentNotification", "UPLOAD_FAILURE_SUMMARY_NOTIFICATION_CREATED", MetricType.Count, 1L, new Dictionary<string, string>());
            }
            // After the first processed message every later Process call and every new view model
            // builds a detailed notification.
            SwitchSummaryNotificationOff();
        }

        /// <summary>
        /// Close Dialog, If the parameter is CloseButtonText then:
        ///     Close Notification dialog
        ///     If there is single problem item to display, set it to UploadProblemItems
        ///     Fire an external event to ask to display UploadProblemDlg
        /// </summary>
        /// <param name="parameter"></param>
        private void OnCloseCommand(object parameter)
        {
            // The casted parameter must be the PersistentNotification window; any other value
            // makes the cast null and Close throws.
            Logger.Enter();
            (parameter as PersistentNotification).Close();
            Model.IPC.SendMetric("PersistentNotification", "UPLOAD_FAILURE_NOTIFICATION_CLICKED", MetricType.Count, 1L, new Dictionary<string, string>());
            // The event is raised after closing, so listeners open the problem-items dialog with
            // this notification already gone.
            ProblemItemsDialogRequested?.Invoke(this, EventArgs.Empty);
        }

    }
}
