using System;
using System.Collections.Generic;
using System.IO;

namespace Network.Messages
{
    /// <summary>
    /// A player near the player who is not in the team.
    /// </summary>
    public class NotTeamMemberInfo : SerializeAble
    {
        public byte m_career;
        public byte m_head;
        public ulong m_id;
        public int m_level;
        public string m_name;
        public byte m_race;
        public byte m_sex;

        public override int Serialize(BinaryWriter writer)
        {
            long beginPos = writer.BaseStream.Position;
            MessageSerializer.Write_Byte(writer, m_career);
            MessageSerializer.Write_Byte(writer, m_head);
            MessageSerializer.Write_UInt64(writer, m_id);
            MessageSerializer.Write_Int32(writer, m_level);
            MessageSerializer.Write_String(writer, m_name);
            MessageSerializer.Write_Byte(writer, m_race);
            MessageSerializer.Write_Byte(writer, m_sex);
            return (int)(writer.BaseStream.Position - beginPos);
        }

        public override int Deserialize(BinaryReader reader)
        {
            long beginPos = reader.BaseStream.Position;
            m_career = MessageSerializer.Read_Byte(reader);
            m_head = MessageSerializer.Read_Byte(reader);
            m_id = MessageSerializer.Read_UInt64(reader);
            m_level = MessageSerializer.Read_Int32(reader);
            m_name = MessageSerializer.Read_String(reader);
            m_race = MessageSerializer.Read_Byte(reader);
            m_sex = MessageSerializer.Read_Byte(reader);
            return (int)(reader.BaseStream.Position - beginPos);
        }
    }
}
