/*
 * Encodes only a home ID and a one-byte area type. Serialize writes those two fields and returns
 * the number of bytes the stream advanced, and GetId names the message type.
 */
using System.IO;

// 消息Home
namespace Network.Messages
{
    // UNITY请求GS扩建家园
    public class U2GS_ExtendArea : BaseMessage
    {
        public const MessageType ID = MessageType.MSG_U2GS_ExtendArea;

        public ulong m_homeID;

        public byte m_areaType;

        public override MessageType GetId()
        {
            return MessageType.MSG_U2GS_ExtendArea;
        }

        public override int Serialize(BinaryWriter writer)
        {
            long beginPos = writer.BaseStream.Position;
            MessageSerializer.Write_UInt64(writer, m_homeID);
            MessageSerializer.Write_Byte(writer, m_areaType);
            return (int)(writer.BaseStream.Position - beginPos);
        }
    }
}
