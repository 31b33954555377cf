/*
 * Result codes for an item token request; only Success leads to sharing.
 */
using Shared;
using SyncIPCClient;

namespace GalvaRia.Model
{
    public enum TokenReturnCode
    {
        Success      = 0,
        ErrOffline   = 1,
        ErrInvalidId = 2,
        ErrTimeout   = 3,
        ErrOther     = 4,
    }
}
