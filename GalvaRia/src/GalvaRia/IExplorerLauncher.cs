namespace GalvaRia
{
    /// <summary>
    /// Interface for launching file explorer to select a file
    /// </summary>
    public interface IExplorerLauncher
    {
        /// <summary>
        /// Open a folder in explorer
        /// </summary>
        /// <param name="folderPath">Path in file system</param>
        void Start(string folderPath);

        /// <summary>
        /// Helps with opening the file location and selecting the file
        /// </summary>
        /// <param name="folderPath">Path of the folder where the file is present</param>
        /// <param name="selectedFileName">Name of the file to be selected, should reside under the folderPath</param>
        void Start(string folderPath, string selectedFileName);
    }
}
