/*
 * Derives per-user folder paths, pipe names, the log-file limit and a debug-server address from
 * the process command line. Every getter reparses Environment.GetCommandLineArgs through
 * ParseOptions, so nothing is cached between calls. The checked product name becomes both the
 * folder name under LocalApplicationData\Milaren and the first field of every pipe name. Pipe
 * names also carry the Windows session ID of the current process.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Shared;
using Shared.Native.Kernel32;
using CommandLine;

namespace Utilities
{
    public static class Utilities
    {
        /// <summary>
        /// Bound by CommandLineParser; each property's Default applies when its option is absent or
        /// when the whole parse fails.
        /// </summary>
        internal class Options
        {
            [Option("update-failed", Required = false, Default = false, HelpText = "True if we're being launched after an update failure")]
            public bool UpdateFailed { get; set; }

            [Option("product-name", Required = false, Default = "Milaren", HelpText = "Override for the product name")]
            public string ProductName { get; set; }

            [Option("named-pipe-suffix", Required = false, Default = "", HelpText = "Additional named pipe suffix")]
            public string NamedPipeSuffix { get; set; }

            [Option("max-log-files", Required = false, Default = 20, HelpText = "Custom number of log files to be kept")]
            public int MaxLogFiles { get; set; }
            [Option("enable-xplatform-debug-mode", Required = false, HelpText = "Enable x-platform debug mode and optionally specify the port for the localhost debug server (default: 8204)")]
            public string XPlatformDebugModePortRaw { get; set; }
        };

        public const string EnableXPlatformDebugModeArg = "--enable-xplatform-debug-mode";
        public const int DefaultXPlatformDebugModePort = 8204;

        internal const string CompanyName = "Milaren";
        internal const string DefaultProductName = "Milaren";
        internal const string LogsFolderName = "logs";
        internal const string DataFolderName = "data";

        /// <summary>
        /// Unknown arguments are skipped. Any other parse error leaves every option at its Default.
        /// </summary>
        private static Options ParseOptions(string[] args)
        {
            // The fallback parses an empty array, which with no required options yields a Parsed
            // result holding every Default.
            var parser = new CommandLine.Parser(settings => settings.IgnoreUnknownArguments = true);
            var result = parser.ParseArguments<Options>(args) as Parsed<Options>
                ?? (Parsed<Options>)parser.ParseArguments<Options>(new string[0]);
            return result.Value;
        }

        public static string GetAppDataFolder()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        }
        public static string GetClientBaseAppDataFolder()
        {
            // By default this is LocalApplicationData\Milaren\Milaren; the data and logs folders
            // sit beneath it.
            return Path.Combine(GetAppDataFolder(), CompanyName, GetAppName());
        }

        public static string GetDataFolder()
        {
            return Path.Combine(GetClientBaseAppDataFolder(), DataFolderName);
        }

        public static string GetLogsFolder()
        {
            return Path.Combine(GetClientBaseAppDataFolder(), LogsFolderName);
        }
        public static bool UpdateFailed()
        {
            var opts = ParseOptions(Environment.GetCommandLineArgs());
            return opts.UpdateFailed;
        }

        public static string GetAppName()
        {
            var opts = ParseOptions(Environment.GetCommandLineArgs());
            var productName = opts.ProductName;
            // Rejects any name containing a character that is invalid in a file name, or a dot, so
            // the name stays a single folder name and a single dot-separated pipe field. For
            // example, "..\x" and "my.app" both fall back to Milaren.
            var invalidStuff = (new string(Path.GetInvalidFileNameChars()) + ".").ToCharArray();
            if (productName.IndexOfAny(invalidStuff) == -1)
            {
                return productName;
            }
            else
            {
                return DefaultProductName;
            }
        }

        public static string GetNamedPipeSuffix()
        {
            var opts = ParseOptions(Environment.GetCommandLineArgs());
            return opts.NamedPipeSuffix;
        }

        public static string GetUniquePipeName(string name, bool useOptionalSuffix)
        {
            return GetUniquePipeName(name, useOptionalSuffix ? GetNamedPipeSuffix() : string.Empty);
        }

        /// <summary>
        /// Appends the current session ID so that the same name differs for each logged-on session.
        /// With app Milaren, name svc and session 1 this gives Milaren.svc.1, and with suffix dev
        /// it gives Milaren.svc.dev.1.
        /// </summary>
        public static string GetUniquePipeName(string name, string pipeSuffix)
        {
            uint currentSessionID;
            if (!NativeMethods.ProcessIdToSessionId((uint)System.Diagnostics.Process.GetCurrentProcess().Id, out currentSessionID))
            {
                // Both error values are read before Logger.Error, whose work could replace the
                // thread's last Win32 error; ThrowExceptionForHR then throws the matching
                // exception.
                var err1 = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
                var hrErr2 = System.Runtime.InteropServices.Marshal.GetHRForLastWin32Error();
                Logger.Error($"Failed to get session ID! {err1}");
                System.Runtime.InteropServices.Marshal.ThrowExceptionForHR(hrErr2);
            }

            if (string.IsNullOrEmpty(pipeSuffix))
            {
                return string.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}",
                    GetAppName(), name, currentSessionID);
            }

            return string.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}.{3}",
                    GetAppName(), name, pipeSuffix, currentSessionID);
        }

        /// <summary>
        /// Returns 20 when the option is absent or when parsing fails.
        /// </summary>
        public static int MaxLogFiles()
        {
            var opts = ParseOptions(Environment.GetCommandLineArgs());
            return opts.MaxLogFiles;
        }

        public static string GetXPlatformDebugModeAddress()
        {
            var args = Environment.GetCommandLineArgs();
            var opts = ParseOptions(args);

            var isEnabled = args.Skip(1).Contains(EnableXPlatformDebugModeArg, StringComparer.OrdinalIgnoreCase);
            var port = DefaultXPlatformDebugModePort;

            // The search starts at index 1, so args[0], the program path, is never taken as the
            // flag.
            var flagIndex = Array.FindIndex(args, 1, arg => string.Equals(arg, EnableXPlatformDebugModeArg, StringComparison.OrdinalIgnoreCase));
            if (flagIndex >= 0 &&
                flagIndex + 1 < args.Length &&
                !args[flagIndex + 1].StartsWith("-", StringComparison.Ordinal) &&
                int.TryParse(args[flagIndex + 1], out var splitPort) &&
                splitPort > 0 &&
                splitPort < 65536)
            {
                port = splitPort;
            }

            if (!isEnabled)
            {
                return null;
            }

            // Reached only when the flag is present; a valid option value here overrides the port
            // found by the scan above.
            if (int.TryParse(opts.XPlatformDebugModePortRaw, out var parsedPort) && parsedPort > 0 && parsedPort < 65536)
            {
                port = parsedPort;
            }

            return $"http://localhost:{port}";
        }
    }
}
