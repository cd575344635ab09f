/*
 * Decodes a success flag followed by a UInt16 item ID and a UInt16 count, the same item and count
 * fields that U2GS_GivingFurniTrueForPartner writes; Create builds the object and fills it from
 * the reader.
 */
using System.IO;

// 消息Home
namespace Network.Messages
{
    // GS返回UNITY送家具结果
    public class GS2U_GivingFurniTrueForPartnerResult : BaseMessage
    {
        public const MessageType ID = MessageType.MSG_GS2U_GivingFurniTrueForPartnerResult;

        public bool m_isSucc;

        public ushort m_itemID;

        public ushort m_num;

        public static BaseMessage Create(BinaryReader s)
        {
            GS2U_GivingFurniTrueForPartnerResult ret = new GS2U_GivingFurniTrueForPartnerResult();
            ret.Deserialize(s);
            return ret;
        }

        public override MessageType GetId()
        {
            return MessageType.MSG_GS2U_GivingFurniTrueForPartnerResult;
        }

        public override int Deserialize(BinaryReader reader)
        {
            // The return value is the difference between the stream positions after and before the
            // three reads.
            long beginPos = reader.BaseStream.Position;
            m_isSucc = MessageSerializer.Read_Boolean(reader);
            m_itemID = MessageSerializer.Read_UInt16(reader);
            m_num = MessageSerializer.Read_UInt16(reader);
            return (int)(reader.BaseStream.Position - beginPos);
        }
    }
}
