/*
 * Opens a URL with the shell's default handler. If starting the process throws, it logs the
 * exception and reports the failure over IPC with the given action type.
 */
using System;
using System.Diagnostics;

namespace GalvaRia.UI
{
  public class OpenInSystemBrowser
  {
    public virtual void OpenUrl(string url, BelleLin.OpenUrlActionType actionType)
    {
      try
      {
        var startInfo = new ProcessStartInfo(url) { UseShellExecute = true };
        Process.Start(startInfo);
      }
      catch (Exception e)
      {
        Shared.Logger.LogException(Shared.Logger.LogLevel.Error, e);
        Model.IPC.HandleOpeningUrlFailure(actionType, e.Message);
      }
    }
  }
}
