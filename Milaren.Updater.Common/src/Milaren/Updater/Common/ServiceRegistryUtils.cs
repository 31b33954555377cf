/*
 * Reads a string value under HKEY_CURRENT_USER\SOFTWARE\Milaren\Milaren as a logged-on user sees
 * it. The active console session is tried first, then each active session. For each session,
 * GetRegistryValueFromSession takes the user token, impersonates it, opens that user's hive and
 * queries the value. Any exception ends the search, and the caller gets the default value.
 */
using System;
using System.Security.Principal;
using System.Text;
using Shared;
using Shared.Native.AdvAPI32;
using Shared.Native.Kernel32;
using Shared.Native.WTSAPI32;
using static Shared.Native.AdvAPI32.NativeMethods;
using static Shared.Native.Kernel32.NativeMethods;
using static Shared.Native.WTSAPI32.NativeMethods;
namespace Milaren.Updater.Common
{
  public static class ServiceRegistryUtils
  {
    private const string RegistrySubKey = "SOFTWARE\\Milaren\\Milaren";

    public static string GetCurrentUserString(string name, string defaultValue = null)
    {
      object result;
      // A missing value, a failed lookup or a non-string result all give defaultValue.
      return ServiceRegistryUtils.GetCurrentUserRegistryValue(name, out result) && result is string ? result as string : defaultValue;
    }

    private static bool GetCurrentUserRegistryValue(string name, out object result)
    {
      result = null;
      bool currentUserRegistryValue = false;
      try
      {
        uint activeConsoleSessionId = WTSGetActiveConsoleSessionId();
        // uint.MaxValue means no session is attached to the console, so only the other sessions
        // are tried.
        if (activeConsoleSessionId != uint.MaxValue)
          currentUserRegistryValue = ServiceRegistryUtils.GetRegistryValueFromSession(name, activeConsoleSessionId, out result);
        // Also reached when the console user lacks the value, so another logged-on user's value
        // can be returned.
        if (!currentUserRegistryValue)
          currentUserRegistryValue = ServiceRegistryUtils.GetAnyActiveUserRegistryValue(name, out result);
      }
      catch
      {
      }
      return currentUserRegistryValue;
    }

    private static bool GetRegistryValueFromSession(
      string name,
      uint sessionId,
      out object result)
    {
      result = null;
      IntPtr duplicateTokenHandle = IntPtr.Zero;
      IntPtr hKeyCurrentUser = IntPtr.Zero;
      IntPtr phkResult = IntPtr.Zero;
      try
      {
        if (!WTSQueryUserToken(sessionId, out duplicateTokenHandle) || duplicateTokenHandle == IntPtr.Zero)
          return result != null;
        // RegOpenCurrentUser opens the impersonated user's hive rather than the caller's own.
        using (WindowsIdentity.Impersonate(duplicateTokenHandle))
        {
          if (RegOpenCurrentUser(REGSAM.KEY_READ, out hKeyCurrentUser) == 0 && RegOpenKeyEx(hKeyCurrentUser, RegistrySubKey, 0U, REGSAM.KEY_READ, out phkResult) == 0)
          {
            uint lpType = 0;
            uint lpcbData = 0;
            // This first query passes no buffer, only to learn the data size; the second fills a
            // builder of that capacity.
            if (RegQueryValueEx(phkResult, name, IntPtr.Zero, out lpType, null, ref lpcbData) == 0)
            {
              StringBuilder builder = new StringBuilder((int) lpcbData);
              if (RegQueryValueEx(phkResult, name, IntPtr.Zero, out lpType, builder, ref lpcbData) == 0)
                result = builder.ToString();
            }
          }
        }
      }
      finally
      {
        // Impersonation has already ended here, and the handles close in the reverse order of
        // opening.
        if (phkResult != IntPtr.Zero)
          RegCloseKey(phkResult);
        if (hKeyCurrentUser != IntPtr.Zero)
          RegCloseKey(hKeyCurrentUser);
        if (duplicateTokenHandle != IntPtr.Zero)
          CloseHandle(duplicateTokenHandle);
      }
      return result != null;
    }

    private static bool GetAnyActiveUserRegistryValue(string name, out object result)
    {
      result = null;
      foreach (uint activeSessionsId in SessionUtil.GetActiveSessionsIds())
      {
        // The first session yielding a value wins; the order comes from SessionUtil.
        if (ServiceRegistryUtils.GetRegistryValueFromSession(name, activeSessionsId, out result) && result != null)
          return true;
      }
      return false;
    }
  }
}
