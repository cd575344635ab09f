using System;
using System.Collections.Generic;
using System.IO;

namespace Network.Messages
{
    /// <summary>
    /// One goods of the mall.
    /// </summary>
    public class MallInfo : SerializeAble
    {
        public int m_bind_gold;
        public uint m_buyNumDefalut;
        public uint m_db_id;
        public int m_gold;
        public uint m_itemid;
        public int m_leftcount;
        public int m_leftcountMax;
        /// <summary>seconds, turned into an end time on arrival</summary>
        public int m_lefttime;
        public byte m_limitType;
        /// <summary>TMallType</summary>
        public byte m_mainmenu;
        /// <summary>percent</summary>
        public int m_rebate;
        public int m_sortNumber;

        public override int Serialize(BinaryWriter writer)
        {
            long beginPos = writer.BaseStream.Position;
            MessageSerializer.Write_Int32(writer, m_bind_gold);
            MessageSerializer.Write_UInt32(writer, m_buyNumDefalut);
            MessageSerializer.Write_UInt32(writer, m_db_id);
            MessageSerializer.Write_Int32(writer, m_gold);
            MessageSerializer.Write_UInt32(writer, m_itemid);
            MessageSerializer.Write_Int32(writer, m_leftcount);
            MessageSerializer.Write_Int32(writer, m_leftcountMax);
            MessageSerializer.Write_Int32(writer, m_lefttime);
            MessageSerializer.Write_Byte(writer, m_limitType);
            MessageSerializer.Write_Byte(writer, m_mainmenu);
            MessageSerializer.Write_Int32(writer, m_rebate);
            MessageSerializer.Write_Int32(writer, m_sortNumber);
            return (int)(writer.BaseStream.Position - beginPos);
        }

        public override int Deserialize(BinaryReader reader)
        {
            long beginPos = reader.BaseStream.Position;
            m_bind_gold = MessageSerializer.Read_Int32(reader);
            m_buyNumDefalut = MessageSerializer.Read_UInt32(reader);
            m_db_id = MessageSerializer.Read_UInt32(reader);
            m_gold = MessageSerializer.Read_Int32(reader);
            m_itemid = MessageSerializer.Read_UInt32(reader);
            m_leftcount = MessageSerializer.Read_Int32(reader);
            m_leftcountMax = MessageSerializer.Read_Int32(reader);
            m_lefttime = MessageSerializer.Read_Int32(reader);
            m_limitType = MessageSerializer.Read_Byte(reader);
            m_mainmenu = MessageSerializer.Read_Byte(reader);
            m_rebate = MessageSerializer.Read_Int32(reader);
            m_sortNumber = MessageSerializer.Read_Int32(reader);
            return (int)(reader.BaseStream.Position - beginPos);
        }
    }
}
