/*
 * Decodes a single success flag; Create constructs the message, reads it from the stream and
 * returns it as a BaseMessage.
 */
using System.IO;

// 消息Home
namespace Network.Messages
{
    // GS返回UNITY加载方案结果
    public class GS2U_LoadFurniTrueResult_Sync : BaseMessage
    {
        /// <summary>
        /// Must name the same enum member that GetId returns.
        /// </summary>
        public const MessageType ID = MessageType.MSG_GS2U_LoadFurniTrueResult_Sync;

        public bool m_isSucc;

        public static BaseMessage Create(BinaryReader s)
        {
            GS2U_LoadFurniTrueResult_Sync ret = new GS2U_LoadFurniTrueResult_Sync();
            ret.Deserialize(s);
            return ret;
        }

        public override MessageType GetId()
        {
            return MessageType.MSG_GS2U_LoadFurniTrueResult_Sync;
        }

        public override int Deserialize(BinaryReader reader)
        {
            long beginPos = reader.BaseStream.Position;
            // Only one field is read, so the returned count is just what the serializer used for
            // one boolean.
            m_isSucc = MessageSerializer.Read_Boolean(reader);
            return (int)(reader.BaseStream.Position - beginPos);
        }
    }
}
