/*
 * Encodes a home ID, a pet ID, an area type and an item UID; Serialize writes them and returns the
 * bytes written.
 */
using System.IO;

// 消息HomeFarming
namespace Network.Messages
{
    // UNITY请求GS放入宠物到农场
    public class U2GS_PutPetInFarming : BaseMessage
    {
        public const MessageType ID = MessageType.MSG_U2GS_PutPetInFarming;

        public ulong m_homeID;

        public ushort m_petID;

        public byte m_areaType;

        public ulong m_itemUid;

        public override MessageType GetId()
        {
            return MessageType.MSG_U2GS_PutPetInFarming;
        }

        public override int Serialize(BinaryWriter writer)
        {
            long beginPos = writer.BaseStream.Position;
            // The item UID is written last here, whereas U2GS_PutOutPetFarming writes it first, so
            // the two layouts are not interchangeable.
            MessageSerializer.Write_UInt64(writer, m_homeID);
            MessageSerializer.Write_UInt16(writer, m_petID);
            MessageSerializer.Write_Byte(writer, m_areaType);
            MessageSerializer.Write_UInt64(writer, m_itemUid);
            return (int)(writer.BaseStream.Position - beginPos);
        }
    }
}
