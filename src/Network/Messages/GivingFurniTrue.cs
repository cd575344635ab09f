/*
 * Holds a UInt16 item ID and a UInt16 count. Serialize and Deserialize handle them in the same
 * order, and each returns the number of bytes the stream advanced.
 */
using System.IO;

namespace Network.Messages
{
    public class GivingFurniTrue : SerializeAble
    {
        public ushort m_itemID;

        /// <summary>
        /// Unsigned 16-bit, so a count is limited to 0 through 65535.
        /// </summary>
        public ushort m_num;

        public override int Serialize(BinaryWriter writer)
        {
            long beginPos = writer.BaseStream.Position;
            MessageSerializer.Write_UInt16(writer, m_itemID);
            MessageSerializer.Write_UInt16(writer, m_num);
            return (int)(writer.BaseStream.Position - beginPos);
        }

        public override int Deserialize(BinaryReader reader)
        {
            long beginPos = reader.BaseStream.Position;
            m_itemID = MessageSerializer.Read_UInt16(reader);
            m_num = MessageSerializer.Read_UInt16(reader);
            return (int)(reader.BaseStream.Position - beginPos);
        }
    }
}
