/*
 * Named auto-reset events in the Global namespace, for signalling across processes and sessions.
 * Create opens or creates the event, and Wait and Set each use it once and dispose it. Listen
 * registers a thread-pool callback that runs on every signal until the returned listener is
 * disposed.
 */
using System;
using System.Globalization;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;

namespace Shared
{
  public static class GlobalEvent
  {
    const EventWaitHandleRights Flags = EventWaitHandleRights.Modify | EventWaitHandleRights.Synchronize;

    /// <summary>
    /// First tries to create the event with a rule granting authenticated users modify and
    /// synchronize rights. If creation is denied, it opens the existing event with those rights and
    /// created stays false. The event starts non-signalled and auto-resets, so each Set releases
    /// one waiter.
    /// </summary>
    public static EventWaitHandle Create(string name, out bool created)
    {
      created = false;

      var eventName = string.Format(CultureInfo.InvariantCulture, @"Global\{0}", name);
      try
      {
        var eventSecurity = new EventWaitHandleSecurity();
        eventSecurity.AddAccessRule(new EventWaitHandleAccessRule(new SecurityIdentifier(WellKnownSidType.AuthenticatedUserSid, null), Flags, AccessControlType.Allow));
        return new EventWaitHandle(false, EventResetMode.AutoReset, eventName, out created, eventSecurity);
      }
      catch(UnauthorizedAccessException) {}

      return EventWaitHandle.OpenExisting(eventName, Flags);
    }

    public sealed class EventListener : IDisposable
    {
      public string Name { get; internal set; }
      internal EventWaitHandle EventWaitHandle { get; set; }
      internal RegisteredWaitHandle RegisteredWaitHandle { get; set; }

      /// <summary>
      /// Unregisters the callback before disposing the handle. Nulling both makes a second Dispose
      /// a no-op.
      /// </summary>
      public void Dispose()
      {
        if(RegisteredWaitHandle != null)
        {
          RegisteredWaitHandle.Unregister(null);
          RegisteredWaitHandle = null;
        }
        if(EventWaitHandle != null)
        {
          EventWaitHandle.Dispose();
          EventWaitHandle = null;
        }
      }
    }

    public static EventListener Listen(string name, WaitOrTimerCallback callback)
    {
      var created = false;
      var listener = new EventListener { Name = name, EventWaitHandle = Create(name, out created) };
      // With executeOnlyOnce set to false the wait re-arms after every signal. The listener itself
      // is passed as the callback state.
      listener.RegisteredWaitHandle = ThreadPool.RegisterWaitForSingleObject(listener.EventWaitHandle, callback, listener, Timeout.InfiniteTimeSpan, false);
      return listener;
    }

    /// <summary>
    /// Blocks with no timeout until signalled. The result says whether this call created the event,
    /// not whether a signal arrived.
    /// </summary>
    public static bool Wait(string name)
    {
      var created = false;
      using(var signal = Create(name, out created))
      {
        signal.WaitOne();
      }
      return created;
    }

    /// <summary>
    /// Signals one waiter. The handle is disposed at once, and the result says whether this call
    /// created the event.
    /// </summary>
    public static bool Set(string name)
    {
      var created = false;
      using(var signal = Create(name, out created))
      {
        signal.Set();
      }
      return created;
    }
  }
}
