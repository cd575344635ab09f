/*
 * Decodes an item UID, a one-byte result code, then three UInt16 values for pet ID, experience and
 * minutes; Create builds the object and fills it from the reader before returning it as a
 * BaseMessage.
 */
using System.IO;

// 消息HomeFarming
namespace Network.Messages
{
    // GS返回UNITY结束放置宠物结果
    public class GS2U_PutOutPetFarmingResults_Sync : BaseMessage
    {
        public const MessageType ID = MessageType.MSG_GS2U_PutOutPetFarmingResults_Sync;

        public ulong m_itemUid;

        public byte m_result;

        public ushort m_petID;

        /// <summary>
        /// m_exp and m_minutes are unsigned 16-bit, so each holds a value from 0 to 65535.
        /// </summary>
        public ushort m_exp;

        public ushort m_minutes;

        public static BaseMessage Create(BinaryReader s)
        {
            GS2U_PutOutPetFarmingResults_Sync ret = new GS2U_PutOutPetFarmingResults_Sync();
            ret.Deserialize(s);
            return ret;
        }

        public override MessageType GetId()
        {
            return MessageType.MSG_GS2U_PutOutPetFarmingResults_Sync;
        }

        public override int Deserialize(BinaryReader reader)
        {
            long beginPos = reader.BaseStream.Position;
            // The reads take the five fields in a fixed sequence, so this order must match the
            // order in which they were written.
            m_itemUid = MessageSerializer.Read_UInt64(reader);
            m_result = MessageSerializer.Read_Byte(reader);
            m_petID = MessageSerializer.Read_UInt16(reader);
            m_exp = MessageSerializer.Read_UInt16(reader);
            m_minutes = MessageSerializer.Read_UInt16(reader);
            return (int)(reader.BaseStream.Position - beginPos);
        }
    }
}
