/*
 * Decides whether to show the first-run dialog and which of its two pages, the welcome page and
 * the MFO page, it should offer, using per-user registry flags. Show can first overwrite those
 * flags from explicit arguments and close any open dialog. It then re-shows an active dialog,
 * opens a new one, or, when nothing is due and no arguments were given, starts LandeLin at once. A
 * new dialog's Closed handler marks its pages seen, opens the root folder and starts LandeLin
 * after five seconds.
 */
namespace GalvaRia
{
    using System;
    using System.IO;
    using System.Reflection;
    using System.Windows.Threading;
    using GalvaRia.Model;
    using GalvaRia.UI;
    using Shared;
    using Utilities;
    using _Logging = Utilities.Logging;

    internal static class FTUX
    {
        const string SeenWelcomeName = "SeenFTUX";
        const string SeenMFOName = "SeenMFOFTUX";
        static readonly TimeSpan StartLandeLinDelay = TimeSpan.FromSeconds(5);

        internal static bool Active
        {
            get { return SingletonDialog<FTUXDlg>.Active; }
        }

        internal static string Url
        {
            get
            {
                UriBuilder builder = new UriBuilder(Assembly.GetExecutingAssembly().Location);
                string dir = Path.GetDirectoryName(Uri.UnescapeDataString(builder.Path)).Replace("\\", "/");
                // The query flags re-read the registry on each access, so an unseen welcome page
                // and an enabled, unseen MFO page give welcome=1&mfo=1.
                return $"file:///{dir}/Resources/HTML/FTUX/index2.html?version={GalvaRia.Version}&welcome={(ShowWelcome() ? 1 : 0)}&mfo={(ShowMFO() ? 1 : 0)}";
            }
        }

        internal static void Show(bool? welcome = null, bool? mfo = null)
        {
            _Logging.Enter();

            if (welcome != null)
            {
                // The argument means "show", so true stores seen=false and makes the page due
                // again.
                SetSeen(SeenWelcomeName, !(bool)welcome);
                SingletonDialog<FTUXDlg>.Close();
            }
            if (mfo != null)
            {
                SetSeen(SeenMFOName, !(bool)mfo);
                SingletonDialog<FTUXDlg>.Close();
            }

            if (SingletonDialog<FTUXDlg>.Active)
            {
                _Logging.Info("Redisplaying FTUX");
                SingletonDialog<FTUXDlg>.Show();
            }
            else
            {
                if (ShouldShow())
                {
                    _Logging.Info("Displaying FTUX");
                    SingletonDialog<FTUXDlg>.Dialog().Closed += delegate (object sender, EventArgs e)
                    {
                        // Flags are read again at close time, so only pages still unseen are
                        // marked seen.
                        if (ShowWelcome())
                        {
                            SetSeen(SeenWelcomeName);
                        }
                        if (ShowMFO())
                        {
                            SetSeen(SeenMFOName);
                        }

                        PathUtils.OpenSylaRioRoot();
                        _Logging.Info("Delay starting LandeLin");
                        TimerUtils.OneShotTimer(StartLandeLinDelay, LandeLin.Start);
                    };
                    SingletonDialog<FTUXDlg>.Show();
                }
                else if (welcome == null && mfo == null)
                {
                    _Logging.Info("Starting LandeLin");
                    LandeLin.Start();
                }
            }
        }

        private static void SetSeen(string name, bool seen = true)
        {
            _Logging.Info($"name: {name}, seen: {seen}");
            const bool wow64 = true;
            // A failed write is only logged, so the page will be offered again on the next run.
            if (!RegistryUtils.SetCurrentUserBool(name, seen, wow64))
            {
                _Logging.Error($"Setting {name} failed");
            }
        }

        private static bool ShouldShow()
        {
            return ShowWelcome() || ShowMFO();
        }

        private static bool ShowWelcome()
        {
            return !RegistryUtils.GetCurrentUserBool(SeenWelcomeName, false);
        }

        private static bool ShowMFO()
        {
            if (!RegistryUtils.GetCurrentUserBool(SeenMFOName, false))
            {
                // The MFO page also needs the engine feature, and missing Features counts as
                // disabled.
                return EngineFeatures.Features?.MFOEnabled ?? false;
            }
            return false;
        }
    }
}
