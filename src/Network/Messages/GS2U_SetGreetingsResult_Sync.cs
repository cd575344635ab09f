/*
 * Decodes a success flag followed by a greetings string; Create builds the message and fills it
 * from the reader before returning it as a BaseMessage.
 */
using System.IO;

// 消息Home
namespace Network.Messages
{
    // GS返回UNITY设置问候语结果
    public class GS2U_SetGreetingsResult_Sync : BaseMessage
    {
        public const MessageType ID = MessageType.MSG_GS2U_SetGreetingsResult_Sync;

        public bool m_isSuccuss;
        /// <summary>
        /// Stays empty rather than null until Deserialize replaces it with the string read from the
        /// stream.
        /// </summary>
        public string m_greetings = string.Empty;

        public static BaseMessage Create(BinaryReader s)
        {
            GS2U_SetGreetingsResult_Sync ret = new GS2U_SetGreetingsResult_Sync();
            ret.Deserialize(s);
            return ret;
        }

        public override MessageType GetId()
        {
            return MessageType.MSG_GS2U_SetGreetingsResult_Sync;
        }

        public override int Deserialize(BinaryReader reader)
        {
            long beginPos = reader.BaseStream.Position;
            // The flag is read before the string because they were written in that order.
            m_isSuccuss = MessageSerializer.Read_Boolean(reader);
            m_greetings = MessageSerializer.Read_String(reader);
            return (int)(reader.BaseStream.Position - beginPos);
        }
    }
}
