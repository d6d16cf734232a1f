/*
 * Keeps values with a per-item expiry time and sweeps them on a timer that fires first after one
 * maintenance interval and then every interval. Adds, lookups and the sweep all lock the same
 * inner dictionary. The expiry handler runs outside that lock, so it may call back into the
 * dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Shared
{
    /// <summary>
    /// Set removeItem to false to keep the item (its life is not renewed).
    /// </summary>
    public delegate void OnItemExpireDel<K, V>(K key, V value, ref bool removeItem);

    /// <summary>
    /// A dictionary whose items expire: every maintenance interval, each item past its life span
    /// is offered to OnItemExpired and removed unless a handler keeps it.
    /// </summary>
    public class ExpirableDictionary<K, V>
    {
        class Entry
        {
            public V Value;
            public DateTime ExpiresAt;
        }

        public event OnItemExpireDel<K, V> OnItemExpired;

        readonly Dictionary<K, Entry> items = new Dictionary<K, Entry>();
        readonly Timer timer;

        public ExpirableDictionary(TimeSpan maintenanceInterval)
        {
            timer = new Timer(state => RemoveExpired(), null, maintenanceInterval, maintenanceInterval);
        }

        /// <summary>
        /// Replaces any entry under the same key with a new object, so an expiry pass that already
        /// took the old entry will not remove the new one.
        /// </summary>
        public void AddItem(K key, V value, TimeSpan lifeSpan)
        {
            lock (items)
                items[key] = new Entry { Value = value, ExpiresAt = DateTime.UtcNow + lifeSpan };
        }

        public void ResetItemLifeSpan(K key, TimeSpan lifeSpan)
        {
            lock (items)
            {
                Entry entry;
                if (items.TryGetValue(key, out entry))
                    entry.ExpiresAt = DateTime.UtcNow + lifeSpan;
            }
        }

        public bool ContainsKey(K key)
        {
            lock (items)
                return items.ContainsKey(key);
        }

        /// <summary>
        /// A missing key throws KeyNotFoundException, as the inner dictionary's indexer does.
        /// </summary>
        public V GetValue(K key)
        {
            lock (items)
                return items[key].Value;
        }

        public V[] GetValues()
        {
            lock (items)
                return items.Values.Select(e => e.Value).ToArray();
        }

        public void Clear()
        {
            lock (items)
                items.Clear();
        }

        void RemoveExpired()
        {
            KeyValuePair<K, Entry>[] expired;
            // The lock is held only to take a snapshot, so handlers run without it; an item added
            // at time t with a 5 s life is taken by the first sweep at or after t+5 s.
            lock (items)
                expired = items.Where(kv => kv.Value.ExpiresAt <= DateTime.UtcNow).ToArray();
            foreach (var kv in expired)
            {
                // A kept item keeps its past ExpiresAt, so every later sweep offers it again until
                // a handler lets it go or its life is reset.
                bool remove = true;
                if (OnItemExpired != null)
                    OnItemExpired(kv.Key, kv.Value.Value, ref remove);
                if (remove)
                {
                    lock (items)
                    {
                        Entry current;
                        // Removes only if the key still maps to the snapshotted entry; an entry
                        // replaced by AddItem while the handler ran stays.
                        if (items.TryGetValue(kv.Key, out current) && current == kv.Value)
                            items.Remove(kv.Key);
                    }
                }
            }
        }
    }
}
