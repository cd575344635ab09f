/*
 * Record of a wild boss made of its boss id, map id and refresh time. These are written and read
 * in that order as UInt32, UInt32 and UInt64, 16 bytes in all. Each method returns the bytes
 * moved.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Network.Messages
{
    /// <summary>
    /// A wild boss and its refresh time.
    /// </summary>
    public class WildBossInfo : SerializeAble
    {
        public uint m_bossID;
        public uint m_mapID;
        public ulong m_refreshTime;

        /// <summary>
        /// The writes follow the field order, and Deserialize must read the fields in that same
        /// order.
        /// </summary>
        public override int Serialize(BinaryWriter writer)
        {
            long beginPos = writer.BaseStream.Position;
            MessageSerializer.Write_UInt32(writer, m_bossID);
            MessageSerializer.Write_UInt32(writer, m_mapID);
            MessageSerializer.Write_UInt64(writer, m_refreshTime);
            return (int)(writer.BaseStream.Position - beginPos);
        }

        public override int Deserialize(BinaryReader reader)
        {
            long beginPos = reader.BaseStream.Position;
            m_bossID = MessageSerializer.Read_UInt32(reader);
            m_mapID = MessageSerializer.Read_UInt32(reader);
            m_refreshTime = MessageSerializer.Read_UInt64(reader);
            return (int)(reader.BaseStream.Position - beginPos);
        }
    }
}
