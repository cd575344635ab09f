/*
 * Encodes a role ID, a home ID, an area type and an item UID; Serialize writes them in order and
 * returns the bytes written.
 */
using System.IO;

// 消息Home
namespace Network.Messages
{
    // UNITY请求GS邀请好友上床
    public class U2GS_Invitefriendstobed : BaseMessage
    {
        public const MessageType ID = MessageType.MSG_U2GS_Invitefriendstobed;

        public ulong m_roleID;

        public ulong m_homeID;

        public byte m_areaType;

        public ulong m_itemUID;

        public override MessageType GetId()
        {
            return MessageType.MSG_U2GS_Invitefriendstobed;
        }

        public override int Serialize(BinaryWriter writer)
        {
            long beginPos = writer.BaseStream.Position;
            // These four fields match, in the same order, the fields GS2U_Invitefriendstobed
            // reads, so the two classes share one field layout.
            MessageSerializer.Write_UInt64(writer, m_roleID);
            MessageSerializer.Write_UInt64(writer, m_homeID);
            MessageSerializer.Write_Byte(writer, m_areaType);
            MessageSerializer.Write_UInt64(writer, m_itemUID);
            return (int)(writer.BaseStream.Position - beginPos);
        }
    }
}
