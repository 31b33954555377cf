namespace GalvaRia.Source
{
    using System.IO;

    /// <summary>
    /// Provides file operation methods.
    /// </summary>
    public interface IFileOperations
    {
        /// <summary>
        /// Gets the parent directory of the specified path.
        /// </summary>
        /// <param name="path">The path to get the parent directory of.</param>
        /// <returns>A <see cref="DirectoryInfo"/> object representing the parent directory.</returns>
        DirectoryInfo GetParent(string path);

        /// <summary>
        /// Determines whether the specified directory exists.
        /// </summary>
        /// <param name="path">The path to check for existence.</param>
        /// <returns><c>true</c> if the directory exists; otherwise, <c>false</c>.</returns>
        bool DirectoryExists(string path);

        /// <summary>
        /// Determines whether the specified file exists.
        /// </summary>
        /// <param name="path">The path to check for existence.</param>
        /// <returns><c>true</c> if the file exists; otherwise, <c>false</c>.</returns>
        bool FileExists(string path);
    }
}
