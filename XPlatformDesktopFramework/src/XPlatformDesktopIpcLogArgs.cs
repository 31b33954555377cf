namespace XPlatformDesktopFramework
{
    /// <summary>
    /// Args of the page's "log" call. Read with JsonSerializerSettings.Options, whose
    /// RespectRequiredConstructorParameters makes a call without severity or message fail.
    /// </summary>
    public sealed class XPlatformDesktopIpcLogArgs
    {
        public XPlatformDesktopIpcLogArgs(string severity, string message)
        {
            Severity = severity;
            Message = message;
        }

        public string Severity { get; }
        public string Message { get; }
    }
}
