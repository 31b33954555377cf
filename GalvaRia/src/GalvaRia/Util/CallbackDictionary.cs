/*
 * Holds pending callbacks keyed by integer request id, each with a deadline CallbackTimeout after
 * it was registered or last looked up. Deadlines sit in a sorted map of id buckets, and a single
 * one-shot timer is re-armed for the earliest bucket after each change. When the timer fires,
 * expired entries are removed and their timeout callbacks run after the lock is released.
 * GetCallback slides an entry's deadline forward, while PopCallback removes the entry so it can no
 * longer time out. callbackLock guards all shared state and is re-entered by nested calls, since
 * Monitor locks are reentrant.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace GalvaRia.Util
{
    public sealed class CallbackDictionary<ACTION> : IDisposable where ACTION : class
    {
        #region private class CallbackInfo
        /// <summary>
        /// TimeoutKey lets the id be removed from its deadline bucket without scanning the sorted
        /// map.
        /// </summary>
        private class CallbackInfo
        {
            public int RequestId { get; set; }
            public DateTime TimeoutKey { get; set; }
            public ACTION ResultCallback { get; set; }
            public Action<int> TimeoutCallback { get; set; }
        }
        #endregion

        private readonly object callbackLock = new object();
        private Timer timeoutTimer = null;
        private Dictionary<int, CallbackInfo> callbacks = new Dictionary<int, CallbackInfo>();
        /// <summary>
        /// Maps each deadline to the ids expiring at that exact DateTime; the sorted order makes
        /// First() the next deadline.
        /// </summary>
        private SortedDictionary<DateTime, HashSet<int>> timeouts = new SortedDictionary<DateTime, HashSet<int>>();

        public CallbackDictionary(TimeSpan timeout)
        {
            CallbackTimeout = timeout;
            // Zero and negative spans are rejected; any positive span, even under a millisecond,
            // is accepted.
            if (CallbackTimeout.TotalMilliseconds <= 0)
            {
                throw new ArgumentOutOfRangeException("timeout", CallbackTimeout, "Negative timeout not valid when registering a callback");
            }
        }

        public TimeSpan CallbackTimeout { get; }

        public int Count
        {
            get
            {
                lock (callbackLock)
                {
                    return callbacks.Count;
                }
            }
        }

        public void RegisterCallback(Func<int> requestIdGenerator, ACTION resultCallback, Action<int> timeoutCallback)
        {
            if (requestIdGenerator == null)
            {
                throw new ArgumentNullException("requestIdGenerator", "You cannot pass a null request id generator");
            }

            if (resultCallback == null)
            {
                throw new ArgumentNullException("resultCallback", "You cannot register a null callback");
            }

            if (timeoutCallback == null)
            {
                throw new ArgumentNullException("timeoutCallback", "You cannot register a null timeout callback");
            }

            lock (callbackLock)
            {
                // The generator runs inside the lock, so producing the id and storing it happen
                // atomically with respect to other callers; a repeated id replaces the stored
                // entry.
                RegisterCallbackInternal(requestIdGenerator(), resultCallback, timeoutCallback);
            }
        }

        public ACTION GetCallback(int requestId)
        {
            CallbackInfo callbackInfo = null;

            lock (callbackLock)
            {
                // Popping and then re-registering gives a sliding timeout. With a 30 s timeout, an
                // entry registered at t=0 and fetched at t=20 s now expires at t=50 s. Unknown or
                // already expired ids return null.
                callbackInfo = PopCallbacks(requestId);
                if (null == callbackInfo)
                {
                    return null;
                }

                // move our time
                RegisterCallbackInternal(requestId, callbackInfo.ResultCallback, callbackInfo.TimeoutCallback);
            }

            return callbackInfo.ResultCallback;
        }

        public ACTION PopCallback(int requestId)
        {
            // Removes the entry without re-registering it, so its timeout callback will never run;
            // returns null when the id is unknown or has already timed out.
            var cb = PopCallbacks(requestId);
            return cb == null ? null : cb.ResultCallback;
        }

        public void Dispose()
        {
            // After disposal the field is null, so a later registration would create a fresh timer
            // in ResetTimer.
            if (timeoutTimer != null)
            {
                timeoutTimer.Dispose();
                timeoutTimer = null;
            }
        }

        private void RegisterCallbackInternal(int requestId, ACTION resultCallback, Action<int> timeoutCallback)
        {
            lock (callbackLock)
            {
                // use this as our gauge for what is going to timeout
                var timeoutTime = DateTime.Now + CallbackTimeout;

                // prepare our timeout storage
                HashSet<int> timeoutList;
                // Registrations that land on the same DateTime tick share one bucket.
                if (false == timeouts.TryGetValue(timeoutTime, out timeoutList))
                {
                    timeouts[timeoutTime] = timeoutList = new HashSet<int>();
                }

                timeoutList.Add(requestId);

                var info = new CallbackInfo()
                {
                    RequestId = requestId,
                    ResultCallback = resultCallback,
                    TimeoutCallback = timeoutCallback,
                    TimeoutKey = timeoutTime
                };

                callbacks[requestId] = info;
                ResetTimer();
            }
        }

        private void ResetTimer()
        {
            lock (callbackLock)
            {
                // With nothing pending, the timer is left as scheduled; if it then fires, First()
                // throws in the scan below and the empty catch ends the scan.
                if (timeouts.Count <= 0)
                {
                    return;
                }

                var now = DateTime.Now;

                // find out when the next timeout is supposed to happen
                var timePeriod = timeouts.First().Key - now;
                // Overdue deadlines clamp to 0 and fire at once: a deadline 200 ms in the past
                // gives -200, then 0. A period of -1 makes the timer one-shot.
                var nextTimeout = Math.Max((int)timePeriod.TotalMilliseconds, 0);

                if (null == timeoutTimer)
                {
                    // prepare our timer for the next timeout
                    timeoutTimer = new Timer(
                        (obj) =>
                        {
                            var timedOutCallbacks = new List<CallbackInfo>();

                            lock (callbackLock)
                            {
                                // take all the requests that have timed out and process it
                                var timedOutRequests = new HashSet<int>();
                                try
                                {
                                    var rightNow = DateTime.Now;
                                    var firstItem = timeouts.First();
                                    // Drains every bucket whose deadline has passed. When the map
                                    // empties, First() throws InvalidOperationException, which the
                                    // empty catch turns into the end of the loop.
                                    while (firstItem.Key < rightNow)
                                    {
                                        timedOutRequests.UnionWith(firstItem.Value);
                                        timeouts.Remove(firstItem.Key);

                                        firstItem = timeouts.First();
                                    }
                                }
                                catch
                                {
                                }

                                // go through all requests and clean out the callbacks
                                foreach (var reqId in timedOutRequests)
                                {
                                    // Ids no longer stored return null and are skipped; removing
                                    // them from an already dropped bucket does nothing.
                                    var info = PopCallbacks(reqId);
                                    if (null != info)
                                    {
                                        timedOutCallbacks.Add(info);
                                    }
                                }

                                // reset the timer regardless
                                ResetTimer();
                            }

                            // after doing all our processing, inform callback handlers of the timeouts
                            foreach (var info in timedOutCallbacks)
                            {
                                // Handlers run after the lock is released, so slow timeout
                                // handling does not block other threads using the dictionary.
                                info.TimeoutCallback(info.RequestId);
                            }
                        }, null, nextTimeout, -1);
                }
                else
                {
                    timeoutTimer.Change(nextTimeout, -1);
                }
            }
        }

        private CallbackInfo PopCallbacks(int requestId)
        {
            CallbackInfo info = null;

            lock (callbackLock)
            {
                // Removes the id from both maps; an absent id leaves everything unchanged and
                // returns null.
                if (callbacks.TryGetValue(requestId, out info))
                {
                    callbacks.Remove(requestId);

                    HashSet<int> timeoutEvents;
                    if (timeouts.TryGetValue(info.TimeoutKey, out timeoutEvents))
                    {
                        timeoutEvents.Remove(requestId);

                        // this information is no longer needed
                        if (timeoutEvents.Count == 0)
                        {
                            timeouts.Remove(info.TimeoutKey);
                        }
                    }
                }
            }

            return info;
        }
    }
}
