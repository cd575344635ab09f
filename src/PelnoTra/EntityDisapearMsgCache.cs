/*
 * Holds disappear broadcasts in arrival order and hands them to a handler one after another, each
 * after its own 0.5-second delay. Remove strips entity codes from the cached messages and drops
 * items left with no codes. ClearAll flushes everything to the handler at once and empties the
 * queue.
 */
using System.Collections.Generic;
using System;
using Network.Messages;

namespace PelnoTra
{
    //主角创建完成后消失对象
    //缓存消失的消息，创建后立即消失
    public class EntityDisapearMsgCache
    {
        /// <summary>
        /// Passed as the first argument to every handler call; it is set from outside this class.
        /// </summary>
        public Scene m_scene;
        LinkedList<DisapearMsgCacheItem> m_queue = new LinkedList<DisapearMsgCacheItem>();

        public class DisapearMsgCacheItem
        {
            public GS2U_BroadcastDisapear m_msg;
            public float m_delay = 0.5f; // 延时时间

            public DisapearMsgCacheItem(GS2U_BroadcastDisapear msg)
            {
                m_msg = msg;
            }

            /// <summary>
            /// Assigns codeList to a new message's m_code; a null list leaves m_msg null.
            /// </summary>
            public DisapearMsgCacheItem(List<ulong> codeList)
            {
                if (null != codeList)
                {
                    GS2U_BroadcastDisapear msg = new GS2U_BroadcastDisapear();
                    msg.m_code = codeList;
                    m_msg = msg;
                }
            }
        }

        // msg必须处理下ClearAll操作！！
        public void EnCache(GS2U_BroadcastDisapear msg)
        {
            m_queue.AddLast(new DisapearMsgCacheItem(msg));
        }

        public void EnCache(DisapearMsgCacheItem item)
        {
            m_queue.AddLast(item);
        }

        /// <summary>
        /// Deletes code from every cached message's list and drops items whose list becomes empty.
        /// next is read before any removal, so the walk continues past a removed node. Returns true
        /// if any list held the code.
        /// </summary>
        public bool Remove(ulong code)
        {
            bool isRemove = false;
            LinkedListNode<DisapearMsgCacheItem> node = m_queue.First;
            while (null != node)
            {
                DisapearMsgCacheItem item = node.Value;
                LinkedListNode<DisapearMsgCacheItem> next = node.Next;

                List<ulong> codeList = item.m_msg.m_code;
                if (null != codeList && codeList.Count > 0)
                {
                    isRemove |= codeList.Remove(code);
                    if (codeList.Count == 0)
                        m_queue.Remove(item);
                }

                node = next;
            }

            return isRemove;
        }

        /// <summary>
        /// Same sweep for several codes, each uint widened to ulong; a null or empty argument
        /// returns false without touching the queue.
        /// </summary>
        public bool Remove(List<uint> codeList)
        {
            bool isRemove = false;
            if (null != codeList && codeList.Count > 0)
            {
                LinkedListNode<DisapearMsgCacheItem> node = m_queue.First;
                while (null != node)
                {
                    DisapearMsgCacheItem item = node.Value;
                    LinkedListNode<DisapearMsgCacheItem> next = node.Next;

                    List<ulong> codeListMsg = item.m_msg.m_code;
                    if (null != codeListMsg && codeListMsg.Count > 0)
                    {
                        for (int i = 0; i < codeList.Count; i++)
                        {
                            isRemove |= codeListMsg.Remove(codeList[i]);
                        }
                        if (codeListMsg.Count == 0)
                            m_queue.Remove(item);
                    }

                    node = next;
                }
            }

            return isRemove;
        }

        /// <summary>
        /// Hands every item to the handler in queue order regardless of delay, then always empties
        /// the queue. If a handler throws, the remaining items are skipped but still cleared; a
        /// null handler just clears.
        /// </summary>
        public void ClearAll(Action<Scene, GS2U_BroadcastDisapear> handler)
        {
            try
            {
                if (null != handler)
                {
                    LinkedListNode<DisapearMsgCacheItem> node = m_queue.First;
                    while (null != node)
                    {
                        DisapearMsgCacheItem item = node.Value;
                        try
                        {
                            handler(m_scene, item.m_msg);
                        }
                        finally
                        {
                            node = node.Next;
                        }
                    }
                }
            }
            finally
            {
                m_queue.Clear();
            }
        }

        /// <summary>
        /// Only the head's delay is decremented. When it reaches zero, the head is handled and
        /// removed, and the loop applies the same dt to the new head, so delays run one after
        /// another. With dt 0.3 and two items, the first fires on the second Tick and the second on
        /// the third.
        /// </summary>
        public void Tick(float dt, Action<Scene, GS2U_BroadcastDisapear> handler)
        {
            LinkedListNode<DisapearMsgCacheItem> node = m_queue.First;
            while (null != node)
            {
                DisapearMsgCacheItem item = node.Value;

                item.m_delay -= dt;
                if (!(item.m_delay <= 0))
                    break;
                try
                {
                    handler(m_scene, item.m_msg);
                }
                finally
                {
                    // 安全删除
                    m_queue.RemoveFirst();
                    node = m_queue.First;
                }
            }
        }
    }
}
