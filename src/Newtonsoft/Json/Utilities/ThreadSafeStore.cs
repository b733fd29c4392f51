/*
 * Caches values per key: a lookup that misses calls the creator delegate and stores its result.
 * Reads take no lock. Writes copy the whole dictionary under a lock and then swap the new copy in,
 * so a dictionary that readers can already see is never changed.
 */
using System;
using System.Collections.Generic;

namespace Newtonsoft.Json.Utilities
{
    /// <summary>
    /// Represents a thread safe cache.
    /// </summary>
    /// <typeparam name="TKey">The type of the key.</typeparam>
    /// <typeparam name="TValue">The type of the value.</typeparam>
    internal class ThreadSafeStore<TKey, TValue>
    {
        /// <summary>
        /// Replaced wholesale on every add and never edited after it is assigned, which is why Get
        /// can read it without locking.
        /// </summary>
        private Dictionary<TKey, TValue> _store;
        private readonly object _lock = new object();
        private readonly Func<TKey, TValue> _creator;

        public ThreadSafeStore(Func<TKey, TValue> creator)
        {
            if (creator == null)
                throw new ArgumentNullException("creator");

            _creator = creator;
        }

        public TValue Get(TKey key)
        {
            if (_store == null)
            {
                return AddValue(key);
            }

            TValue value;
            if (!_store.TryGetValue(key, out value))
            {
                return AddValue(key);
            }

            return value;
        }

        private TValue AddValue(TKey key)
        {
            // The creator runs outside the lock, so two threads missing the same key may both call
            // it. Only the first result is stored and returned to both.
            TValue value = _creator(key);

            lock (_lock)
            {
                if (_store == null)
                {
                    _store = new Dictionary<TKey, TValue>();
                    _store[key] = value;
                }
                else
                {
                    // double check locking
                    TValue checkValue;
                    // Another thread may have added this key between the unlocked miss in Get and
                    // taking the lock here.
                    if (_store.TryGetValue(key, out checkValue))
                        return checkValue;

                    // Copy-on-write: the new entry goes into a fresh dictionary, so a reader still
                    // holding the old one never sees a half-finished insert.
                    Dictionary<TKey, TValue> newStore = new Dictionary<TKey, TValue>(_store);
                    newStore[key] = value;
                    _store = newStore;
                }

                return value;
            }
        }
    }
}
