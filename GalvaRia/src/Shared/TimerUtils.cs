/*
 * Runs an action once after a delay, either on a WPF Dispatcher through a DispatcherTimer or on
 * the thread pool through Task.Delay. Setup failures and exceptions from the task-based action are
 * logged through Logger instead of being thrown.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Shared;

namespace Shared
{
    internal static class TimerUtils
    {
        /// <summary>
        /// This DispatcherTimer constructor starts the timer immediately. The tick handler stops it
        /// before calling action, so the action runs once. If no dispatcher is passed and
        /// Application.Current is null, the resulting exception is logged and null is returned.
        /// </summary>
        internal static DispatcherTimer OneShotDispatchTimer(TimeSpan timeout, Action action, Dispatcher dispatcher = null)
        {
            Logger.Debug($"timeout: {timeout}");
            try
            {
                return new DispatcherTimer(
                    timeout,
                    DispatcherPriority.Normal,
                    (s, e) =>
                    {
                        (s as DispatcherTimer)?.Stop();
                        action();
                    },
                    dispatcher ?? Application.Current.Dispatcher);
            }
            catch (Exception ex)
            {
                Logger.LogException(Logger.LogLevel.Error, ex);
                return null;
            }
        }

        /// <summary>
        /// A token already cancelled returns at once without logging. Cancellation during the delay
        /// cancels both Task.Delay and the continuation, which surfaces as TaskCanceledException: a
        /// warning is logged and action never runs. Exceptions from action are logged inside the
        /// continuation, so the returned task still completes normally.
        /// </summary>
        private static async Task OneShotTask(TimeSpan timeout, Action action, CancellationToken cancellationToken)
        {
            Logger.Debug($"timeout: {timeout}");
            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            try
            {
                await Task.Delay(timeout, cancellationToken).ContinueWith(t =>
                {
                    try
                    {
                        action();
                    }
                    catch (Exception ex)
                    {
                        Logger.LogException(Logger.LogLevel.Error, ex);
                    }
                }, cancellationToken);
            }
            catch (TaskCanceledException)
            {
                Logger.Warning("Timer was canceled");
            }
        }

        internal static Task RunOneShotTask(TimeSpan timeout, Action action, CancellationToken cancellationToken)
        {
            return OneShotTask(timeout, action, cancellationToken);
        }

        /// <summary>
        /// Uses CancellationToken.None, so this timer cannot be cancelled once started.
        /// </summary>
        internal static Task RunOneShotTask(TimeSpan timeout, Action action)
        {
            return OneShotTask(timeout, action, CancellationToken.None);
        }
    }
}
