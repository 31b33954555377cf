/*
 * Static logging front end over log4net. Each public method turns the caller's file and member
 * name into a context and passes it to Log. Log pushes that context on log4net's NDC stack for one
 * entry and writes the entry at the chosen level. The logger is configured on first use, and
 * logging failures are swallowed so calls never throw.
 */
using log4net;
using log4net.Config;
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Utilities
{
    public static class Logging
    {
        public enum LogLevel
        {
            Debug = 0,
            Info,
            Warn,
            Err,
            Fatal
        }

        /// <summary>
        /// Stop has one value and is never read. Because it sits before the caller-info parameters,
        /// an extra positional string argument fails to compile instead of silently replacing
        /// filePath.
        /// </summary>
        public enum Stop
        {
            Stop
        }

        const string CompanyName = "Contoso";
        const string LogsFolderName = "logs";

        private static ILog logger;

        /// <summary>
        /// On first access, LogsDir is set before Configure so the XML configuration can use it.
        /// The getter then reads the configuration, writes a version banner and prunes old files,
        /// which needs the appenders that Configure created.
        /// </summary>
        private static ILog Logger
        {
            get
            {
                if (logger is null)
                {
                    log4net.GlobalContext.Properties["LogsDir"] = Utilities.GetLogsFolder();
                    XmlConfigurator.Configure();

                    var executingAssembly = Assembly.GetExecutingAssembly();
                    logger = LogManager.GetLogger(executingAssembly, "UILogging");

                    logger.Info("********************************************************************************");
                    logger.Info("Opening logs - version: " + executingAssembly.GetName().Version.ToString());
                    logger.Info("********************************************************************************");

                    OSUtil.Log4NetUtil.RemoveOldLog4NetLogs();
                }
                return logger;
            }
        }

        public static void Enter(Stop stop = Stop.Stop, [CallerFilePath] string filePath = null, [CallerMemberName]string callerName = null)
        {
            // The entry is logged at Info with an empty message, so only the context shows. For
            // filePath "C:\src\MainWindow.cs" and callerName "OnLoad", the context is
            // "MainWindow.OnLoad".
            Log(LogLevel.Info, Path.GetFileNameWithoutExtension(filePath) + "." + callerName);
        }

        public static void Fatal(string message, Stop stop = Stop.Stop, [CallerFilePath] string filePath = null, [CallerMemberName]string callerName = null)
        {
            Log(LogLevel.Fatal, Path.GetFileNameWithoutExtension(filePath) + "." + callerName, message);
        }

        public static void Error(string message, Stop stop = Stop.Stop, [CallerFilePath] string filePath = null, [CallerMemberName]string callerName = null)
        {
            Log(LogLevel.Err, Path.GetFileNameWithoutExtension(filePath) + "." + callerName, message);
        }

        public static void Warning(string message, Stop stop = Stop.Stop, [CallerFilePath] string filePath = null, [CallerMemberName]string callerName = null)
        {
            Log(LogLevel.Warn, Path.GetFileNameWithoutExtension(filePath) + "." + callerName, message);
        }

        public static void Info(string message, Stop stop = Stop.Stop, [CallerFilePath] string filePath = null, [CallerMemberName]string callerName = null)
        {
            Log(LogLevel.Info, Path.GetFileNameWithoutExtension(filePath) + "." + callerName, message);
        }

        public static void Debug(string message, Stop stop = Stop.Stop, [CallerFilePath] string filePath = null, [CallerMemberName]string callerName = null)
        {
            Log(LogLevel.Debug, Path.GetFileNameWithoutExtension(filePath) + "." + callerName, message);
        }

        /// <summary>
        /// Writes two entries at the same level and context: first the message, then ex.ToString(),
        /// which includes the stack trace.
        /// </summary>
        public static void LogException(LogLevel level, Exception ex, string message = "", Stop stop = Stop.Stop, [CallerFilePath] string filePath = null, [CallerMemberName]string callerName = null)
        {
            var context = Path.GetFileNameWithoutExtension(filePath) + "." + callerName;
            Log(level, context, message);
            Log(level, context, ex.ToString());
        }

        private static void Log(LogLevel level, string context, string message = "")
        {
            // If configuration throws before logger is assigned, the catch below swallows it and
            // the next call tries to configure again.
            try
            {
                // Disposing the value returned by Push pops the context, so it applies only to
                // this entry.
                using (log4net.ThreadContext.Stacks["NDC"].Push(context))
                {
                    switch (level)
                    {
                        case LogLevel.Debug:
                            Logger.Debug(message);
                            break;
                        case LogLevel.Err:
                            Logger.Error(message);
                            break;
                        case LogLevel.Fatal:
                            Logger.Fatal(message);
                            break;
                        case LogLevel.Info:
                            Logger.Info(message);
                            break;
                        case LogLevel.Warn:
                            Logger.Warn(message);
                            break;
                        // Reached only by values cast from integers outside the enum, which are
                        // logged as Debug.
                        default:
                            Logger.Debug(message);
                            break;
                    }
                }
            }
            catch { }
        }
    }
}
