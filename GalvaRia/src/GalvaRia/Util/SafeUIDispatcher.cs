/*
 * Marshals delegates onto the WPF application's dispatcher. When there is no current application
 * or no dispatcher, the call is logged and dropped instead. BeginInvoke queues the work and
 * returns immediately. Invoke blocks until the delegate has run on the dispatcher thread and
 * returns its result, or null when the call was dropped.
 */
namespace GalvaRia.Util
{
    using System;
    using System.Windows;

    public static class SafeUIDispatcher
    {
        public static void BeginInvoke(Delegate method, params object[] args)
        {
            Utilities.Logging.Info("SafeUIDispatcher.BeginInvoke");

            if (Application.Current == null)
            {
                Utilities.Logging.Info("SafeUIDispatcher.BeginInvoke", "Current application is null");
                return;
            }

            if (Application.Current.Dispatcher == null)
            {
                Utilities.Logging.Info("SafeUIDispatcher.BeginInvoke", "Current application dispatcher is null");
                return;
            }

            Application.Current.Dispatcher.BeginInvoke(method, args);
        }

        public static void BeginInvoke(Action action)
        {
            // An empty argument array matches the parameterless Action.
            BeginInvoke(action, new object[0]);
        }

        public static object Invoke(Delegate method, params object[] args)
        {
            Utilities.Logging.Info("SafeUIDispatcher.Invoke");

            if (Application.Current == null)
            {
                Utilities.Logging.Info("SafeUIDispatcher.Invoke", "Current application is null");
                // A null result here cannot be told apart from a delegate that itself returned
                // null.
                return null;
            }

            if (Application.Current.Dispatcher == null)
            {
                Utilities.Logging.Info("SafeUIDispatcher.Invoke", "Current application dispatcher is null");
                return null;
            }

            return Application.Current.Dispatcher.Invoke(method, args);
        }

        public static object Invoke(Action action)
        {
            return Invoke(action, new object[0]);
        }
    }
}
