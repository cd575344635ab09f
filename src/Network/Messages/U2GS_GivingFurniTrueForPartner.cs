/*
 * Encodes a partner role ID, a home ID, an area type, an item ID and a count; Serialize writes
 * them in order and returns the bytes written.
 */
using System.IO;

// 消息Home
namespace Network.Messages
{
    // UNITY请求GS送家具
    public class U2GS_GivingFurniTrueForPartner : BaseMessage
    {
        public const MessageType ID = MessageType.MSG_U2GS_GivingFurniTrueForPartner;

        public ulong m_partherRoleID;

        public ulong m_homeID;

        public byte m_areaType;

        public ushort m_itemID;

        public ushort m_num;

        public override MessageType GetId()
        {
            return MessageType.MSG_U2GS_GivingFurniTrueForPartner;
        }

        public override int Serialize(BinaryWriter writer)
        {
            long beginPos = writer.BaseStream.Position;
            MessageSerializer.Write_UInt64(writer, m_partherRoleID);
            MessageSerializer.Write_UInt64(writer, m_homeID);
            MessageSerializer.Write_Byte(writer, m_areaType);
            // The item ID and count are written as two UInt16 values in the same order
            // GivingFurniTrue uses, though they are written directly rather than through that
            // type.
            MessageSerializer.Write_UInt16(writer, m_itemID);
            MessageSerializer.Write_UInt16(writer, m_num);
            return (int)(writer.BaseStream.Position - beginPos);
        }
    }
}
