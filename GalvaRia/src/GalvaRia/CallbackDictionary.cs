/*
 * Holds result callbacks keyed by request id and, for entries given a timeout callback, fires that
 * callback when the entry expires before anyone claims it. The callbacks dictionary maps each id
 * to its info. Timeouts is sorted by expiry instant and maps each instant to a set of ids, so the
 * earliest deadline is always first. A single one-shot timer is rearmed to fire at that earliest
 * deadline. All state is guarded by callbackLock, and timeout callbacks run on a timer thread
 * after the lock is released.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace GalvaRia
{
    /// <summary>
    /// The class constraint lets the getters return null when no callback is stored for an id.
    /// </summary>
    public sealed class CallbackDictionary<ACTION> : IDisposable where ACTION : class
    {
        private readonly object callbackLock = new object();
        private Timer timeoutTimer;

        private class CallbackInfo
        {
            public int RequestId { get; set; }
            public ACTION ResultCallback { get; set; }
            public Action<int> TimeoutCallback { get; set; }
            /// <summary>
            /// The expiry instant under which the id was filed, used to find and remove it from
            /// timeouts.
            /// </summary>
            public DateTime TimeoutKey { get; set; }
        }

        private Dictionary<int, CallbackInfo> callbacks = new Dictionary<int, CallbackInfo>();
        /// <summary>
        /// Holds only entries registered with a timeout callback; the others never expire and stay
        /// until popped.
        /// </summary>
        private SortedDictionary<DateTime, HashSet<int>> timeouts = new SortedDictionary<DateTime, HashSet<int>>();

        public CallbackDictionary(TimeSpan timeout)
        {
            CallbackTimeout = timeout;
            // Zero and negative timeouts are both rejected.
            if (CallbackTimeout.TotalMilliseconds <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(timeout), CallbackTimeout, "Negative timeout not valid when registering a callback");
            }
        }

        public TimeSpan CallbackTimeout { get; }
        public int Count { get { lock (callbackLock) { return callbacks.Count; } } }

        public void RegisterCallback(Func<int> requestIdGenerator, ACTION resultCallback, Action<int> timeoutCallback = null)
        {
            if (requestIdGenerator == null)
            {
                throw new ArgumentNullException(nameof(requestIdGenerator), "You cannot pass a null request id generator");
            }

            if (resultCallback == null)
            {
                throw new ArgumentNullException(nameof(resultCallback), "You cannot register a null callback");
            }

            lock (callbackLock)
            {
                // The id generator runs inside the lock, so producing an id and registering it
                // happen together with respect to other calls.
                this.RegisterCallbackInternal(requestIdGenerator(), resultCallback, timeoutCallback);
            }
        }

        public bool IsRegistered(int requestId)
        {
            lock (callbackLock)
            {
                return callbacks.ContainsKey(requestId);
            }
        }

        public ACTION GetCallback(int requestId)
        {
            CallbackInfo callbackInfo = null;
            lock (callbackLock)
            {
                callbackInfo = this.PopCallbacks(requestId);
                if (callbackInfo == null)
                {
                    return null;
                }

                // Reading does not consume the entry: it is filed again with a fresh deadline, so
                // a 30 s timeout registered at t=0 and read at t=20 now expires at t=50.
                this.RegisterCallbackInternal(requestId, callbackInfo.ResultCallback, callbackInfo.TimeoutCallback);
            }

            return callbackInfo.ResultCallback;
        }

        public ACTION PopCallback(int requestId)
        {
            // Removes the entry and its pending deadline; returns null if the id is unknown or has
            // already expired.
            var callbackInfo = this.PopCallbacks(requestId);
            return callbackInfo == null ? null : callbackInfo.ResultCallback;
        }

        public void Dispose()
        {
            // Stops only the timer; registered entries stay in place but will no longer expire.
            if (this.timeoutTimer != null)
            {
                this.timeoutTimer.Dispose();
                this.timeoutTimer = null;
            }
        }

        private void RegisterCallbackInternal(int requestId, ACTION resultCallback, Action<int> timeoutCallback)
        {
            if (requestId < 0)
            {
                // Negative ids are ignored silently, so nothing is stored for them.
                return;
            }

            lock (callbackLock)
            {
                var now = DateTime.Now;
                var timeoutKey = now + this.CallbackTimeout;

                if (timeoutCallback != null)
                {
                    if (!timeouts.TryGetValue(timeoutKey, out HashSet<int> ids))
                    {
                        timeouts[timeoutKey] = ids = new HashSet<int>();
                    }

                    ids.Add(requestId);
                }

                // The indexer overwrites any existing info for the same id.
                this.callbacks[requestId] = new CallbackInfo()
                {
                    RequestId = requestId,
                    ResultCallback = resultCallback,
                    TimeoutCallback = timeoutCallback,
                    TimeoutKey = timeoutKey
                };

                this.ResetTimer();
            }
        }

        private void ResetTimer()
        {
            lock (callbackLock)
            {
                if (timeouts.Count > 0)
                {
                    DateTime now = DateTime.Now;
                    TimeSpan time = timeouts.First().Key - now;
                    // Delay until the earliest deadline, clamped to 0 for deadlines already
                    // passed; a deadline 250 ms away arms the timer for 250 ms.
                    int milliseconds = Math.Max((int)time.TotalMilliseconds, 0);

                    if (this.timeoutTimer == null)
                    {
                        // Created lazily on the first registration with a timeout, and one-shot
                        // (period Infinite), so each firing must rearm it.
                        this.timeoutTimer = new Timer((obj) =>
                        {
                            var obsoleteObjs = new List<CallbackInfo>();

                            lock (callbackLock)
                            {
                                var obsoleteIds = new HashSet<int>();
                                try
                                {
                                    DateTime current = DateTime.Now;
                                    // Drains every bucket older than now; once the last bucket is
                                    // removed, First() throws InvalidOperationException and the
                                    // empty catch ends the loop.
                                    var earliest = timeouts.First();
                                    while (earliest.Key < current)
                                    {
                                        obsoleteIds.UnionWith(earliest.Value);
                                        timeouts.Remove(earliest.Key);
                                        earliest = timeouts.First();
                                    }
                                }
                                catch { }

                                foreach (int id in obsoleteIds)
                                {
                                    // Removes the expired ids from callbacks, since their buckets
                                    // are already gone from timeouts.
                                    var callbackInfo = this.PopCallbacks(id);
                                    if (callbackInfo != null)
                                    {
                                        obsoleteObjs.Add(callbackInfo);
                                    }
                                }

                                // Rearms for the next remaining deadline; with no deadlines left,
                                // the timer stays unarmed until the next registration.
                                this.ResetTimer();
                            }

                            // Runs the timeout callbacks after callbackLock is released, so a slow
                            // callback does not block other users of the dictionary.
                            foreach (var obsolete in obsoleteObjs)
                            {
                                obsolete.TimeoutCallback(obsolete.RequestId);
                            }
                        }, null, milliseconds, Timeout.Infinite);
                    }
                    else
                    {
                        this.timeoutTimer.Change(milliseconds, Timeout.Infinite);
                    }
                }
            }
        }

        /// <summary>
        /// Removes the id from callbacks and from its deadline bucket and drops emptied buckets, so
        /// First() in the timer only meets live deadlines. The timer is not rearmed here and may
        /// still fire at a deadline that no longer exists.
        /// </summary>
        private CallbackInfo PopCallbacks(int requestId)
        {
            CallbackInfo callbackInfo = null;

            lock (callbackLock)
            {
                if (this.callbacks.TryGetValue(requestId, out callbackInfo))
                {
                    this.callbacks.Remove(requestId);

                    if (this.timeouts.TryGetValue(callbackInfo.TimeoutKey, out HashSet<int> ids))
                    {
                        ids.Remove(requestId);
                        if (ids.Count == 0)
                        {
                            this.timeouts.Remove(callbackInfo.TimeoutKey);
                        }
                    }
                }
            }

            return callbackInfo;
        }
    }
}
