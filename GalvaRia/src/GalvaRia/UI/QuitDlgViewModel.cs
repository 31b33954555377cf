/*
 * Drives a confirmation dialog shown before quitting, updating, logging out, installing or
 * uninstalling. Assigning QuitAction fills every visible text from resources, choosing alternate
 * messages when the CF feature is on. Update then starts a polling loop. Each pass refreshes
 * upload counts (PreserveAndLogout only), waits two seconds, asks over IPC for open files and
 * calls Update again from the reply. The loop stops once Closed is set. The accept and reject
 * commands close the window; callers read Accepted and PreserveContent afterwards, and
 * MetricQuitStatus reports the dialog's state at opening and at closing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;
using System.Windows.Threading;
using Shared;
using Shared.UI;
using GalvaRia.Model;
using GalvaRia.Properties;
using GalvaRia.UI.Components;

namespace GalvaRia.UI
{
    class QuitDlgViewModel : NotifyPropertyChangedBase
    {
        private string title = string.Empty;
        private string header = string.Empty;
        private string message = string.Empty;
        private string confirmation = string.Empty;
        public BasicCommand AcceptCommand { get; }
        public BasicCommand RejectCommand { get; }

        /// <summary>
        /// The QuitAction setter switches on these values; None matches no case, so the dialog
        /// texts keep whatever they held before.
        /// </summary>
        public enum QuitActionType {
          None,    // Dialog shouldn't be shown
          Quit,    // User may quit because no user files are open
          Update,  // Update of client application may proceed because no user files are open
          Logout,  // User may logout because no user files are open
          PreserveAndLogout,  // If any user files are open, we can give option to preserve content
          Install,
          Uninstall  // Client may be uninstalled
        };

        private bool confirmationCheckbox;
        private int uploadingFilesCount;
        private long uploadingBytesCount;
        private int problemFilesCount;
        QuitActionType quitAction;
        /// <summary>
        /// Holds only files belonging to other applications; the OpenFiles setter replaces it when
        /// the set of paths changes.
        /// </summary>
        List<OpenFile> openFiles = new List<OpenFile>();
        string openFilesDescription = string.Empty;

        /// <summary>
        /// The wait before each open-files request, so successive requests are at least two seconds
        /// apart plus the time each reply takes.
        /// </summary>
        static readonly TimeSpan OpenFilesPollTimeSpan = TimeSpan.FromSeconds(2);

        internal QuitDlgViewModel()
        {
            AcceptCommand = new BasicCommand(OnAcceptCommand);
            RejectCommand = new BasicCommand(OnRejectCommand);
        }

        /// <summary>
        /// The string setters here return early on an equal value, so repeated assignments neither
        /// log nor raise PropertyChanged.
        /// </summary>
        public string Title
        {
            get => title;
            set
            {
                if (title == value)
                    return;
                Logger.Info("value: " + value);
                title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        public string Header
        {
            get => header;
            set
            {
                if (header == value)
                    return;
                Logger.Info("value: " + value);
                header = value;
                OnPropertyChanged(nameof(Header));
            }
        }

        public string Message
        {
            get => message;
            set
            {
                if (message == value)
                    return;
                Logger.Info("value: " + value);
                message = value;
                OnPropertyChanged(nameof(Message));
            }
        }

        public string Confirmation
        {
            get => confirmation;
            set
            {
                if (confirmation == value)
                    return;
                Logger.Info("value: " + value);
                confirmation = value;
                OnPropertyChanged(nameof(Confirmation));
            }
        }

        /// <summary>
        /// Unlike the other setters, this one raises PropertyChanged even when the value is
        /// unchanged.
        /// </summary>
        public bool ConfirmationCheckboxChecked
        {
            get => confirmationCheckbox;
            set
            {
                confirmationCheckbox = value;
                OnPropertyChanged(nameof(ConfirmationCheckboxChecked));
            }
        }

        string acceptButtonText = string.Empty;
        public string AcceptButtonText
        {
            get => acceptButtonText;
            set
            {
                if (acceptButtonText == value)
                    return;
                Logger.Info("value: " + value);
                acceptButtonText = value;
                OnPropertyChanged(nameof(AcceptButtonText));
            }
        }

        string rejectButtonText = string.Empty;
        public string RejectButtonText
        {
            get => rejectButtonText;
            set
            {
                if (rejectButtonText == value)
                    return;
                Logger.Info("value: " + value);
                rejectButtonText = value;
                OnPropertyChanged(nameof(RejectButtonText));
            }
        }

        /// <summary>
        /// Raising the change for UploadingFilesText too lets a bound label built from the count
        /// refresh along with it.
        /// </summary>
        public int UploadingFilesCount
        {
            get => uploadingFilesCount;
            set
            {
                if (uploadingFilesCount == value)
                    return;
                Logger.Info($"value: {value}");
                uploadingFilesCount = value;
                OnPropertyChanged(nameof(UploadingFilesCount));
                OnPropertyChanged(nameof(UploadingFilesText));
            }
        }

        /// <summary>
        /// Also raises the change for UploadingBytesText, which formats the count with
        /// ToSizeString.
        /// </summary>
        public long UploadingBytesCount
        {
            get => uploadingBytesCount;
            set
            {
                if (uploadingBytesCount == value)
                    return;
                Logger.Info($"value: {value}");
                uploadingBytesCount = value;
                OnPropertyChanged(nameof(UploadingBytesCount));
                OnPropertyChanged(nameof(UploadingBytesText));
            }
        }

        public int ProblemFilesCount
        {
            get => problemFilesCount;
            set
            {
                if (problemFilesCount == value)
                    return;
                Logger.Info($"value: {value}");
                problemFilesCount = value;
                OnPropertyChanged(nameof(ProblemFilesCount));
                OnPropertyChanged(nameof(ProblemFilesText));
            }
        }

        /// <summary>
        /// Entries whose AppName equals this assembly's file name are dropped, because this UI
        /// itself holds files while the dialog is up. The list is replaced only when the set of
        /// SysPath values differs. For example, current {a, b} and new {b, a} count as equal, and
        /// so do {a, a} and {a}; no events fire then, and the old list is kept even if other fields
        /// changed.
        /// </summary>
        public List<OpenFile> OpenFiles
        {
            get => openFiles;
            set
            {
                Logger.Info($"value count: {value.Count}");
                
                // Filter out open files that are associated with external applications (i.e. not user files)
                // GalvaRia is considered an external application during a quit operation since we show the quit dialog
                // while the quit operation is occurring. Note - this is a Windows-specific detail.
                string uiExeName = System.IO.Path.GetFileName(Assembly.GetExecutingAssembly().Location);
                List<OpenFile> files = value?.Where(of => of.AppName != uiExeName).ToList();
                
                // Comparing path sets rather than lists makes order and duplicates irrelevant. It
                // also keeps the timer-driven polling from raising change events every two
                // seconds.
                HashSet<string> curFiles = (openFiles == null) ? new HashSet<string>() : new HashSet<string>(openFiles.Select(f => f.SysPath));
                HashSet<string> newFiles = (files == null) ? new HashSet<string>() : new HashSet<string>(files.Select(f => f.SysPath));
                // Only fire property change events if the path set actually changed
                if (curFiles.SetEquals(newFiles))
                    return;
                openFiles = files;
                OnPropertyChanged(nameof(OpenFiles));
                OnPropertyChanged(nameof(ShowOpenFiles));
                OnPropertyChanged(nameof(OpenFilesText));
            }
        }

        /// <summary>
        /// Drives the visibility of the open-files section; its change is raised from the OpenFiles
        /// setter.
        /// </summary>
        public bool ShowOpenFiles => openFiles.Count > 0;

        /// <summary>
        /// Setting the same action again returns early, so the texts are not rebuilt. When the CF
        /// feature is on, PreserveAndLogout uses the same message as Logout. Only PreserveAndLogout
        /// sets the confirmation text and checks the checkbox; the other cases clear the
        /// confirmation text but leave the checkbox as it was.
        /// </summary>
        public QuitActionType QuitAction
        {
            get => quitAction;
            set
            {
                if (quitAction == value)
                    return;

                Logger.Info($"value {value}");
                quitAction = value;
                bool cfEnabled = EngineFeatures.Features.CFEnabled;
                string quitMessage = cfEnabled ? Resources.QuitDlgMessageCF : Resources.QuitDlgMessage;
                string logoutMessage = cfEnabled ? Resources.LogoutDlgMessageCF : Resources.LogoutDlgMessage;
                string preserveMessage = cfEnabled ? Resources.LogoutDlgMessageCF : Resources.LogoutDlgPreserveMessage;
                string updateMessage = cfEnabled ? Resources.UpdateDlgMessageCF : Resources.UpdateDlgMessage;
                switch (quitAction)
                {
                case QuitActionType.Quit:
                    Title = Resources.ProductName;
                    Header = StringUtils.SafeFormat(Resources.QuitDlgHeader, Resources.ProductName);
                    Message = StringUtils.SafeFormat(quitMessage, Resources.ProductName, Resources.ServiceName);

                    OpenFilesDescription = Resources.QuitDlgOpenFilesDescription;
                    Confirmation = string.Empty;
                    AcceptButtonText = StringUtils.SafeFormat(Resources.QuitDlgAcceptButton, Resources.ProductName);
                    RejectButtonText = Resources.CancelButton;
                    break;

                case QuitActionType.Update:
                    Title = Resources.ProductName;
                    Header = StringUtils.SafeFormat(Resources.UpdateDlgHeader, Resources.ProductName);
                    Message = StringUtils.SafeFormat(updateMessage, Resources.ProductName, Resources.ServiceName);

                    OpenFilesDescription = Resources.UpdateDlgOpenFilesDescription;
                    Confirmation = string.Empty;
                    AcceptButtonText = StringUtils.SafeFormat(Resources.UpdateDlgAcceptButton, Resources.ProductName);
                    RejectButtonText = Resources.CancelButton;
                    break;

                case QuitActionType.Logout:
                    Title = StringUtils.SafeFormat(Resources.LogOutDlgTitle, Resources.ProductName);
                    Header = StringUtils.SafeFormat(Resources.LogoutDlgHeader, Resources.ProductName);
                    Message = StringUtils.SafeFormat(logoutMessage, Resources.ServiceName);

                    OpenFilesDescription = Resources.LogoutDlgOpenFilesDescription;
                    Confirmation = string.Empty;
                    AcceptButtonText = Resources.LogoutDlgLogOutButton;
                    RejectButtonText = Resources.CancelButton;
                    break;

                case QuitActionType.PreserveAndLogout:
                    Title = StringUtils.SafeFormat(Resources.LogOutDlgTitle, Resources.ProductName);
                    Header = StringUtils.SafeFormat(Resources.LogoutDlgHeader, Resources.ProductName);
                    Message = StringUtils.SafeFormat(preserveMessage, Resources.ServiceName);

                    OpenFilesDescription = Resources.LogoutDlgOpenFilesDescription;
                    Confirmation = Resources.LogoutDlgPreserveConfirmation;
                    AcceptButtonText = Resources.LogoutDlgLogOutButton;
                    RejectButtonText = Resources.CancelButton;
                    ConfirmationCheckboxChecked = true;
                    break;

                case QuitActionType.Install:
                    Title = Resources.ProductName;
                    Header = StringUtils.SafeFormat(Resources.InstallDlgHeader, Resources.ProductName);
                    Message = StringUtils.SafeFormat(Resources.InstallDlgMessage, Resources.ProductName, Resources.ServiceName);

                    OpenFilesDescription = Resources.InstallDlgOpenFilesDescription;
                    Confirmation = string.Empty;
                    AcceptButtonText = StringUtils.SafeFormat(Resources.InstallDlgAcceptButton, Resources.ProductName);
                    RejectButtonText = Resources.CancelButton;
                    break;

                case QuitActionType.Uninstall:
                    Title = Resources.ProductName;
                    Header = StringUtils.SafeFormat(Resources.UninstallDlgHeader, Resources.ProductName);
                    Message = StringUtils.SafeFormat(Resources.UninstallDlgMessage, Resources.ProductName, Resources.ServiceName);

                    OpenFilesDescription = Resources.UninstallDlgOpenFilesDescription;
                    Confirmation = string.Empty;
                    AcceptButtonText = StringUtils.SafeFormat(Resources.UninstallDlgAcceptButton, Resources.ProductName);
                    RejectButtonText = Resources.CancelButton;
                    break;
                }

                // Raised after all derived texts have been assigned, so listeners of QuitAction
                // see consistent text properties.
                OnPropertyChanged(nameof(QuitAction));
            }
        }

        /// <summary>
        /// The count is read at call time; the OpenFiles setter raises this property's change
        /// whenever the list is replaced.
        /// </summary>
        public string OpenFilesText => StringUtils.SafeFormat(Resources.OpenFilesTitle, openFiles.Count);

        public string OpenFilesDescription
        {
            get => openFilesDescription;
            set
            {
                if (openFilesDescription == value)
                    return;
                Logger.Info("value: " + value);
                openFilesDescription = value;
                OnPropertyChanged(nameof(OpenFilesDescription));
            }
        }

        public string UploadingFilesText => StringUtils.SafeFormat(Resources.UploadingFilesTitle, uploadingFilesCount);
        public string UploadingBytesText => StringUtils.SafeFormat(Resources.UploadingBytesTitle, uploadingBytesCount.ToSizeString());
        public string ProblemFilesText => StringUtils.SafeFormat(Resources.ProblemFilesTitle, problemFilesCount);
        public string UploadingFilesDescription => StringUtils.SafeFormat(Resources.UploadingFilesDescription, Resources.ServiceName);
        public string ProblemFilesDescription => StringUtils.SafeFormat(Resources.ProblemFilesDescription, Resources.ServiceName);

        /// <summary>
        /// Set by the owner once the window has closed; Update reads it first and stops
        /// rescheduling itself.
        /// </summary>
        internal bool Closed { private get; set; }
        /// <summary>
        /// Set only by the accept command, so a dialog closed any other way reports false.
        /// </summary>
        internal bool Accepted { get; private set; }
        internal bool PreserveContent { get; private set; }

        /// <summary>
        /// With start true the status is "open". Otherwise it is "close" if accepted and "cancel"
        /// if not. The source is the lowercased action name, for example "preserveandlogout". The
        /// open, error and upload counts are the latest polled values. user_response is added only
        /// for PreserveAndLogout, where the checkbox choice is meaningful.
        /// </summary>
        internal void MetricQuitStatus(bool start)
        {
            var dictionary = new Dictionary<string, string>
            {
                ["status"] = start ? "open" : (Accepted ? "close" : "cancel"),
                ["source"] = QuitAction.ToString().ToLower(),
                ["open"] = openFiles.Count.ToString(),
                ["error"] = problemFilesCount.ToString(),
                ["upload"] = uploadingFilesCount.ToString(),
            };
            if (QuitAction == QuitActionType.PreserveAndLogout)
            {
                dictionary["user_response"] = PreserveContent ? "preserve" : "no_preserve";
            }
            GalvaRia.Model.IPC.SendMetric(nameof(QuitDlgViewModel), "QuitDialog", MetricType.Count, 1, dictionary);
        }

        /// <summary>
        /// Each call schedules at most one timer, and the next call comes from the IPC reply, so
        /// only one open-files request is outstanding at a time. When the CF feature is on and the
        /// action is Quit, no poll is scheduled and the loop ends after this call. Upload counts
        /// are fetched synchronously on every pass, but only for PreserveAndLogout.
        /// </summary>
        internal void Update(Dispatcher dispatcher)
        {
            Logger.Info($"closed: {Closed}");
            if (Closed)
            {
                Logger.Info("Exiting because dialog is closed");
                return;
            }
            if (QuitAction == QuitActionType.PreserveAndLogout)
            {
                NetworkActivityInfo info = IPC.NetworkActivity();
                UploadingFilesCount = info.UploadFilesRemaining;
                UploadingBytesCount = info.UploadBytesRemaining;
            }
            if (!EngineFeatures.Features.CFEnabled || quitAction != QuitActionType.Quit)
            {
                Shared.TimerUtils.OneShotDispatchTimer(OpenFilesPollTimeSpan, () =>
                {
                    Logger.Info("Update timer");
                    IPC.OpenFiles((int requestId, IEnumerable<OpenFile> openFiles) =>
                    {
                        Logger.Info($"Update timer - request id: {requestId}");
                        // A timed-out request leaves the previous list in place, but the loop
                        // still continues below.
                        if (openFiles == null)
                        {
                            Logger.Warning("Request for open files timed out");
                        }
                        else
                        {
                            OpenFiles = openFiles.ToList();
                        }
                        Update(dispatcher);  // run another update cycle after handling open file results.
                    });
                }, dispatcher);
            }
        }

        /// <summary>
        /// The count may arrive off the UI thread, so the assignment is posted to the UI
        /// dispatcher; only the Quit figure from the count is shown.
        /// </summary>
        internal void UpdateProblemItemCount(ProblemItemCount count)
        {
            Logger.Info($"count: {count}");
            SafeUIDispatcher.BeginInvoke(() => { ProblemFilesCount = count.Quit; });
        }

        /// <summary>
        /// Accepted and PreserveContent are set before Close, so code reacting to the window
        /// closing already sees the final choice. The checkbox value is captured at this moment.
        /// </summary>
        void OnAcceptCommand(object parameter)
        {
            Logger.Enter();
            QuitDlg window = parameter as QuitDlg;
            Accepted = true;
            PreserveContent = ConfirmationCheckboxChecked;
            window.Close();
        }

        /// <summary>
        /// Leaves Accepted and PreserveContent false, so MetricQuitStatus reports "cancel" and no
        /// content is marked for preserving.
        /// </summary>
        void OnRejectCommand(object parameter)
        {
            Logger.Enter();
            QuitDlg window = parameter as QuitDlg;
            window.Close();
        }
    }
}
