using System;
using System.Collections.Generic;

namespace Common.CommonHelper
{
    /// <summary>
    /// Container helpers: add-or-replace into a dictionary, dictionaries whose ForEach may change
    /// them, and a lazily loaded cached value.
    /// </summary>
    public static class ContainerUtils
    {
        /// <summary>
        /// Sets dict[key] = value, adding the key when missing (also an extension method).
        /// </summary>
        public static void DictionaryAdd<TKey, TValue>(this Dictionary<TKey, TValue> dict, TKey key, TValue value)
        {
            if (dict == null)
            {
                return;
            }
            dict[key] = value;
        }

        /// <summary>
        /// A dictionary of plain values. ForEach walks a snapshot, so the action may add or
        /// remove entries.
        /// </summary>
        public class DictionaryOptimised_NormalType<TKey, TValue>
        {
            protected readonly Dictionary<TKey, TValue> m_dict = new Dictionary<TKey, TValue>();
            protected readonly List<TKey> m_keys = new List<TKey>();

            public int Count
            {
                get { return m_dict.Count; }
            }

            public TValue this[TKey key]
            {
                get { return m_dict[key]; }
                set { Add(key, value); }
            }

            /// <summary>
            /// Adds the entry, or replaces the value of an existing key.
            /// </summary>
            public void Add(TKey key, TValue value)
            {
                if (!m_dict.ContainsKey(key))
                {
                    m_keys.Add(key);
                }
                m_dict[key] = value;
            }

            public bool TryGetValue(TKey key, out TValue value)
            {
                return m_dict.TryGetValue(key, out value);
            }

            public bool ContainsKey(TKey key)
            {
                return m_dict.ContainsKey(key);
            }

            public bool Remove(TKey key)
            {
                if (m_dict.Remove(key))
                {
                    m_keys.Remove(key);
                    return true;
                }
                return false;
            }

            public void Clear()
            {
                m_dict.Clear();
                m_keys.Clear();
            }

            /// <summary>
            /// Calls action for each entry, in insertion order.
            /// </summary>
            public void ForEach(Action<TKey, TValue> action)
            {
                if (action == null)
                {
                    return;
                }
                TKey[] keys = m_keys.ToArray();
                for (int i = 0; i < keys.Length; i++)
                {
                    TValue value;
                    if (m_dict.TryGetValue(keys[i], out value))
                    {
                        action(keys[i], value);
                    }
                }
            }
        }

        /// <summary>
        /// A dictionary of engine objects; Trim drops the entries whose object was destroyed.
        /// </summary>
        public class DictionaryOptimised<TKey, TValue> : DictionaryOptimised_NormalType<TKey, TValue> where TValue : UnityEngine.Object
        {
            public void Trim()
            {
                TKey[] keys = m_keys.ToArray();
                for (int i = 0; i < keys.Length; i++)
                {
                    TValue value;
                    if (m_dict.TryGetValue(keys[i], out value) && value == null)
                    {
                        Remove(keys[i]);
                    }
                }
            }
        }

        /// <summary>
        /// A value loaded on first use by load and kept while canCache says so; Release drops
        /// it.
        /// </summary>
        public class CacheDataByCommand<T> where T : class
        {
            private readonly Func<T> m_load;
            private readonly Func<bool> m_canCache;
            private T m_data;

            public CacheDataByCommand(Func<T> load, Func<bool> canCache)
            {
                m_load = load;
                m_canCache = canCache;
            }

            public T GetCacheData()
            {
                if (m_data != null)
                {
                    return m_data;
                }
                T data = m_load != null ? m_load() : null;
                if (m_canCache == null || m_canCache())
                {
                    m_data = data;
                }
                return data;
            }

            public void Release()
            {
                m_data = null;
            }
        }
    }
}
