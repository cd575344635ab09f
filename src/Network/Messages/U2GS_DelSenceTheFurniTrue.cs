/*
 * Encodes a home ID, an area type byte and an item uid. Serialize writes them in that order and
 * returns the bytes written, and GetId reports the matching message type.
 */
using System.IO;

// 消息Home
namespace Network.Messages
{
    // UNITY请求GS从场景中删除家具
    public class U2GS_DelSenceTheFurniTrue : BaseMessage
    {
        public const MessageType ID = MessageType.MSG_U2GS_DelSenceTheFurniTrue;

        public ulong m_homeID;

        public byte m_areaType;

        public ulong m_uid;

        public override MessageType GetId()
        {
            return MessageType.MSG_U2GS_DelSenceTheFurniTrue;
        }

        public override int Serialize(BinaryWriter writer)
        {
            long beginPos = writer.BaseStream.Position;
            MessageSerializer.Write_UInt64(writer, m_homeID);
            MessageSerializer.Write_Byte(writer, m_areaType);
            // GS2U_DelSenceTheFurniTrueResult carries a UInt64 m_uid of the same name and type.
            MessageSerializer.Write_UInt64(writer, m_uid);
            return (int)(writer.BaseStream.Position - beginPos);
        }
    }
}
