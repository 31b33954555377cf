/*
 * Holds the build version as both a parsed Version and string.
 */
namespace Shared
{
    using System;

    internal sealed class VersionInfo
    {
        internal static readonly Version Version = new Version("2.55.145.0");
        /// <summary>
        /// Separate literal from Version above; keep both identical.
        /// </summary>
        internal const string VersionStr = "2.55.145.0";
    }
}
