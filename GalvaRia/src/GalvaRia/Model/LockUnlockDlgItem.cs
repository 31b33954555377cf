/*
 * View model for one entry of the file-lock dialog, identified by a request id and a file path.
 * DlgMode picks the header and description: locking shows the bare file name and a fixed
 * description, while the collaborator mode formats the name into a resource string.
 * UserActionResult records the chosen action. The two Marked flags log and notify on each real
 * change, and ReadyToRemove is a plain flag beside them.
 */
using Shared;
using Shared.UI;

namespace GalvaRia.Model
{
    public class LockUnlockDlgItem : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Explicit numbers keep each value fixed even if the members are reordered.
        /// </summary>
        public enum DialogMode
        {
            LockFile = 0,
            FileLockedByCollaborator = 1,
        }

        public enum UserAction
        {
            None = 0,
            CloseDialog = 1,
            Lock = 2,
            NotifyMe = 3,
        }

        public LockUnlockDlgItem(int requestId, string filePath, DialogMode dialogMode)
        {
            RequestId = requestId;
            FilePath = filePath;
            DlgMode = dialogMode;
        }

        public string FilePath { get; }
        public int RequestId { get; }

        public string HeaderText
        {
            get
            {
                // GetFileName keeps only the last segment, so "C:\Docs\a.docx" gives "a.docx"; a
                // null FilePath yields a null header in LockFile mode.
                var fileName = System.IO.Path.GetFileName(FilePath);
                switch (DlgMode)
                {
                    case DialogMode.LockFile: return fileName;
                    case DialogMode.FileLockedByCollaborator: return StringUtils.SafeFormat(Properties.Resources.FileLockedByCollaboratorDlgHeader, fileName);
                    // Any value outside the two named modes, such as a cast integer, yields empty
                    // text.
                    default: return string.Empty;
                }
            }
        }

        public string DescriptionText
        {
            get
            {
                switch(DlgMode)
                {
                    case DialogMode.LockFile: return Properties.Resources.LockDlgDescription;
                    case DialogMode.FileLockedByCollaborator: return Properties.Resources.FileLockedByCollaboratorDlgDescription;
                    default: return string.Empty;
                }
            }
        }

        public DialogMode DlgMode { get; }
        public UserAction UserActionResult { get; set; }

        public bool IsMarkedForRemoval
        {
            get => isMarkedForRemoval;
            set
            {
                // Equal writes return early, so no log entry or notification is repeated.
                if (isMarkedForRemoval == value) return;
                Logger.Info($"value: {value}");

                isMarkedForRemoval = value;
                OnPropertyChanged(nameof(IsMarkedForRemoval));
            }
        }

        public bool IsMarkedForAddition
        {
            get => isMarkedForAddition;
            set
            {
                if (isMarkedForAddition == value) return;
                Logger.Info($"value: {value}");

                isMarkedForAddition = value;
                OnPropertyChanged(nameof(IsMarkedForAddition));
            }
        }

        public bool ReadyToRemove { get; set; }

        private bool isMarkedForRemoval = false;
        private bool isMarkedForAddition = false;
    }
}
