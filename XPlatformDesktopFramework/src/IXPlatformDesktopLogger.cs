namespace XPlatformDesktopFramework
{
    // Single logging entry point used by XPlatformDesktopFramework.
    // Each implementation decides how the message is transported or persisted.
    public interface IXPlatformDesktopLogger
    {
        /// <summary>
        /// May be called from any thread, one call at a time, while the logger lock is held.
        /// </summary>
        void Log(XPlatformDesktopLogLevel level, string message, string tag, string file, int line, string function);
    }

    public enum XPlatformDesktopLogLevel
    {
        Debug,
        Info,
        Warning,
        Error,
    }
}
