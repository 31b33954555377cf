/*
 * Carries the server-controlled feature flags as an immutable snapshot copied from the engine's
 * BelleLin.EngineFeatures, and exposes one process-wide current instance through the static
 * Features property. Setting Features logs the new snapshot. ToString builds that log text by
 * reflecting over every public instance property, so a flag added as a property appears in the log
 * with no further change. Until Features is set, it is null.
 */
using System;
using System.Linq;
using System.Reflection;
using BelleLin;
using Shared;

namespace GalvaRia.Model
{
    /// <summary>
    /// This class represents the features that can be enabled/disabled remotely on the server side without the clients
    /// sending any data
    /// The class is immutable
    /// </summary>
    public sealed class EngineFeatures
    {
        /// <summary>
        /// Backing store for the current snapshot; it stays null until the Features setter runs.
        /// </summary>
        private static EngineFeatures features;
        /// <summary>
        /// Defaults to true only for the parameterless constructor; every other flag then stays
        /// false and MilarenRootPath null.
        /// </summary>
        public bool HideUnhidePreferencesFilterEnabled { get; } = true;

        public EngineFeatures()
        {
        }

        /// <summary>
        /// Copies each flag from the engine object one by one; a new engine-side flag is not picked
        /// up unless a line is added here.
        /// </summary>
        public EngineFeatures(BelleLin.EngineFeatures item)
        {
            CoAuthEnabled = item.CoAuthEnabled;
            CoAuthOnboardingEnabled = item.CoAuthOnboardingEnabled;
            CoAuthOnboardingWithDeepLinkEnabled = item.CoAuthOnboardingWithDeepLinkEnabled;
            MFOEnabled = item.MfoEnabled;
            // Both separator kinds are trimmed, so "C:\Milaren\" becomes "C:\Milaren". item and its
            // MilarenRootPath must not be null.
            MilarenRootPath = item.MilarenRootPath.TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar);
            CFEnabled = item.CfEnabled;
            SendToSignEnabled = item.SendToSignEnabled;
            ImproveUploadFailureExperienceEnabled = item.ImproveUploadFailureExperienceEnabled;
            HideUnhideEnabled = item.HideUnhideEnabled;
            HideUnhidePreferencesFilterEnabled = item.HideUnhidePreferencesFilterEnabled;
            LaunchAxInWebEnabled = item.LaunchAxInWebEnabled;
            LaunchSummarizeInWebEnabled = item.LaunchSummarizeInWebEnabled;
            UsmEnabled = item.UsmEnabled;
            AiCenterIsUnsupported = item.AiCenterIsUnsupported;
            AiCenterSoonBeUnsupported = item.AiCenterSoonBeUnsupported;
            DesktopAXCenterEnabled = item.DesktopAXCenterEnabled;
            MacKnownFolderRedirectionEnabled = item.MacKnownFolderRedirectionEnabled;
        }

        public static EngineFeatures Features
        {
            get => features;
            // Replacing the snapshot raises no change notification; readers see the new value on
            // their next read of Features.
            set
            {
                features = value;
                // If value is null, the interpolation yields an empty string and the log reads
                // "Engine features set: ".
                Logger.Info($"Engine features set: {features}");
            }
        }

        public bool CoAuthEnabled { get; }
        public bool SendToSignEnabled { get; }
        public bool HideUnhideEnabled { get; }
        public bool CoAuthOnboardingEnabled { get; }
        public bool CoAuthOnboardingWithDeepLinkEnabled { get; }
        public bool MFOEnabled { get; }
        public bool CFEnabled { get; }
        public string MilarenRootPath { get; }
        public bool ImproveUploadFailureExperienceEnabled { get; }
        public bool LaunchAxInWebEnabled { get; }
        public bool LaunchSummarizeInWebEnabled { get; }
        public bool UsmEnabled { get; }
        public bool AiCenterIsUnsupported { get; }
        public bool AiCenterSoonBeUnsupported { get; }
        public bool DesktopAXCenterEnabled { get; }
        public bool MacKnownFolderRedirectionEnabled { get; }

        public override string ToString()
        {
            // Only public instance properties are listed, so the static Features property and the
            // private field are left out; reflection does not promise any fixed order.
            var properties = GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
            // The output looks like "EngineFeatures: {CoAuthEnabled: True, MFOEnabled: False,
            // ...}"; a null MilarenRootPath prints as empty text.
            return "EngineFeatures: {" + string.Join(", ", properties.Select(prop => $"{prop.Name}: {prop.GetValue(this)}")) + "}";
        }
    }
}
