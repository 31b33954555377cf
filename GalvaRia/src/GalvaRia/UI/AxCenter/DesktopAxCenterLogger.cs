/*
 * Forwards each framework log call to the shared static logger, translating the framework's level
 * enum into the shared one on the way.
 */
using Shared;
using XPlatformDesktopFramework;

namespace GalvaRia.UI.AxCenter
{
    /// <summary>
    /// Adapts XPlatformDesktopFramework's IXPlatformDesktopLogger to Shared.Logger,
    /// passing on the message with its file, line and function.
    /// </summary>
    internal sealed class DesktopAxCenterLogger : IXPlatformDesktopLogger
    {
        public void Log(
            XPlatformDesktopLogLevel level,
            string message,
            string file,
            int line,
            string function)
        {
            // The source location arguments go through unchanged, so entries point at the
            // framework caller rather than at this adapter.
            Logger.Log(MapLevel(level), message, file, line, function);
        }

        /// <summary>
        /// The four named levels map one-to-one, with WARN becoming Warning.
        /// </summary>
        private static Logger.LogLevel MapLevel(XPlatformDesktopLogLevel level)
        {
            switch (level)
            {
                case XPlatformDesktopLogLevel.DEBUG: return Logger.LogLevel.Debug;
                case XPlatformDesktopLogLevel.INFO: return Logger.LogLevel.Info;
                case XPlatformDesktopLogLevel.WARN: return Logger.LogLevel.Warning;
                case XPlatformDesktopLogLevel.ERROR: return Logger.LogLevel.Error;
                // Any other value, such as an undefined enum integer, is logged at Info instead of
                // throwing.
                default: return Logger.LogLevel.Info;
            }
        }
    }
}
