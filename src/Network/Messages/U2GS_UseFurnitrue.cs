/*
 * Encodes a home ID, an area type, an item UID and an up flag; Serialize writes them in that order
 * and returns the bytes written.
 */
using System.IO;

// 消息Home
namespace Network.Messages
{
    // UNITY请求GS使用家具
    public class U2GS_UseFurnitrue : BaseMessage
    {
        public const MessageType ID = MessageType.MSG_U2GS_UseFurnitrue;

        public ulong m_homeID;

        public byte m_areaType;

        public ulong m_itemUID;

        public bool m_isUp;

        public override MessageType GetId()
        {
            return MessageType.MSG_U2GS_UseFurnitrue;
        }

        public override int Serialize(BinaryWriter writer)
        {
            long beginPos = writer.BaseStream.Position;
            MessageSerializer.Write_UInt64(writer, m_homeID);
            MessageSerializer.Write_Byte(writer, m_areaType);
            MessageSerializer.Write_UInt64(writer, m_itemUID);
            // The flag goes last here, while GS2U_UseFurnitrueResult reads its m_isUp first.
            MessageSerializer.Write_Boolean(writer, m_isUp);
            return (int)(writer.BaseStream.Position - beginPos);
        }
    }
}
