/*
 * Decodes a list of FarmingPet entries as the whole message body; Create constructs the object,
 * runs Deserialize on the reader and returns it as a BaseMessage.
 */
using System.Collections.Generic;
using System.IO;

// 消息HomeFarming
namespace Network.Messages
{
    // GS广播UNITY家园农场信息
    public class GS2U_HomeFarming_Sync : BaseMessage
    {
        public const MessageType ID = MessageType.MSG_GS2U_HomeFarming_Sync;

        public List<FarmingPet> m_petList;

        public static BaseMessage Create(BinaryReader s)
        {
            GS2U_HomeFarming_Sync ret = new GS2U_HomeFarming_Sync();
            ret.Deserialize(s);
            return ret;
        }

        public override MessageType GetId()
        {
            return MessageType.MSG_GS2U_HomeFarming_Sync;
        }

        public override int Deserialize(BinaryReader reader)
        {
            long beginPos = reader.BaseStream.Position;
            // MessageSerializer.ReadList_FarmingPet produces the whole list, which replaces any
            // earlier m_petList reference.
            m_petList = MessageSerializer.ReadList_FarmingPet(reader);
            return (int)(reader.BaseStream.Position - beginPos);
        }
    }
}
