using System;

namespace Shared
{
    internal sealed class VersionInfo
    {
        /// <summary>
        /// Parsed from VersionStr at type initialization; a malformed string would make the first
        /// access to VersionInfo throw.
        /// </summary>
        internal readonly static System.Version Version = new System.Version(VersionInfo.VersionStr);
        internal const string VersionStr = "2.55.145.0";
    }

    internal sealed class CopyrightInfo
    {
        internal const string CopyrightStr = "Copyright © 2016-2026 Northwind Labs and/or its affiliates. All rights reserved.";
        internal const string CopyrightYear = "2026";
    }
}
