using System;
using System.Collections.Generic;
using System.Threading;
using Shared;
using Thrift;
using Thrift.Protocol;
using Thrift.Transport;

namespace SyncUIIPC
{
    /// <summary>
    /// Serves a Thrift processor on a named pipe. Each client connection is served on its own
    /// background thread, so a handler that blocks holds up neither other clients nor the caller of
    /// Start.
    /// </summary>
    public class IPCServer : IDisposable
    {
        private readonly string pipeName;
        private readonly TProcessor processor;
        private readonly TNamedPipeServerTransport listener;
        /// <summary>
        /// Holds the open connections. It is locked on itself, so Dispose can close them from
        /// another thread.
        /// </summary>
        private readonly List<TTransport> connections = new List<TTransport>();
        private bool disposed;

        public IPCServer(string pipeName, TProcessor processor)
        {
            this.pipeName = pipeName;
            this.processor = processor;
            listener = new TNamedPipeServerTransport(pipeName);
        }

        public void Start()
        {
            Logger.Info($"Listening - pipe: '{pipeName}'");
            // Background thread, so it does not keep the process alive.
            new Thread(AcceptLoop) { IsBackground = true, Name = pipeName }.Start();
        }

        public void Dispose()
        {
            listener.Close();
            lock (connections)
            {
                // Set under the same lock that AcceptLoop checks. A connection accepted during
                // Dispose is then closed there instead of being added to a list nobody will empty.
                disposed = true;
                connections.ForEach(connection => connection.Close());
                connections.Clear();
            }
        }

        private void AcceptLoop()
        {
            while (true)
            {
                var connection = listener.Accept();
                // A null connection ends the loop.
                if (connection == null)
                {
                    return;
                }
                lock (connections)
                {
                    if (disposed)
                    {
                        connection.Close();
                        return;
                    }
                    connections.Add(connection);
                }
                // Each client gets its own thread, which captures this iteration's connection.
                new Thread(() => Serve(connection)) { IsBackground = true, Name = pipeName }.Start();
            }
        }

        private void Serve(TTransport connection)
        {
            var protocol = new TBinaryProtocol(connection);
            try
            {
                // Each Process call handles one message. The loop ends when it returns false or
                // throws.
                while (processor.Process(protocol, protocol))
                {
                }
            }
            catch (Exception e)
            {
                Logger.Warning($"Connection ended - pipe: '{pipeName}', error: {e.GetType().Name}: {e.Message}");
            }
            // Reached both after a normal end and after an exception.
            lock (connections)
            {
                connections.Remove(connection);
            }
            connection.Close();
        }
    }
}
