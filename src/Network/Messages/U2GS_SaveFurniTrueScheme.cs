/*
 * Encodes a home ID, an area type, wall and floor IDs and two HomeLayoutInfo lists; Serialize
 * writes them in that order and returns the bytes written. GS2U_SaveFurniTrueResult_Sync reads the
 * same wall, floor and list fields after a success flag.
 */
using System.Collections.Generic;
using System.IO;

// 消息Home
namespace Network.Messages
{
    // UNITY请求GS保存方案
    public class U2GS_SaveFurniTrueScheme : BaseMessage
    {
        public const MessageType ID = MessageType.MSG_U2GS_SaveFurniTrueScheme;

        public ulong m_homeID;

        public byte m_areaType;

        public ushort m_change_wallID;

        public ushort m_chang_floorID;

        public List<HomeLayoutInfo> m_add_furnitrueData;

        public List<HomeLayoutInfo> m_change_furnitrueData;

        public override MessageType GetId()
        {
            return MessageType.MSG_U2GS_SaveFurniTrueScheme;
        }

        public override int Serialize(BinaryWriter writer)
        {
            long beginPos = writer.BaseStream.Position;
            MessageSerializer.Write_UInt64(writer, m_homeID);
            MessageSerializer.Write_Byte(writer, m_areaType);
            MessageSerializer.Write_UInt16(writer, m_change_wallID);
            MessageSerializer.Write_UInt16(writer, m_chang_floorID);
            // The two lists share one element type, so only their position tells the reader which
            // is the add list and which is the change list.
            MessageSerializer.WriteList_HomeLayoutInfo(writer, m_add_furnitrueData);
            MessageSerializer.WriteList_HomeLayoutInfo(writer, m_change_furnitrueData);
            return (int)(writer.BaseStream.Position - beginPos);
        }
    }
}
