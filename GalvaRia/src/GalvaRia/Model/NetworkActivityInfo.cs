/*
 * Holds an immutable snapshot of remaining upload and download work: file counts, byte counts and
 * time remaining for each direction.
 */
namespace GalvaRia.Model
{
    public sealed class NetworkActivityInfo
    {
        /// <summary>
        /// Leaves every count at zero, the state with no transfers pending.
        /// </summary>
        public NetworkActivityInfo()
        {
        }

        public NetworkActivityInfo(int uploadFilesRemaining,
            long uploadBytesRemaining,
            int uploadTimeRemaining,
            int downloadFilesRemaining,
            long downloadBytesRemaining,
            int downloadTimeRemaining)
        {
            UploadFilesRemaining = uploadFilesRemaining;
            UploadBytesRemaining = uploadBytesRemaining;
            UploadTimeRemaining = uploadTimeRemaining;
            DownloadFilesRemaining = downloadFilesRemaining;
            DownloadBytesRemaining = downloadBytesRemaining;
            DownloadTimeRemaining = downloadTimeRemaining;
        }

        public int UploadFilesRemaining { get; }

        /// <summary>
        /// Byte totals are long so they can exceed the int range, while file counts and times stay
        /// int.
        /// </summary>
        public long UploadBytesRemaining { get; }

        public int UploadTimeRemaining { get; }

        public int DownloadFilesRemaining { get; }

        public long DownloadBytesRemaining { get; }

        public int DownloadTimeRemaining { get; }
    }
}
