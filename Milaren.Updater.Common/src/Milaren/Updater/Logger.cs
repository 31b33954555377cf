/*
 * Static logging front end over a single log4net logger: each call formats its message with
 * SafeFormat and forwards it at the matching level. The logger is configured lazily on first use,
 * after the logs folder under common application data has been published to log4net.
 */
using System;
using System.Globalization;
using System.IO;

using log4net;
using log4net.Config;
using Milaren.Updater.Common;

namespace Milaren.Updater
{
    public static class Logger
    {
        private static ILog log = null; 

        private static ILog Log
        {
            get
            {
                Configure();

                return log;
            }
        }

        public static string SafeFormat(string message, params object[] args)
        {
            try
            {
                return String.Format(CultureInfo.InvariantCulture, message, args);
            }
            catch
            {
                // String.Format throws when placeholders and arguments don't match. In that case,
                // for example, "Path {x}" is logged as "Path [x]", without its arguments.
                return message.Replace('{', '[').Replace('}', ']');
            }
        }

        public static void Error(string message, params object[] args)
        {
            Log.Error(SafeFormat(message, args));
        }

        public static void Error(Exception error, string message, params object[] args)
        {
            Log.Error(SafeFormat(message, args), error);
        }

        public static void Warning(string message, params object[] args)
        {
            Log.Warn(SafeFormat(message, args));
        }

        public static void Info(string message, params object[] args)
        {
            Log.Info(SafeFormat(message, args));
        }

        public static void Debug(string message, params object[] args)
        {
            Log.Debug(SafeFormat(message, args));
        }

        private static void Configure()
        {
            // Only the first access configures log4net; later accesses reuse the stored logger.
            if (log == null)
            {
                String commonAppData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

                // Set before XmlConfigurator.Configure, so that any configuration referring to
                // LogsDir sees the value.
                log4net.GlobalContext.Properties["LogsDir"] = Path.Combine(commonAppData, Configuration.CompanyName, Configuration.ProductName, "Logs");

                XmlConfigurator.Configure();

                log = LogManager.GetLogger("root");
            }
        }
    }
}
