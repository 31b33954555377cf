using XPlatformDesktopFramework;

namespace Shared.UI.XPlatformDesktop
{
    /// <summary>
    /// Bridges XPlatformDesktop log output into the shared <see cref="Logger"/> pipeline.
    /// </summary>
    internal sealed class XPlatformDesktopLoggerBridge : IXPlatformDesktopLogger
    {
        /// <summary>
        /// file, line and function are passed through unchanged, so entries point at the
        /// framework's call site rather than at this bridge. A tag "net" with message "up" is
        /// logged as "[net] up".
        /// </summary>
        public void Log(XPlatformDesktopLogLevel level, string message, string tag, string file, int line, string function)
        {
            // Prepend tag to message if provided (Logger doesn't have a separate tag parameter)
            string formattedMessage = string.IsNullOrEmpty(tag) 
                ? message 
                : $"[{tag}] {message}";

            Logger.LogLevel sharedLevel = MapLevel(level);

            Logger.Log(sharedLevel, formattedMessage, file, line, function);
        }

        /// <summary>
        /// Each level maps to the Logger level of the same name. Any unknown level is logged at Info rather than dropped.
        /// </summary>
        private static Logger.LogLevel MapLevel(XPlatformDesktopLogLevel level)
        {
            switch (level)
            {
                case XPlatformDesktopLogLevel.Debug:
                    return Logger.LogLevel.Debug;
                case XPlatformDesktopLogLevel.Info:
                    return Logger.LogLevel.Info;
                case XPlatformDesktopLogLevel.Warning:
                    return Logger.LogLevel.Warning;
                case XPlatformDesktopLogLevel.Error:
                    return Logger.LogLevel.Error;
                default:
                    return Logger.LogLevel.Info;
            }
        }
    }
}
