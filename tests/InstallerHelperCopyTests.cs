using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Milaren.Desktop.UpdateService;
using Milaren.Updater.Common;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The install path's copy step: ApplicationUpdater.GetInstallerHelperPath copies the helper's files from the
    /// service's folder (the build output beside the tests) into Configuration.InstallerFolderPath. The outside
    /// programs are stood in by files the test writes; Milaren.Updater.Common.dll must come from the build.
    /// </summary>
    public sealed class InstallerHelperCopyTests
    {
        static T Call<T>(string name, params object[] args) =>
            (T)typeof(ApplicationUpdater).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);

        [Fact]
        public void EveryHelperFileIsCopiedIntoTheInstallerFolder()
        {
            var files = Call<List<string>>("GetInstallerHelperFiles");
            var written = new List<string>();
            foreach (string file in files)
            {
                string src = Path.Combine(Configuration.ExeDirectory, file);
                if (file == "Milaren.Updater.Common.dll" || File.Exists(src)) continue;
                Directory.CreateDirectory(Path.GetDirectoryName(src));
                File.WriteAllText(src, file);
                written.Add(src);
            }
            try
            {
                string helper = Call<string>("GetInstallerHelperPath");
                Assert.Equal(Path.Combine(Configuration.InstallerFolderPath, "MilarenInstallerHelper.exe"), helper);
                foreach (string file in files)
                    Assert.True(File.Exists(Path.Combine(Configuration.InstallerFolderPath, file)), file);
            }
            finally
            {
                written.ForEach(File.Delete);
                Directory.Delete(Configuration.InstallerFolderPath, true);
            }
        }
    }
}
