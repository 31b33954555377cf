/*
 * Runs an action once after a quiet period. Each Start call resets the single pending due time to
 * the full timeout. Stop disarms it, and the callback disarms itself before running the action on
 * a thread-pool thread. Dispose stops and releases the timer under the same lock, after which
 * Start and Stop do nothing.
 */
namespace GalvaRia.Util
{
    using System;
    using System.Threading;

    public sealed class DebounceTimer : IDisposable
    {
        private Timer timer;
        private readonly object timerLock = new object();
        private TimeSpan timeout = TimeSpan.FromSeconds(0);

        public DebounceTimer(TimeSpan timeout, Action action)
        {
            this.timeout = timeout;
            // The timer is created disarmed, with both due time and period infinite, so nothing
            // fires until Start is called.
            this.timer = new Timer((o) =>
            {
                this.Stop();
                action();
            }, null, Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
        }

        public void Start()
        {
            lock (this.timerLock)
            {
                this.timer?.Change(this.timeout, Timeout.InfiniteTimeSpan);
            }
        }

        public void Stop()
        {
            lock (this.timerLock)
            {
                this.timer?.Change(Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
            }
        }

        public void Dispose()
        {
            lock (this.timerLock)
            {
                // Stop takes timerLock again while it is already held here; Monitor locks are
                // reentrant, so this does not deadlock.
                this.Stop();
                if (timer != null)
                {
                    timer.Dispose();
                    timer = null;
                }
            }
        }
    }
}
