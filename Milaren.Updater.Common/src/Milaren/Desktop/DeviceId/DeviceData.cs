/*
 * Holds a device identifier (the computer system product UUID) and a format version, and converts
 * them to and from JSON with DataContractJsonSerializer. FromJsonString turns empty input or any
 * read failure into DeviceDataParsingException. Equality, hashing and both operators compare only
 * the UUID, ignoring case, so Version never decides whether two instances match.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;

namespace Milaren.Desktop.DeviceId
{
  [DataContract]
  public class DeviceData
  {
    [DataMember]
    public string ComputerSystemProductUUID;
    [DataMember]
    public int Version = 1;

    public string SerializeToJson()
    {
      using (MemoryStream memoryStream = new MemoryStream())
      {
        new DataContractJsonSerializer(typeof (DeviceData)).WriteObject(memoryStream, this);
        // WriteObject leaves the stream at its end, so without rewinding, ReadToEnd would return
        // an empty string.
        memoryStream.Position = 0L;
        using (StreamReader streamReader = new StreamReader(memoryStream))
          return streamReader.ReadToEnd();
      }
    }

    public static DeviceData FromJsonString(string jsonData)
    {
      if (string.IsNullOrWhiteSpace(jsonData))
        throw new DeviceDataParsingException("Failed to parse DeviceData Json: <empty>");
      try
      {
        DataContractJsonSerializerSettings jsonSerializerSettings = new DataContractJsonSerializerSettings();
        jsonSerializerSettings.UseSimpleDictionaryFormat = true;
        DataContractJsonSerializer jsonSerializer = new DataContractJsonSerializer(typeof (DeviceData), jsonSerializerSettings);
        using (MemoryStream memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(jsonData)))
          return jsonSerializer.ReadObject(memoryStream) as DeviceData;
      }
      catch (Exception)
      {
        throw new DeviceDataParsingException("Failed to parse DeviceData Json: " + jsonData);
      }
    }

    public override bool Equals(object obj)
    {
      if (obj == null)
        return false;
      if (object.ReferenceEquals(this, obj))
        return true;
      return obj is DeviceData deviceData && string.Equals(this.ComputerSystemProductUUID, deviceData.ComputerSystemProductUUID, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Uses the same case-insensitive comparer as Equals, so "ABC-1" and "abc-1" hash alike; a null
    /// UUID hashes to 0.
    /// </summary>
    public override int GetHashCode() => this.ComputerSystemProductUUID == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(this.ComputerSystemProductUUID);

    public static bool operator ==(DeviceData first, DeviceData second)
    {
      // The cast to object avoids calling this operator again; two nulls are equal, and null never
      // equals an instance.
      if ((object) first == null)
        return (object) second == null;
      return first.Equals(second);
    }

    public static bool operator !=(DeviceData first, DeviceData second) => !(first == second);
  }
}
