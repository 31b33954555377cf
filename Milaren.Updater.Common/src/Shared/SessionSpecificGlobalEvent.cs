using System.Globalization;
using System.Threading;

namespace Shared
{
	/// <summary>
	/// Helpers for adding session id to event name. 
	/// Properties of global event for a Windows service:
	/// - visible from all sessions 
	/// - not visible to logon user with limited privileges
	/// - reset every restart of OS
	/// </summary>
	public static class SessionSpecificGlobalEvent
	{
		public static EventWaitHandle Create(string name, out bool created)
		{
			name = AddCurrentSessionIdToName(name);
			// Each session gets its own event, because the name is suffixed with the session id,
			// as in "Name.1".
			return GlobalEvent.Create(name, out created);
		}

		public static GlobalEvent.EventListener Listen(string name, WaitOrTimerCallback callback)
		{
		    name = AddCurrentSessionIdToName(name);
		    return GlobalEvent.Listen(name, callback);
		}

		public static bool Wait(string name)
		{
			name = AddCurrentSessionIdToName(name);
			return GlobalEvent.Wait(name);
		}

		/// <summary>
		/// Covers active and disconnected sessions; the result of each Set call is ignored, so a
		/// session whose event was never created is skipped silently.
		/// </summary>
		public static void SetForAllSessions(string name)
		{
			var sessionIds = SessionUtil.GetActiveSessionsIds();
			foreach (var sessionId in sessionIds)
			{
				Shared.GlobalEvent.Set(AddSessionIdToName(name, (int)sessionId));
			}
		}

		public static bool SetForCurrentSession(string name)
		{
			name = AddCurrentSessionIdToName(name);
			return GlobalEvent.Set(name);
		}

		private static string AddCurrentSessionIdToName(string name)
		{
			// This is the id of the session this process runs in, which may differ from the active
			// console session.
			var currentSessionId = System.Diagnostics.Process.GetCurrentProcess().SessionId;
			return AddSessionIdToName(name, currentSessionId);
		}

		private static string AddSessionIdToName(string name, int currentSessionId)
		{
			return string.Format(CultureInfo.InvariantCulture, "{0}.{1}", name, currentSessionId);
		}
	}
}
