/*
 * Decodes a message carrying a single success flag; Create builds an instance, fills it from the
 * reader and returns it as a BaseMessage.
 */
using System.IO;

// 消息Home
namespace Network.Messages
{
    // GS返回UNITY修改装饰模式结果
    public class GS2U_ChangedecorateModelResult : BaseMessage
    {
        /// <summary>
        /// GetId returns this same enum member, so the two have to be changed together.
        /// </summary>
        public const MessageType ID = MessageType.MSG_GS2U_ChangedecorateModelResult;

        public bool m_isSucc;

        public static BaseMessage Create(BinaryReader s)
        {
            GS2U_ChangedecorateModelResult ret = new GS2U_ChangedecorateModelResult();
            // The byte count that Deserialize returns is dropped here; only the filled object is
            // passed back.
            ret.Deserialize(s);
            return ret;
        }

        public override MessageType GetId()
        {
            return MessageType.MSG_GS2U_ChangedecorateModelResult;
        }

        public override int Deserialize(BinaryReader reader)
        {
            long beginPos = reader.BaseStream.Position;
            m_isSucc = MessageSerializer.Read_Boolean(reader);
            return (int)(reader.BaseStream.Position - beginPos);
        }
    }
}
