/*
 * Exposes the product version as text and as a parsed Version.
 */
using System;
namespace Shared
{
    internal sealed class VersionInfo
    {
        internal const string VersionStr = "2.55.145.0";

        internal static readonly Version Version = new Version("2.55.145.0");
    }
}
