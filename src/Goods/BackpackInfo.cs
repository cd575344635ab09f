using System.Collections.Generic;

namespace Goods
{
    /// <summary>
    /// One container of the player's goods: how many slots it has (m_allCount), how many of them
    /// are unlocked (m_openedCount), and the goods in it, by slot index and by unique id.
    /// </summary>
    public class BackpackInfo
    {
        public ContainerType m_type;
        public int m_allCount;
        public int m_openedCount;
        public Dictionary<byte, GoodsInfoBase> m_goodsOfIndex = new Dictionary<byte, GoodsInfoBase>();
        public Dictionary<ulong, GoodsInfoBase> m_goodsOfUid = new Dictionary<ulong, GoodsInfoBase>();

        public BackpackInfo(ContainerType type)
        {
            m_type = type;
        }

        /// <summary>Puts goods in its slot, replacing what was there (or the goods' older slot).</summary>
        public void Put(GoodsInfoBase goods)
        {
            GoodsInfoBase old;
            if (m_goodsOfUid.TryGetValue(goods.m_uid, out old))
            {
                m_goodsOfIndex.Remove(old.m_index);
            }
            if (m_goodsOfIndex.TryGetValue(goods.m_index, out old))
            {
                m_goodsOfUid.Remove(old.m_uid);
            }
            goods.m_container = m_type;
            m_goodsOfIndex[goods.m_index] = goods;
            m_goodsOfUid[goods.m_uid] = goods;
        }

        /// <summary>Takes the goods with this unique id out; answers it, or null.</summary>
        public GoodsInfoBase Remove(ulong uid)
        {
            GoodsInfoBase goods;
            if (!m_goodsOfUid.TryGetValue(uid, out goods))
            {
                return null;
            }
            m_goodsOfUid.Remove(uid);
            GoodsInfoBase atIndex;
            if (m_goodsOfIndex.TryGetValue(goods.m_index, out atIndex) && atIndex == goods)
            {
                m_goodsOfIndex.Remove(goods.m_index);
            }
            return goods;
        }

        public void Clear()
        {
            m_goodsOfIndex.Clear();
            m_goodsOfUid.Clear();
        }

        /// <summary>Unlocked slots that hold nothing.</summary>
        public int FreeCount
        {
            get
            {
                int used = 0;
                foreach (byte index in m_goodsOfIndex.Keys)
                {
                    if (index < m_openedCount)
                    {
                        used++;
                    }
                }
                return m_openedCount - used < 0 ? 0 : m_openedCount - used;
            }
        }
    }
}
