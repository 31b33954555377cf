/*
 * Immutable progress report for a sync cleanup, holding the state, the items done so far, the
 * total and a byte count. Enums.Convert maps the engine's three cleanup states onto the local
 * enum.
 */
using BelleLin;
using Shared;
using System;
using System.ComponentModel;

namespace GalvaRia.Model
{
    public sealed class SyncCleanupProgress
    {
        public SyncCleanupProgress(CleanupState state, int count, int total, long bytes)
        {
            State = state;
            Count = count;
            Total = total;
            Bytes = bytes;
        }

        public CleanupState State { get; }
        public int Count { get; }
        public int Total { get; }
        public long Bytes { get; }

        public static class Enums
        {
            /// <summary>
            /// Each engine state maps to the same-named member without its k prefix; any other
            /// value is logged and throws InvalidEnumArgumentException.
            /// </summary>
            public static CleanupState Convert(BelleLin.SyncCleanupState value)
            {
                switch (value)
                {
                    case BelleLin.SyncCleanupState.kCleaning: return CleanupState.Cleaning;
                    case BelleLin.SyncCleanupState.kDone: return CleanupState.Done;
                    case BelleLin.SyncCleanupState.kDoneWithLeftovers: return CleanupState.DoneWithLeftovers;
                    default:
                        Logger.Error($"Bad enum - value: {value}");
                        throw new InvalidEnumArgumentException();
                }
            }
        }

        public enum CleanupState
        {
            Cleaning,
            Done,
            DoneWithLeftovers,
            /// <summary>
            /// Convert never returns Unknown; a caller gets it only by assigning it directly.
            /// </summary>
            Unknown
        }
    }
}
