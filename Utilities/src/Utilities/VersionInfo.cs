using System;
using Shared;
using Timer = System.Timers.Timer;
using System.Reflection;

namespace Utilities
{
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    public class VersionInfo
    {
        /// <summary>
        /// A const is copied into each assembly that reads it, so those need rebuilding after a
        /// change.
        /// </summary>
        public const string Version = "2.5.127.0"; // Increment this number every time a new installer is built
    }
}
