namespace GalvaRia
{
    using System;
    using System.Collections.Generic;

    /// <summary> Utility class for checking if a time cooldown interval has elapsed since the last key was checked. </summary>
    public sealed class Cooldown
    {
        private Dictionary<string, DateTime> map = new Dictionary<string, DateTime>();

        private readonly TimeSpan window;

        /// <summary> Initializes a new instance of the <see cref="Cooldown"/> class. </summary>
        /// <param name="window"> The time length of the cool down window. </param>
        public Cooldown(TimeSpan window)
        {
            // Negative windows are rejected; zero disables the cooldown.
            if (window < TimeSpan.FromSeconds(0))
            {
                throw new ArgumentOutOfRangeException();
            }

            this.window = window;
        }

        /// <summary> Checks whether a key had been recorded in the current time cool down window or not. </summary>
        /// <param name="key"> The key for a event. </param>
        /// <returns> Returns whether the class has recorded this key within the time cool down window or not. </returns>
        public bool Check(string key)
        {
            // With a zero window every key passes and nothing is recorded.
            if (window == TimeSpan.FromSeconds(0))
            {
                return true;
            }

            // Local clock time, so a clock change can shorten or lengthen a pending cooldown.
            var now = DateTime.Now;

            var removeKeys = new HashSet<string>();

            // Expired entries are pruned on every call, so the map holds only keys accepted within
            // the last window.
            foreach (var pair in map)
            {
                // An entry exactly one window old is still kept; it expires only once strictly
                // older.
                if ((pair.Value + window) < now)
                {
                    removeKeys.Add(pair.Key);
                }
            }

            foreach (var key2 in removeKeys)
            {
                map.Remove(key2);
            }

            // A rejected call does not refresh the stored time, so repeated checks do not extend
            // the cooldown. With a 10 second window, a key accepted at 0 s is rejected at 5 s and
            // accepted again after 10 s.
            if (map.ContainsKey(key))
            {
                return false;
            }

            map[key] = now;
            return true;
        }
    }
}
