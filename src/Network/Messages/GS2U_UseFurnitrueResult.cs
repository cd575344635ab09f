/*
 * Decodes five fields: an up flag, a role ID, an item UID, a one-byte seat ID and a double-sleep
 * flag. Create builds the object and fills it from the reader.
 */
using System.IO;

// 消息Home
namespace Network.Messages
{
    // GS返回UNITY使用家具结果
    public class GS2U_UseFurnitrueResult : BaseMessage
    {
        public const MessageType ID = MessageType.MSG_GS2U_UseFurnitrueResult;

        /// <summary>
        /// Has the same name and type as the last field U2GS_UseFurnitrue writes, though here it is
        /// read first.
        /// </summary>
        public bool m_isUp;

        public ulong m_roleID;

        public ulong m_itemUID;

        public byte m_seatID;

        public bool m_isdoubleSleep;

        public static BaseMessage Create(BinaryReader s)
        {
            GS2U_UseFurnitrueResult ret = new GS2U_UseFurnitrueResult();
            ret.Deserialize(s);
            return ret;
        }

        public override MessageType GetId()
        {
            return MessageType.MSG_GS2U_UseFurnitrueResult;
        }

        public override int Deserialize(BinaryReader reader)
        {
            long beginPos = reader.BaseStream.Position;
            m_isUp = MessageSerializer.Read_Boolean(reader);
            m_roleID = MessageSerializer.Read_UInt64(reader);
            m_itemUID = MessageSerializer.Read_UInt64(reader);
            // The seat is one byte, the same type as FurniTruePlayerInfo.m_seatID.
            m_seatID = MessageSerializer.Read_Byte(reader);
            m_isdoubleSleep = MessageSerializer.Read_Boolean(reader);
            return (int)(reader.BaseStream.Position - beginPos);
        }
    }
}
