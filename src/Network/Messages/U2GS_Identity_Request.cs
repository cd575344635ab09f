/*
 * Encodes a single UInt64 m_id. Serialize writes it and returns the number of bytes the stream
 * advanced, and GetId reports the same message type as ID.
 */
using System.IO;

namespace Network.Messages
{
    // 标识请求，验证缓存是否需要加载
    public class U2GS_Identity_Request : BaseMessage
    {
        public const MessageType ID = MessageType.MSG_U2GS_Identity_Request;

        // 请求ID
        public ulong m_id;

        public override MessageType GetId()
        {
            return MessageType.MSG_U2GS_Identity_Request;
        }

        public override int Serialize(BinaryWriter writer)
        {
            long beginPos = writer.BaseStream.Position;
            MessageSerializer.Write_UInt64(writer, m_id);
            return (int)(writer.BaseStream.Position - beginPos);
        }
    }
}
