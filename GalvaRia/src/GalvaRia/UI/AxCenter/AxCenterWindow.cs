using Microsoft.Extensions.FileProviders;
using Shared.UI.XPlatformDesktop;

namespace GalvaRia.UI.AxCenter
{
    /// <summary>
    /// The desktop AX Center: the page embedded under StaticContent, whose calls
    /// DesktopAICenterIPCHandler answers. The engine's context query becomes the page's URL query.
    /// </summary>
    internal sealed class AxCenterWindow : XPlatformDesktopWindow
    {
        private const string LogTag = "AxCenter";
        private const string StartupTarget = "StaticContent/index.html";

        internal AxCenterWindow(string contextQuery)
            : base(StartupTarget, contextQuery, new DesktopAICenterIPCHandler(LogTag), LogTag,
                   new EmbeddedFileProvider(typeof(AxCenterWindow).Assembly, typeof(AxCenterWindow).Namespace))
        {
            Title = Properties.Resources.MilarenAIFeatureName;
        }
    }
}
