/*
 * Holds one row of a transfer list: either a named file with its formatted size and progress, or
 * an error summary carrying a count of problem items.
 */
using System.Drawing.Text;
using System.Runtime.CompilerServices;
using System.Security.Policy;

namespace GalvaRia.Model
{
    public class DownloadUploadListItem
    {
        internal DownloadUploadListItem(string name, long size, int transferProgress, TransferAction transferAction)
        {
            Name = name;
            Size = Extensions.ToSizeString(size);
            this.transferProgress = transferProgress;
            TransferAction = transferAction;
        }

        /// <summary>
        /// In the error summary form, Name and Size stay null and progress stays 0, so
        /// IsTransferActive is false.
        /// </summary>
        internal DownloadUploadListItem(int problemItemsCount)
        {
            ProblemItemsCount = problemItemsCount;
            TransferAction = TransferAction.Error;
        }

        public string Name { get; }
        public string Size { get; }
        public TransferAction TransferAction { get; }
        public int ProblemItemsCount { get; }

        public int Percent => transferProgress;
        public string PercentText => Shared.UI.StringUtils.SafeFormat(Properties.Resources.TransferItemPercentage, transferProgress);
        /// <summary>
        /// A progress of 0 counts as not started; any positive value, such as 1, marks the row
        /// active.
        /// </summary>
        public bool IsTransferActive => transferProgress > 0;
        
        private readonly int transferProgress;
    }
}
