using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using Milaren.Updater;
using Milaren.Updater.Common;
using Milaren.Desktop.UpdateService.Utilities.Net;

namespace Milaren.Desktop.UpdateService
{
    /// <summary>
    /// Client for the VXPB Metric Delivery library.
    /// </summary>
    public sealed class Metrics
    {
        /// <summary>
        /// Whether metrics are enabled
        /// </summary>
        private bool enabled = true;

        /// <summary>
        /// Init, Record and Shutdown all check this first. Setting it to false after Init makes
        /// later Record and Shutdown calls return without touching the native library.
        /// </summary>
        public static bool Enabled
        {
            get => Instance.enabled;
            set => Instance.enabled = value;
        }

        // Static singleton
        private static Metrics instance;
        /// <summary>
        /// Created on first access to any static member. Enabled, the callback fields and the
        /// cached track name all live on this one object.
        /// </summary>
        private static Metrics Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new Metrics();
                }
                return instance;
            }
        }

        // Callbacks to the downloader
        private PostCallback postCallback = new PostCallback(PostCallbackImpl);

        /// <summary>
        /// The delegate for the POST callback from the downloader.
        /// </summary>
        /// <param name="context">A pointer to the context</param>
        /// <param name="url">The URL for the POST request</param>
        /// <param name="payload">The payload for the POST request</param>
        /// <param name="headers">A NULL terminated list of HTTP key/values</param>
        /// <returns>HTTP status code returned from POST request</returns>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate int PostCallback(IntPtr context, string url, string payload, KeyValuePair[] headers);

        /// <summary>
        /// Both callback delegates are held in fields of the static singleton so they stay
        /// reachable for as long as the native library may call them. A delegate passed only as a
        /// local would be eligible for garbage collection, and the library would then call through
        /// a dangling pointer.
        /// </summary>
        private LogCallback logCallback = new LogCallback(LogCallbackImpl);

        /// <summary>
        /// The delegate for the logging callback from the downloader.
        /// </summary>
        /// <param name="context">A pointer to the context</param>
        /// <param name="logLevel">The log level: 0 - Debug, 1 - Info, 2 - Error</param>
        /// <param name="message">The message to write into the log</param>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void LogCallback(IntPtr context, int logLevel, string message);

        /// <summary>
        /// These are cast to int for RecordMetric, so Count is sent as 0 and Timer as 1. Reordering
        /// the members changes what the library receives.
        /// </summary>
        public enum MetricType
        {
            Count,
            Timer
        }

        /// <summary>
        /// Null means the track has not been read successfully yet.
        /// </summary>
        private string trackName;

        /// <summary>
        /// Constructor method
        /// </summary>
        public Metrics()
        {
        }

        #region DLL Interop

        /// <summary>
        /// The location of the MetricsCollector library
        /// </summary>
        const string MetricsDLLPath = "MetricsCollector.dll";

        /// <summary>
        /// Initialize the Metric Delivery library
        /// </summary>
        /// <param name="configuration">The metric delivery configuration structure</param>
        /// <returns>Non-zero if error</returns>
        [DllImport(MetricsDLLPath)]
        private static extern int InitializeMetricsCollector(MetricsConfiguration configuration);

        /// <summary>
        /// Record a new metric
        /// </summary>
        /// <param name="moduleName">The submodule class recording the metric</param>
        /// <param name="metricName">Uniquely identifying the metric as module_name:fn_name</param>
        /// <param name="metricType">Integer representing the metric type</param>
        /// <param name="metricValue">An integer corresponding to the counter/timer value</param>
        /// <param name="keyValuePairs">User-defined parameters to record with the metric (in addition to the default data)</param>
        /// <returns>Non-zero if error</returns>
        [DllImport(MetricsDLLPath)]
        private static extern int RecordMetric(string moduleName, string metricName, int metricType, int metricValue, KeyValuePair[] keyValuePairs, KeyValuePair[] tags);

        /// <summary>
        /// Shut down the metrics collector library
        /// </summary>
        /// <returns>Non-zero if error</returns>
        [DllImport(MetricsDLLPath)]
        private static extern int ShutdownMetricsCollector();

        /// <summary>
        /// The metric delivery configuration structure.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct MetricsConfiguration
        {
            /// <summary>
            /// Unique identifier for user
            /// </summary>
            public string DeviceID;

            /// <summary>
            /// Application identifier
            /// </summary>
            public string ApplicationID;

            /// <summary>
            /// Application version identifier
            /// </summary>
            public string ApplicationVersion;

            /// <summary>
            /// The URL for VXPB
            /// </summary>
            public string MetricCollectionURL;

            /// <summary>
            /// The absolute path to the metrics database file to be created
            /// </summary>
            public string MetricDataPath;

            /// <summary>
            /// A callback to the client to perform HTTP POST
            /// </summary>
            public PostCallback PostCallback;

            /// <summary>
            /// A callback to the client to log to their log
            /// </summary>
            public LogCallback LogCallback;

            /// <summary>
            /// Context that should be passed to each of the callbacks
            /// </summary>
            public IntPtr Context;

            /// <summary>
            /// The number of seconds between posts (0 == uses default)
            /// </summary>
            public Int32 PostIntervalInSeconds;

            /// <summary>
            /// The number of seconds to wait before starting the POST thread (0 == uses default)
            /// </summary>
            public Int32 InitialPostDelaySeconds;

            /// <summary>
            /// The maximum number of records to be posted per interval
            /// </summary>
            public Int32 PostMaxRecords;

            /// <summary>
            /// The maximum number of records to be maintained in the metrics DB at any time.
            /// </summary>
            public Int32 DBMaxRecords;
        }

        /// <summary>
        /// The field order is the native layout, Key then Value. A pair with both fields null marks
        /// the end of a list.
        /// </summary>
        internal struct KeyValuePair
        {
            public string Key;
            public string Value;
        }

        #endregion

        #region Static-facing Functions

        /// <summary>
        /// Initialize the metrics collector
        /// </summary>
        public static void Init()
        {
            Logger.Info("Initializing the metrics collector");

            if (!Enabled)
            {
                Logger.Info("Metrics collector disabled");
                return;
            }

            var applicationDataPath = string.Empty;

            try
            {
                // Need to call to .NET to get the unfiltered directory path
                applicationDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            }
            catch
            {
                // Init returns without initializing the native library, and Enabled stays true.
                Logger.Error("Failed to get the program data directory - Aborting metrics collection");
                return;
            }

            // With applicationDataPath "C:\ProgramData" this gives
            // "C:\ProgramData\Northwind\Northwind\Metrics\au_metrics.db".
            Init(Configuration.DeviceID, "YOUR_APPLICATION_ID", Configuration.CurrentVersion.ToString(),
                "https://client-log.example/index.php?rm=gen204_sync_record",
                string.Format("{0}\\{1}\\{2}\\Metrics\\au_metrics.db", applicationDataPath, "Northwind", "Northwind"), null);
        }

        /// <summary>
        /// Initialize the metrics collector for the given device, application, endpoint and
        /// database path. A null postCallback posts through PostCallbackImpl.
        /// </summary>
        /// <returns>True if the library was initialized</returns>
        internal static bool Init(string deviceId, string applicationId, string applicationVersion, string metricCollectionUrl, string metricDataPath, PostCallback postCallback)
        {
            if (!Enabled)
            {
                Logger.Info("Metrics collector disabled");
                return false;
            }

            // A caller's callback is held on the singleton as well, for the reason given at
            // logCallback.
            if (postCallback != null)
            {
                Instance.postCallback = postCallback;
            }

            // The delegates placed here are marshaled to native function pointers, which is why
            // the field instances on the singleton must outlive this local struct.
            var config = new MetricsConfiguration
            {
                DeviceID = deviceId,                                                                                     // Unique device identifier to be provided by Client
                ApplicationID = applicationId,                                                                           // Application identifier
                ApplicationVersion = applicationVersion,                                                                 // Version of service/client
                MetricCollectionURL = metricCollectionUrl,                                                               // Collection endpoint
                MetricDataPath = metricDataPath,                                                                         // Path to private data
                PostCallback = Instance.postCallback,                                                                    // Callbacks to implement in C#
                LogCallback = Instance.logCallback,
                Context = IntPtr.Zero,                                                                                   // Anything frequently needed by above callbacks (i.e. logger)
                PostIntervalInSeconds = 0,                                                                               // Use the default upload interval
                InitialPostDelaySeconds = 0,                                                                             // Use the default initial upload delay
                PostMaxRecords = 0,
                DBMaxRecords = 0
            };

            // A non-zero return is only logged. Later Record and Shutdown calls still reach the
            // library.
            var ret = InitializeMetricsCollector(config);
            if (ret != 0)
            {
                Logger.Error("Failed to initialize metrics collector - error: {0}", ret);
            }
            return ret == 0;
        }

        /// <summary>
        /// Record a counter metric with no attached dictionaries
        /// </summary>
        /// <param name="metricName">The name of the metric as company_module:name</param>
        /// <param name="callerFilePath">The name of the file where the metrics were recorded (automatic, do not set)</param>
        public static void Record(string metricName, [CallerFilePath] string callerFilePath = null)
        {
            // A bare call counts one occurrence.
            Record(metricName, MetricType.Count, 1, callerFilePath);
        }

        /// <summary>
        /// Record a counter metric with a dictionary
        /// </summary>
        /// <param name="metricName">The name of the metric as company_module:name</param>
        /// <param name="keyValuePairs">The dictionary of additional data to add to the metric record</param>
        /// <param name="callerFilePath">The name of the file where the metrics were recorded (automatic, do not set)</param>
        public static void Record(string metricName, Dictionary<string, string> keyValuePairs, [CallerFilePath] string callerFilePath = null)
        {
            // A fresh tags dictionary is made on every call, so adding "track" never collides with
            // an earlier call.
            Record(metricName, MetricType.Count, 1, keyValuePairs, new Dictionary<string, string>(), callerFilePath);
        }

        /// <summary>
        /// Record a metric
        /// </summary>
        /// <param name="metricName">The name of the metric as company_module:name</param>
        /// <param name="metricType">The metric type (Counter | Timer)</param>
        /// <param name="metricValue">The value of the counter or timer</param>
        /// <param name="callerFilePath">The name of the file where the metrics were recorded (automatic, do not set)</param>
        public static void Record(string metricName, MetricType metricType, int metricValue, [CallerFilePath] string callerFilePath = null)
        {
            Record(metricName, metricType, metricValue, new Dictionary<string, string>(), callerFilePath);
        }

        /// <summary>
        /// Record a metric
        /// </summary>
        /// <param name="metricName">The name of the metric as company_module:name</param>
        /// <param name="metricType">The metric type (Counter | Timer)</param>
        /// <param name="metricValue">The value of the counter or timer</param>
        /// <param name="keyValuePairs">The dictionary of additional data to add to the metric record</param>
        /// <param name="callerFilePath">The name of the file where the metrics were recorded (automatic, do not set)</param>
        public static void Record(string metricName, MetricType metricType, int metricValue, Dictionary<string, string> keyValuePairs, [CallerFilePath] string callerFilePath = null)
        {
            // Same reason as above: each call gets its own tags dictionary for the standard tags.
            Record(metricName, metricType, metricValue, keyValuePairs, new Dictionary<string, string>(), callerFilePath);
        }

        /// <summary>
        /// Record a metric
        /// </summary>
        /// <param name="metricName">The name of the metric as company_module:name</param>
        /// <param name="metricType">The metric type (Counter | Timer)</param>
        /// <param name="metricValue">The value of the counter or timer</param>
        /// <param name="keyValuePairs">The dictionary of additional data to add to the metric record</param>
        /// <param name="tags">The dictionary of additional data to add to the metric record - specifically reserved for FLAT metrics</param>
        /// <param name="callerFilePath">The name of the file where the metrics were recorded (automatic, do not set)</param>
        public static void Record(string metricName, MetricType metricType, int metricValue, Dictionary<string, string> keyValuePairs, Dictionary<string, string> tags, [CallerFilePath] string callerFilePath = null)
        {
            // This is logged even when metrics are disabled, so the attempt is still visible.
            Logger.Info("Recording metric - name: {0}", metricName);

            if (!Enabled)
            {
                Logger.Info("Metrics collector disabled");
                return;
            }

            // This adds "track" to the caller's own dictionary with Add. If the dictionary already
            // has "track", for example when the same dictionary is reused across calls, Add
            // throws. AddStandardTags catches that and logs it, and the existing value is sent.
            AddStandardTags(tags);

            var kvpArray = DictionaryToKVPArray(keyValuePairs);
            var tagArray = DictionaryToKVPArray(tags);

            // The module name is the calling source file's name without its extension, e.g.
            // "C:\src\Updater\Installer.cs" becomes "Installer".
            var ret = RecordMetric(Path.GetFileNameWithoutExtension(callerFilePath), metricName, (int)metricType, metricValue, kvpArray, tagArray);
            if (ret != 0)
            {
                Logger.Error("Failed to send metrics - error: {0}", ret);
            }
        }

        /// <summary>
        /// Add exception information into the metrics
        /// </summary>
        /// <param name="metrics">The metrics dictionary</param>
        /// <param name="ex">The exception to record</param>
        public static void AddException(Dictionary<string, string> metrics, Exception ex)
        {
            // The indexer overwrites an earlier "exception" entry rather than throwing on a
            // duplicate key.
            metrics["exception"] = ex.ToString();
        }

        /// <summary>
        /// Shutdown the metrics collector
        /// </summary>
        public static void Shutdown()
        {
            Logger.Info("Shutting down the metrics collector");

            if (!Enabled)
            {
                Logger.Info("Metrics collector disabled");
                return;
            }

            var ret = ShutdownMetricsCollector();
            if (ret != 0)
            {
                Logger.Error("Failed to shutdown metrics collector - error: {0}", ret);
            }
        }

        #endregion

        /// <summary>
        /// Performs the post to the server
        /// </summary>
        /// <param name="context">The pointer to the context data - not used</param>
        /// <param name="url">The url where data is being POSTed</param>
        /// <param name="payload">The data being posted</param>
        /// <param name="headers">The HTTP headers.</param>
        /// <returns>The status code of the response</returns>
        private static int PostCallbackImpl(IntPtr context, string url, string payload, KeyValuePair[] headers)
        {
            Logger.Info("Posting metric - url: {0}", url);

            int responseStatusCode;
            try
            {
                using (var request = new HttpRequestMessage())
                {
                    request.RequestUri = new Uri(url);
                    request.Method = HttpMethod.Post;

                    // The payload is appended after "data=" as-is, with no URL encoding, and sent
                    // as UTF-8 text.
                    var content = new StringContent("data=" + payload, Encoding.UTF8);
                    foreach (var header in headers)
                    {
                        if (header.Key == null) break;
                        // Any existing value is removed first, so a header from the library
                        // replaces a default instead of being appended to it.
                        if (content.Headers.Contains(header.Key)) content.Headers.Remove(header.Key);
                        content.Headers.Add(header.Key, header.Value);
                    }
                    // User-agent is a request header, so it goes on the request rather than with the
                    // library's content headers.
                    request.Headers.TryAddWithoutValidation("user-agent", UserAgent.GetUserAgent());
                    request.Content = content;

                    using (var client = new HttpClient())
                    {
                        // This blocks the library's calling thread until the response arrives.
                        // Non-success statuses do not throw here, so the real code, such as 404 or
                        // 500, is returned to the library.
                        responseStatusCode = (int)client.SendAsync(request).Result.StatusCode;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Info("Metric Post exception failed: {0}", ex.Message);
                Logger.Debug("Exception: {0}", ex);
                // Every exception, including a malformed URL, a header rejection or a network
                // failure, is reported as 999. That is outside the 100–599 range real HTTP
                // responses use, so the library sees a failure that no server reply produces.
                responseStatusCode = 999; // fake error code
            }
            return responseStatusCode;
        }

        /// <summary>
        /// Performs logging during metrics delivery.
        /// </summary>
        /// <param name="context">The pointer to the context data - not used</param>
        /// <param name="logLevel">The log level: 0 - Debug, 1 - Info, 2 - Error</param>
        /// <param name="message">The message to write into the log</param>
        private static void LogCallbackImpl(IntPtr context, int logLevel, string message)
        {
            // Exceptions are swallowed so none propagate back through the native caller.
            try
            {
                switch (logLevel)
                {
                    case 0:
                        Logger.Debug(message);
                        break;
                    case 1:
                        Logger.Info(message);
                        break;
                    // Any level other than 0 or 1, including negative values, is logged as an
                    // error.
                    default:
                        Logger.Error(message);
                        break;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Generate the standard metrics tags
        /// </summary>
        /// <param name="tags">The tag collection to add standard tags to</param>
        private static void AddStandardTags(Dictionary<string, string> tags)
        {
            try
            {
                // The track is read once and cached. If the read throws or returns null, trackName
                // stays null, so the next record tries again and "NA" is sent for now.
                if (Instance.trackName == null)
                {
                    try
                    {
                        Instance.trackName = Configuration.AutoUpdateTrack;
                    }
                    catch
                    {
                        Logger.Info("Failed to read track");
                    }
                }

                // Every metric needs to be graph "COUNT(FLAT(x,y))".  Track can never be N/A, use NA
                tags.Add("track", Instance.trackName ?? "NA");
            }
            catch
            {
                Logger.Error("Failed to add standard tags");
            }
        }

        /// <summary>
        /// Convert a dictionary to a key value pair array
        /// </summary>
        /// <param name="keyValuePairs">The dictionary to convert</param>
        /// <returns>The key value pair array</returns>
        private static KeyValuePair[] DictionaryToKVPArray(Dictionary<string, string> keyValuePairs)
        {
            var kvpList = new List<KeyValuePair>();
            foreach (var item in keyValuePairs)
            {
                kvpList.Add(new KeyValuePair() { Key = item.Key, Value = item.Value });
            }
            // Add a null terminator required by the metrics library
            kvpList.Add(new KeyValuePair() { Key = null, Value = null });
            return kvpList.ToArray();
        }
    }
}
