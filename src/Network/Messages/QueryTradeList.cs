using System;
using System.Collections.Generic;
using System.IO;

namespace Network.Messages
{
    /// <summary>
    /// A trade market listing.
    /// </summary>
    public class QueryTradeList : SerializeAble
    {
        public int m_orderID;
        public string m_destRoleName;
        public uint m_diamond;
        public uint m_itemID;
        public ulong m_itemUID;
        public uint m_pileCount;
        public uint m_putTime;
        public byte m_quality;
        public byte m_sellType;

        public override int Serialize(BinaryWriter writer)
        {
            long beginPos = writer.BaseStream.Position;
            MessageSerializer.Write_Int32(writer, m_orderID);
            MessageSerializer.Write_String(writer, m_destRoleName);
            MessageSerializer.Write_UInt32(writer, m_diamond);
            MessageSerializer.Write_UInt32(writer, m_itemID);
            MessageSerializer.Write_UInt64(writer, m_itemUID);
            MessageSerializer.Write_UInt32(writer, m_pileCount);
            MessageSerializer.Write_UInt32(writer, m_putTime);
            MessageSerializer.Write_Byte(writer, m_quality);
            MessageSerializer.Write_Byte(writer, m_sellType);
            return (int)(writer.BaseStream.Position - beginPos);
        }

        public override int Deserialize(BinaryReader reader)
        {
            long beginPos = reader.BaseStream.Position;
            m_orderID = MessageSerializer.Read_Int32(reader);
            m_destRoleName = MessageSerializer.Read_String(reader);
            m_diamond = MessageSerializer.Read_UInt32(reader);
            m_itemID = MessageSerializer.Read_UInt32(reader);
            m_itemUID = MessageSerializer.Read_UInt64(reader);
            m_pileCount = MessageSerializer.Read_UInt32(reader);
            m_putTime = MessageSerializer.Read_UInt32(reader);
            m_quality = MessageSerializer.Read_Byte(reader);
            m_sellType = MessageSerializer.Read_Byte(reader);
            return (int)(reader.BaseStream.Position - beginPos);
        }
    }
}
