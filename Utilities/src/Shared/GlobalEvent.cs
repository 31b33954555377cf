/*
 * Wraps named Windows events in the Global namespace so that separate processes and sessions can
 * signal each other by name. Create opens or creates an auto-reset event whose access rule lets
 * authenticated users wait on it and set it. Listen keeps such an event open and runs a
 * thread-pool callback each time it is set. Wait and Set open the event only for one blocking wait
 * or one signal and close it again. The created flag from Create is passed back so callers can
 * tell whether the event already existed.
 */
using System;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;

namespace Shared
{
    public static class GlobalEvent
    {
        public static EventWaitHandle Create(string name, out bool created)
        {
            created = false;

            var eventName = string.Format(@"Global\{0}", name);

            try
            {
                var eventSecurity = new EventWaitHandleSecurity();
                eventSecurity.AddAccessRule(
                    new EventWaitHandleAccessRule(
                        new SecurityIdentifier(WellKnownSidType.AuthenticatedUserSid, null),
                        EventWaitHandleRights.Synchronize | EventWaitHandleRights.Modify,
                        AccessControlType.Allow));


                // The event starts unsignaled and resets itself, so each Set releases a single
                // waiter and the event returns to unsignaled.
                return new EventWaitHandle(false, EventResetMode.AutoReset, eventName, out created, eventSecurity);
            }
            // For some reason we fail with a "Access to the path is denied" exception
            // on one of the customer's machines. He should really update to Win7 or higher
            // to remove this policy legacy, but we need this to work anyway.
            catch (UnauthorizedAccessException)
            {
                // On this path created stays false, and if the event doesn't exist yet
                // OpenExisting throws rather than creating it.
                return EventWaitHandle.OpenExisting(eventName, EventWaitHandleRights.Synchronize | EventWaitHandleRights.Modify);
            }
        }

        public sealed class EventListener : IDisposable
        {
            public string Name { get; internal set; }
            internal EventWaitHandle EventWaitHandle { get; set; }
            internal RegisteredWaitHandle RegisteredWaitHandle { get; set; }

            /// <summary>
            /// The wait is unregistered before the handle it watches is disposed, and nulling both
            /// makes a repeated Dispose do nothing.
            /// </summary>
            public void Dispose()
            {
                if (RegisteredWaitHandle != null)
                {
                    RegisteredWaitHandle.Unregister(null);
                    RegisteredWaitHandle = null;
                }

                if (EventWaitHandle != null)
                {
                    EventWaitHandle.Dispose();
                    EventWaitHandle = null;
                }
            }
        }

        public static EventListener Listen(string name, WaitOrTimerCallback callback)
        {
            var created = false;
            var eventListener = new EventListener { Name = name, EventWaitHandle = GlobalEvent.Create(name, out created) };
            // The callback repeats until Dispose, with no timeout. The listener itself is the
            // callback's state object, so the callback can read Name from it.
            eventListener.RegisteredWaitHandle = ThreadPool.RegisterWaitForSingleObject(eventListener.EventWaitHandle, callback, eventListener, Timeout.InfiniteTimeSpan, false);
            return eventListener;
        }

        public static bool Wait(string name)
        {
            var created = false;
            using (var e = GlobalEvent.Create(name, out created))
            {
                e.WaitOne();
            }
            // True means this call created the event, so no other handle to it was open when the
            // wait began.
            return created;
        }

        public static bool Set(string name)
        {
            var created = false;
            using (var e = GlobalEvent.Create(name, out created))
            {
                // If no other handle is open, disposing destroys the event and the signal is lost;
                // a true result reports exactly that case.
                e.Set();
            }
            return created;
        }
    }
}
