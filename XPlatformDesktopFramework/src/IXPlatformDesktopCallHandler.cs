/*
 * Contract the controller calls for page messages, with or without a reply.
 */
namespace XPlatformDesktopFramework
{
    public interface IXPlatformDesktopCallHandler
    {
        void HandleFunctionCall(string functionName, string args);
        string HandleFunctionCallWithResponse(string functionName, string args);
    }
}
