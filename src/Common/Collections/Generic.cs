namespace Common.Collections.Generic
{
    /// <summary>
    /// A first-in first-out ring queue with a capacity that grows when full, walked with an
    /// Iterator (from the oldest item) without allocating.
    /// </summary>
    public class Queue<T>
    {
        private T[] m_items;
        private int m_head;
        private int m_count;

        public Queue(int capacity)
        {
            m_items = new T[capacity > 0 ? capacity : 4];
        }

        public int Count
        {
            get { return m_count; }
        }

        public void Enqueue(T item)
        {
            if (m_count == m_items.Length)
            {
                T[] bigger = new T[m_items.Length * 2];
                for (int i = 0; i < m_count; i++)
                {
                    bigger[i] = m_items[(m_head + i) % m_items.Length];
                }
                m_items = bigger;
                m_head = 0;
            }
            m_items[(m_head + m_count) % m_items.Length] = item;
            m_count++;
        }

        /// <summary>
        /// Removes and returns the oldest item; default when empty.
        /// </summary>
        public T Dequeue()
        {
            if (m_count == 0)
            {
                return default(T);
            }
            T item = m_items[m_head];
            m_items[m_head] = default(T);
            m_head = (m_head + 1) % m_items.Length;
            m_count--;
            return item;
        }

        public T Peek()
        {
            return m_count > 0 ? m_items[m_head] : default(T);
        }

        public void Clear()
        {
            for (int i = 0; i < m_items.Length; i++)
            {
                m_items[i] = default(T);
            }
            m_head = 0;
            m_count = 0;
        }

        /// <summary>
        /// An iterator on the oldest item.
        /// </summary>
        public Iterator Begin()
        {
            return new Iterator(this, 0);
        }

        /// <summary>
        /// Position in the queue; true while it points at an item.
        /// </summary>
        public struct Iterator
        {
            private readonly Queue<T> m_queue;
            private int m_offset;

            internal Iterator(Queue<T> queue, int offset)
            {
                m_queue = queue;
                m_offset = offset;
            }

            public T Value
            {
                get { return m_queue.m_items[(m_queue.m_head + m_offset) % m_queue.m_items.Length]; }
            }

            public void Next()
            {
                m_offset++;
            }

            public static explicit operator bool(Iterator it)
            {
                return it.m_queue != null && it.m_offset < it.m_queue.m_count;
            }
        }
    }

    /// <summary>
    /// The list of the framework, the same as the system's.
    /// </summary>
    public class List<T> : System.Collections.Generic.List<T>
    {
    }
}
