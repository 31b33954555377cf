/*
 * Hooks the app domain's and the WPF dispatcher's unhandled-exception events and logs what they
 * report. For app-domain exceptions it also writes a one-line JSON summary of the exception type
 * names to standard error. The dispatcher handler leaves Handled unset, so WPF's default
 * processing continues after logging.
 */
namespace GalvaRia.Source
{
    using Shared;
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Runtime.ExceptionServices;
    using System.Runtime.Serialization;
    using System.Runtime.Serialization.Json;
    using System.Security;
    using System.Windows;
    using System.Windows.Threading;

    internal static class GlobalExceptionHandler
    {
        internal static void RegisterHandlers(Application app)
        {
            AppDomain.CurrentDomain.UnhandledException += GlobalExceptionHandler.UnhandledExceptionHandler;
            app.Dispatcher.UnhandledException += GlobalExceptionHandler.DispatcherUnhandledExceptionHandler;
        }

        [SecurityCritical]
        [HandleProcessCorruptedStateExceptions]
        private static void UnhandledExceptionHandler(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject need not be an Exception; in that case only its string form is
            // logged as fatal.
            if (e.ExceptionObject is Exception ex)
            {
                Logger.LogException(Logger.LogLevel.Error, ex, $"Unknown error - terminating: {e.IsTerminating}");
                OutputStdErr(ex);
            }
            else
            {
                Logger.Fatal($"Unknown error - object: {e.ExceptionObject}");
            }
        }

        [SecurityCritical]
        [HandleProcessCorruptedStateExceptions]
        private static void DispatcherUnhandledExceptionHandler(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            Logger.LogException(Logger.LogLevel.Error, e.Exception);
        }

        /// <summary>
        /// Writes only type names, outer then inner, for example ERROR:
        /// {"info":"InvalidOperationException|NullReferenceException"}; any failure is swallowed so
        /// the handler itself never throws.
        /// </summary>
        private static void OutputStdErr(Exception ex)
        {
            try
            {
                var info = new ErrorJson()
                {
                    Info = ex.GetType().Name
                };
                if (ex.InnerException != null)
                    info.Info += "|" + ex.InnerException.GetType().Name;

                DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(ErrorJson));
                using (MemoryStream stream = new MemoryStream())
                {
                    serializer.WriteObject(stream, info);
                    // Rewinds so the reader starts at the JSON just written instead of at the end
                    // of the stream.
                    stream.Position = 0;
                    string json = new StreamReader(stream).ReadToEnd();
                    Console.Error.WriteLine("ERROR: " + json);
                }
            }
            catch { }
        }

        [DataContract]
        internal class ErrorJson
        {
            /// <summary>
            /// Serialized under the lowercase key "info".
            /// </summary>
            [DataMember(Name = "info")]
            internal string Info { get; set; }
        }
    }
}
