/*
 * Holds an item UID, a list of FurniTruePlayerInfo entries and a role ID, and writes and reads
 * them through MessageSerializer in the same field order. Each method returns how many bytes the
 * stream moved, measured from its position before and after.
 */
using System.IO;
using System.Collections.Generic;

namespace Network.Messages
{
    public class FurniInteractTrueData : SerializeAble
    {
        public ulong m_itemUID;

        public List<FurniTruePlayerInfo> m_playerList;

        public ulong m_roleID;

        public override int Serialize(BinaryWriter writer)
        {
            long beginPos = writer.BaseStream.Position;
            MessageSerializer.Write_UInt64(writer, m_itemUID);
            // The nested list sits between the two UInt64 fields, so Deserialize must read it at
            // the same point or every later field shifts.
            MessageSerializer.WriteList_FurniTruePlayerInfo(writer, m_playerList);
            MessageSerializer.Write_UInt64(writer, m_roleID);
            return (int)(writer.BaseStream.Position - beginPos);
        }

        public override int Deserialize(BinaryReader reader)
        {
            long beginPos = reader.BaseStream.Position;
            m_itemUID = MessageSerializer.Read_UInt64(reader);
            m_playerList = MessageSerializer.ReadList_FurniTruePlayerInfo(reader);
            m_roleID = MessageSerializer.Read_UInt64(reader);
            return (int)(reader.BaseStream.Position - beginPos);
        }
    }
}
