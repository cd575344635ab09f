/*
 * Decodes a success flag, a wall ID, a floor ID and two HomeLayoutInfo lists. These are the same
 * wall, floor and list fields that U2GS_SaveFurniTrueScheme writes after its home ID and area
 * type. Create builds the object and fills it from the reader.
 */
using System.Collections.Generic;
using System.IO;

// 消息Home
namespace Network.Messages
{
    // GS返回UNITY保存方案结果
    public class GS2U_SaveFurniTrueResult_Sync : BaseMessage
    {
        public const MessageType ID = MessageType.MSG_GS2U_SaveFurniTrueResult_Sync;

        public bool m_isSucc;

        public ushort m_change_wallID;

        public ushort m_chang_floorID;

        public List<HomeLayoutInfo> m_add_furnitrueData;

        public List<HomeLayoutInfo> m_change_furnitrueData;

        public static BaseMessage Create(BinaryReader s)
        {
            GS2U_SaveFurniTrueResult_Sync ret = new GS2U_SaveFurniTrueResult_Sync();
            ret.Deserialize(s);
            return ret;
        }

        public override MessageType GetId()
        {
            return MessageType.MSG_GS2U_SaveFurniTrueResult_Sync;
        }

        public override int Deserialize(BinaryReader reader)
        {
            long beginPos = reader.BaseStream.Position;
            m_isSucc = MessageSerializer.Read_Boolean(reader);
            m_change_wallID = MessageSerializer.Read_UInt16(reader);
            m_chang_floorID = MessageSerializer.Read_UInt16(reader);
            // Two lists of the same element type are read back to back, so the first read always
            // fills m_add_furnitrueData and the second m_change_furnitrueData; swapping the calls
            // would swap their contents.
            m_add_furnitrueData = MessageSerializer.ReadList_HomeLayoutInfo(reader);
            m_change_furnitrueData = MessageSerializer.ReadList_HomeLayoutInfo(reader);
            return (int)(reader.BaseStream.Position - beginPos);
        }
    }
}
