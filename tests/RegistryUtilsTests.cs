/*
 * Round-trips typed local-machine values through RegistryUtils inside a Scope that redirects its
 * subkey for the using block, and shows that a Scope for a key outside the expected parent throws
 * and leaves the subkey at its default.
 */
using System;
using Shared;
using Xunit;

namespace Tests
{
    /// <summary>Shared.RegistryUtils on Mono's registry, whose HKLM MonoRegistry points at a folder of the tests' own.</summary>
    [Collection(MonoRegistry.Name)]
    public class RegistryUtilsTests
    {
        [Fact]
        public void ValuesRoundTripAndMissingOnesGiveTheDefault()
        {
            using (new RegistryUtils.Scope(@"SOFTWARE\Milaren\RegistryUtilsTests"))
            {
                // Nothing is stored yet, so the supplied default of 7 comes back.
                Assert.Equal(7, RegistryUtils.GetLocalMachineInt("Missing", 7));
                RegistryUtils.SetLocalMachineString("Name", "value");
                RegistryUtils.SetLocalMachineBool("Flag", true);
                RegistryUtils.SetLocalMachineVersion("Version", new Version(2, 55, 145, 0));
                Assert.Equal("value", RegistryUtils.GetLocalMachineString("Name", null));
                Assert.True(RegistryUtils.GetLocalMachineBool("Flag", false));
                Assert.Equal(new Version(2, 55, 145, 0), RegistryUtils.GetLocalMachineVersion("Version", null));
                RegistryUtils.DeleteLocalMachineValue("Name");
                // After the delete, the supplied default returns, so a deleted value reads as
                // missing rather than as empty.
                Assert.Equal("gone", RegistryUtils.GetLocalMachineString("Name", "gone"));
            }
        }

        [Fact]
        public void ScopeRejectsKeysOutsideTheCompanyKey()
        {
            Assert.Throws<ArgumentException>(() => new RegistryUtils.Scope(@"SOFTWARE\Other"));
            // The failed constructor leaves RegistrySubKey at its default, so a rejected Scope
            // redirects nothing.
            Assert.Equal(RegistryUtils.DefaultRegistrySubKey, RegistryUtils.RegistrySubKey);
        }
    }
}
