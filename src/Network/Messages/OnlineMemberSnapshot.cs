using System;
using System.Collections.Generic;
using System.IO;

namespace Network.Messages
{
    /// <summary>
    /// An online friend or guild member that can be invited to the team.
    /// </summary>
    public class OnlineMemberSnapshot : SerializeAble
    {
        public byte m_career;
        public uint m_force;
        /// <summary>1 when a friend</summary>
        public byte m_friendState;
        public ulong m_guildID;
        public string m_guildName;
        public byte m_head;
        public int m_level;
        public ulong m_playerID;
        public string m_playerName;
        public byte m_race;
        public byte m_sex;

        public override int Serialize(BinaryWriter writer)
        {
            long beginPos = writer.BaseStream.Position;
            MessageSerializer.Write_Byte(writer, m_career);
            MessageSerializer.Write_UInt32(writer, m_force);
            MessageSerializer.Write_Byte(writer, m_friendState);
            MessageSerializer.Write_UInt64(writer, m_guildID);
            MessageSerializer.Write_String(writer, m_guildName);
            MessageSerializer.Write_Byte(writer, m_head);
            MessageSerializer.Write_Int32(writer, m_level);
            MessageSerializer.Write_UInt64(writer, m_playerID);
            MessageSerializer.Write_String(writer, m_playerName);
            MessageSerializer.Write_Byte(writer, m_race);
            MessageSerializer.Write_Byte(writer, m_sex);
            return (int)(writer.BaseStream.Position - beginPos);
        }

        public override int Deserialize(BinaryReader reader)
        {
            long beginPos = reader.BaseStream.Position;
            m_career = MessageSerializer.Read_Byte(reader);
            m_force = MessageSerializer.Read_UInt32(reader);
            m_friendState = MessageSerializer.Read_Byte(reader);
            m_guildID = MessageSerializer.Read_UInt64(reader);
            m_guildName = MessageSerializer.Read_String(reader);
            m_head = MessageSerializer.Read_Byte(reader);
            m_level = MessageSerializer.Read_Int32(reader);
            m_playerID = MessageSerializer.Read_UInt64(reader);
            m_playerName = MessageSerializer.Read_String(reader);
            m_race = MessageSerializer.Read_Byte(reader);
            m_sex = MessageSerializer.Read_Byte(reader);
            return (int)(reader.BaseStream.Position - beginPos);
        }
    }
}
