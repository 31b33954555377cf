// Stand-in for the Apache Thrift transport layer: a transport over a connected stream, and the
// named-pipe client and server transports that SyncUIIPC uses between the UI and the sync engine.
using System;
using System.IO;
using System.IO.Pipes;

namespace Thrift.Transport
{
  public class TTransportException : TException
  {
    public enum ExceptionType
    {
      Unknown,
      NotOpen,
      TimedOut,
      EndOfFile
    }

    public TTransportException(ExceptionType type, string message) : base(message)
    {
      Type = type;
    }

    public ExceptionType Type { get; }
  }

  public abstract class TTransport : IDisposable
  {
    public abstract void Open();
    public abstract void Close();
    public abstract int Read(byte[] buf, int off, int len);
    public abstract void Write(byte[] buf, int off, int len);
    public abstract void Flush();

    /// <summary>Reads exactly len bytes; the peer closing the connection first is EndOfFile.</summary>
    public void ReadAll(byte[] buf, int off, int len)
    {
      while (len > 0)
      {
        int got = Read(buf, off, len);
        if (got <= 0)
        {
          throw new TTransportException(TTransportException.ExceptionType.EndOfFile, "Cannot read, remote side has closed");
        }
        off += got;
        len -= got;
      }
    }

    public void Dispose()
    {
      Close();
    }
  }

  /// <summary>
  /// A transport over a connected stream. Writes are collected until Flush, which sends the whole
  /// message in one write.
  /// </summary>
  public class TStreamTransport : TTransport
  {
    private readonly MemoryStream writeBuffer = new MemoryStream();

    public TStreamTransport(Stream stream)
    {
      Stream = stream;
    }

    protected Stream Stream { get; set; }

    public override void Open() { }

    public override void Close()
    {
      Stream?.Dispose();
      Stream = null;
    }

    public override int Read(byte[] buf, int off, int len)
    {
      return OpenStream().Read(buf, off, len);
    }

    public override void Write(byte[] buf, int off, int len)
    {
      writeBuffer.Write(buf, off, len);
    }

    public override void Flush()
    {
      var stream = OpenStream();
      stream.Write(writeBuffer.GetBuffer(), 0, (int)writeBuffer.Length);
      writeBuffer.SetLength(0);
      stream.Flush();
    }

    private Stream OpenStream()
    {
      return Stream ?? throw new TTransportException(TTransportException.ExceptionType.NotOpen, "Transport not open");
    }
  }

  /// <summary>The client end of a named pipe on this machine; Open waits up to the timeout for the server.</summary>
  public class TNamedPipeClientTransport : TStreamTransport
  {
    private readonly string pipeName;
    private readonly int timeoutMs;

    public TNamedPipeClientTransport(string pipeName, int timeoutMs)
      : base(null)
    {
      this.pipeName = pipeName;
      this.timeoutMs = timeoutMs;
    }

    /// <summary>The connected pipe, for checks on the process at its other end.</summary>
    public NamedPipeClientStream Pipe => Stream as NamedPipeClientStream;

    public override void Open()
    {
      var pipe = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut);
      try
      {
        pipe.Connect(timeoutMs);
      }
      catch (Exception e) when (e is TimeoutException || e is IOException)
      {
        pipe.Dispose();
        throw new TTransportException(TTransportException.ExceptionType.NotOpen, $"Cannot connect to pipe '{pipeName}': {e.Message}");
      }
      Stream = pipe;
    }
  }

  /// <summary>
  /// The server end of a named pipe: each Accept waits for one client on a new instance of the pipe,
  /// so several clients can be served at once. Close ends a waiting Accept.
  /// </summary>
  public class TNamedPipeServerTransport : IDisposable
  {
    private readonly string pipeName;
    private readonly object locker = new object();
    private NamedPipeServerStream waiting;
    private bool closed;

    public TNamedPipeServerTransport(string pipeName)
    {
      this.pipeName = pipeName;
    }

    /// <summary>Returns the next connected client, or null once the transport is closed.</summary>
    public TTransport Accept()
    {
      NamedPipeServerStream pipe;
      lock (locker)
      {
        if (closed)
        {
          return null;
        }
        pipe = waiting = new NamedPipeServerStream(pipeName, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte);
      }
      try
      {
        pipe.WaitForConnection();
      }
      catch (Exception) when (closed)
      {
      }
      lock (locker)
      {
        waiting = null;
        if (closed)
        {
          pipe.Dispose();
          return null;
        }
      }
      return new TStreamTransport(pipe);
    }

    public void Close()
    {
      NamedPipeServerStream pipe;
      lock (locker)
      {
        closed = true;
        pipe = waiting;
      }
      if (pipe == null)
      {
        return;
      }
      // A blocked WaitForConnection does not return on every platform when its pipe is disposed,
      // so a client connection releases it first.
      try
      {
        using (var wake = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut))
        {
          wake.Connect(100);
        }
      }
      catch (Exception)
      {
      }
      pipe.Dispose();
    }

    public void Dispose()
    {
      Close();
    }
  }
}
