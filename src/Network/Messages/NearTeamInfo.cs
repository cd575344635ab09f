using System;
using System.Collections.Generic;
using System.IO;

namespace Network.Messages
{
    /// <summary>
    /// A team near the player.
    /// </summary>
    public class NearTeamInfo : SerializeAble
    {
        public byte m_career;
        public byte m_head;
        public ulong m_leaderID;
        public int m_leaderLevel;
        public string m_leaderName;
        public int m_numberOfTeam;
        public byte m_race;
        public byte m_sex;
        public ulong m_teamID;

        public override int Serialize(BinaryWriter writer)
        {
            long beginPos = writer.BaseStream.Position;
            MessageSerializer.Write_Byte(writer, m_career);
            MessageSerializer.Write_Byte(writer, m_head);
            MessageSerializer.Write_UInt64(writer, m_leaderID);
            MessageSerializer.Write_Int32(writer, m_leaderLevel);
            MessageSerializer.Write_String(writer, m_leaderName);
            MessageSerializer.Write_Int32(writer, m_numberOfTeam);
            MessageSerializer.Write_Byte(writer, m_race);
            MessageSerializer.Write_Byte(writer, m_sex);
            MessageSerializer.Write_UInt64(writer, m_teamID);
            return (int)(writer.BaseStream.Position - beginPos);
        }

        public override int Deserialize(BinaryReader reader)
        {
            long beginPos = reader.BaseStream.Position;
            m_career = MessageSerializer.Read_Byte(reader);
            m_head = MessageSerializer.Read_Byte(reader);
            m_leaderID = MessageSerializer.Read_UInt64(reader);
            m_leaderLevel = MessageSerializer.Read_Int32(reader);
            m_leaderName = MessageSerializer.Read_String(reader);
            m_numberOfTeam = MessageSerializer.Read_Int32(reader);
            m_race = MessageSerializer.Read_Byte(reader);
            m_sex = MessageSerializer.Read_Byte(reader);
            m_teamID = MessageSerializer.Read_UInt64(reader);
            return (int)(reader.BaseStream.Position - beginPos);
        }
    }
}
