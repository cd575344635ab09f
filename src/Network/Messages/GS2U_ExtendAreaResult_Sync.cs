/*
 * Decodes a success flag and a one-byte extend level; Create allocates the message and fills it
 * from the reader before returning it as a BaseMessage.
 */
using System.IO;

// 消息Home
namespace Network.Messages
{
    // GS返回UNITY扩建家园结果
    public class GS2U_ExtendAreaResult_Sync : BaseMessage
    {
        public const MessageType ID = MessageType.MSG_GS2U_ExtendAreaResult_Sync;

        public bool m_isSuccuss;

        /// <summary>
        /// A single byte, so the level arrives in the range 0 to 255.
        /// </summary>
        public byte m_extendLevel;

        public static BaseMessage Create(BinaryReader s)
        {
            GS2U_ExtendAreaResult_Sync ret = new GS2U_ExtendAreaResult_Sync();
            ret.Deserialize(s);
            return ret;
        }

        public override MessageType GetId()
        {
            return MessageType.MSG_GS2U_ExtendAreaResult_Sync;
        }

        public override int Deserialize(BinaryReader reader)
        {
            // The position is sampled before reading so that the method can report how many bytes
            // the two fields used.
            long beginPos = reader.BaseStream.Position;
            m_isSuccuss = MessageSerializer.Read_Boolean(reader);
            m_extendLevel = MessageSerializer.Read_Byte(reader);
            return (int)(reader.BaseStream.Position - beginPos);
        }
    }
}
