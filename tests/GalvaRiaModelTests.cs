/*
 * Checks the conversions between the engine's BelleLin types and GalvaRia's own types, the
 * callback table that matches engine replies to request ids, and the Cooldown rate limiter. The
 * conversion tests walk every enum value and every bool property by reflection, so a value or flag
 * added on the engine side fails here until it is mapped, renamed or listed as refused. The table
 * and cooldown tests depend on real time: they use 2000 ms windows with Thread.Sleep, and they
 * wait up to 5000 ms for a timeout callback. Each test builds and disposes its own table or
 * cooldown, so no state is shared between tests.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using GalvaRia;
using GalvaRia.Model;
using Xunit;

namespace Tests
{
    /// <summary>The WPF-free rules under GalvaRia's bridge to the engine: the Model's conversions, the request tables and the cooldown.</summary>
    public class GalvaRiaModelTests
    {
        /// <summary>
        /// Every engine value converts to the app value of the same name (renamed ones as given), no
        /// two to the same one, and the values the UI has no use for are refused.
        /// </summary>
        private static void AssertConvertsByName<TEngine, TApp>(Func<TEngine, TApp> convert, IDictionary<TEngine, string> renamed, params TEngine[] refused)
        {
            // Every accepted result is kept so that the final Distinct check catches two engine
            // values that map to one app value.
            var converted = new List<TApp>();
            foreach (TEngine value in Enum.GetValues(typeof(TEngine)))
            {
                if (refused.Contains(value))
                {
                    Assert.Throws<InvalidEnumArgumentException>(() => convert(value));
                    continue;
                }
                TApp app = convert(value);
                converted.Add(app);
                // The expected name is the renamed entry when there is one; otherwise it is the
                // engine name with leading 'k' characters stripped, so an engine value named
                // kOnline must give an app value named Online.
                string name = renamed != null && renamed.TryGetValue(value, out var newName) ? newName : value.ToString().TrimStart('k');
                Assert.Equal(name, app.ToString());
            }
            // Distinct uses the default equality of TApp, so a duplicate mapping makes the
            // distinct count smaller than the number of converted values.
            Assert.Equal(converted.Count, converted.Distinct().Count());
        }

        [Fact]
        public void EngineValuesConvertByNameNotByNumber()
        {
            // Two keys are plain numeric casts, and their expected app names come only from this
            // dictionary; the trailing values must throw InvalidEnumArgumentException instead of
            // converting.
            AssertConvertsByName<BelleLin.NotificationType, NotificationType>(Enums.Convert,
                new Dictionary<BelleLin.NotificationType, string>
                {
                    { (BelleLin.NotificationType)9, nameof(NotificationType.CreateGartarixFailed) },
                    { (BelleLin.NotificationType)10, nameof(NotificationType.CreateGarvolorFailed) },
                    { BelleLin.NotificationType.SendToMilarenSignInitiated, nameof(NotificationType.SendToEvroRixInitiated) },
                    { BelleLin.NotificationType.AskMilarenAiProblemItems, nameof(NotificationType.AskZalroTiaProblemItems) },
                },
                BelleLin.NotificationType.MacPackageUploadProblemItems, BelleLin.NotificationType.LegacyFusePackageUploadProblemItems,
                BelleLin.NotificationType.MacUpdateSuccess, BelleLin.NotificationType.MacUpdateSuccessAndShowFtux,
                BelleLin.NotificationType.FpeSilentUpdatePending);
            AssertConvertsByName<BelleLin.ShellReturnCode, ShellReturnCode>(Enums.Convert, null);
            AssertConvertsByName<BelleLin.MilarenItemRequestReturnCode, MilarenItemRequestReturnCode>(Enums.Convert, null);
            // FolderNotFetched is the single FolderChildrenReturnCode with no app counterpart, and
            // it must throw.
            AssertConvertsByName<BelleLin.FolderChildrenReturnCode, FolderChildrenReturnCode>(Enums.Convert, null, BelleLin.FolderChildrenReturnCode.FolderNotFetched);
            AssertConvertsByName<BelleLin.ThumbnailRequestReturnCode, ThumbnailReturnCode>(Enums.Convert, null);
            AssertConvertsByName<BelleLin.OnlineStatus, OnlineStatus>(Enums.Convert, null);
            AssertConvertsByName<BelleLin.LoginStatus, LoginStatus>(Enums.Convert, null);
            AssertConvertsByName<BelleLin.ApplicationStatus, ApplicationStatus>(Enums.Convert, null);
            AssertConvertsByName<BelleLin.PopoverNotificationType, PopoverNotificationType>(Enums.Convert, null);
            AssertConvertsByName<BelleLin.SendFeedbackReason, Feedback.Reason>(Feedback.Enums.Convert, null);
            AssertConvertsByName<BelleLin.SendFeedbackStatus, FeedbackStatus.Status>(FeedbackStatus.Enums.Convert, null);
        }

        [Fact]
        public void QuitReasonsTheEngineHasNoWordForAreRefused()
        {
            Assert.Equal(BelleLin.QuitReason.Restart, Enums.Convert(QuitReason.Restart));
            Assert.Equal(BelleLin.QuitReason.PreserveAndLogout, Enums.Convert(QuitReason.PreserveAndLogout));
            // Only Restart and PreserveAndLogout pass through; Update, Install and Uninstall are
            // app-side reasons that must throw rather than map to some other engine value.
            foreach (var reason in new[] { QuitReason.Update, QuitReason.Install, QuitReason.Uninstall })
            {
                Assert.Throws<InvalidEnumArgumentException>(() => Enums.Convert(reason));
            }
        }

        [Fact]
        public void ItemIdentifiersRoundTripAndCompareOnIdTypeAndFileSystem()
        {
            var engine = new BelleLin.ItemIdentifier { Id = "42", ItemType = BelleLin.ItemType.Package, FileSystem = BelleLin.FileSystem.Local };
            var id = new ItemIdentifier(engine);
            Assert.Equal(new ItemIdentifier("42", ItemIdentifier.ItemType.Package, ItemIdentifier.FileSystem.Local), id);
            // Equal values must also give equal hashes, or identifiers used as dictionary keys
            // would not find each other.
            Assert.Equal(new ItemIdentifier("42", ItemIdentifier.ItemType.Package, ItemIdentifier.FileSystem.Local).GetHashCode(), id.GetHashCode());
            Assert.NotEqual(new ItemIdentifier("42", ItemIdentifier.ItemType.Package, ItemIdentifier.FileSystem.Milaren), id);
            Assert.NotEqual(new ItemIdentifier("42", ItemIdentifier.ItemType.Legacy_Package, ItemIdentifier.FileSystem.Local), id);
            Assert.NotEqual(new ItemIdentifier("43", ItemIdentifier.ItemType.Package, ItemIdentifier.FileSystem.Local), id);

            var back = ItemIdentifier.Convert(id);
            // Converting back to the engine form must keep all three fields that the equality
            // above compares.
            Assert.Equal((engine.Id, engine.ItemType, engine.FileSystem), (back.Id, back.ItemType, back.FileSystem));
            // Pins the exact DictionaryKey text of MilarenRoot, so any change to the key format
            // fails here.
            Assert.Equal("0|0|1", ItemIdentifier.MilarenRoot.DictionaryKey);

            // An ItemType that no conversion case covers must be refused, not passed through as a
            // number.
            Assert.Throws<InvalidEnumArgumentException>(() => new ItemIdentifier(new BelleLin.ItemIdentifier { Id = "1", ItemType = (BelleLin.ItemType)7 }));
        }

        [Fact]
        public void EngineFeaturesCarryEachFlagToItsOwnNameAndTrimTheRootPath()
        {
            // The path given is "sync" followed by two separators, and the expected result is
            // "sync", so every trailing separator must be trimmed, not just one.
            var root = "sync" + Path.DirectorySeparatorChar;
            var flags = typeof(BelleLin.EngineFeatures).GetProperties().Where(p => p.PropertyType == typeof(bool)).ToList();
            var appFlags = typeof(EngineFeatures).GetProperties().Where(p => p.PropertyType == typeof(bool)).ToList();
            // Equal counts of bool properties mean that a flag added on either side without its
            // partner fails before the loop runs.
            Assert.Equal(flags.Count, appFlags.Count);
            foreach (var flag in flags)
            {
                var engine = new BelleLin.EngineFeatures { MilarenRootPath = root + Path.DirectorySeparatorChar };
                flag.SetValue(engine, true);
                var features = new EngineFeatures(engine);
                Assert.Equal("sync", features.MilarenRootPath);
                // Names are lowercased before comparing, so only casing may differ between the two
                // sides, and exactly one app flag may be true for each engine flag.
                var set = appFlags.Where(p => (bool)p.GetValue(features)).Select(p => p.Name.ToLowerInvariant());
                Assert.Equal(new[] { flag.Name.ToLowerInvariant() }, set);
            }
        }

        [Fact]
        public void ResponsesFindTheCallbackOfTheirOwnRequestId()
        {
            using (var table = new CallbackDictionary<Action>(TimeSpan.FromMinutes(1)))
            {
                Action first = () => { }, second = () => { };
                table.RegisterCallback(() => 7, first);
                table.RegisterCallback(() => 8, second);
                // A request the engine refused (id -1) leaves nothing behind.
                table.RegisterCallback(() => -1, first);
                // The count is 2 because the registration with id -1 did not store an entry.
                Assert.Equal(2, table.Count);

                // A page of search results keeps the request for the next page; the last reply takes it.
                Assert.Same(second, table.GetCallback(8));
                Assert.True(table.IsRegistered(8));
                Assert.Same(first, table.PopCallback(7));
                // Pop removes the entry, so a second pop of the same id, like a lookup of an id
                // never registered, gives null rather than throwing.
                Assert.Null(table.PopCallback(7));
                Assert.Null(table.GetCallback(9));
                Assert.Same(second, table.PopCallback(8));
                Assert.Equal(0, table.Count);
            }
        }

        [Fact]
        public void UnansweredRequestsTimeOutWithTheirIdAndReadingAPageRestartsTheClock()
        {
            var timedOut = new BlockingCollection<int>();
            using (var table = new CallbackDictionary<Action>(TimeSpan.FromMilliseconds(2000)))
            {
                // Ids 1 to 3 have timeout callbacks on a 2000 ms window; id 2 is popped at once,
                // so it can never time out.
                table.RegisterCallback(() => 1, () => { }, timedOut.Add);
                table.RegisterCallback(() => 2, () => { }, timedOut.Add);
                table.RegisterCallback(() => 3, () => { }, timedOut.Add);
                table.RegisterCallback(() => 4, () => { });
                Assert.NotNull(table.PopCallback(2));

                Thread.Sleep(1000);
                // Reading id 3 at about 1000 ms restarts its clock, so id 1 expires near 2000 ms
                // and id 3 near 3000 ms, which fixes the order of the two takes below.
                Assert.NotNull(table.GetCallback(3));
                Assert.True(timedOut.TryTake(out int id, 5000));
                Assert.Equal(1, id);
                // A timed-out request is removed from the table, so a late reply for id 1 would
                // find nothing.
                Assert.False(table.IsRegistered(1));
                Assert.True(table.IsRegistered(3));

                Assert.True(timedOut.TryTake(out id, 5000));
                Assert.Equal(3, id);
                // No third timeout arrives, because id 2 was popped before its window ended.
                Assert.False(timedOut.TryTake(out _, 300));
                // Without a timeout callback a request waits for its reply.
                Assert.True(table.IsRegistered(4));
            }
        }

        [Fact]
        public void CooldownPassesAKeyOncePerWindowAndRefusalsDoNotExtendIt()
        {
            var cooldown = new Cooldown(TimeSpan.FromMilliseconds(2000));
            // Each key has its own window, so "other" passes even though "progress" has just been
            // used.
            Assert.True(cooldown.Check("progress"));
            Assert.True(cooldown.Check("other"));
            Thread.Sleep(1000);
            Assert.False(cooldown.Check("progress"));
            Thread.Sleep(1200);
            // At about 2200 ms the key passes again; if the refusal at 1000 ms had restarted the
            // window, this check would fail until about 3000 ms.
            Assert.True(cooldown.Check("progress"));
            Assert.False(cooldown.Check("progress"));

            var off = new Cooldown(TimeSpan.Zero);
            // A zero window lets every check pass, while a negative window is rejected in the
            // constructor.
            Assert.True(off.Check("progress") && off.Check("progress"));
            Assert.Throws<ArgumentOutOfRangeException>(() => new Cooldown(TimeSpan.FromSeconds(-1)));
        }
    }
}
