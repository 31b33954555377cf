/*
 * Holds the updater's version string, which Configuration.CurrentVersion parses.
 */
namespace Milaren.Updater
{
    public class VersionInfo
    {
        public const string Version = "2.5.127.0";
    }
}
