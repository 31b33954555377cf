/*
 * Entry point that makes a native SetDllDirectory call, then hands a single AutoUpdateService
 * instance to ServiceBase.Run.
 */
namespace Milaren.Desktop.UpdateService
{
    using System.ServiceProcess;
    using Shared.Native.Kernel32;

    public static class Program
    {
        public static void Main()
        {
            NativeMethods.SetDllDirectory(string.Empty);

            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[]
            {
                new AutoUpdateService()
            };
            ServiceBase.Run(ServicesToRun);
        }
    }
}
