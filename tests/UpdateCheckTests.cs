/*
 * Tests the update decision end to end. The constructor starts an HttpListener on a free loopback
 * port and points the AutoUpdateOverrideURL registry value at it; a background thread serves
 * whatever body the current test has set, or a 404 when it is null. Check writes the track and
 * rollout ID to the registry, fills WIN_MIN into the manifest, and builds the manifest
 * configuration from Configuration's properties, so settings are read back the same way the
 * service reads them. xUnit creates a new instance for each test, so each test has its own
 * listener and request count.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using Milaren.Desktop.UpdateService;
using Milaren.Updater.Common;
using Shared;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The service's update check as ApplicationUpdater.CheckForUpdates runs it: settings from HKLM (Mono's registry
    /// in the tests' own folder), the manifest from a server on 127.0.0.1 that AutoUpdateOverrideURL points at.
    /// The installed version is Configuration.CurrentVersion, 2.5.127.0.
    /// </summary>
    [Collection(MonoRegistry.Name)]
    public sealed class UpdateCheckTests : IDisposable
    {
        /// <summary>
        /// WIN_MIN is replaced for each check. The "Beta" entry is found for the track "beta", as
        /// the beta check shows.
        /// </summary>
        const string Manifest = @"{
            ""win_min"": { ""version"": ""WIN_MIN"", ""download-url"": ""http://127.0.0.1/min.msi"" },
            ""win"": {
                ""prod"": { ""version"": ""2.5.130.0"", ""download-url"": ""http://127.0.0.1/prod.msi"",
                            ""rollout-version"": ""2.5.140.0"", ""rollout-range"": ""90-20"", ""rollout-url"": ""http://127.0.0.1/rollout.msi"" },
                ""Beta"": { ""version"": ""2.5.150.0"", ""download-url"": ""http://127.0.0.1/beta.msi"" } } }";

        readonly HttpListener server = new HttpListener();
        readonly string url;
        /// <summary>
        /// Null gives a 404 with no manifest; an empty string gives a 200 with an empty body.
        /// </summary>
        string body;
        string userAgent;
        /// <summary>
        /// Incremented on the server thread and read by the test to prove whether a check made any
        /// request.
        /// </summary>
        int requests;

        public UpdateCheckTests()
        {
            Metrics.Enabled = false;
            // Port 0 lets the system choose a free port; the listener is stopped again so that
            // HttpListener can bind it.
            var port = new TcpListener(IPAddress.Loopback, 0);
            port.Start();
            url = $"http://127.0.0.1:{((IPEndPoint)port.LocalEndpoint).Port}/";
            port.Stop();
            server.Prefixes.Add(url);
            server.Start();
            // A background thread, so a blocked GetContext does not keep the process alive.
            new Thread(Serve) { IsBackground = true }.Start();
            RegistryUtils.SetLocalMachineString("AutoUpdateOverrideURL", url + "Autoupdate.json");
        }

        public void Dispose()
        {
            // Closing the listener makes GetContext throw, which ends Serve through its catch.
            server.Close();
            RegistryUtils.DeleteLocalMachineValue("AutoUpdateOverrideURL");
        }

        void Serve()
        {
            try
            {
                while (true)
                {
                    HttpListenerContext context = server.GetContext();
                    Interlocked.Increment(ref requests);
                    userAgent = context.Request.UserAgent;
                    if (body == null)
                    {
                        context.Response.StatusCode = 404;
                    }
                    else
                    {
                        byte[] bytes = Encoding.UTF8.GetBytes(body);
                        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    }
                    // When nothing else is set, the status stays 200.
                    context.Response.Close();
                }
            }
            catch (Exception)
            {
                // closed
            }
        }

        UpdatePackage Check(string track, int rolloutId, string winMin, out bool downloadFailed)
        {
            // A null winMin means no manifest at all, so the download fails.
            body = winMin == null ? null : Manifest.Replace("WIN_MIN", winMin);
            RegistryUtils.SetLocalMachineString("AutoUpdateTrack", track);
            RegistryUtils.SetLocalMachineInt("AutoUpdateRolloutID", rolloutId);
            var configuration = new UpdateManifest.Configuration(Configuration.AutoUpdateURL, Configuration.AutoUpdateTrack, Configuration.CurrentVersion, Configuration.UpdateRolloutID);
            return UpdateManifest.GetUpdatePackage(configuration, out downloadFailed);
        }

        [Fact]
        public void RolloutVersionInsideTheRangeAndTrackVersionOutsideIt()
        {
            UpdatePackage inRange = Check("prod", 5, "2.5.100.0", out bool failed);
            Assert.Equal(new Version(2, 5, 140, 0), inRange.Version);
            Assert.Equal("http://127.0.0.1/rollout.msi", inRange.Url);
            Assert.False(inRange.IsCritical);

            UpdatePackage outside = Check("prod", 50, "2.5.100.0", out failed);
            Assert.Equal(new Version(2, 5, 130, 0), outside.Version);
            Assert.Equal("http://127.0.0.1/prod.msi", outside.Url);
            Assert.False(failed);
        }

        [Fact]
        public void BelowWinMinIsCriticalAndAnUnknownTrackFallsBackToWinMin()
        {
            UpdatePackage beta = Check("beta", 50, "2.5.128.0", out bool failed);
            Assert.Equal(new Version(2, 5, 150, 0), beta.Version);
            Assert.True(beta.IsCritical);

            // The track "nightly" has no entry, so the package is win_min itself, with its version
            // and URL, and it is still critical.
            UpdatePackage unknown = Check("nightly", 50, "2.5.128.0", out failed);
            Assert.Equal(new Version(2, 5, 128, 0), unknown.Version);
            Assert.Equal("http://127.0.0.1/min.msi", unknown.Url);
            Assert.True(unknown.IsCritical);
        }

        /// <summary>
        /// The metrics library posts through this callback with its header list ended by an empty pair.
        /// </summary>
        [Fact]
        public void MetricsPostReachesTheServerWithTheServicesUserAgent()
        {
            body = string.Empty;
            MethodInfo post = typeof(Metrics).GetMethod("PostCallbackImpl", BindingFlags.NonPublic | BindingFlags.Static);
            var headers = new[] { new Metrics.KeyValuePair { Key = "X-Metrics-Batch", Value = "1" }, new Metrics.KeyValuePair() };

            // The empty-string body makes the server answer 200, and the callback returns that
            // status as an int.
            Assert.Equal(200, post.Invoke(null, new object[] { IntPtr.Zero, url + "metrics", "{}", headers }));
            Assert.Equal(UserAgent.GetUserAgent(), userAgent);
        }

        [Fact]
        public void DisabledTrackAsksNothingAndNoManifestGivesNoPackage()
        {
            // The disabled track returns before any request, so the counter stays 0 and no failure
            // is reported.
            Assert.Null(Check("disabled", 50, "2.5.100.0", out bool failed));
            Assert.Equal(0, requests);
            Assert.False(failed);

            // A 404 gives no package, counts one request and reports the download as failed.
            Assert.Null(Check("prod", 50, null, out failed));
            Assert.Equal(1, requests);
            Assert.True(failed);
        }
    }
}
