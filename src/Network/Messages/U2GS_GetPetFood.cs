/*
 * Encodes an item UID, a home ID, a pet ID, an item ID and an area type; Serialize writes them in
 * that order and returns the bytes written.
 */
using System.IO;

// 消息HomeFarming
namespace Network.Messages
{
    // UNITY请求GS结束放置宠物并获得食物
    public class U2GS_GetPetFood : BaseMessage
    {
        public const MessageType ID = MessageType.MSG_U2GS_GetPetFood;

        public ulong m_itemUid;

        public ulong m_homeID;

        public ushort m_petID;

        public ushort m_itemID;

        public byte m_areaType;

        public override MessageType GetId()
        {
            return MessageType.MSG_U2GS_GetPetFood;
        }

        public override int Serialize(BinaryWriter writer)
        {
            long beginPos = writer.BaseStream.Position;
            // Here the two UInt64 values come first and the area byte goes last, so any change to
            // this sequence alters the layout.
            MessageSerializer.Write_UInt64(writer, m_itemUid);
            MessageSerializer.Write_UInt64(writer, m_homeID);
            MessageSerializer.Write_UInt16(writer, m_petID);
            MessageSerializer.Write_UInt16(writer, m_itemID);
            MessageSerializer.Write_Byte(writer, m_areaType);
            return (int)(writer.BaseStream.Position - beginPos);
        }
    }
}
