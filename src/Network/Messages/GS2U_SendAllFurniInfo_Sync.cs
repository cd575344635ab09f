/*
 * Decodes one message holding a greetings string, two level bytes, wall and floor IDs, a decorate
 * flag, a list of HomeLayoutInfo records and a list of FurniInteractTrueData records. Create
 * constructs the object and fills it from the reader.
 */
using System.Collections.Generic;
using System.IO;

// 消息Home
namespace Network.Messages
{
    // GS发送UNITY所有家具信息
    public class GS2U_SendAllFurniInfo_Sync : BaseMessage
    {
        public const MessageType ID = MessageType.MSG_GS2U_SendAllFurniInfo_Sync;

        /// <summary>
        /// Starts as an empty string so the field is never null before Deserialize runs.
        /// </summary>
        public string m_greetings = string.Empty;

        public byte m_furniTrueLevel;

        public byte m_extendLevel;

        public ushort m_wallID;

        public ushort m_floorID;

        public bool m_isdecorate;

        public List<HomeLayoutInfo> m_betweenExampleData;

        public List<FurniInteractTrueData> m_interactList;

        public static BaseMessage Create(BinaryReader s)
        {
            GS2U_SendAllFurniInfo_Sync ret = new GS2U_SendAllFurniInfo_Sync();
            ret.Deserialize(s);
            return ret;
        }

        public override MessageType GetId()
        {
            return MessageType.MSG_GS2U_SendAllFurniInfo_Sync;
        }

        public override int Deserialize(BinaryReader reader)
        {
            long beginPos = reader.BaseStream.Position;
            m_greetings = MessageSerializer.Read_String(reader);
            m_furniTrueLevel = MessageSerializer.Read_Byte(reader);
            m_extendLevel = MessageSerializer.Read_Byte(reader);
            m_wallID = MessageSerializer.Read_UInt16(reader);
            m_floorID = MessageSerializer.Read_UInt16(reader);
            m_isdecorate = MessageSerializer.Read_Boolean(reader);
            // The two lists follow the fixed-size fields. The second list nests a
            // FurniTruePlayerInfo list inside every FurniInteractTrueData, so its length depends
            // on the counts the serializer reads.
            m_betweenExampleData = MessageSerializer.ReadList_HomeLayoutInfo(reader);
            m_interactList = MessageSerializer.ReadList_FurniInteractTrueData(reader);
            return (int)(reader.BaseStream.Position - beginPos);
        }
    }
}
