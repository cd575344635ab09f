using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniScene
{
    /// <summary>A pool of 2d point lists used for paths: Alloc takes an empty list, Free gives it back.</summary>
    public class Path2dPool
    {
        static Path2dPool s_shared;
        public static Path2dPool sharedInstance { get { return s_shared ?? (s_shared = new Path2dPool()); } }

        readonly Stack<List<Vector2>> m_free = new Stack<List<Vector2>>();

        public List<Vector2> Alloc()
        {
            return m_free.Count > 0 ? m_free.Pop() : new List<Vector2>();
        }

        /// <summary>Takes the list back (cleared) and nulls the reference.</summary>
        public void Free(ref List<Vector2> list)
        {
            if (list != null)
            {
                list.Clear();
                m_free.Push(list);
            }
            list = null;
        }

        /// <summary>Drops the pooled lists.</summary>
        public void Sweep()
        {
            m_free.Clear();
        }
    }
}
