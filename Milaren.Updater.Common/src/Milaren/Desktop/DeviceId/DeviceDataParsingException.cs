using System;

namespace Milaren.Desktop.DeviceId
{
  /// <summary>
  /// Stored device data that can't be read back; the message carries the raw input.
  /// </summary>
  public class DeviceDataParsingException : Exception
  {
    public DeviceDataParsingException(string message)
      : base(message)
    {
    }
  }
}
