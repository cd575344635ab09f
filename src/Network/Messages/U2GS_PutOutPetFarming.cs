/*
 * Encodes an item UID, a home ID, a pet ID and an area type; Serialize writes them in that order
 * and returns the bytes written.
 */
using System.IO;

// 消息HomeFarming
namespace Network.Messages
{
    // UNITY请求结束放置宠物
    public class U2GS_PutOutPetFarming : BaseMessage
    {
        public const MessageType ID = MessageType.MSG_U2GS_PutOutPetFarming;

        public ulong m_itemUid;

        public ulong m_homeID;

        public ushort m_petID;

        public byte m_areaType;

        public override MessageType GetId()
        {
            return MessageType.MSG_U2GS_PutOutPetFarming;
        }

        public override int Serialize(BinaryWriter writer)
        {
            long beginPos = writer.BaseStream.Position;
            // These are the fields of U2GS_GetPetFood without its item ID, kept in the same
            // relative order.
            MessageSerializer.Write_UInt64(writer, m_itemUid);
            MessageSerializer.Write_UInt64(writer, m_homeID);
            MessageSerializer.Write_UInt16(writer, m_petID);
            MessageSerializer.Write_Byte(writer, m_areaType);
            return (int)(writer.BaseStream.Position - beginPos);
        }
    }
}
