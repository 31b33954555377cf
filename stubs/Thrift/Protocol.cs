// Stand-in for the Apache Thrift protocol layer: the message, field and container headers, the
// binary protocol and the skip helper that the generated BelleLin code calls.
using System;
using System.Text;
using Thrift.Transport;

namespace Thrift.Protocol
{
  public enum TType : byte
  {
    Stop = 0,
    Void = 1,
    Bool = 2,
    Byte = 3,
    Double = 4,
    I16 = 6,
    I32 = 8,
    I64 = 10,
    String = 11,
    Struct = 12,
    Map = 13,
    Set = 14,
    List = 15
  }

  public enum TMessageType
  {
    Call = 1,
    Reply = 2,
    Exception = 3,
    Oneway = 4
  }

  public struct TMessage
  {
    public TMessage(string name, TMessageType type, int seqid)
    {
      Name = name;
      Type = type;
      SeqID = seqid;
    }

    public string Name { get; set; }
    public TMessageType Type { get; set; }
    public int SeqID { get; set; }
  }

  public struct TStruct
  {
    public TStruct(string name)
    {
      Name = name;
    }

    public string Name { get; set; }
  }

  public struct TField
  {
    public TField(string name, TType type, short id)
    {
      Name = name;
      Type = type;
      ID = id;
    }

    public string Name { get; set; }
    public TType Type { get; set; }
    public short ID { get; set; }
  }

  public struct TList
  {
    public TList(TType elementType, int count)
    {
      ElementType = elementType;
      Count = count;
    }

    public TType ElementType { get; set; }
    public int Count { get; set; }
  }

  public struct TSet
  {
    public TSet(TType elementType, int count)
    {
      ElementType = elementType;
      Count = count;
    }

    public TType ElementType { get; set; }
    public int Count { get; set; }
  }

  public struct TMap
  {
    public TMap(TType keyType, TType valueType, int count)
    {
      KeyType = keyType;
      ValueType = valueType;
      Count = count;
    }

    public TType KeyType { get; set; }
    public TType ValueType { get; set; }
    public int Count { get; set; }
  }

  public interface TBase
  {
    void Read(TProtocol iprot);
    void Write(TProtocol oprot);
  }

  public class TProtocolException : TException
  {
    /// <summary>
    /// This stub's exception carries only a message, while Apache Thrift's TProtocolException also
    /// carries a type code (such as DEPTH_LIMIT for the depth check below or BAD_VERSION for a bad
    /// message header), so callers here cannot tell the causes apart by type.
    /// </summary>
    public TProtocolException(string message) : base(message) { }
  }

  /// <summary>
  /// Writes and reads Thrift values on a transport. Disposing the protocol closes the transport.
  /// </summary>
  public abstract class TProtocol : IDisposable
  {
    private const int MaxRecursionDepth = 64;
    private int recursionDepth;

    protected TProtocol(TTransport trans)
    {
      Transport = trans;
    }

    public TTransport Transport { get; }

    /// <summary>Guards against a peer that nests structs without end.</summary>
    public void IncrementRecursionDepth()
    {
      if (++recursionDepth > MaxRecursionDepth)
      {
        throw new TProtocolException("Depth limit exceeded");
      }
    }

    public void DecrementRecursionDepth()
    {
      --recursionDepth;
    }

    public void Dispose()
    {
      Transport.Dispose();
    }

    public abstract void WriteMessageBegin(TMessage message);
    public abstract void WriteMessageEnd();
    public abstract void WriteStructBegin(TStruct struc);
    public abstract void WriteStructEnd();
    public abstract void WriteFieldBegin(TField field);
    public abstract void WriteFieldEnd();
    public abstract void WriteFieldStop();
    public abstract void WriteMapBegin(TMap map);
    public abstract void WriteMapEnd();
    public abstract void WriteListBegin(TList list);
    public abstract void WriteListEnd();
    public abstract void WriteSetBegin(TSet set);
    public abstract void WriteSetEnd();
    public abstract void WriteBool(bool b);
    public abstract void WriteByte(sbyte b);
    public abstract void WriteI16(short i16);
    public abstract void WriteI32(int i32);
    public abstract void WriteI64(long i64);
    public abstract void WriteDouble(double d);
    public abstract void WriteBinary(byte[] b);

    public void WriteString(string s)
    {
      WriteBinary(Encoding.UTF8.GetBytes(s));
    }

