/*
 * Lists kinds of recent interaction, each pinned to a fixed integer from zero to four.
 */
using Thrift;
using Thrift.Collections;

namespace BelleLin
{
  public enum RecentInteractionType
  {
    Preview = 0,
    Upload = 1,
    Comment = 2,
    Open = 3,
    Modify = 4,
  }
}
