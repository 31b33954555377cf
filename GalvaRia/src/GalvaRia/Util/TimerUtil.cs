/*
 * Schedules an action to run once, after a delay, on a WPF dispatcher thread; if no dispatcher is
 * passed, the current application's dispatcher is used.
 */
namespace GalvaRia.Util
{
    using System;
    using System.Timers;
    using System.Windows;
    using System.Windows.Interop;
    using System.Windows.Threading;
    using Utilities;

    using Timer = System.Threading.Timer;

    /// <summary>
    /// Provides timer helpers.
    /// </summary>
    internal static class TimerUtil
    {
        internal static void OneShotTimer(TimeSpan timeout, Action action, Dispatcher dispatcher = null)
        {
            Logging.Info("TimerUtil.OneShotTimer", "timeout: {0}", timeout);

            try
            {
                // This constructor starts the timer at once. The tick handler stops it first so
                // the action runs only once, and the dispatcher holds the started timer until
                // then.
                new System.Windows.Threading.DispatcherTimer(
                    timeout,
                    DispatcherPriority.Normal,
                    (s, e) =>
                    {
                        (s as System.Windows.Threading.DispatcherTimer)?.Stop();
                        action.Invoke();
                    },
                    dispatcher ?? System.Windows.Application.Current.Dispatcher
                );
            }
            catch (Exception ex)
            {
                // Creation failures are logged as warnings and the action never runs; for example,
                // passing no dispatcher when there is no current application fails this way.
                Logging.LogException(Logging.LogLevel.Warning, ex, "TimerUtil.OneShotTimer");
            }
        }

    }
}
