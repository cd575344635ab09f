using System.Collections.Generic;
using Database;

namespace Goods
{
    /// <summary>
    /// One stack of goods the player owns: which item (m_id, the item or equipment table id), its
    /// unique id on the server (m_uid), where it lies (the container and the slot m_index) and
    /// the flags every kind of goods has. ItemInfo and EquipInfo add what is special to items and
    /// to equipment.
    /// </summary>
    public class GoodsInfoBase
    {
        public uint m_id;
        public ulong m_uid;
        public ContainerType m_container;
        public byte m_index;
        public bool isBind;
        public bool isLock;
        /// <summary>Server time (seconds) the goods expire at; 0 for goods that never expire.</summary>
        public uint endTime;
        /// <summary>Marks goods shown from another player's data (inspect screens).</summary>
        public bool isOthers;
        /// <summary>Number of pieces in the stack; a piece of equipment is one.</summary>
        public uint m_count = 1;

        /// <summary>Number of pieces in the stack.</summary>
        public uint Count
        {
            get { return m_count; }
        }

        /// <summary>The item table row of this goods, or null for equipment and unknown ids.</summary>
        public Cfgitem cfg
        {
            get { return Cfgitem.Get((int)m_id); }
        }
    }

    /// <summary>A stack of ordinary items.</summary>
    public class ItemInfo : GoodsInfoBase
    {

        public ItemInfo()
        {
        }

        /// <summary>The goods a server item record describes.</summary>
        public ItemInfo(Network.Messages.NormalItemInfo info)
        {
            if (info == null)
            {
                return;
            }
            m_id = info.m_itemID;
            m_uid = info.m_itemUID;
            m_container = (ContainerType)info.m_containerType;
            m_index = (byte)info.m_index;
            m_count = info.m_number;
            isBind = info.m_isBind;
            isLock = info.m_isLocked;
            endTime = info.m_expiredTime;
        }
    }

    /// <summary>A piece of equipment with its quality, its property lines and its force.</summary>
    public class EquipInfo : GoodsInfoBase
    {
        public byte m_quality;
        public List<Info> info = new List<Info>();
        /// <summary>Fighting force of the piece, worked out by ForceCalculator.</summary>
        public int equipForce;
        public bool isMakeEquip;
        public int m_randomPropsCount;
        public int replacetimes;

        public EquipInfo()
        {
        }

        /// <summary>The equipment a server equipment record describes.</summary>
        public EquipInfo(Network.Messages.EquipItemInfo data)
        {
            if (data == null)
            {
                return;
            }
            m_id = data.m_itemID;
            m_uid = data.m_itemUID;
            m_container = (ContainerType)data.m_containerType;
            m_index = (byte)data.m_index;
            m_quality = data.m_quality;
            isBind = data.m_isBind;
            isLock = data.m_isLocked;
            endTime = data.m_expiredTime;
            isMakeEquip = data.m_isMake;
            replacetimes = data.m_replaceTimes;
            if (data.m_equipProps != null)
            {
                for (int i = 0; i < data.m_equipProps.Count; ++i)
                {
                    Network.Messages.EquipProp p = data.m_equipProps[i];
                    Info line = new Info();
                    line.m_affixId = p.m_propAffix;
                    line.m_calcType = p.m_calcType;
                    line.m_propKey = p.m_propKey;
                    line.m_propType = p.m_propType;
                    line.m_propValue = p.m_propValue;
                    info.Add(line);
                }
            }
            equipForce = (int)ForceCalculator.GetEquipForce(this);
        }
    }

    /// <summary>
    /// One property line of a piece of equipment: its kind (EquipmentDefine.EquipAttribute), the
    /// property key (or a skill id for skill lines), the value and how the value counts (points
    /// or percent), and the affix it came from.
    /// </summary>
    public class Info
    {
        public byte m_propType;
        public int m_propKey;
        public float m_propValue;
        /// <summary>True when the value is a percentage, false for points.</summary>
        public bool m_calcType;
        public int m_affixId;
    }
}
