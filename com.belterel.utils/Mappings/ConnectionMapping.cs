/*
 * Tracks a set of connection ids per key, raising KeyAdded when a key gets its first connection
 * and KeyRemoved when its last one is removed. The dictionary's own lock guards key membership,
 * and each per-key set has its own lock nested inside it. Readers get copies, so callers can
 * enumerate without holding any lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace com.belterel.utils.Mappings
{
    public class ConnectionMapping<TKey>
    {
        /// <summary>
        /// A dictionary passed to the constructor is locked on and changed directly, so outside
        /// code that touches it needs the same lock.
        /// </summary>
        private readonly IDictionary<TKey, ISet<string>> _connections;
        private EventHandler<TKey> _keyAdded;
        private EventHandler<TKey> _keyRemoved;

        public ConnectionMapping(IDictionary<TKey, ISet<string>> connections)
        {
            _connections = connections ?? throw new ArgumentNullException("connections");
        }

        public ConnectionMapping()
            : this(new Dictionary<TKey, ISet<string>>())
        {
        }

        public IEnumerable<TKey> Keys()
        {
            lock (_connections)
            {
                // ToArray takes a snapshot inside the lock, so later adds or removes don't affect
                // the returned sequence.
                return _connections.Keys.ToArray();
            }
        }

        public IEnumerable<string> ConnectionsFor(TKey key)
        {
            ISet<string> returnValue;
            lock (_connections)
            {
                if (!_connections.TryGetValue(key, out returnValue))
                {
                    return Enumerable.Empty<string>();
                }
            }
            // Only the set is locked for the copy. If a concurrent Remove has just emptied and
            // detached it, an empty list is returned.
            lock (returnValue)
            {
                return returnValue.ToList();
            }
        }
        public void Add(TKey key, string connectionId)
        {
            lock (_connections)
            {
                ISet<string> connections;
                if (!_connections.TryGetValue(key, out connections))
                {
                    // Connection ids compare case-insensitively under the current culture, so
                    // "AbC" and "abc" count as one.
                    connections = new HashSet<string>(StringComparer.CurrentCultureIgnoreCase);
                    _connections.Add(key, connections);

                    // Handlers run synchronously while the dictionary lock is held, blocking other
                    // callers until they return.
                    _keyAdded?.Invoke(this, key);
                }
                lock (connections)
                {
                    connections.Add(connectionId);
                }
            }
        }

        public void Remove(TKey key, string connectionId)
        {
            lock (_connections)
            {
                ISet<string> connections;
                if (!_connections.TryGetValue(key, out connections))
                {
                    return;
                }
                lock (connections)
                {
                    connections.Remove(connectionId);
                    // Removing empty sets keeps Keys limited to keys that still have connections,
                    // and lets a later Add raise KeyAdded again.
                    if (connections.Count == 0)
                    {
                        _connections.Remove(key);
                        _keyRemoved?.Invoke(this, key);
                    }
                }
            }
        }



        public event EventHandler<TKey> KeyAdded
        {
            add
            {
                _keyAdded += value;
            }
            remove
            {
                _keyAdded -= value;
            }
        }
        public event EventHandler<TKey> KeyRemoved
        {
            add
            {
                _keyRemoved += value;
            }
            remove
            {
                _keyRemoved -= value;
            }

        }
    }
}
