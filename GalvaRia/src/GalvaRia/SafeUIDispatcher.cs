/*
 * Forwards work to the WPF application's dispatcher, and logs and skips the call when there is no
 * current Application or dispatcher. BeginInvoke queues the work without waiting and ignores a
 * null delegate. Invoke blocks until the delegate has run and returns its result, or null when
 * there is no dispatcher. Listen and ListenForCurrentSession turn an Action into a wait callback
 * that posts it to the UI thread when the named event fires.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Shared;

namespace GalvaRia
{
    internal static class SafeUIDispatcher
    {
        internal static void BeginInvoke(Delegate method, params object[] args)
        {
            Logger.Enter();
            if (Application.Current == null)
            {
                Logger.Info("Current application is null");
                return;
            }
            if (Application.Current.Dispatcher == null)
            {
                Logger.Info("Current application dispatcher is null");
                return;
            }
            if (method != null)
            {
                Application.Current.Dispatcher.BeginInvoke(method, args);
            }
        }

        internal static void BeginInvoke(DispatcherPriority priority, Delegate method)
        {
            Logger.Enter();
            if (Application.Current == null)
            {
                Logger.Info("Current application is null");
                return;
            }
            if (Application.Current.Dispatcher == null)
            {
                Logger.Info("Current application dispatcher is null");
                return;
            }
            if (method != null)
            {
                Application.Current.Dispatcher.BeginInvoke(priority, method);
            }
        }

        internal static void BeginInvoke(Action action)
        {
            // Empty arguments route to the params overload, whose null check drops a null action.
            BeginInvoke(action, new object[] { });
        }

        internal static object Invoke(Delegate method, params object[] args)
        {
            Logger.Enter();
            if (Application.Current == null)
            {
                Logger.Info("Current application is null");
                return null;
            }
            if (Application.Current.Dispatcher == null)
            {
                Logger.Info("Current application dispatcher is null");
                return null;
            }
            return Application.Current.Dispatcher.Invoke(method, args);
        }

        internal static object Invoke(Action action)
        {
            return Invoke(action, new object[] { });
        }

        internal static GlobalEvent.EventListener Listen(string name, Action callback)
        {
            var cb = CreateWaitOrTimerCallback(name, callback);
            return GlobalEvent.Listen(name, cb);
        }

        internal static GlobalEvent.EventListener ListenForCurrentSession(string name, Action callback)
        {
            var cb = CreateWaitOrTimerCallback(name, callback);
            return SessionSpecificGlobalEvent.Listen(name, cb);
        }

        private static WaitOrTimerCallback CreateWaitOrTimerCallback(string name, Action callback)
        {
            Logger.Info($"name: {name}");
            // When timedOut is true, the returned callback only logs. Otherwise it posts callback
            // through BeginInvoke, so it runs on the UI thread and not on the thread that reported
            // the event.
            return (state, timedOut) =>
            {
                // state is logged as a listener name only when it is a GlobalEvent.EventListener;
                // otherwise the name prints empty.
                Logger.Info($"Event triggered - state name: {(state as GlobalEvent.EventListener)?.Name}, name: {name}, timed out: {timedOut}");
                if (!timedOut)
                {
                    BeginInvoke(callback);
                }
            };
        }
    }
}
