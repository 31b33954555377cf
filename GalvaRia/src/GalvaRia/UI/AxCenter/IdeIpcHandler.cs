/*
 * Answers calls that web content makes over the XPlatformDesktop bridge. A one-way "log" call is
 * forwarded to the logger under this handler's tag. Two request calls return JSON: an auth token
 * with its lifetime, or the base host domain from the web app configuration. The response classes
 * validate their input in their constructors and throw InvalidOperationException when data is
 * missing, so a request either returns a complete object or throws, as does any unknown function
 * name.
 */
using System;
using System.Text.Json;
using GalvaRia.Model;
using Shared;
using Shared.UI.XPlatformDesktop;
using XPlatformDesktopFramework;

namespace GalvaRia.UI.AxCenter
{
    internal class GetAuthTokenResponse
    {
        public string Token { get; }

        public int ValidForSec { get; }

        public GetAuthTokenResponse(BelleLin.AuthTokenInfo authTokenInfo)
        {
            // Both isset flags must be true and the token non-empty; a token that is set but empty
            // is rejected as well.
            if (authTokenInfo is null || !authTokenInfo.__isset.token || !authTokenInfo.__isset.validForSec || string.IsNullOrEmpty(authTokenInfo.Token))
            {
                throw new InvalidOperationException("No token available");
            }
            Token = authTokenInfo.Token;
            ValidForSec = authTokenInfo.ValidForSec;
        }
    }

    internal class GetBaseHostDomainResponse
    {
        public string BaseHostDomain { get; }

        public GetBaseHostDomainResponse(string baseHostDomain)
        {
            if (string.IsNullOrWhiteSpace(baseHostDomain))
            {
                throw new InvalidOperationException("getBaseHostDomain requires a non-empty web app URL");
            }
            BaseHostDomain = baseHostDomain;
        }
    }

    internal sealed class DesktopAICenterIPCHandler : IXPlatformDesktopCallHandler
    {
        /// <summary>
        /// Attached to every log line forwarded from the "log" call; the constructor rejects null,
        /// empty or whitespace tags.
        /// </summary>
        private readonly string logTag;

        public DesktopAICenterIPCHandler(string logTag)
        {
            if (string.IsNullOrWhiteSpace(logTag))
            {
                throw new ArgumentException("Log tag must not be empty.", nameof(logTag));
            }
            this.logTag = logTag;
        }

        public void HandleFunctionCall(string functionName, string args)
        {
            if (functionName == "log")
            {
                // HandleFunctionCall does not support responses.
                // Fortunately the "log" functionName does not require a response.
                XPlatformDesktopIpcLogArgs logArgs = JsonSerializer.Deserialize<XPlatformDesktopIpcLogArgs>(args, JsonSerializerSettings.Options);
                XPlatformDesktopLogger.LogBySeverity(logArgs.Severity, logArgs.Message, logTag);
            }
            else
            {
                throw new InvalidOperationException("Unknown function called: " + functionName);
            }
        }

        public string HandleFunctionCallWithResponse(string functionName, string args)
        {
            switch (functionName)
            {
                case "getAuthToken":
                    return JsonSerializer.Serialize(new GetAuthTokenResponse(IPC.GetAuthToken()), JsonSerializerSettings.Options);
                case "getBaseHostDomain":
                    // A null, empty or whitespace-only configured URL makes the response
                    // constructor throw instead of returning an empty domain.
                    return JsonSerializer.Serialize(new GetBaseHostDomainResponse(Source.WebAppConfig.MilarenWebappUrl), JsonSerializerSettings.Options);
                default:
                    throw new InvalidOperationException("Unknown function called: " + functionName);
            }
        }
    }
}
