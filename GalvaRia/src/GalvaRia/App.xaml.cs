/*
 * Prepares the process when the application object is constructed: it starts the logger, registers
 * global exception handlers, updates the UI locale, sets the shutdown priority and logs
 * session-ending events. On exit it shuts the logger down, and at startup it switches WPF to
 * software-only rendering.
 */
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace GalvaRia
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public App()
        {
            Shared.Logger.Init(@Utilities.Utilities.GetLogsFolder(), "GalvaRia", Utilities.Utilities.MaxLogFiles());
            GalvaRia.Source.GlobalExceptionHandler.RegisterHandlers(this);
            Shared.UI.L10N.UpdateLocale((s) => Shared.Logger.Info(s));
            // If the call fails, only a warning with the Win32 error is logged and construction
            // continues.
            if (!Shared.Native.Kernel32.NativeMethods.SetProcessShutdownParameters(256, 0))
            {
                int error = Marshal.GetLastWin32Error();
                Shared.Logger.Warning($"Unable to set shutdown priority - priority: {256u}, error: {error}");
            }
            SystemEvents.SessionEnding += (s, e) => Shared.Logger.Info($"Session Ending - reason: {e.Reason}");
            SystemEvents.SessionEnded += (s, e) => Shared.Logger.Info($"Session Ended - reason: {e.Reason}");
        }

        protected override void OnExit(ExitEventArgs e)
        {
            base.OnExit(e);
            // Runs after base.OnExit so logging stays available during the rest of the exit
            // handling.
            Shared.Logger.Shutdown();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            Shared.Logger.Enter();

            // Applies to the whole process, so every window renders in software.
            RenderOptions.ProcessRenderMode = RenderMode.SoftwareOnly;
        }
    }
}
