/*
 * Implements IFileOperations by passing each call straight to System.IO's Directory and File
 * methods, so code written against the interface reaches the real file system.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.ExceptionServices;
using System.Security;

namespace GalvaRia.Source
{
    using System.IO;

    internal sealed class FileOperations : IFileOperations
    {
        public bool DirectoryExists(string path)
        {
            return Directory.Exists(path);
        }

        public bool FileExists(string path)
        {
            return File.Exists(path);
        }

        public DirectoryInfo GetParent(string path)
        {
            return Directory.GetParent(path);
        }
    }
}
