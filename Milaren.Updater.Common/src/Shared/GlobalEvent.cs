namespace Shared
{
    using System;
    using System.Globalization;
    using System.Security.AccessControl;
    using System.Security.Principal;
    using System.Threading;

    public static class GlobalEvent
    {
        /// <summary>
        /// Creates a global event with the specified name if not created.
        /// Otherwise opens an existing global event.
        /// </summary>
        /// <param name="name">The global event name.</param>
        /// <param name="created">True if <see cref="EventWaitHandle"/> is created, false if it exists already.</param>
        /// <returns>The created or opened event wait handle.</returns>
        public static EventWaitHandle Create(string name, out bool created)
        {
            created = false;

            // The Global\ prefix places the event in the machine-wide namespace, so processes in
            // different sessions share one event.
            string eventName = string.Format(CultureInfo.InvariantCulture, @"Global\{0}", name);

            try
            {
                // The access rule lets any authenticated user signal and wait on the event, not
                // only its creator's account.
                var securitySettings = new EventWaitHandleSecurity();
                securitySettings.AddAccessRule(
                    new EventWaitHandleAccessRule(
                        new SecurityIdentifier(WellKnownSidType.AuthenticatedUserSid, null),
                        EventWaitHandleRights.Modify | EventWaitHandleRights.Synchronize,
                        AccessControlType.Allow));

                // Auto-reset means each Set releases one waiter and then resets, so a signal is
                // consumed once.
                return new EventWaitHandle(false, EventResetMode.AutoReset, eventName, out created, securitySettings);
            }
            catch (UnauthorizedAccessException)
            {
                return EventWaitHandle.OpenExisting(
                    eventName,
                    EventWaitHandleRights.Modify | EventWaitHandleRights.Synchronize);
            }
        }

        /// <summary>
        /// Triggers a callback when a global event is signaled.
        /// </summary>
        /// <param name="name">The global event name.</param>
        /// <param name="callback">The callback to execute.</param>
        /// <returns>The event listener.</returns>
        public static EventListener Listen(string name, WaitOrTimerCallback callback)
        {
            bool eventCreated = false;
            var eventListener = new EventListener
            {
                Name = name,
                EventWaitHandle = Create(name, out eventCreated),
            };

            // The final false registers the wait as repeating, so the callback runs on every
            // signal until the listener is disposed. The listener itself is passed as the callback
            // state.
            eventListener.RegisteredWaitHandle = ThreadPool.RegisterWaitForSingleObject(
                eventListener.EventWaitHandle,
                callback,
                eventListener,
                Timeout.InfiniteTimeSpan,
                false);

            return eventListener;
        }

        /// <summary>
        /// Waits for global event to be signaled.
        /// </summary>
        /// <param name="name">The global event name.</param>
        /// <returns>True if global event created. False if it exists already.</returns>
        public static bool Wait(string name)
        {
            bool created = false;
            using (var eventWaitHandle = Create(name, out created))
            {
                // Blocks with no timeout until another process sets the event.
                eventWaitHandle.WaitOne();
            }

            return created;
        }

        /// <summary>
        /// Sets a global event to signaled.
        /// </summary>
        /// <param name="name">The global event name.</param>
        /// <returns>True if global event created. False if it exists already.</returns>
        public static bool Set(string name)
        {
            bool created = false;
            using (var eventWaitHandle = Create(name, out created))
            {
                // If no process is waiting, the auto-reset event stays signaled until the next
                // waiter consumes it, provided another handle keeps the event alive.
                eventWaitHandle.Set();
            }

            return created;
        }

        /// <summary>
        /// Global event listener.
        /// </summary>
        public sealed class EventListener : IDisposable
        {
            /// <summary>
            /// The event name.
            /// </summary>
            public string Name { get; internal set; }

            /// <summary>
            /// The event wait handle.
            /// </summary>
            internal EventWaitHandle EventWaitHandle { get; set; }

            /// <summary>
            /// The registered wait handle.
            /// </summary>
            internal RegisteredWaitHandle RegisteredWaitHandle { get; set; }

            /// <summary>
            /// Disposes the managed objects by unregistering the callback and releasing event wait handle.
            /// </summary>
            public void Dispose()
            {
                if (this.RegisteredWaitHandle != null)
                {
                    // Unregister is called before the handle is disposed, so the thread pool no
                    // longer waits on a handle that is being closed. Nulling both fields makes a
                    // repeated Dispose do nothing.
                    this.RegisteredWaitHandle.Unregister(null);
                    this.RegisteredWaitHandle = null;
                }

                if (this.EventWaitHandle != null)
                {
                    this.EventWaitHandle.Dispose();
                    this.EventWaitHandle = null;
                }
            }
        }
    }
}
