/*
 * Fetches a JSON update manifest over HTTP and decides which package, if any, the client should
 * install. GetUpdatePackage drives the flow: it downloads the text with DownloadUpdateManifest,
 * turns it into an UpdateJson with ParseUpdateManifest and picks the configured track. It then
 * weighs a staged rollout, the track's regular release and the manifest's minimum version, in that
 * order. One metrics dictionary, built from the URL and track, is handed to each helper, and
 * failure paths record named events into it. Errors don't reach the caller; they end in a null
 * result, with an out flag marking a failed download.
 */
namespace Milaren.Desktop.UpdateService
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Runtime.Serialization;
    using System.Runtime.Serialization.Json;
    using System.Text;
    using System.Text.RegularExpressions;
    using Milaren.Updater.Common;
    using Shared;
    using Utilities.Net;

    public static class UpdateManifest
    {
        /// <summary>
        /// Immutable inputs for one check: manifest URL, track name, installed version and the
        /// client's rollout id, which InRolloutRange accepts only in the range 0–99.
        /// </summary>
        public sealed class Configuration
        {
            public Configuration(string url, string track, Version version, int rolloutId)
            {
                this.Url = url;
                this.Track = track;
                this.Version = version;
                this.RolloutId = rolloutId;
            }

            public string Url { get; }
            public string Track { get; }
            public Version Version { get; }
            public int RolloutId { get; }
        }

        /// <summary>
        /// Returns null when the track is disabled, the manifest can't be fetched or parsed,
        /// nothing newer applies, or any step throws. downloadFailed is true only when
        /// DownloadUpdateManifest reported a failed fetch.
        /// </summary>
        public static UpdatePackage GetUpdatePackage(Configuration config, out bool downloadFailed)
        {
            Logger.Info($"Get latest update package - url: {config.Url}, track: {config.Track}, version: {config.Version}, rollout id: {config.RolloutId}");

            downloadFailed = false;

            var metricsData = new Dictionary<string, string>
            {
                { "url", config.Url },
                { "track", config.Track },
            };

            // The track name "disabled", in any case, switches updates off before any network call
            // and leaves downloadFailed false.
            if (string.Equals(config.Track, "disabled", StringComparison.OrdinalIgnoreCase))
            {
                Logger.Info("Disabled track set - not checking for updates");
                Metrics.Record("UpdateTrackDisabled", metricsData);
                return null;
            }

            try
            {
                // A failed download yields an empty string, which ParseUpdateManifest turns into
                // null, so the method returns null with downloadFailed still true.
                var manifestJson = DownloadUpdateManifest(config.Url, out downloadFailed, metricsData);
                var manifest = ParseUpdateManifest(manifestJson, metricsData);
                if (manifest == null)
                {
                    return null;
                }

                // Critical means the installed version is below the manifest's minimum. Any
                // Version compares greater than null, so a missing or unparseable win_min version
                // makes this false.
                var isCritical = config.Version < manifest.WinMin.Version;

                Logger.Info($"Checking for current track - track: {config.Track}");

                UpdateTrackJson selectedTrack = null;
                // Track names match case-insensitively, and the first matching key wins.
                foreach (var t in manifest.WinTracks)
                {
                    if (string.Equals(config.Track, t.Key, StringComparison.OrdinalIgnoreCase))
                    {
                        Logger.Info($"Track found in update manifest - track: {t.Key}");
                        selectedTrack = t.Value;
                        break;
                    }
                }

                // An unknown track falls back to win_min, so the client is still offered the
                // minimum release.
                if (selectedTrack == null)
                {
                    Logger.Warning($"Unable to find the currently selected track - track: {config.Track}");
                    Logger.Info("Defaulting to minimum track");

                    Metrics.Record("UpdateManifestInvalidTrack", metricsData);
                    selectedTrack = manifest.WinMin;
                }

                Logger.Info($"Current version is {config.Version}");
                Logger.Info($"Critical version is {manifest.WinMin.Version}");

                Logger.Info($"Selected track - version: {selectedTrack.Version}");
                Logger.Info($"               - download-url: {selectedTrack.DownloadUrl}");
                Logger.Info($"               - rollout-range: {selectedTrack.RolloutRange}");
                Logger.Info($"               - rollout-version: {selectedTrack.RolloutVersion}");
                Logger.Info($"               - rollout-url: {selectedTrack.RolloutUrl}");

                UpdatePackage updatePackage = null;

                // A rollout package is chosen only when the track has a rollout version, range and
                // URL, the installed version is older than the rollout version, and the rollout id
                // falls inside the range.
                if (selectedTrack.HasRollout)
                {
                    Logger.Info($"Rollout found - version: {selectedTrack.RolloutVersion}, url: {selectedTrack.RolloutUrl}, range: {selectedTrack.RolloutRange}, rollout id: {config.RolloutId}");

                    if (config.Version < selectedTrack.RolloutVersion)
                    {
                        if (selectedTrack.InRolloutRange(config.RolloutId))
                        {
                            updatePackage = new UpdatePackage
                            {
                                Version = selectedTrack.RolloutVersion,
                                Url = selectedTrack.RolloutUrl,
                                IsCritical = isCritical
                            };
                            Logger.Info($"Rollout update found - version: {updatePackage.Version}");
                        }
                        else
                        {
                            Logger.Info("User is not in the rollout range");
                        }
                    }
                    else
                    {
                        Logger.Info("Selected rollout track is not a newer version");
                    }
                }

                // Without a usable rollout, the track's regular version is offered if it is newer
                // than the installed one.
                if (updatePackage == null)
                {
                    if (config.Version < selectedTrack.Version)
                    {
                        updatePackage = new UpdatePackage
                        {
                            Version = selectedTrack.Version,
                            Url = selectedTrack.DownloadUrl,
                            IsCritical = isCritical
                        };
                        Logger.Info($"Update found - version: {updatePackage.Version}");
                    }
                    else
                    {
                        Logger.Info("Selected track is not a newer version");
                    }
                }

                // This step keeps clients at or above win_min. With installed 1.2, win_min 1.5 and
                // track 1.4, a 1.4 package is found above; it is below 1.5, so it is replaced by
                // the 1.5 package marked critical. With track 1.0 nothing is found above, and
                // isCritical alone produces the 1.5 package.
                if (updatePackage == null)
                {
                    if (isCritical)
                    {
                        updatePackage = new UpdatePackage
                        {
                            Version = manifest.WinMin.Version,
                            Url = manifest.WinMin.DownloadUrl,
                            IsCritical = true
                        };
                        Logger.Info($"Critical update found - version: {updatePackage.Version}");
                    }
                }
                else if (updatePackage.Version < manifest.WinMin.Version)
                {
                    updatePackage = new UpdatePackage
                    {
                        Version = manifest.WinMin.Version,
                        Url = manifest.WinMin.DownloadUrl,
                        IsCritical = true
                    };
                    Logger.Info($"Update upgraded to critical - version: {updatePackage.Version}");
                }

                return updatePackage;
            }
            catch (Exception ex)
            {
                Logger.LogException(Logger.LogLevel.Error, ex, "GetUpdatePackage failed");
                Metrics.Record("UpdateManifestProcessingFailed", metricsData);
            }

            return null;
        }

        /// <summary>
        /// Starts pessimistic: downloadFailed is cleared only when a non-empty body arrives. An
        /// empty URL, an empty body and an exception each record their own metric, and each returns
        /// an empty string, never null.
        /// </summary>
        public static string DownloadUpdateManifest(string url, out bool downloadFailed, Dictionary<string, string> metrics)
        {
            Logger.Info($"Download update manifest - url: {url}");

            downloadFailed = true;
            if (string.IsNullOrEmpty(url))
            {
                Logger.Error("Cannot download empty update manifest url");
                Metrics.Record("UpdateManifestUrlEmpty", metrics);
                return string.Empty;
            }

            try
            {
                // The client is disposed when the request finishes, whether it succeeded or threw.
                using (var client = new ProxyAwareWebClient())
                {
                    Logger.Info("Downloading update manifest");
                    var data = client.DownloadString(url);
                    if (string.IsNullOrEmpty(data))
                    {
                        Logger.Error("Update manifest response was empty");
                        Metrics.Record("UpdateManifestEmpty", metrics);
                    }
                    else
                    {
                        Logger.Info($"Downloaded update manifest - json: {data}");
                        downloadFailed = false;
                        return data;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(Logger.LogLevel.Error, ex, "Failed to download update manifest");
                Metrics.AddException(metrics, ex);
                Metrics.Record("UpdateManifestDownloadFailed", metrics);
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns null for empty input, for JSON that doesn't deserialize to UpdateJson, or for a
        /// manifest lacking win_min or a non-empty win map. Only the deserialization and
        /// missing-section cases record a metric.
        /// </summary>
        public static UpdateJson ParseUpdateManifest(string manifest, Dictionary<string, string> metrics)
        {
            Logger.Info("Parse update manifest");

            if (string.IsNullOrEmpty(manifest))
            {
                Logger.Error("Failed to parse empty update manifest");
                return null;
            }

            try
            {
                // Simple dictionary format reads the property names of the "win" object as
                // dictionary keys, so each track name becomes a key of WinTracks.
                var settings = new DataContractJsonSerializerSettings() { UseSimpleDictionaryFormat = true };

                var jsonSerializer = new DataContractJsonSerializer(typeof(UpdateJson), settings);
                // The serializer reads from a stream, so the text is first encoded as UTF-8 bytes.
                using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(manifest)))
                {
                    Logger.Info($"Parsing update manifest");
                    if (!(jsonSerializer.ReadObject(ms) is UpdateJson update) || update.WinMin == null ||
                        update.WinTracks == null || update.WinTracks.Count == 0)
                    {
                        Logger.Error("Unable to find Windows tracks in the update manifest");
                        Metrics.Record("UpdateManifestInvalid", metrics);
                    }
                    else
                    {
                        Logger.Info("Successfully parsed the update manifest");
                        return update;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(Logger.LogLevel.Error, ex, "Failed to parse the update manifest");
                Metrics.AddException(metrics, ex);
                Metrics.Record("UpdateManifestParseFailed", metrics);
            }

            return null;
        }
    }

    public class UpdatePackage
    {
        static readonly Version Default = new Version(0, 0, 0, 0);

        public bool IsCritical { get; set; }
        public bool IsValid => this.Version != Default;

        /// <summary>
        /// Builds a new dictionary on every read; "status" carries IsCritical as "True" or "False",
        /// as produced by bool.ToString.
        /// </summary>
        public Dictionary<string, string> MetricsData => new Dictionary<string, string>
        {
            { "url", this.Url },
            { "client_ver", this.Version.ToString() },
            { "status", IsCritical.ToString() }
        };

        public string Url { get; set; } = string.Empty;
        public Version Version { get; set; } = Default;
    }

    [DataContract]
    public sealed class UpdateJson
    {
        [DataMember(Name = "win_min")]
        public UpdateTrackJson WinMin { get; set; }

        [DataMember(Name = "win")]
        public Dictionary<string, UpdateTrackJson> WinTracks { get; set; }
    }

    [DataContract]
    public sealed class UpdateTrackJson
    {
        /// <summary>
        /// Matches exactly two digits, a hyphen, then two digits, such as 20-40.
        /// </summary>
        static readonly Regex RolloutRegex = new Regex("^(\\d{2})-(\\d{2})$", RegexOptions.CultureInvariant | RegexOptions.Compiled);

        /// <summary>
        /// The version strings stay private and are parsed on every read of Version or
        /// RolloutVersion. StringToVersion returns null for missing or unparseable text rather than
        /// throwing.
        /// </summary>
        [DataMember(Name = "version")]
        string VersionString { get; set; }
        static Version StringToVersion(string version)
        {
            if (string.IsNullOrEmpty(version))
            {
                return null;
            }

            if (Version.TryParse(version, out var parsedVersion))
            {
                return parsedVersion;
            }

            return null;
        }

        public Version Version => StringToVersion(this.VersionString);

        [DataMember(Name = "download-url")]
        public string DownloadUrl { get; private set; }

        [DataMember(Name = "rollout-version")]
        string RolloutVersionString { get; set; }

        public Version RolloutVersion => StringToVersion(this.RolloutVersionString);

        [DataMember(Name = "rollout-range")]
        public string RolloutRange { get; private set; }

        [DataMember(Name = "rollout-url")]
        public string RolloutUrl { get; private set; }

        /// <summary>
        /// A rollout counts only when the rollout version parses and both the range and the URL are
        /// non-empty.
        /// </summary>
        public bool HasRollout => this.RolloutVersion != null && !string.IsNullOrEmpty(this.RolloutRange) && !string.IsNullOrEmpty(this.RolloutUrl);

        /// <summary>
        /// Ids outside 0–99 are rejected. Range "20-40" includes both ends, so 30 is in and 41 is
        /// out. When start is above end the range wraps: "90-10" covers 90–99 and 0–10. Equal
        /// bounds are rejected.
        /// </summary>
        public static bool InRolloutRange(string range, int id)
        {
            if (id < 0 || id > 99)
            {
                return false;
            }

            // A null range makes Match throw, and a range that doesn't fit the pattern makes the
            // number conversion throw; the empty catch turns both into false.
            try
            {
                var match = RolloutRegex.Match(range);
                var start = Convert.ToInt32(match.Groups[1].Value);
                var end = Convert.ToInt32(match.Groups[2].Value);

                if (start < 0 || start > 99 || end < 0 || end > 99 || start == end)
                {
                    return false;
                }

                if (end > start)
                {
                    return id >= start && id <= end;
                }

                return id >= start || id <= end;
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Instance form used by GetUpdatePackage; it checks the id against this track's
        /// rollout-range.
        /// </summary>
        public bool InRolloutRange(int id)
        {
            return InRolloutRange(this.RolloutRange, id);
        }
    }
}
