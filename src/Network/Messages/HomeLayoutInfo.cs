/*
 * Holds a uid, a role ID, an item ID, a grid ID, a Y rotation and a type byte. Serialize and
 * Deserialize walk the six fields in the same order and return the bytes moved. Lists of this type
 * appear in the save and full-info messages.
 */
using System.IO;

namespace Network.Messages
{
    public class HomeLayoutInfo : SerializeAble
    {
        public ulong m_uid;

        public ulong m_roleID;

        public ushort m_itemID;

        /// <summary>
        /// m_gridID and m_rotationY are signed 32-bit, unlike the unsigned IDs, so negative values
        /// pass through unchanged.
        /// </summary>
        public int m_gridID;

        public int m_rotationY;

        public byte m_type;

        public override int Serialize(BinaryWriter writer)
        {
            long beginPos = writer.BaseStream.Position;
            MessageSerializer.Write_UInt64(writer, m_uid);
            MessageSerializer.Write_UInt64(writer, m_roleID);
            MessageSerializer.Write_UInt16(writer, m_itemID);
            MessageSerializer.Write_Int32(writer, m_gridID);
            MessageSerializer.Write_Int32(writer, m_rotationY);
            MessageSerializer.Write_Byte(writer, m_type);
            return (int)(writer.BaseStream.Position - beginPos);
        }

        public override int Deserialize(BinaryReader reader)
        {
            long beginPos = reader.BaseStream.Position;
            m_uid = MessageSerializer.Read_UInt64(reader);
            m_roleID = MessageSerializer.Read_UInt64(reader);
            m_itemID = MessageSerializer.Read_UInt16(reader);
            m_gridID = MessageSerializer.Read_Int32(reader);
            m_rotationY = MessageSerializer.Read_Int32(reader);
            m_type = MessageSerializer.Read_Byte(reader);
            return (int)(reader.BaseStream.Position - beginPos);
        }
    }
}
