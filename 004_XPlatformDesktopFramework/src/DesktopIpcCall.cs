using System.Text.Json;

namespace XPlatformDesktopFramework
{
    /// <summary>
    /// Args is the raw JSON of an object or null; MessageId is null when the page wants no reply.
    /// </summary>
    internal class DesktopIpcCall
    {
        public DesktopIpcCall(string functionName, string args, string messageId)
        {
            FunctionName = functionName;
            Args = args;
            MessageId = messageId;
        }

        public string FunctionName { get; }
        public string Args { get; }
        public string MessageId { get; }
    }
}
