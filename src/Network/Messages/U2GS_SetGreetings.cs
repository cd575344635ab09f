/*
 * Encodes a home ID, an area type and a greetings string; Serialize writes them in order and
 * returns the bytes written.
 */
using System.IO;

// 消息Home
namespace Network.Messages
{
    // UNITY请求GS设置问候语
    public class U2GS_SetGreetings : BaseMessage
    {
        public const MessageType ID = MessageType.MSG_U2GS_SetGreetings;

        public ulong m_homeID;

        public byte m_areaType;

        /// <summary>
        /// Starts as an empty string, so sending the message without setting it passes an empty
        /// string rather than null to Write_String.
        /// </summary>
        public string m_greetings = string.Empty;

        public override MessageType GetId()
        {
            return MessageType.MSG_U2GS_SetGreetings;
        }

        public override int Serialize(BinaryWriter writer)
        {
            long beginPos = writer.BaseStream.Position;
            MessageSerializer.Write_UInt64(writer, m_homeID);
            MessageSerializer.Write_Byte(writer, m_areaType);
            MessageSerializer.Write_String(writer, m_greetings);
            return (int)(writer.BaseStream.Position - beginPos);
        }
    }
}
