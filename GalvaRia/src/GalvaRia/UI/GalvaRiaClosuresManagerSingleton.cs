/*
 * Collects callbacks in a process-wide set and, when ExecuteClosures is called, runs each of them
 * once and then drops them. The set is static and guarded by a lock; the instance from GetInstance
 * only gives access to it.
 */
using System;
using System.Collections.Generic;


namespace GalvaRia.UI
{
  internal sealed class GalvaRiaClosuresManagerSingleton
  {
    private static GalvaRiaClosuresManagerSingleton instance = null;

    /// <summary>
    /// Because this is a HashSet, registering the same delegate twice keeps one copy, so it runs
    /// only once.
    /// </summary>
    private static HashSet<Action> closureActions = new HashSet<Action>();

    public static GalvaRiaClosuresManagerSingleton GetInstance()
    {
      if (instance == null) {
        instance = new GalvaRiaClosuresManagerSingleton();
      }
      return instance;
    }

    public void RegisterAction(Action action)
    {
      Shared.Logger.Enter();
      lock (closureActions) {
        closureActions.Add(action);
      }
    }

    public void UnregisterAction(Action action)
    {
      Shared.Logger.Enter();
      lock (closureActions) {
        closureActions.Remove(action);
      }
    }

    public void ExecuteClosures()
    {
      Shared.Logger.Enter();
      Action[] arrClosureActions = new Action[] {};

      // Copying and clearing under the lock, then invoking outside it, lets closures register new
      // actions; those wait for the next call. If a closure throws, the remaining copied closures
      // do not run and are already cleared.
      lock (closureActions) {
        arrClosureActions = new Action[closureActions.Count];
        closureActions.CopyTo(arrClosureActions, 0);
        closureActions.Clear();
      }

      foreach (Action closure in arrClosureActions) {
        closure.Invoke();
      }
    }
  }
}
