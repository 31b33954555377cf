/*
 * Checks two screen rules without WPF, against Mono's registry in the tests' own folder. The first
 * test plans a follow-up under a per-user value, shows it stays too early until its stored time
 * passes, and shows the value stays planned after that. The second shows that the exit-closure
 * singleton runs a delegate registered twice only once across two executions, and never runs one
 * that was unregistered.
 */
using System;
using GalvaRia.UI;
using Shared;
using Xunit;

namespace Tests
{
    /// <summary>The WPF-free rules under the first-run and popover screens: when a follow-up may show, and the prompts' exit closures.</summary>
    [Collection(MonoRegistry.Name)]
    public class GalvaRiaViewsTests
    {
        [Fact]
        public void FollowupIsPlannedOnceAndHoldsTheNoticeBackUntilItsDay()
        {
            using (new RegistryUtils.Scope(@"SOFTWARE\Milaren\GalvaRiaViewsTests"))
            {
                const string key = "CoAuthOnboardingFollowupPlanned";
                // Clears the value first, so the opening asserts see an unplanned follow-up even
                // if an earlier run left one in this scope's key.
                RegistryUtils.DeleteCurrentUserValue(key);
                Assert.False(FollowupUtils.IsFollowupPlanned(key));
                Assert.False(FollowupUtils.CheckTooEarlyToShow(key));

                // Returns true only when it writes the plan; the repeat call below returns false
                // and keeps the first stored time.
                Assert.True(FollowupUtils.PlanFollowup(key, 7));
                Assert.True(FollowupUtils.IsFollowupPlanned(key));
                Assert.True(FollowupUtils.CheckTooEarlyToShow(key));
                // A planned follow-up keeps its day.
                Assert.False(FollowupUtils.PlanFollowup(key, 7));

                // Backdating the stored time by a minute makes the follow-up due without waiting,
                // and it still counts as planned, since being planned and being due are separate
                // checks.
                RegistryUtils.SetCurrentUserDateTime(key, DateTime.UtcNow.AddMinutes(-1));
                Assert.False(FollowupUtils.CheckTooEarlyToShow(key));
                Assert.True(FollowupUtils.IsFollowupPlanned(key));
            }
        }

        [Fact]
        public void ExitClosuresRunOnceAndUnregisteredOnesNever()
        {
            // A process-wide instance; the counters are local to this test, so closures registered
            // elsewhere cannot change them.
            var closures = GalvaRiaClosuresManagerSingleton.GetInstance();
            int kept = 0, dropped = 0;
            Action keep = () => kept++;
            Action drop = () => dropped++;
            closures.RegisterAction(keep);
            closures.RegisterAction(keep);
            closures.RegisterAction(drop);
            closures.UnregisterAction(drop);

            closures.ExecuteClosures();
            // The second run must not call keep again, or kept would be 2.
            closures.ExecuteClosures();

            Assert.Equal(1, kept);
            Assert.Equal(0, dropped);
        }
    }
}
