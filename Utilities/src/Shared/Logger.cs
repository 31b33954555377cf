/*
 * Routes managed log calls into a native logging library by copying each message, source-file name
 * and member name into NUL-terminated UTF-8 buffers that live only for the length of the native
 * call. Init reads the level from the registry and sends the log directory, product name, version
 * and file limit to the native side. The level helpers capture the caller's file, line and member
 * through compiler attributes and pass them to Log, and Shutdown writes a closing banner and then
 * releases the native logger. One lock serializes every call and guards an optional Override
 * callback; when that callback is set, it replaces native output with a formatted string and makes
 * Init and Shutdown return early. An exception on the native path writes an error file into the
 * log directory and installs a no-op override, so nothing reaches the library after that.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Collections.Specialized;
using System.Web;
using System.Reflection;
using System.Runtime.CompilerServices;
using Microsoft.Win32;

namespace Shared
{
    public static class Logger
    {
        /// <summary>
        /// Disposal frees all three buffers through FreeUTF8, which zeroes each pointer, so a
        /// second Dispose does nothing.
        /// </summary>
        private sealed class LoggerArgs : IDisposable
        {
            // lifetime of the message, file HAS to survive until MilarenLoggerLog returns!
            // in managed code we will not call MilarenLoggerLog in an async code
            internal IntPtr Message = IntPtr.Zero;
            internal IntPtr File = IntPtr.Zero;
            internal IntPtr Function = IntPtr.Zero;

            /// <summary>
            /// ConvertToUTF8 throws on a null string, so a null file or function name fails here
            /// and ends up in the catch in Log.
            /// </summary>
            internal LoggerArgs(string message, string file, string function)
            {
                Message = UTF8.ConvertToUTF8(message);
                File = UTF8.ConvertToUTF8(file);
                Function = UTF8.ConvertToUTF8(function);
            }

            void IDisposable.Dispose()
            {
                UTF8.FreeUTF8(ref Message);
                UTF8.FreeUTF8(ref File);
                UTF8.FreeUTF8(ref Function);
            }
        }

        // the order is important since this structure is to be sent to C
        private struct MilarenLoggerParameters : IDisposable
        {
            /// <summary>
            /// Passed by value to MilarenLoggerInit; the three pointer fields belong to this struct
            /// and are freed when the using block in Init ends.
            /// </summary>
            internal LogLevel Level;
            // those are const char*
            internal IntPtr Path;
            internal IntPtr ProcessName;
            internal IntPtr ProcessVersion;

            // max log files to be kept, used only on init, it's ignored otherwise
            // it's here to minimize the changes to the structure
            internal int MaxFiles;

            /// <summary>
            /// A null maxFiles is sent as 0, because the native side only receives the int.
            /// </summary>
            internal MilarenLoggerParameters(LogLevel level, string path, string processName, string processVersion, int? maxFiles = null)
            {
                Level = level;
                Path = UTF8.ConvertToUTF8(path);
                ProcessName = UTF8.ConvertToUTF8(processName);
                ProcessVersion = UTF8.ConvertToUTF8(processVersion);
                MaxFiles = maxFiles ?? 0;
            }

            void IDisposable.Dispose()
            {
                UTF8.FreeUTF8(ref Path);
                UTF8.FreeUTF8(ref ProcessName);
                UTF8.FreeUTF8(ref ProcessVersion);
            }
        }

        /// <summary>
        /// A single-valued sentinel placed between the message and the caller-info parameters of
        /// every helper. Any extra positional argument must therefore be an ArgStop, so it can't
        /// land in filePath, lineNumber or callerName.
        /// </summary>
        public enum ArgStop
        {
            Stop = 0,
        }

        /// <summary>
        /// Passed to native code as its underlying int, so the native side receives the values 0 to
        /// 5; GetLogLevel maps the same numbers from the registry.
        /// </summary>
        public enum LogLevel
        {
            Trace = 0,
            Debug,
            Info,
            Warning,
            Error,
            Fatal,
        }

        /// <summary>
        /// Also serializes every native call, because Init, Shutdown and Log each hold it for their
        /// whole body. Monitor locks are reentrant, so WriteLoggerFailure can set Override from
        /// inside them on the same thread.
        /// </summary>
        private static object loggerLock = new object(); // ensures thread safety
        private static Action<string> overrideCallback = null; // optional logging override

        /// <summary>
        /// When this is non-null, Log formats the line itself and calls the callback instead of the
        /// native library, and Init and Shutdown do nothing. Setting it back to null sends Log to
        /// native code again.
        /// </summary>
        public static Action<string> Override
        {
            get { lock (loggerLock) return overrideCallback; }
            set { lock (loggerLock) overrideCallback = value; }
        }

        /// <summary>
        /// All three imports use this path, so they bind to the same library.
        /// </summary>
        private const string LoggerDLLPath = @"..\Logger.dll";

        /// <summary>
        /// Returns at once if an override is set. LogDir and ProductName are stored before the
        /// native call, so a failure inside it, such as the library not loading, can still be
        /// written to the error file.
        /// </summary>
        public static void Init(string logDir, string productName, int? maxLogFiles = null)
        {
            lock (loggerLock)
            {
                if (overrideCallback != null)
                {
                    return;
                }
                try
                {
                    LogDir = logDir;
                    ProductName = productName;

                    var version = Assembly.GetEntryAssembly()?.GetName().Version
                        ?? new Version(0, 0, 0, 0);

                    // The strings are freed when this block ends. The native side must not keep
                    // these pointers past MilarenLoggerInit.
                    using (var parameters = new MilarenLoggerParameters(GetLogLevel(), logDir, productName, version.ToString(), maxLogFiles))
                    {
                        NativeMethods.MilarenLoggerInit(parameters);
                    }

                    // Runs only after MilarenLoggerInit returns; if that call threw, this line is
                    // skipped and the catch handles it.
                    InfoBanner($"Opening logs - version: {version}");
                }
                catch (Exception ex)
                {
                    // Writes the error file and installs the no-op override, which turns later
                    // Init, Shutdown and Log calls into silent no-ops.
                    WriteLoggerFailure($"Logger.Init failed: {ex}");
                }
            }
        }

        /// <summary>
        /// Skipped when an override is set. The closing banner is written before
        /// MilarenLoggerShutdown so that it still reaches the native log.
        /// </summary>
        public static void Shutdown()
        {
            lock (loggerLock)
            {
                if (overrideCallback != null)
                {
                    return;
                }
                try
                {
                    // Reads this library's own assembly version, whereas Init reports the entry
                    // assembly's version, so the two banners can show different numbers.
                    var version = Assembly.GetExecutingAssembly().GetName().Version;
                    InfoBanner($"Closing logs - version: {version}");
                    NativeMethods.MilarenLoggerShutdown();
                }
                catch (Exception ex)
                {
                    WriteLoggerFailure($"Logger.Shutdown failed: {ex}");
                }
            }
        }

        /// <summary>
        /// Marks entry to a method with an empty Info line that carries only the caller's file,
        /// line and member.
        /// </summary>
        public static void Enter(ArgStop stop = ArgStop.Stop, [CallerFilePath] string filePath = null,
            [CallerLineNumber] int lineNumber = 0, [CallerMemberName] string callerName = null)
        {
            Log(LogLevel.Info, string.Empty, filePath, lineNumber, callerName);
        }
        /// <summary>
        /// Each level helper passes the compiler-filled caller file path, line number and member
        /// name to Log, so callers supply only the message.
        /// </summary>
        public static void Fatal(string message, ArgStop stop = ArgStop.Stop, [CallerFilePath] string filePath = null,
            [CallerLineNumber] int lineNumber = 0, [CallerMemberName] string callerName = null)
        {
            Log(LogLevel.Fatal, message, filePath, lineNumber, callerName);
        }
        public static void Error(string message, ArgStop stop = ArgStop.Stop, [CallerFilePath] string filePath = null,
            [CallerLineNumber] int lineNumber = 0, [CallerMemberName] string callerName = null)
        {
            Log(LogLevel.Error, message, filePath, lineNumber, callerName);
        }
        public static void Warning(string message, ArgStop stop = ArgStop.Stop, [CallerFilePath] string filePath = null,
            [CallerLineNumber] int lineNumber = 0, [CallerMemberName] string callerName = null)
        {
            Log(LogLevel.Warning, message, filePath, lineNumber, callerName);
        }
        public static void Info(string message, ArgStop stop = ArgStop.Stop, [CallerFilePath] string filePath = null,
            [CallerLineNumber] int lineNumber = 0, [CallerMemberName] string callerName = null)
        {
            Log(LogLevel.Info, message, filePath, lineNumber, callerName);
        }

        /// <summary>
        /// Writes three Info lines: a row of asterisks, the message, then another row. The inner
        /// Info calls are made from here, so all three lines record this method's own file, line
        /// and member rather than the caller's, and the caller-info parameters go unused.
        /// </summary>
        public static void InfoBanner(string message, ArgStop stop = ArgStop.Stop, [CallerFilePath] string filePath = null,
            [CallerLineNumber] int lineNumber = 0, [CallerMemberName] string callerName = null)
        {
            Info("********************************************************************************");
            Info("* " + message);
            Info("********************************************************************************");
        }

        public static void Debug(string message, ArgStop stop = ArgStop.Stop, [CallerFilePath] string filePath = null,
            [CallerLineNumber] int lineNumber = 0, [CallerMemberName] string callerName = null)
        {
            Log(LogLevel.Debug, message, filePath, lineNumber, callerName);
        }

        /// <summary>
        /// Writes two lines at the given level, tagged with the same caller info: first the message
        /// (empty when null), then ex.ToString() with its stack trace.
        /// </summary>
        public static void LogException(LogLevel level, Exception ex, string message = null, ArgStop stop = ArgStop.Stop, [CallerFilePath] string filePath = null,
            [CallerLineNumber] int lineNumber = 0, [CallerMemberName] string callerName = null)
        {
            Log(level, message, filePath, lineNumber, callerName);
            Log(level, ex.ToString(), filePath, lineNumber, callerName);
        }

        public static void LogWithLevel(LogLevel level, string message = null, ArgStop stop = ArgStop.Stop, [CallerFilePath] string filePath = null,
            [CallerLineNumber] int lineNumber = 0, [CallerMemberName] string callerName = null)
        {
            Log(level, message, filePath, lineNumber, callerName);
        }

        /// <summary>
        /// Public so that callers can supply their own source location. While holding the lock, it
        /// either hands three UTF-8 buffers to MilarenLoggerLog and frees them after the call
        /// returns, or builds one override line. In both branches the file is cut to its bare name,
        /// so C:\src\Foo.cs becomes Foo.
        /// </summary>
        public static void Log(LogLevel level, string message, string file, int line, string function)
        {
            lock (loggerLock)
            {
                if (overrideCallback == null)
                {
                    try
                    {
                        // ConvertToUTF8 throws on null, so a null message is sent as an empty
                        // string instead.
                        message = message ?? string.Empty;
                        using (LoggerArgs args = new LoggerArgs(message, Path.GetFileNameWithoutExtension(file), function))
                        {
                            NativeMethods.MilarenLoggerLog(level, args.Message, args.File, line, args.Function);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure here, including a missing library or a null file or function
                        // name, disables native logging until Override is changed.
                        WriteLoggerFailure($"Logger.Log failed: {ex}");
                    }
                }
                else
                {
                    // An example line is [Warning][Foo][Run][42] disk low; a null message leaves
                    // the text after the bracketed fields empty.
                    overrideCallback($"[{level}][{Path.GetFileNameWithoutExtension(file)}][{function}][{line}] {message}");
                }
            }
        }

        /// <summary>
        /// Replaces all but the last four characters with asterisks, so "abcdefgh" becomes
        /// "****efgh". Strings of four characters or fewer, such as "abcd", come back unchanged.
        /// </summary>
        public static string ObfuscateString(string str)
        {
            if (str.Length > 4)
            {
                return new string('*', str.Length - 4) + str.Substring(str.Length - 4);
            }
            return str;
        }

        public static string ObfuscateUri(Uri uri, string[] paramsToObfuscate)
        {
            if (uri == null)
            {
                return string.Empty;
            }
            NameValueCollection parsedQueryString = HttpUtility.ParseQueryString(uri.Query);
            foreach (string param in paramsToObfuscate)
            {
                // For a repeated parameter, Get returns the values joined by commas, and the
                // assignment below replaces them all with one masked value. For example,
                // k=abc&k=defgh becomes a single k holding "*****efgh".
                string value = parsedQueryString.Get(param);
                if (value != null)
                {
                    parsedQueryString[param] = ObfuscateString(value);
                }
            }
            // The query text is rebuilt from the collection, so its encoding can differ from the
            // input even for parameters that were not masked.
            return new UriBuilder(uri) { Query = parsedQueryString.ToString() }.ToString();
        }

        /// <summary>
        /// Overwrites a single ProductName + "LoggerError.log" file in LogDir, so only the latest
        /// failure is kept. Errors while writing are swallowed, including LogDir being null because
        /// Init never ran. The finally block always installs the empty override, so Log stops
        /// calling native code even when the file could not be written.
        /// </summary>
        private static void WriteLoggerFailure(string message)
        {
            try
            {
                Directory.CreateDirectory(LogDir);
                File.WriteAllText(Path.ChangeExtension(Path.Combine(LogDir, ProductName + "LoggerError"), ".log"), message);
            }
            catch { }
            finally
            {
                // don't touch the logger any more
                Override = (string s) => { };
            }
        }

        /// <summary>
        /// Reads LogLevel from HKLM first and falls back to HKCU only when HKLM has no DWORD there,
        /// with -1 marking a missing value. Only 0 to 5 map to levels: HKLM absent and HKCU 1 gives
        /// Debug, while HKLM 7 skips HKCU and gives Info. Both lookups use the calling thread's
        /// current RegistryUtils subkey.
        /// </summary>
        private static LogLevel GetLogLevel()
        {
            int logLevel = RegistryUtils.GetLocalMachineInt("LogLevel", -1);
            if (logLevel == -1)
            {
                logLevel = RegistryUtils.GetCurrentUserInt("LogLevel", -1);
            }
            switch (logLevel)
            {
                case 0:
                    return LogLevel.Trace;
                case 1:
                    return LogLevel.Debug;
                case 2:
                    return LogLevel.Info;
                case 3:
                    return LogLevel.Warning;
                case 4:
                    return LogLevel.Error;
                case 5:
                    return LogLevel.Fatal;
                default:
                    return LogLevel.Info;
            }
        }
        /// <summary>
        /// Set only by Init and read only by WriteLoggerFailure.
        /// </summary>
        private static string LogDir { get; set; }
        private static string ProductName { get; set; }

        //
        // NativeMethods
        //
        private static class NativeMethods
        {
            [DefaultDllImportSearchPaths(DllImportSearchPath.AssemblyDirectory), DllImport(LoggerDLLPath)]
            internal static extern void MilarenLoggerInit(MilarenLoggerParameters parameters);
            [DefaultDllImportSearchPaths(DllImportSearchPath.AssemblyDirectory), DllImport(LoggerDLLPath)]
            internal static extern void MilarenLoggerLog(LogLevel level, IntPtr message, IntPtr file, int line, IntPtr func);
            [DefaultDllImportSearchPaths(DllImportSearchPath.AssemblyDirectory), DllImport(LoggerDLLPath)]
            internal static extern void MilarenLoggerShutdown();
        };
    }
}
