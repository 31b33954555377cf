using Thrift;
using Thrift.Collections;

namespace BelleLin
{
  /// <summary>
  /// Thrift sends these as integers, so existing values must never change.
  /// </summary>
  public enum RecentInteractionType
  {
    PREVIEW = 0,
    UPLOAD = 1,
    COMMENT = 2,
    OPEN = 3,
    MODIFY = 4,
  }
}
