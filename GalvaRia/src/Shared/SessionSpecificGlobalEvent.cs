/*
 * Scopes GlobalEvent operations to one Windows session by appending ".<sessionId>" to the event
 * name. Processes in the same session share an event, while other sessions get separate ones; for
 * example, "Refresh" in session 2 becomes "Refresh.2". Create, Listen, Wait and
 * SetForCurrentSession use the calling process's session. SetForAllSessions signals one event for
 * each session that SessionUtil reports.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading;

namespace Shared
{
    public static class SessionSpecificGlobalEvent
    {
        public static EventWaitHandle Create(string name, out bool created)
        {
            return GlobalEvent.Create(AddCurrentSessionIdToName(name), out created);
        }

        public static GlobalEvent.EventListener Listen(string name, WaitOrTimerCallback callback)
        {
            return GlobalEvent.Listen(AddCurrentSessionIdToName(name), callback);
        }

        public static bool Wait(string name)
        {
            return GlobalEvent.Wait(AddCurrentSessionIdToName(name));
        }

        /// <summary>
        /// The result of each GlobalEvent.Set is discarded, so callers cannot tell which sessions
        /// were signalled.
        /// </summary>
        public static void SetForAllSessions(string name)
        {
            var activeSessions = SessionUtil.GetActiveSessionsIds();
            foreach (var sessionId in activeSessions)
            {
                GlobalEvent.Set(AddSessionIdToName(name, (int)sessionId));
            }
        }

        public static bool SetForCurrentSession(string name)
        {
            return GlobalEvent.Set(AddCurrentSessionIdToName(name));
        }

        private static string AddCurrentSessionIdToName(string name)
        {
            var sessionId = Process.GetCurrentProcess().SessionId;
            return AddSessionIdToName(name, sessionId);
        }

        private static string AddSessionIdToName(string name, int currentSessionId)
        {
            // Invariant culture keeps the session number in plain digits whatever the thread's
            // culture.
            return String.Format(CultureInfo.InvariantCulture, "{0}.{1}", name, currentSessionId);
        }
    }
}
