/*
 * Decodes a one-byte result code followed by one FarmingPet record; Create constructs the message
 * and deserializes it from the reader.
 */
using System.IO;

// 消息HomeFarming
namespace Network.Messages
{
    // GS返回UNITY放入宠物到农场结果
    public class GS2U_PutPetInFarmingResults_Sync : BaseMessage
    {
        public const MessageType ID = MessageType.MSG_GS2U_PutPetInFarmingResults_Sync;

        public byte m_result;

        public FarmingPet m_petFarming;

        public static BaseMessage Create(BinaryReader s)
        {
            GS2U_PutPetInFarmingResults_Sync ret = new GS2U_PutPetInFarmingResults_Sync();
            ret.Deserialize(s);
            return ret;
        }

        public override MessageType GetId()
        {
            return MessageType.MSG_GS2U_PutPetInFarmingResults_Sync;
        }

        public override int Deserialize(BinaryReader reader)
        {
            long beginPos = reader.BaseStream.Position;
            // The result byte comes first in the stream, so it is read before the nested record.
            m_result = MessageSerializer.Read_Byte(reader);
            // A single FarmingPet is read here, whereas GS2U_HomeFarming_Sync reads a whole list
            // of them.
            m_petFarming = MessageSerializer.Read_FarmingPet(reader);
            return (int)(reader.BaseStream.Position - beginPos);
        }
    }
}
