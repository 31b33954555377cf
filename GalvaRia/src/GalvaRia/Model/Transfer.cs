/*
 * Copies engine transfer records into immutable local objects and groups the upload and download
 * lists into a snapshot with a problem-item count.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GalvaRia.Model
{
    public sealed class Transfer
    {
        public string Name { get; } = String.Empty;

        public Transfer(BelleLin.Transfer transfer)
        {
            this.Name = transfer.Name;
            this.Size = transfer.Size;
            this.BytesCompleted = transfer.BytesCompleted;
        }

        public long Size { get; }
        public long BytesCompleted { get; }

        /// <summary>
        /// Keeps the input order; a null list or a null element throws when it is iterated or read.
        /// </summary>
        public static List<Model.Transfer> Convert(List<BelleLin.Transfer> transfer) =>
              transfer.Select(x => new Model.Transfer(x)).ToList();
    }

    public sealed class TransferSnapshot
    {
        public List<Transfer> UploadFiles { get; } = new List<Transfer>();
        public List<Transfer> DownloadFiles { get; } = new List<Transfer>();

        /// <summary>
        /// The empty snapshot has two empty lists and a problem count of 0.
        /// </summary>
        public TransferSnapshot()
        {
        }

        public TransferSnapshot(List<Transfer> uploadFiles, List<Transfer> downloadFiles, int problemItemsCount)
        {
            // The lists are stored as given, not copied, so later changes made by the caller show
            // through.
            UploadFiles = uploadFiles;
            DownloadFiles = downloadFiles;
            ProblemItemsCount = problemItemsCount;
        }

        public int ProblemItemsCount { get; }
    }
}
