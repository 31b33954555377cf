/*
 * Finds taskbar notification-area buttons through UI Automation and retries element lookups until
 * a deadline. EnumPromotedNotificationAreaIcons is lazy, so its lookups and exceptions happen only
 * when the result is enumerated.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Automation;

namespace Shared
{
  internal static class AutomationUtils
  {
    public const int WINDOWS11_BUILD_NUMBER = 22621;

    /// <summary>
    /// Throws TaskbarElementNotFoundException when the taskbar window is missing, or on older
    /// builds its notify window. Below the build constant it yields system-promoted buttons if
    /// present, then user-promoted ones found recursively. At or above the constant it yields the
    /// buttons under every direct child of the taskbar.
    /// </summary>
    internal static IEnumerable<AutomationElement> EnumPromotedNotificationAreaIcons(Action<string> logger = null)
    {
      logger?.Invoke("EnumPromotedNotificationAreaIcons");

      var shellTrayWnd = AutomationExtension.FindName(AutomationElement.RootElement, "Shell_TrayWnd");
      if(shellTrayWnd == null)
      {
        logger?.Invoke("Failed to find Shell_TrayWnd");
        throw new TaskbarElementNotFoundException();
      }

      if(Environment.OSVersion.Version.Build < WINDOWS11_BUILD_NUMBER)
      {
        // Windows 10 - get items from "System Promoted Notification Area" and "User Promoted Notification Area" in TrayNotifyWnd
        var trayNotifyWnd = AutomationExtension.FindName(shellTrayWnd, "TrayNotifyWnd");
        if(trayNotifyWnd == null)
        {
          logger?.Invoke("Failed to find TrayNotifyWnd");
          throw new TaskbarElementNotFoundException();
        }

        var sysPromotedNotAreaElement = AutomationExtension.FindName(trayNotifyWnd, "System Promoted Notification Area");
        if(sysPromotedNotAreaElement != null)
        {
          logger?.Invoke("Found optional System Promoted Notification Area");
          foreach(var pinnedIcon in sysPromotedNotAreaElement.EnumButtons()) yield return pinnedIcon;
        }

        var userPromotedNotAreaElement = AutomationExtension.FindName(trayNotifyWnd, "User Promoted Notification Area", recursive: true);
        if(userPromotedNotAreaElement == null)
        {
          logger?.Invoke("Failed to find User Promoted Notification Area");
          yield break;
        }

        foreach(var pinnedIcon in userPromotedNotAreaElement.EnumButtons()) yield return pinnedIcon;
      }
      else
      {
        // Windows 11 - get the buttons of each element at first level
        var children = shellTrayWnd.FindAll(TreeScope.Children, Condition.TrueCondition).Cast<AutomationElement>();
        foreach(var child in children)
        {
          foreach(var button in child.EnumButtons())
          {
            yield return button;
          }
        }
      }
    }

    /// <summary>
    /// The getter always runs at least once, and a zero timeout means exactly one attempt.
    /// Otherwise each null result sleeps one second and tries again while the elapsed time is
    /// within the timeout. Element-not-available and null-reference exceptions count as a miss and
    /// retry at once without sleeping. Other exceptions propagate.
    /// </summary>
    internal static AutomationElement GetWithTimeout(Func<AutomationElement> getter, TimeSpan timeout)
    {
      var sw = new Stopwatch();
      sw.Start();
      do
      {
        try
        {
          var element = getter.Invoke();
          if(element != null) return element;

          if(timeout != TimeSpan.Zero) System.Threading.Thread.Sleep(TimeSpan.FromSeconds(1));
        }
        catch(Exception e) when(e is ElementNotAvailableException || e is NullReferenceException)
        {
          // ignored
        }
      } while(sw.Elapsed <= timeout);

      return null;
    }

    [Serializable]
    internal class TaskbarElementNotFoundException : Exception
    {
      public TaskbarElementNotFoundException()
      {
      }
    }
  }
}