    public abstract TMessage ReadMessageBegin();
    public abstract void ReadMessageEnd();
    public abstract TStruct ReadStructBegin();
    public abstract void ReadStructEnd();
    public abstract TField ReadFieldBegin();
    public abstract void ReadFieldEnd();
    public abstract TMap ReadMapBegin();
    public abstract void ReadMapEnd();
    public abstract TList ReadListBegin();
    public abstract void ReadListEnd();
    public abstract TSet ReadSetBegin();
    public abstract void ReadSetEnd();
    public abstract bool ReadBool();
    public abstract sbyte ReadByte();
    public abstract short ReadI16();
    public abstract int ReadI32();
    public abstract long ReadI64();
    public abstract double ReadDouble();
    public abstract byte[] ReadBinary();

    public string ReadString()
    {
      return Encoding.UTF8.GetString(ReadBinary());
    }
  }

  /// <summary>
  /// Thrift's binary encoding: big-endian numbers, length-prefixed strings, a type byte and an id
  /// before each field. Messages are written with the version word (strict); both forms are read.
  /// </summary>
  public class TBinaryProtocol : TProtocol
  {
    private const uint Version1 = 0x80010000;
    private const uint VersionMask = 0xffff0000;

    private readonly bool strictRead;
    private readonly bool strictWrite;
    private readonly byte[] buffer = new byte[8];

    public TBinaryProtocol(TTransport trans, bool strictRead = false, bool strictWrite = true)
      : base(trans)
    {
      this.strictRead = strictRead;
      this.strictWrite = strictWrite;
    }

    public override void WriteMessageBegin(TMessage message)
    {
      if (strictWrite)
      {
        WriteI32((int)(Version1 | (uint)message.Type));
        WriteString(message.Name);
      }
      else
      {
        WriteString(message.Name);
        WriteByte((sbyte)message.Type);
      }
      WriteI32(message.SeqID);
    }

    public override void WriteMessageEnd() { }
    public override void WriteStructBegin(TStruct struc) { }
    public override void WriteStructEnd() { }

    public override void WriteFieldBegin(TField field)
    {
      WriteByte((sbyte)field.Type);
      WriteI16(field.ID);
    }

    public override void WriteFieldEnd() { }

    public override void WriteFieldStop()
    {
      WriteByte((sbyte)TType.Stop);
    }

    public override void WriteMapBegin(TMap map)
    {
      WriteByte((sbyte)map.KeyType);
      WriteByte((sbyte)map.ValueType);
      WriteI32(map.Count);
    }

    public override void WriteMapEnd() { }

    public override void WriteListBegin(TList list)
    {
      WriteByte((sbyte)list.ElementType);
      WriteI32(list.Count);
    }

    public override void WriteListEnd() { }

    public override void WriteSetBegin(TSet set)
    {
      WriteByte((sbyte)set.ElementType);
      WriteI32(set.Count);
    }

    public override void WriteSetEnd() { }

    public override void WriteBool(bool b)
    {
      WriteByte(b ? (sbyte)1 : (sbyte)0);
    }

    public override void WriteByte(sbyte b)
    {
      buffer[0] = (byte)b;
      Transport.Write(buffer, 0, 1);
    }

    public override void WriteI16(short i16)
    {
      WriteBigEndian(i16, 2);
    }

    public override void WriteI32(int i32)
    {
      WriteBigEndian(i32, 4);
    }

    public override void WriteI64(long i64)
    {
      WriteBigEndian(i64, 8);
    }

    public override void WriteDouble(double d)
    {
      WriteI64(BitConverter.DoubleToInt64Bits(d));
    }

    public override void WriteBinary(byte[] b)
    {
      WriteI32(b.Length);
      Transport.Write(b, 0, b.Length);
    }

    private void WriteBigEndian(long value, int size)
    {
      for (int i = size - 1; i >= 0; i--)
      {
        buffer[i] = (byte)value;
        value >>= 8;
      }
      Transport.Write(buffer, 0, size);
    }

    public override TMessage ReadMessageBegin()
    {
      int size = ReadI32();
      if (size < 0)
      {
        if (((uint)size & VersionMask) != Version1)
        {
          throw new TProtocolException("Bad version in ReadMessageBegin: " + size);
        }
        string name = ReadString();
        return new TMessage(name, (TMessageType)(size & 0xff), ReadI32());
      }
      if (strictRead)
      {
        throw new TProtocolException("Missing version in ReadMessageBegin");
      }
      string oldName = Encoding.UTF8.GetString(ReadBytes(size));
      var type = (TMessageType)ReadByte();
      return new TMessage(oldName, type, ReadI32());
    }

