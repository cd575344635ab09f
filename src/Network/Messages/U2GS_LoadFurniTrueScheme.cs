/*
 * Encodes a home ID and a one-byte area type, the same payload U2GS_ExtendArea writes, so only the
 * type returned by GetId tells the two apart. Serialize returns the bytes written.
 */
using System.IO;

// 消息Home
namespace Network.Messages
{
    // UNITY请求GS加载方案
    public class U2GS_LoadFurniTrueScheme : BaseMessage
    {
        public const MessageType ID = MessageType.MSG_U2GS_LoadFurniTrueScheme;

        public ulong m_homeID;

        public byte m_areaType;

        public override MessageType GetId()
        {
            return MessageType.MSG_U2GS_LoadFurniTrueScheme;
        }

        public override int Serialize(BinaryWriter writer)
        {
            long beginPos = writer.BaseStream.Position;
            MessageSerializer.Write_UInt64(writer, m_homeID);
            MessageSerializer.Write_Byte(writer, m_areaType);
            return (int)(writer.BaseStream.Position - beginPos);
        }
    }
}
