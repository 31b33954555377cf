/*
 * Runs an action once after a quiet period, and every Start restarts the countdown, so a burst of
 * calls ends in a single run. One System.Threading.Timer sits idle with an infinite due time until
 * Start arms it for one shot. A non-null action replaces the timer, while a null action reuses the
 * last one. The callback disarms the timer before running the action.
 */
using System;
using System.Threading;

namespace GalvaRia
{
    public sealed class DebounceTimer : IDisposable
    {
        private Timer timer;
        private readonly object timerLock = new object();
        TimeSpan timeout = TimeSpan.FromSeconds(0);

        public DebounceTimer(TimeSpan timeout, Action action = null)
        {
            this.timeout = timeout;
            CreateTimer(action);
        }

        public void Start(Action action = null)
        {
            lock (timerLock)
            {
                CreateTimer(action);
                // When no action has ever been given, timer is null and this does nothing.
                // Otherwise each call moves the deadline to a full timeout from now.
                timer?.Change(timeout, Timeout.InfiniteTimeSpan);
            }
        }

        public void DispatchStart(Action action = null)
        {
            this.Start(action == null ? null : new Action(() => { SafeUIDispatcher.BeginInvoke(action); }));
        }

        public void Stop()
        {
            lock (timerLock)
            {
                timer?.Change(Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
            }
        }

        public void Dispose()
        {
            lock (timerLock)
            {
                this.Stop();
                if (timer != null)
                {
                    this.timer.Dispose();
                    this.timer = null;
                }
            }
        }

        private void CreateTimer(Action action)
        {
            lock (timerLock)
            {
                if (action != null)
                {
                    // This only tears down the previous timer. Entering timerLock again here is
                    // allowed because Monitor locks are reentrant.
                    Dispose();
                    timer = new Timer(
                        state =>
                        {
                            Stop();
                            action?.Invoke();
                        },
                        null,
                        Timeout.InfiniteTimeSpan,
                        Timeout.InfiniteTimeSpan
                    );
                }
            }
        }
    }
}
