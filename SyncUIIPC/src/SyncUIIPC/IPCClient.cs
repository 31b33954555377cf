using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Runtime.InteropServices;
using System.Threading;
using Shared;
using Thrift;
using Thrift.Protocol;
using Thrift.Transport;

namespace SyncUIIPC
{
    /// <summary>
    /// A Thrift client of type T on a named pipe. The pipe is connected on first use. A call that
    /// fails on the link drops the connection, so the next call connects again; no call throws.
    /// Calls from several threads are sent one at a time, since each waits for its own reply.
    /// </summary>
    public abstract class IPCClient<T> : IDisposable where T : class, IDisposable
    {
        private const int ConnectTimeoutMs = 100;
        private const int WaitStepMs = 100;

        private readonly string pipeName;
        private readonly int connectionAttempts;
        private readonly object sendLock = new object();
        private TNamedPipeClientTransport transport;
        private T client;
        private bool disabled;

        /// <param name="connectionAttempts">The total number of tries to connect; the wait after try n is n times 100 ms.</param>
        protected IPCClient(string pipeName, int connectionAttempts = 10)
        {
            this.pipeName = pipeName;
            this.connectionAttempts = connectionAttempts;
        }

        /// <summary>
        /// The connected client, or null when the server could not be reached or Disable was called.
        /// </summary>
        protected T Client
        {
            get
            {
                lock (sendLock)
                {
                    if (client == null && !disabled)
                    {
                        Connect();
                    }
                    return client;
                }
            }
        }

        /// <summary>
        /// Runs send, which calls Client, and swallows its failure. With secureServer the call is made
        /// only when the process serving the pipe carries our signature.
        /// </summary>
        protected void TrySend(Action send, bool secureServer = false)
        {
            lock (sendLock)
            {
                try
                {
                    if (secureServer && (Client == null || !ServerIsSigned()))
                    {
                        Logger.Error($"Not sending to an unverified server - pipe: '{pipeName}'");
                        return;
                    }
                    send();
                }
                catch (Exception e)
                {
                    Logger.Warning($"Call failed - pipe: '{pipeName}', error: {e.GetType().Name}: {e.Message}");
                    if (e is IOException || e is ObjectDisposedException || (e is TException && !(e is TApplicationException)))
                    {
                        Drop();
                    }
                }
            }
        }

        /// <summary>
        /// Closes the connection and makes no new one; later calls do nothing.
        /// </summary>
        public void Disable()
        {
            lock (sendLock)
            {
                disabled = true;
                Drop();
            }
        }

        public void Dispose()
        {
            Disable();
        }

        private void Connect()
        {
            for (int attempt = 1; attempt <= connectionAttempts; attempt++)
            {
                var pipe = new TNamedPipeClientTransport(pipeName, ConnectTimeoutMs);
                try
                {
                    pipe.Open();
                    transport = pipe;
                    client = (T)Activator.CreateInstance(typeof(T), new TBinaryProtocol(pipe));
                    Logger.Info($"Connected - pipe: '{pipeName}', attempt: {attempt}");
                    return;
                }
                catch (TTransportException)
                {
                    if (attempt < connectionAttempts)
                    {
                        Thread.Sleep(attempt * WaitStepMs);
                    }
                }
            }
            Logger.Warning($"Cannot connect - pipe: '{pipeName}', attempts: {connectionAttempts}");
        }

        private void Drop()
        {
            client?.Dispose();
            client = null;
            transport = null;
        }

        private bool ServerIsSigned()
        {
            if (!NativeMethods.GetNamedPipeServerProcessId(transport.Pipe.SafePipeHandle, out uint processId))
            {
                return false;
            }
            using (var process = Process.GetProcessById((int)processId))
            {
                return CertificateVerifier.VerifyEmbeddedSignature(process.MainModule.FileName);
            }
        }
    }

    internal static class NativeMethods
    {
        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern bool GetNamedPipeServerProcessId(SafeHandle pipe, out uint serverProcessId);
    }
}
