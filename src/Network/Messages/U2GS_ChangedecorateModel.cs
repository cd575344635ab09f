/*
 * Encodes a home ID, a one-byte area type and a decorate flag. GetId supplies the message type,
 * and Serialize writes the three fields in order and returns the bytes written.
 */
using System.IO;

// 消息Home
namespace Network.Messages
{
    // UNITY请求GS修改装饰模式
    public class U2GS_ChangedecorateModel : BaseMessage
    {
        public const MessageType ID = MessageType.MSG_U2GS_ChangedecorateModel;

        public ulong m_homeID;

        public byte m_areaType;

        public bool m_isDecorate;

        public override MessageType GetId()
        {
            return MessageType.MSG_U2GS_ChangedecorateModel;
        }

        public override int Serialize(BinaryWriter writer)
        {
            long beginPos = writer.BaseStream.Position;
            // The home ID and area type lead the payload, as they do in several other requests in
            // this namespace.
            MessageSerializer.Write_UInt64(writer, m_homeID);
            MessageSerializer.Write_Byte(writer, m_areaType);
            MessageSerializer.Write_Boolean(writer, m_isDecorate);
            return (int)(writer.BaseStream.Position - beginPos);
        }
    }
}
