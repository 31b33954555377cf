using System;

namespace Shared
{
    sealed class VersionInfo
    {
        /// <summary>
        /// VersionStr is a constant, so it is already set even though it is declared below this
        /// line.
        /// </summary>
        internal static readonly Version Version = new Version(VersionStr);
        internal const string VersionStr = "2.55.145.0";
    }
    sealed class CopyrightInfo
    {
        internal const string CopyrightStr = "Copyright © 2016-2026 Milaren, Inc. and/or its affiliates. All rights reserved.";
        internal const string CopyrightYear = "2026";
    }
}
