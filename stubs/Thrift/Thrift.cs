// Stand-in for the synchronous Apache Thrift runtime: the exception, processor and collection types
// that the generated BelleLin code (Thrift 0.9.3 C# style) calls, written from those callers.
using System;
using System.Collections.Generic;
using Thrift.Protocol;

namespace Thrift
{
  public class TException : Exception
  {
    public TException() { }
    public TException(string message) : base(message) { }
  }

  /// <summary>
  /// An error that crosses the link: a processor writes it as an Exception message, a client reads
  /// it back and throws it.
  /// </summary>
  public class TApplicationException : TException
  {
    public enum ExceptionType
    {
      Unknown,
      UnknownMethod,
      InvalidMessageType,
      WrongMethodName,
      BadSequenceID,
      MissingResult,
      InternalError,
      ProtocolError,
      InvalidTransform,
      InvalidProtocol,
      UnsupportedClientType
    }

    public ExceptionType Type { get; }

    public TApplicationException() { }

    public TApplicationException(ExceptionType type, string message) : base(message)
    {
      Type = type;
    }

    public static TApplicationException Read(TProtocol iprot)
    {
      string message = null;
      var type = ExceptionType.Unknown;
      iprot.ReadStructBegin();
      while (true)
      {
        TField field = iprot.ReadFieldBegin();
        if (field.Type == TType.Stop)
        {
          break;
        }
        if (field.ID == 1 && field.Type == TType.String)
        {
          message = iprot.ReadString();
        }
        else if (field.ID == 2 && field.Type == TType.I32)
        {
          type = (ExceptionType)iprot.ReadI32();
        }
        else
        {
          TProtocolUtil.Skip(iprot, field.Type);
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
      return new TApplicationException(type, message);
    }

    public void Write(TProtocol oprot)
    {
      oprot.WriteStructBegin(new TStruct("TApplicationException"));
      if (!string.IsNullOrEmpty(Message))
      {
        oprot.WriteFieldBegin(new TField("message", TType.String, 1));
        oprot.WriteString(Message);
        oprot.WriteFieldEnd();
      }
      oprot.WriteFieldBegin(new TField("type", TType.I32, 2));
      oprot.WriteI32((int)Type);
      oprot.WriteFieldEnd();
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }
  }

  /// <summary>
  /// Reads one call from iprot, runs it on the handler and writes the reply to oprot. Returns false
  /// once the peer has closed the connection.
  /// </summary>
  public interface TProcessor
  {
    bool Process(TProtocol iprot, TProtocol oprot);
  }
}

namespace Thrift.Collections
{
  /// <summary>The set type that generated code uses for a Thrift set.</summary>
  [Serializable]
  public class THashSet<T> : HashSet<T>
  {
  }
}
