namespace Shared
{
    internal sealed class CopyrightInfo
    {
        internal const string CopyrightStr = "Copyright © 2016-2026 Northwind Labs and/or its affiliates. All rights reserved.";

        internal const string CopyrightYear = "2026";
    }
}
