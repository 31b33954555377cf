/*
 * Runs an action once after a delay on a WPF dispatcher, logging setup failures instead of
 * throwing them.
 */
namespace GalvaRia
{
    using System;
    using System.Windows;
    using System.Windows.Threading;
    using Utilities;
    using _Logging = Utilities.Logging;

    internal static class TimerUtils
    {
        #region internal methods

        internal static void OneShotTimer(TimeSpan timeout, Action action, System.Windows.Threading.Dispatcher dispatcher = null)
        {
            _Logging.Info($"timeout: {timeout}");
            try
            {
                // This constructor starts the timer at once. The tick stops it before calling the
                // action, so the action runs only once. A null dispatcher means the application's
                // dispatcher.
                new DispatcherTimer(timeout, DispatcherPriority.Normal, delegate (object sender, EventArgs e)
                {
                    (sender as DispatcherTimer)?.Stop();
                    action();
                }, dispatcher ?? Application.Current.Dispatcher);
            }
            catch (Exception e)
            {
                // Only setup errors land here; exceptions from the action occur later on the
                // dispatcher.
                _Logging.LogException(_Logging.LogLevel.Warn, e);
            }
        }

        #endregion
    }
}