    public override void ReadMessageEnd() { }

    public override TStruct ReadStructBegin()
    {
      return new TStruct();
    }

    public override void ReadStructEnd() { }

    public override TField ReadFieldBegin()
    {
      var type = (TType)ReadByte();
      return new TField(null, type, type == TType.Stop ? (short)0 : ReadI16());
    }

    public override void ReadFieldEnd() { }

    public override TMap ReadMapBegin()
    {
      var keyType = (TType)ReadByte();
      var valueType = (TType)ReadByte();
      return new TMap(keyType, valueType, ReadCount());
    }

    public override void ReadMapEnd() { }

    public override TList ReadListBegin()
    {
      var elementType = (TType)ReadByte();
      return new TList(elementType, ReadCount());
    }

    public override void ReadListEnd() { }

    public override TSet ReadSetBegin()
    {
      var elementType = (TType)ReadByte();
      return new TSet(elementType, ReadCount());
    }

    public override void ReadSetEnd() { }

    public override bool ReadBool()
    {
      return ReadByte() == 1;
    }

    public override sbyte ReadByte()
    {
      return (sbyte)ReadBytes(1)[0];
    }

    public override short ReadI16()
    {
      return (short)ReadBigEndian(2);
    }

    public override int ReadI32()
    {
      return (int)ReadBigEndian(4);
    }

    public override long ReadI64()
    {
      return ReadBigEndian(8);
    }

    public override double ReadDouble()
    {
      return BitConverter.Int64BitsToDouble(ReadI64());
    }

    public override byte[] ReadBinary()
    {
      return ReadBytes(ReadCount());
    }

    private int ReadCount()
    {
      int count = ReadI32();
      if (count < 0)
      {
        throw new TProtocolException("Negative length: " + count);
      }
      return count;
    }

    private byte[] ReadBytes(int count)
    {
      var bytes = new byte[count];
      Transport.ReadAll(bytes, 0, count);
      return bytes;
    }

    private long ReadBigEndian(int size)
    {
      Transport.ReadAll(buffer, 0, size);
      long value = 0;
      for (int i = 0; i < size; i++)
      {
        value = (value << 8) | buffer[i];
      }
      // Sign-extends values shorter than 8 bytes.
      int shift = 64 - 8 * size;
      return (value << shift) >> shift;
    }
  }

  public static class TProtocolUtil
  {
    /// <summary>Reads and drops one value of the given type, with everything nested in it.</summary>
    public static void Skip(TProtocol prot, TType type)
    {
      prot.IncrementRecursionDepth();
      try
      {
        switch (type)
        {
          case TType.Bool: prot.ReadBool(); break;
          case TType.Byte: prot.ReadByte(); break;
          case TType.I16: prot.ReadI16(); break;
          case TType.I32: prot.ReadI32(); break;
          case TType.I64: prot.ReadI64(); break;
          case TType.Double: prot.ReadDouble(); break;
          case TType.String: prot.ReadBinary(); break;
          case TType.Struct:
            prot.ReadStructBegin();
            while (true)
            {
              TField field = prot.ReadFieldBegin();
              if (field.Type == TType.Stop)
              {
                break;
              }
              Skip(prot, field.Type);
              prot.ReadFieldEnd();
            }
            prot.ReadStructEnd();
            break;
          case TType.Map:
            TMap map = prot.ReadMapBegin();
            for (int i = 0; i < map.Count; i++)
            {
              Skip(prot, map.KeyType);
              Skip(prot, map.ValueType);
            }
            prot.ReadMapEnd();
            break;
          case TType.Set:
            TSet set = prot.ReadSetBegin();
            for (int i = 0; i < set.Count; i++)
            {
              Skip(prot, set.ElementType);
            }
            prot.ReadSetEnd();
            break;
          case TType.List:
            TList list = prot.ReadListBegin();
            for (int i = 0; i < list.Count; i++)
            {
              Skip(prot, list.ElementType);
            }
            prot.ReadListEnd();
            break;
          default:
            throw new TProtocolException("Unknown type: " + type);
        }
      }
      finally
      {
        prot.DecrementRecursionDepth();
      }
    }
  }
}
