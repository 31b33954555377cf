using BelleLin;

namespace SyncUIIPC
{
    /// <summary>
    /// Serves SyncToUI on the UI's pipe: the sync engine's calls reach the handler, on background
    /// threads.
    /// </summary>
    public sealed class UIServer : IPCServer
    {
        public UIServer(SyncToUI.ISync handler, bool useOptionalSuffix)
            : base(Utilities.Utilities.GetUniquePipeName("UIServer", useOptionalSuffix), new SyncToUI.Processor(handler)) { }
    }
}
