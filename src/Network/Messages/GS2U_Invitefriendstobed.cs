/*
 * Decodes a role ID, a home ID, a one-byte area type and an item UID, the same four fields in the
 * same order that U2GS_Invitefriendstobed writes; Create builds the object and fills it from the
 * reader.
 */
using System.IO;

// 消息Home
namespace Network.Messages
{
    // GS通知UNITY邀请好友上床
    public class GS2U_Invitefriendstobed : BaseMessage
    {
        public const MessageType ID = MessageType.MSG_GS2U_Invitefriendstobed;

        public ulong m_roleID;

        public ulong m_homeID;

        public byte m_areaType;

        public ulong m_itemUID;

        public static BaseMessage Create(BinaryReader s)
        {
            GS2U_Invitefriendstobed ret = new GS2U_Invitefriendstobed();
            ret.Deserialize(s);
            return ret;
        }

        public override MessageType GetId()
        {
            return MessageType.MSG_GS2U_Invitefriendstobed;
        }

        public override int Deserialize(BinaryReader reader)
        {
            long beginPos = reader.BaseStream.Position;
            // These are three UInt64 reads with a byte between the second and third; moving the
            // byte read would shift every later field.
            m_roleID = MessageSerializer.Read_UInt64(reader);
            m_homeID = MessageSerializer.Read_UInt64(reader);
            m_areaType = MessageSerializer.Read_Byte(reader);
            m_itemUID = MessageSerializer.Read_UInt64(reader);
            return (int)(reader.BaseStream.Position - beginPos);
        }
    }
}
