using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Shared;
using Shared.UI;
using Xunit;

namespace Tests
{
    /// <summary>The WPF-free rules of the Utilities library that the UI and the service rest on.</summary>
    public class UtilitiesTests
    {
        [Fact]
        public void FoldersAndLogCountKeepTheirDefaultsUnderTheProcessesOwnUnknownArguments()
        {
            // The test host's own command line holds options that Utilities does not know.
            var baseFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Milaren", "Milaren");
            Assert.Equal(Path.Combine(baseFolder, "data"), global::Utilities.Utilities.GetDataFolder());
            Assert.Equal(Path.Combine(baseFolder, "logs"), global::Utilities.Utilities.GetLogsFolder());
            // Unknown options leave the limit at its default.
            Assert.Equal(20, global::Utilities.Utilities.MaxLogFiles());
            Assert.False(global::Utilities.Utilities.UpdateFailed());
            Assert.Null(global::Utilities.Utilities.GetXPlatformDebugModeAddress());
        }

        [Fact]
        public void PromptParserReadsBoldTextLinksAndBreaksAndRefusesInvalidXml()
        {
            // The markup flattens into six nodes in document order: the paragraph as a Body
            // carrying its centering, then a Text for each run, the link, a Break for br, and the
            // final Text.
            var nodes = PromptParser.Parse("<p text-align=\"center\">Hi <b>you <a href=\"https://x.example/\" title=\"tip\">link</a></b><br/>end</p>");

            Assert.True(((PromptParser.Body)nodes[0]).Centered);
            var hi = (PromptParser.Text)nodes[1];
            Assert.Equal("Hi ", hi.Body);
            // Bold applies only to text inside b.
            Assert.False(hi.Bold);
            var you = (PromptParser.Text)nodes[2];
            Assert.Equal("you ", you.Body);
            Assert.True(you.Bold);
            var link = (PromptParser.Link)nodes[3];
            Assert.Equal(("https://x.example/", "tip", "link"), (link.Url, link.Title, link.Body));
            Assert.IsType<PromptParser.Break>(nodes[4]);
            Assert.Equal("end", ((PromptParser.Text)nodes[5]).Body);
            Assert.Equal(6, nodes.Count);

            string logged = null;
            // The unclosed p makes Parse return null and report through the callback; without a
            // callback, the message would not reach the test.
            Assert.Null(PromptParser.Parse("<p>unclosed", s => logged = s));
            Assert.Contains("Invalid XML", logged);
        }

        [Fact]
        public void SafeFormatPadsMissingArguments()
        {
            // The missing second argument is filled with an empty string, and the extra third
            // argument in the next case is ignored.
            Assert.Equal("x of ", StringUtils.SafeFormat("{0} of {1}", "x"));
            Assert.Equal("a b", StringUtils.SafeFormat("{0} {1}", "a", "b", "unused"));
        }

        [Fact]
        public void ObfuscateUriMasksOnlyTheListedQueryValues()
        {
            var uri = new Uri("https://login.example/cb?code=abcdef12&state=s1&keep=value");

            // "absent" is not in the query and changes nothing. The eight-character code keeps its
            // last four characters, so "abcdef12" becomes "****ef12", while the listed
            // two-character state value "s1" comes back unchanged.
            var masked = new Uri(Logger.ObfuscateUri(uri, new[] { "code", "state", "absent" }));

            var query = System.Web.HttpUtility.ParseQueryString(masked.Query);
            Assert.Equal("****ef12", query["code"]);
            Assert.Equal("s1", query["state"]);
            Assert.Equal("value", query["keep"]);
            // A null Uri gives an empty string instead of throwing.
            Assert.Equal(string.Empty, Logger.ObfuscateUri(null, new[] { "code" }));
        }

        [Fact]
        public void LanguageCodesOfInstalledResourcesLeaveOutTheSubstitutedOnes()
        {
            var all = L10N.GetLanguageCodes(installedOnly: false);
            var installed = L10N.GetLanguageCodes(installedOnly: true);

            // Except keeps the order of the full list, so these five codes must appear in exactly
            // this order.
            Assert.Equal(new[] { "en-US", "en-AU", "en-CA", "fr-CA", "es-419" }, all.Except(installed));
            Assert.Contains("en-GB", installed);
            // Each code round-trips through GetLanguage and back to the same code.
            Assert.All(all, code => Assert.Equal(code, L10N.GetLanguageCode(L10N.GetLanguage(code))));
        }

        [Fact]
        public void GlobalEventSetWakesItsListener()
        {
            // A GUID in the name keeps this event apart from any other event.
            var name = "UtilitiesTests" + Guid.NewGuid().ToString("N");
            using (var signalled = new ManualResetEventSlim())
            using (GlobalEvent.Listen(name, (state, timedOut) => signalled.Set()))
            {
                GlobalEvent.Set(name);
                // The listener callback runs on another thread, so the test waits up to ten
                // seconds; disposing the Listen result ends listening.
                Assert.True(signalled.Wait(TimeSpan.FromSeconds(10)));
            }
        }
    }

    /// <summary>L10N's start-up locale from the per-user override, on Mono's registry.</summary>
    [Collection(MonoRegistry.Name)]
    public class UtilitiesL10NTests
    {
        /// <summary>
        /// en-AU is replaced by en-GB, de-DE is kept as is, and xx-XX falls back to the thread's
        /// culture, which becomes fr-FR.
        /// </summary>
        [Theory]
        [InlineData("en-AU", "en-GB")]
        [InlineData("de-DE", "de-DE")]
        [InlineData("xx-XX", "fr-FR")]
        public void UpdateLocaleAppliesTheSupportedOverrideAfterSubstitution(string languageOverride, string expected)
        {
            var thread = Thread.CurrentThread;
            // Both cultures are saved because UpdateLocale changes the thread; the finally block
            // puts them back for tests that run later on this thread.
            var (culture, uiCulture) = (thread.CurrentCulture, thread.CurrentUICulture);
            using (new RegistryUtils.Scope(@"SOFTWARE\Milaren\UtilitiesL10NTests"))
            {
                try
                {
                    // An unsupported override keeps the thread's own culture, fr-CA here, which is
                    // then substituted.
                    thread.CurrentUICulture = new CultureInfo("fr-CA");
                    RegistryUtils.SetCurrentUserString(L10N.LanguageCodeOverrideValueName, languageOverride);

                    L10N.UpdateLocale();

                    Assert.Equal(expected, thread.CurrentUICulture.Name);
                    // The code L10N reports must match the culture it applied.
                    Assert.Equal(expected, L10N.CurrentLanguageCode);
                }
                finally
                {
                    // The override is removed, so other theory cases and tests start without one.
                    RegistryUtils.DeleteCurrentUserValue(L10N.LanguageCodeOverrideValueName);
                    (thread.CurrentCulture, thread.CurrentUICulture) = (culture, uiCulture);
                }
            }
        }
    }
}
