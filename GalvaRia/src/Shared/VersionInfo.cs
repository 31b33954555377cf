using System;

namespace Shared
{
  internal sealed class VersionInfo
  {
    public VersionInfo() {}
    internal const string VersionStr = "2.55.145.0";

    /// <summary>
    /// Parsed once from VersionStr; both must stay a valid four-part version.
    /// </summary>
    internal static readonly Version Version = new Version(VersionStr);
  }

  internal sealed class CopyrightInfo
  {
    public CopyrightInfo() {}
    internal const string CopyrightStr = "Copyright © 2016-2026 Example Corp. and/or its affiliates. All rights reserved.";
    internal const string CopyrightYear = "2026";
  }
}
