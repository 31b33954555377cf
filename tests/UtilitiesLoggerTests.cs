/*
 * Tests Logger's process-wide state in a collection that runs alone. One test shows that Init
 * without the native library writes an error file into the log folder and installs an Override.
 * The other routes formatted lines into a list through Override and checks their layout.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Shared;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Override is static, so lines logged by a test running in parallel could land in this test's
    /// list or replace its Override.
    /// </summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class UtilitiesLoggerCollection
    {
        public const string Name = "Shared.Logger";
    }

    /// <summary>
    /// Shared.Logger's own fallback: its native Logger.dll is not here, so Init writes the error log
    /// and silences logging; an Override receives every line instead.
    /// </summary>
    [Collection(UtilitiesLoggerCollection.Name)]
    public class UtilitiesLoggerTests
    {
        [Fact]
        public void InitWithoutTheNativeLoggerWritesTheErrorLogAndSilencesLogging()
        {
            var logDir = Path.Combine(Path.GetTempPath(), "milaren-tests-logger-" + Guid.NewGuid().ToString("N"));
            try
            {
                // Clears any Override first, so that the one asserted afterwards was installed by
                // Init.
                Logger.Override = null;

                Logger.Init(logDir, "UtilitiesTests", 3);

                // The error file is named from the prefix passed to Init plus "LoggerError.log".
                Assert.Contains("Logger.Init failed", File.ReadAllText(Path.Combine(logDir, "UtilitiesTestsLoggerError.log")));
                Assert.NotNull(Logger.Override);
            }
            finally
            {
                // Resets the fallback that Init installed, so later tests start with no Override.
                Logger.Override = null;
                Directory.Delete(logDir, true);
            }
        }

        [Fact]
        public void OverrideReceivesLevelFileMemberAndLine()
        {
            var lines = new List<string>();
            try
            {
                Logger.Override = lines.Add;

                Logger.Warning("disk low");
                Logger.LogException(Logger.LogLevel.Error, new InvalidOperationException("boom"), "failed");

                // The layout is level, file, member and the call's position in this source, then
                // the text; adding lines above the Warning call changes the expected string.
                Assert.Equal("[Warning][UtilitiesLoggerTests][OverrideReceivesLevelFileMemberAndLine][50] disk low", lines[0]);
                Assert.EndsWith("] failed", lines[1]);
                // LogException produces at least three lines here: the message line first, then
                // the exception text.
                Assert.Contains("System.InvalidOperationException: boom", lines[2]);
            }
            finally
            {
                Logger.Override = null;
            }
        }
    }
}
