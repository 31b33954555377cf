/*
 * Checks, without a WebView2 host, how page messages become calls, how the "log" call's arguments
 * are validated and reach the shared logger, and how the custom scheme handler builds its startup
 * address and limits navigation. The logging test swaps the static Logger.Override and restores it
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using Microsoft.Extensions.FileProviders;
using Shared;
using Shared.UI.XPlatformDesktop;
using XPlatformDesktopFramework;
using Xunit;

namespace Tests
{
    /// <summary>XPlatformDesktopFramework's WebView2-free rules: page messages, the "log" call, the scheme's origin and the embedded page.</summary>
    public class XPlatformDesktopTests
    {
        [Fact]
        public void PageMessageGivesFunctionArgsAndReplyId()
        {
            // The args object is kept as its raw JSON text rather than as parsed values.
            DesktopIpcCall call = DesktopIpcCall.Parse("{\"functionName\":\"log\",\"args\":{\"severity\":\"info\"},\"id\":\"7\"}", "test");
            Assert.Equal("log", call.FunctionName);
            Assert.Equal("{\"severity\":\"info\"}", call.Args);
            Assert.Equal("7", call.MessageId);
        }

        [Fact]
        public void ArgsThatAreNoObjectAndNumericIdsAreDropped()
        {
            // The call still parses because it has a function name, but an array for args becomes
            // null and only a string id is kept as a reply id.
            DesktopIpcCall call = DesktopIpcCall.Parse("{\"functionName\":\"getAuthToken\",\"args\":[1],\"id\":7}", "test");
            Assert.Equal("getAuthToken", call.FunctionName);
            Assert.Null(call.Args);
            Assert.Null(call.MessageId);
        }

        [Fact]
        public void MessagesWithoutFunctionNameOrNotAnObjectAreRejected()
        {
            // Each of these gives null instead of throwing: a whitespace-only name counts as
            // missing, and a top-level array is not accepted.
            Assert.Null(DesktopIpcCall.Parse("{\"functionName\":\" \",\"id\":\"1\"}", "test"));
            Assert.Null(DesktopIpcCall.Parse("{\"args\":{},\"id\":\"1\"}", "test"));
            Assert.Null(DesktopIpcCall.Parse("[\"log\"]", "test"));
        }

        [Fact]
        public void LogArgsNeedSeverityAndMessage()
        {
            // Both fields are required, so leaving either one out fails deserialization with the
            // shared options.
            Assert.Throws<JsonException>(() => JsonSerializer.Deserialize<XPlatformDesktopIpcLogArgs>("{\"severity\":\"info\"}", JsonSerializerSettings.Options));
            Assert.Throws<JsonException>(() => JsonSerializer.Deserialize<XPlatformDesktopIpcLogArgs>("{\"message\":\"up\"}", JsonSerializerSettings.Options));
        }

        [Fact]
        public void PageLogReachesTheSharedLoggerAtItsSeverityWithTheTag()
        {
            var lines = new List<string>();
            Action<string> previous = Logger.Override;
            // Override is static, so the previous value is saved here and put back in finally,
            // keeping other tests unaffected.
            Logger.Override = line => lines.Add(line);
            try
            {
                XPlatformDesktopLogger.Init(new XPlatformDesktopLoggerBridge());
                var args = JsonSerializer.Deserialize<XPlatformDesktopIpcLogArgs>("{\"severity\":\"WARN\",\"message\":\"disk low\"}", JsonSerializerSettings.Options);
                XPlatformDesktopLogger.LogBySeverity(args.Severity, args.Message, "AxCenter");
                // An unrecognised severity such as "verbose" is expected to be logged at Info.
                XPlatformDesktopLogger.LogBySeverity("verbose", "other", "AxCenter");
            }
            finally
            {
                Logger.Override = previous;
            }
            // The uppercase "WARN" maps to Warning, and the middle of the line between level and
            // tag is not checked.
            Assert.Contains(lines, l => l.StartsWith("[Warning]") && l.EndsWith("] [AxCenter] disk low"));
            Assert.Contains(lines, l => l.StartsWith("[Info]") && l.EndsWith("] [AxCenter] other"));
        }

        [Fact]
        public void PageStartsAtTheSchemeOriginWithItsQueryAndStaysThere()
        {
            // The page is read from resources embedded in the assembly that holds the bridge,
            // under that base name.
            IFileProvider page = new EmbeddedFileProvider(typeof(XPlatformDesktopLoggerBridge).Assembly, "GalvaRia.UI.AxCenter");
            Assert.True(page.GetFileInfo("StaticContent/index.html").Exists);

            var handler = new SylaRioXPlatSchemeHandler("StaticContent/index.html", page, "contextQuery=abc");
            // The "StaticContent/" folder is dropped from the address and the query is appended
            // after the file name.
            Assert.Equal("sylarioxplat://localhost/index.html?contextQuery=abc", handler.StartupUri.ToString());
            // Any path on the scheme's localhost origin is allowed, while another scheme or
            // another host is refused.
            Assert.True(handler.IsAllowedNavigation(new Uri("sylarioxplat://localhost/other/page.html")));
            Assert.False(handler.IsAllowedNavigation(new Uri("https://localhost/")));
            Assert.False(handler.IsAllowedNavigation(new Uri("sylarioxplat://elsewhere/")));
        }
    }
}
