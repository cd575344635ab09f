/*
 * Decodes a success flag followed by a UInt64 uid through the static Create factory, which
 * constructs the object and runs Deserialize on the given reader.
 */
using System.IO;

// 消息Home
namespace Network.Messages
{
    // GS返回UNITY结果
    public class GS2U_DelSenceTheFurniTrueResult : BaseMessage
    {
        public const MessageType ID = MessageType.MSG_GS2U_DelSenceTheFurniTrueResult;

        public bool m_isSucc;

        public ulong m_uid;

        public static BaseMessage Create(BinaryReader s)
        {
            GS2U_DelSenceTheFurniTrueResult ret = new GS2U_DelSenceTheFurniTrueResult();
            ret.Deserialize(s);
            return ret;
        }

        public override MessageType GetId()
        {
            return MessageType.MSG_GS2U_DelSenceTheFurniTrueResult;
        }

        public override int Deserialize(BinaryReader reader)
        {
            // Fields are read one after another, so the flag must come before the uid exactly as
            // they were written; the result is the number of bytes consumed.
            long beginPos = reader.BaseStream.Position;
            m_isSucc = MessageSerializer.Read_Boolean(reader);
            m_uid = MessageSerializer.Read_UInt64(reader);
            return (int)(reader.BaseStream.Position - beginPos);
        }
    }
}
