using System;
using System.IO;
using Xunit;

namespace Tests
{
    /// <summary>Points Mono's file-backed registry at a fresh folder of the tests' own before any test of the collection uses it.</summary>
    public sealed class MonoRegistry
    {
        public const string Name = "registry";

        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "milaren-tests-registry-" + Guid.NewGuid().ToString("N"));

        public MonoRegistry()
        {
            Directory.CreateDirectory(Folder);
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Folder);
        }
    }

    [CollectionDefinition(MonoRegistry.Name)]
    public class MonoRegistryCollection : ICollectionFixture<MonoRegistry>
    {
    }
}
