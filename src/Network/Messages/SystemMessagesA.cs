using System.IO;

// Messages of the cross-server arena team and of friend likes whose names carry no U2GS_/GS2U_
// prefix. Their bodies are their public fields in declaration order (SerializeAble's default).
namespace Network.Messages
{
    /// <summary>A cross-server arena team member marks itself ready (or not); sent and echoed back.</summary>
    public class ArenaTeamMemberPrepare : BaseMessage
    {
        public const MessageType ID = MessageType.MSG_ArenaTeamMemberPrepare;

        public ulong m_id;
        public bool m_isPrepare;

        public static BaseMessage Create(BinaryReader s)
        {
            ArenaTeamMemberPrepare ret = new ArenaTeamMemberPrepare();
            ret.Deserialize(s);
            return ret;
        }

        public override MessageType GetId()
        {
            return MessageType.MSG_ArenaTeamMemberPrepare;
        }
    }

    /// <summary>The cross-server arena team leader starts (true) or stops (false) matching.</summary>
    public class CrosArenaMatch : BaseMessage
    {
        public const MessageType ID = MessageType.MSG_CrosArenaMatch;

        public bool m_isMatch;

        public static BaseMessage Create(BinaryReader s)
        {
            CrosArenaMatch ret = new CrosArenaMatch();
            ret.Deserialize(s);
            return ret;
        }

        public override MessageType GetId()
        {
            return MessageType.MSG_CrosArenaMatch;
        }
    }

    /// <summary>A member leaves (m_isMyself) or is removed from the cross-server arena team.</summary>
    public class DeleteArenaTeamMember : BaseMessage
    {
        public const MessageType ID = MessageType.MSG_DeleteArenaTeamMember;

        public ulong m_id;
        public bool m_isMyself;

        public static BaseMessage Create(BinaryReader s)
        {
            DeleteArenaTeamMember ret = new DeleteArenaTeamMember();
            ret.Deserialize(s);
            return ret;
        }

        public override MessageType GetId()
        {
            return MessageType.MSG_DeleteArenaTeamMember;
        }
    }

    /// <summary>A player (m_id) was liked; m_like is the new like count.</summary>
    public class GS2u_Friend2Like_Ack : BaseMessage
    {
        public const MessageType ID = MessageType.MSG_GS2u_Friend2Like_Ack;

        public ulong m_id;
        public uint m_like;

        public static BaseMessage Create(BinaryReader s)
        {
            GS2u_Friend2Like_Ack ret = new GS2u_Friend2Like_Ack();
            ret.Deserialize(s);
            return ret;
        }

        public override MessageType GetId()
        {
            return MessageType.MSG_GS2u_Friend2Like_Ack;
        }
    }
}
