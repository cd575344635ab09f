/*
 * Decodes an item UID, a one-byte result code, a UInt16 pet ID and a UInt16 add time, in that
 * order; Create constructs the message, deserializes it from the reader and returns it as a
 * BaseMessage.
 */
using System.IO;

// 消息HomeFarming
namespace Network.Messages
{
    // GS返回UNITY结束放置宠物并获得食物
    public class GS2U_GetPetFoodResults_Sync : BaseMessage
    {
        public const MessageType ID = MessageType.MSG_GS2U_GetPetFoodResults_Sync;

        public ulong m_itemUid;

        public byte m_result;

        public ushort m_petID;

        public ushort m_addTime;

        public static BaseMessage Create(BinaryReader s)
        {
            GS2U_GetPetFoodResults_Sync ret = new GS2U_GetPetFoodResults_Sync();
            ret.Deserialize(s);
            return ret;
        }

        public override MessageType GetId()
        {
            return MessageType.MSG_GS2U_GetPetFoodResults_Sync;
        }

        public override int Deserialize(BinaryReader reader)
        {
            long beginPos = reader.BaseStream.Position;
            m_itemUid = MessageSerializer.Read_UInt64(reader);
            // The result is kept as a raw byte rather than a bool, so it can carry more than two
            // outcomes.
            m_result = MessageSerializer.Read_Byte(reader);
            m_petID = MessageSerializer.Read_UInt16(reader);
            m_addTime = MessageSerializer.Read_UInt16(reader);
            return (int)(reader.BaseStream.Position - beginPos);
        }
    }
}
