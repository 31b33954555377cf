using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace XPlatformDesktopFramework
{
    public static class XPlatformDesktopLogger
    {
        /// <summary>
        /// Guards both setting and use, so Init and Log from different threads see one logger.
        /// </summary>
        private static readonly object loggerLock = new object();
        private static IXPlatformDesktopLogger configuredLogger;

        // Initializes the logging backend once for the desktop framework lifetime.
        // Subsequent calls are ignored to preserve the original logger configuration.
        public static void Init(IXPlatformDesktopLogger logger)
        {
            lock (loggerLock)
            {
                if (configuredLogger != null)
                {
                    return;
                }

                // Passing null leaves the logger unset, so a later Init can still configure one.
                configuredLogger = logger;
            }
        }

        // Forwards a message to the configured backend if one exists.
        // Messages are dropped when Init was not called.
        public static void Log(
            XPlatformDesktopLogLevel level,
            string message,
            string tag = null,
            [CallerFilePath] string file = null,
            [CallerLineNumber] int line = 0,
            [CallerMemberName] string function = null)
        {
            lock (loggerLock)
            {
                IXPlatformDesktopLogger selectedLogger = configuredLogger;
                if (selectedLogger == null)
                {
                    return;
                }

                // Called inside the lock, so log calls are serialized and a slow backend blocks
                // all callers.
                selectedLogger.Log(level, message, tag, file, line, function);
            }
        }

        // Writes a message whose severity the page names: "debug", "info", "warn" or "warning",
        // "error", in any case. Any other severity is logged as Info rather than dropped.
        public static void LogBySeverity(string severity, string message, string tag = null, [CallerFilePath] string file = null, [CallerLineNumber] int line = 0, [CallerMemberName] string function = null)
        {
            XPlatformDesktopLogLevel level;
            switch (severity?.ToLowerInvariant())
            {
                case "debug": level = XPlatformDesktopLogLevel.Debug; break;
                case "warn":
                case "warning": level = XPlatformDesktopLogLevel.Warning; break;
                case "error": level = XPlatformDesktopLogLevel.Error; break;
                default: level = XPlatformDesktopLogLevel.Info; break;
            }
            Log(level, message, tag, file, line, function);
        }

        // Writes a low-verbosity debug diagnostic.
        public static void Debug(string message, string tag = null, [CallerFilePath] string file = null, [CallerLineNumber] int line = 0, [CallerMemberName] string function = null)
            => Log(XPlatformDesktopLogLevel.Debug, message, tag, file, line, function);

        // Writes an informational diagnostic.
        public static void Info(string message, string tag = null, [CallerFilePath] string file = null, [CallerLineNumber] int line = 0, [CallerMemberName] string function = null)
            => Log(XPlatformDesktopLogLevel.Info, message, tag, file, line, function);

        // Writes a warning diagnostic.
        public static void Warn(string message, string tag = null, [CallerFilePath] string file = null, [CallerLineNumber] int line = 0, [CallerMemberName] string function = null)
            => Log(XPlatformDesktopLogLevel.Warning, message, tag, file, line, function);

        // Writes an error diagnostic.
        public static void Error(string message, string tag = null, [CallerFilePath] string file = null, [CallerLineNumber] int line = 0, [CallerMemberName] string function = null)
            => Log(XPlatformDesktopLogLevel.Error, message, tag, file, line, function);
    }
}
