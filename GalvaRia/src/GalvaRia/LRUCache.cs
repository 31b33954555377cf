using System;
using System.Collections.Generic;
using System.Linq;

namespace GalvaRia
{
    /// <summary>
    /// This class is a thread safe LRUCache implementation.
    /// </summary>
    public sealed class LRUCache<KEY, VALUE>
    {
        /// <summary>
        /// A cache needs room for at least one entry, or Set would evict the item it just added.
        /// </summary>
        const int MinCap = 1;
        /// <summary>
        /// The map gives O(1) lookup of the list node. Both collections must always hold the same
        /// keys.
        /// </summary>
        Dictionary<KEY, LinkedListNode<KeyValuePair<KEY, VALUE>>> map = new Dictionary<KEY, LinkedListNode<KeyValuePair<KEY, VALUE>>>();
        /// <summary>
        /// List order is recency: most recently used first, eviction from the last node.
        /// </summary>
        LinkedList<KeyValuePair<KEY, VALUE>> data = new LinkedList<KeyValuePair<KEY, VALUE>>();
        object cacheLock = new object();

        /// <summary>
        /// Maximum capacity of the cache.
        /// </summary>
        public int Cap { get; private set; } = MinCap;

        /// <summary>
        /// Creates a new LRU cache with the given maximum capacity.
        /// </summary>
        public LRUCache(int cap)
        {
            if (cap < MinCap)
            {
                throw new ArgumentOutOfRangeException(
                        nameof(cap), cap, $"Cap can not be less than {MinCap}");
            }

            this.Cap = cap;
        }

        /// <summary>
        /// The amount of elements in the cache.
        /// </summary>
        public int Count
        {
            get
            {
                // Count takes the same lock, and Set calls it while already holding it. This works
                // because Monitor locks are reentrant.
                lock (cacheLock)
                {
                    return data.Count;
                }
            }
        }

        /// <summary>
        /// Check if the cache has an element by its key without updating its recency.
        /// </summary>
        public bool Contains(KEY key)
        {
            lock (cacheLock)
            {
                return map.ContainsKey(key);
            }
        }

        /// <summary>
        /// Return the cached element by its key, it can be null.
        /// It updates the most recently used moment of the element.
        /// </summary>
        public VALUE Get(KEY key)
        {
            lock (cacheLock)
            {
                // A miss leaves the recency order unchanged and returns default, so a stored
                // default value cannot be told apart from a miss.
                if (map.TryGetValue(key, out var node))
                {
                    data.Remove(node);
                    data.AddFirst(node);
                }

                return node != null ? node.Value.Value : default(VALUE);
            }
        }

        /// <summary>
        /// Add a new element to the cache. 
        /// If it already exists, it sets its value to the new value.
        /// It updates the most recently used moment of the element.
        /// </summary>
        public bool Set(KEY key, VALUE value)
        {
            lock (cacheLock)
            {
                // Updating an existing key never evicts, since the count stays the same. It
                // returns false to signal replacement.
                if (map.TryGetValue(key, out var node))
                {
                    data.Remove(node);
                    // A fresh node replaces the old one because KeyValuePair is immutable, so the
                    // map must be repointed to it.
                    data.AddFirst(CreateNode(key, value));
                    map[key] = data.First;
                    return false;
                }
                else
                {
                    data.AddFirst(CreateNode(key, value));
                    map[key] = data.First;

                    // With cap 2 and keys A and B, setting C evicts A, which is the least recently
                    // used. Since the count grows by one, at most one eviction happens.
                    while (Count > Cap)
                    {
                        map.Remove(data.Last.Value.Key);
                        data.RemoveLast();
                    }

                    return true;
                }
            }
        }

        /// <summary>
        /// Remove element without updating its recency.
        /// </summary>
        public bool Remove(KEY key)
        {
            lock (cacheLock)
            {
                if (map.TryGetValue(key, out var node))
                {
                    data.Remove(node);
                    map.Remove(key);
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Remove all elements from the cache.
        /// </summary>
        public void Clear()
        {
            lock (cacheLock)
            {
                map.Clear();
                data.Clear();
            }
        }

        /// <summary>
        /// Creates a standalone node that can be inserted into the list.
        /// </summary>
        private static LinkedListNode<KeyValuePair<KEY, VALUE>> CreateNode(KEY key, VALUE value)
        {
            return new LinkedListNode<KeyValuePair<KEY, VALUE>>(new KeyValuePair<KEY, VALUE>(key, value));
        }
    }
}
