using System.IO;

// Requests of the ladder arena that the arena screens ask ArenaPanelManager for; no first-commit
// file names them. Ids follow the generated MessageType values (see SystemRequestIds).
namespace Network.Messages
{
    public static class ArenaRequestIds
    {
        public const MessageType U2GS_RequestLadderTargetList = (MessageType)3101;
        public const MessageType U2GS_ChallengeByRank = (MessageType)3102;
        public const MessageType U2GS_ChallengeByRoleID = (MessageType)3103;
        public const MessageType U2GS_RequestRecord = (MessageType)3104;
        public const MessageType U2GS_RequestKingList = (MessageType)3105;
        public const MessageType U2GS_WorshipTarget = (MessageType)3106;
    }

    /// <summary>Ask for the player's ladder rank and opponents (answered by GS2U_LadderTargetList).</summary>
    public class U2GS_RequestLadderTargetList : SystemRequest
    {
        public override MessageType GetId() { return ArenaRequestIds.U2GS_RequestLadderTargetList; }
    }

    /// <summary>Challenge the robot opponent at rank m_rank.</summary>
    public class U2GS_ChallengeByRank : SystemRequest
    {
        public int m_rank;
        public string m_name;
        public override MessageType GetId() { return ArenaRequestIds.U2GS_ChallengeByRank; }
    }

    /// <summary>Challenge the player opponent m_roleID.</summary>
    public class U2GS_ChallengeByRoleID : SystemRequest
    {
        public ulong m_roleID;
        public override MessageType GetId() { return ArenaRequestIds.U2GS_ChallengeByRoleID; }
    }

    /// <summary>Ask for the ladder battle record (answered by GS2U_BattleNotes).</summary>
    public class U2GS_RequestRecord : SystemRequest
    {
        public override MessageType GetId() { return ArenaRequestIds.U2GS_RequestRecord; }
    }

    /// <summary>Ask for the arena kings (answered by GS2U_ReturnKingList).</summary>
    public class U2GS_RequestKingList : SystemRequest
    {
        public override MessageType GetId() { return ArenaRequestIds.U2GS_RequestKingList; }
    }

    /// <summary>Worship arena king m_roleID.</summary>
    public class U2GS_WorshipTarget : SystemRequest
    {
        public ulong m_roleID;
        public override MessageType GetId() { return ArenaRequestIds.U2GS_WorshipTarget; }
    }
}
