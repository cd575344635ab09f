using System;
using System.Collections.Generic;
using System.IO;

namespace Network.Messages
{
    /// <summary>
    /// One entry of a ranking.
    /// </summary>
    public class RankInfo : SerializeAble
    {
        public ulong m_roleID;
        public byte m_career;
        public byte m_head;
        public string m_name;
        public byte m_race;
        public uint m_rankSort;
        /// <summary>rank change since the last refresh</summary>
        public int m_rankSortC;
        public long m_rankValue1;
        public long m_rankValue2;
        public long m_rankValue3;
        public byte m_sex;
        public RankTitle m_title;

        public override int Serialize(BinaryWriter writer)
        {
            long beginPos = writer.BaseStream.Position;
            MessageSerializer.Write_UInt64(writer, m_roleID);
            MessageSerializer.Write_Byte(writer, m_career);
            MessageSerializer.Write_Byte(writer, m_head);
            MessageSerializer.Write_String(writer, m_name);
            MessageSerializer.Write_Byte(writer, m_race);
            MessageSerializer.Write_UInt32(writer, m_rankSort);
            MessageSerializer.Write_Int32(writer, m_rankSortC);
            MessageSerializer.Write_Int64(writer, m_rankValue1);
            MessageSerializer.Write_Int64(writer, m_rankValue2);
            MessageSerializer.Write_Int64(writer, m_rankValue3);
            MessageSerializer.Write_Byte(writer, m_sex);
            MessageSerializer.Write_Struct(writer, m_title);
            return (int)(writer.BaseStream.Position - beginPos);
        }

        public override int Deserialize(BinaryReader reader)
        {
            long beginPos = reader.BaseStream.Position;
            m_roleID = MessageSerializer.Read_UInt64(reader);
            m_career = MessageSerializer.Read_Byte(reader);
            m_head = MessageSerializer.Read_Byte(reader);
            m_name = MessageSerializer.Read_String(reader);
            m_race = MessageSerializer.Read_Byte(reader);
            m_rankSort = MessageSerializer.Read_UInt32(reader);
            m_rankSortC = MessageSerializer.Read_Int32(reader);
            m_rankValue1 = MessageSerializer.Read_Int64(reader);
            m_rankValue2 = MessageSerializer.Read_Int64(reader);
            m_rankValue3 = MessageSerializer.Read_Int64(reader);
            m_sex = MessageSerializer.Read_Byte(reader);
            m_title = MessageSerializer.Read_Struct<RankTitle>(reader);
            return (int)(reader.BaseStream.Position - beginPos);
        }
    }
}
