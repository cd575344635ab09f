/*
 * Holds a role ID and a one-byte seat ID and is the element type of FurniInteractTrueData's player
 * list; Serialize and Deserialize handle the two fields in the same order and return the stream
 * distance covered.
 */
using System.IO;

namespace Network.Messages
{
    public class FurniTruePlayerInfo : SerializeAble
    {
        public ulong m_roleID;

        /// <summary>
        /// A single byte, so seat values range from 0 to 255.
        /// </summary>
        public byte m_seatID;

        public override int Serialize(BinaryWriter writer)
        {
            long beginPos = writer.BaseStream.Position;
            MessageSerializer.Write_UInt64(writer, m_roleID);
            MessageSerializer.Write_Byte(writer, m_seatID);
            return (int)(writer.BaseStream.Position - beginPos);
        }

        public override int Deserialize(BinaryReader reader)
        {
            long beginPos = reader.BaseStream.Position;
            m_roleID = MessageSerializer.Read_UInt64(reader);
            m_seatID = MessageSerializer.Read_Byte(reader);
            return (int)(reader.BaseStream.Position - beginPos);
        }
    }
}
