/*
 * Deletes aged log files left by log4net's rolling file appenders. RemoveOldLog4NetLogs walks
 * every repository and appender. For each Composite-mode RollingFileAppender it works out a
 * directory, a file-name prefix and an age limit, then passes them to RemoveLogFiles, which
 * deletes matching .log files older than that limit.
 */
using System;
using System.IO;
using log4net;
using log4net.Repository;
using log4net.Appender;

namespace OSUtil
{
    public static class Log4NetUtil
    {
        public static void RemoveOldLog4NetLogs()
        {
            foreach (ILoggerRepository rep in LogManager.GetAllRepositories())
            {
                foreach (IAppender app in rep.GetAppenders())
                {
                    // The exact type comparison skips subclasses of RollingFileAppender, which a
                    // plain "is" test would accept.
                    if(app != null && app.GetType() == typeof(RollingFileAppender))
                    {
                        var rfa = app as RollingFileAppender;
                        if (rfa.RollingStyle == RollingFileAppender.RollingMode.Composite && rfa.File != null)
                        {
                            var logPath = rfa.File;

                            // Formatting the current time with the appender's DatePattern gives
                            // the date text that the current file name ends with. Stripping it
                            // below leaves the prefix shared by all of that appender's files; if
                            // the name doesn't end with it, RemoveFromEnd returns the name
                            // unchanged.
                            var logFilename = DateTime.Now.ToString(rfa.DatePattern);

                            var logDirectory = Path.GetDirectoryName(logPath);
                            var logPrefix = Path.GetFileNameWithoutExtension(logPath).RemoveFromEnd(logFilename);
                            // The backup count is reused as an age in days: with a value of 10,
                            // files last written more than 10 days ago are removed.
                            var daysBack = rfa.MaxSizeRollBackups;

                            RemoveLogFiles(logDirectory, logPrefix, daysBack);
                        }
                    }
                }
            }
        }

        private static void RemoveLogFiles(string logDirectory, string logPrefix, int daysBack)
        {
            var directoryInfo = new DirectoryInfo(logDirectory);
            if(!directoryInfo.Exists)
            {
                return;
            }

            var logFiles = directoryInfo.GetFiles("*.log");
            if(logFiles.Length == 0)
            {
                return;
            }

            var lastWriteBefore = DateTime.Now.AddDays(-daysBack);

            foreach(var logFile in logFiles)
            {
                // A file must match the prefix and be older than the limit. A file that can't be
                // deleted, for example one still open, is skipped by the empty catch and the loop
                // goes on.
                if(logFile.Name.StartsWith(logPrefix) && logFile.LastWriteTime < lastWriteBefore)
                {
                    try
                    {
                        logFile.Delete();
                    }
                    catch { }                    
                }
            }
        }

        private static string RemoveFromEnd(this string s, string suffix)
        {
            if (s.EndsWith(suffix))
            {
                return s.Substring(0, s.Length - suffix.Length);
            }
            return s;
        }
    }
}
