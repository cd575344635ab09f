/*
 * Recycles instances of T: Allocate pops a freed object or constructs one, Free pushes it back,
 * and sharedInstance is one pool per T, created on first use.
 */
using System;
using System.Collections.Generic;

namespace Common
{
    /// <summary>A pool of reusable objects of T: Allocate takes one (new when empty), Free gives it back.</summary>
    public class SimplePool<T> where T : class, new()
    {
        static SimplePool<T> s_shared;
        public static SimplePool<T> sharedInstance { get { return s_shared ?? (s_shared = new SimplePool<T>()); } }

        readonly Stack<T> m_free = new Stack<T>();

        public int freeCount { get { return m_free.Count; } }

        public T Allocate()
        {
            return m_free.Count > 0 ? m_free.Pop() : new T();
        }

        public void Free(T obj)
        {
            // Contains scans the stack linearly; it keeps a repeated Free from queuing the same
            // object twice.
            if (obj != null && !m_free.Contains(obj))
                m_free.Push(obj);
        }

        public void Preload(int count)
        {
            while (m_free.Count < count)
                m_free.Push(new T());
        }

        public void Clear()
        {
            m_free.Clear();
        }
    }
}
