namespace GalvaRia
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.InteropServices;
    using Shared.Native.Shell32;

    [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1305:FieldNamesMustNotUseHungarianNotation", Justification = "PInvoke - consistent naming")]
    [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1306:FieldNamesMustBeginWithLowerCaseLetter", Justification = "PInvoke - consistent naming")]
    public class ExplorerLauncher : IExplorerLauncher
    {
        // Shell browser GUID from ShlGuid.h, not defined in Windows SDK header files included with VS
        private static readonly Guid GuidShellBrowser = new Guid("c08afd90-f2a1-11d1-8455-00a0c91f3880");
        /// <summary>
        /// Resolved once on first use; the true flag makes initialization thread-safe.
        /// </summary>
        private static readonly Lazy<Type> ShellBrowserType = new Lazy<Type>(
            () =>
        {
            return Type.GetTypeFromCLSID(GuidShellBrowser);
        },
            true);

        public ExplorerLauncher()
        {
        }

        // This method:
        // * Parses the folder path as a PIDL (SHParseDisplayName).
        // * Binds to the folder PIDL from the desktop IShellFolder (SHBindToObject).
        // * Parses the file name without path to a relative PIDL (IShellFolder.ParseDisplayName).
        // * Opens an Explorer window with the folder opened and the file selected (SHOpenFolderAndSelectItems)
        public void Start(string folderPath, string selectedFileName)
        {
            // Handles start empty so the finally block frees only what was obtained before a
            // failure.
            IntPtr pidlFolder = IntPtr.Zero;
            IntPtr pidlFile = IntPtr.Zero;
            IShellFolder shellFolder = null;

            try
            {
                uint attributes;
                // Any failed HRESULT throws, skipping the remaining steps.
                Marshal.ThrowExceptionForHR(NativeMethods.SHParseDisplayName(folderPath, IntPtr.Zero, out pidlFolder, 0, out attributes));

                IntPtr pShellFolder;

                Marshal.ThrowExceptionForHR(NativeMethods.SHBindToObject(IntPtr.Zero, pidlFolder, IntPtr.Zero, typeof(IShellFolder).GUID, out pShellFolder));
                shellFolder = Marshal.GetObjectForIUnknown(pShellFolder) as IShellFolder;

                uint eaten = 0;
                uint dwFileAttributes;
                // Parsed relative to the bound folder, so selectedFileName must be a name within
                // folderPath, not a full path.
                Marshal.ThrowExceptionForHR(shellFolder.ParseDisplayName(IntPtr.Zero, IntPtr.Zero, selectedFileName, out dwFileAttributes, out pidlFile, ref eaten));

                IntPtr[] fileArray = new IntPtr[] { pidlFile };
                // The file PIDL is relative to pidlFolder, which selects it inside the opened
                // folder.
                Marshal.ThrowExceptionForHR(NativeMethods.SHOpenFolderAndSelectItems(pidlFolder, (uint)fileArray.Length, fileArray, 0));
            }
            finally
            {
                // Both PIDLs are shell-allocated and are freed with ILFree.
                if (pidlFolder != IntPtr.Zero)
                {
                    NativeMethods.ILFree(pidlFolder);
                }

                if (pidlFile != IntPtr.Zero)
                {
                    NativeMethods.ILFree(pidlFile);
                }

                if (shellFolder != null)
                {
                    // Releases the wrapper's COM reference now instead of waiting for
                    // finalization.
                    Marshal.ReleaseComObject(shellFolder);
                }
            }
        }

        public void Start(string folderPath)
        {
            // Late-bound COM object from the shell browser CLSID; member calls resolve at run time
            // and fail only then.
            dynamic shellBrowserWindow = Activator.CreateInstance(ShellBrowserType.Value);
            shellBrowserWindow.Navigate2(folderPath);
            shellBrowserWindow.Visible = true;
        }
    }
}
