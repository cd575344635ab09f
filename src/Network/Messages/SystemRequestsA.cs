using System.IO;

// Requests of the guild, rune-free item and daily systems that the screens ask their managers
// for but that no first-commit file names. Their ids follow the generated MessageType list
// (SystemRequestIds); their bodies are their public fields in declaration order.
namespace Network.Messages
{
    /// <summary>Ids of the requests below, numbered after the generated MessageType values.</summary>
    public static class SystemRequestIds
    {
        public const MessageType U2GS_Guild_ShopBuy_Request = (MessageType)3001;
        public const MessageType U2GS_Guild_Exchange_Request = (MessageType)3002;
        public const MessageType U2GS_Guild_FairgroundEnter_Request = (MessageType)3003;
        public const MessageType U2GS_Guild_SnowmanDonate_Request = (MessageType)3004;
        public const MessageType U2GS_Guild_FairgroundRide_Request = (MessageType)3005;
        public const MessageType U2GS_Guild_FairgroundRideDown_Request = (MessageType)3006;
        public const MessageType U2GS_GuildLoopTask_WantGet_Request = (MessageType)3007;
        public const MessageType U2GS_GuildLoopTask_Give_Request = (MessageType)3008;
        public const MessageType U2GS_GuildLoopTask_History_Request = (MessageType)3009;
        public const MessageType U2GS_Guild_Supplicate_Request = (MessageType)3010;
        public const MessageType U2GS_GuildBattleApply_Request = (MessageType)3011;
        public const MessageType U2GS_DateLink_Select_Request = (MessageType)3012;
        public const MessageType U2GS_Guild_GodBless_Request = (MessageType)3013;
        public const MessageType U2GS_ReadMail_Request = (MessageType)3014;
        public const MessageType U2GS_GetMailItem_Request = (MessageType)3015;
        public const MessageType U2GS_LockMail_Request = (MessageType)3016;
        public const MessageType U2GS_SelfDialInfo_Request = (MessageType)3017;
        public const MessageType U2GS_LuckyDraw_Request = (MessageType)3018;
        public const MessageType U2GS_AliveApply_Request = (MessageType)3019;
        public const MessageType U2GS_AliveCancel_Request = (MessageType)3020;
        public const MessageType U2GS_AliveMaxForce_Request = (MessageType)3021;
        public const MessageType U2GS_ChangePKMode_Request = (MessageType)3022;
        public const MessageType U2GS_GuildLoopTask_OpenUI_Request = (MessageType)3040;
        public const MessageType U2GS_RequestLookMemberList = (MessageType)3170;
    }

    /// <summary>Base of the requests above: a message the client only sends.</summary>
    public abstract class SystemRequest : BaseMessage
    {
    }

    /// <summary>Buy count pieces of guild shop row m_shopID with contribution.</summary>
    public class U2GS_Guild_ShopBuy_Request : SystemRequest
    {
        public uint m_shopID;
        public uint m_count;
        public override MessageType GetId() { return SystemRequestIds.U2GS_Guild_ShopBuy_Request; }
    }

    /// <summary>Learn or raise guild skill m_id to m_level.</summary>
    public class U2GS_Guild_Exchange_Request : SystemRequest
    {
        public uint m_id;
        public uint m_level;
        public override MessageType GetId() { return SystemRequestIds.U2GS_Guild_Exchange_Request; }
    }

    /// <summary>Enter the territory (fairground) of guild m_guildID.</summary>
    public class U2GS_Guild_FairgroundEnter_Request : SystemRequest
    {
        public ulong m_guildID;
        public override MessageType GetId() { return SystemRequestIds.U2GS_Guild_FairgroundEnter_Request; }
    }

    /// <summary>Give the materials of stage m_process to snowman m_index (1-based).</summary>
    public class U2GS_Guild_SnowmanDonate_Request : SystemRequest
    {
        public uint m_process;
        public uint m_index;
        public override MessageType GetId() { return SystemRequestIds.U2GS_Guild_SnowmanDonate_Request; }
    }

    /// <summary>Use (build or ride) the facility item m_itemUID; m_change is who may ride it: 1 everyone, 2 others, 3 the player alone.</summary>
    public class U2GS_Guild_FairgroundRide_Request : SystemRequest
    {
        public ulong m_itemUID;
        public byte m_change;
        public override MessageType GetId() { return SystemRequestIds.U2GS_Guild_FairgroundRide_Request; }
    }

    /// <summary>Leave the facility the player rides.</summary>
    public class U2GS_Guild_FairgroundRideDown_Request : SystemRequest
    {
        public override MessageType GetId() { return SystemRequestIds.U2GS_Guild_FairgroundRideDown_Request; }
    }

    /// <summary>Ask the guild for the item of loop task m_taskID.</summary>
    public class U2GS_GuildLoopTask_WantGet_Request : SystemRequest
    {
        public ushort m_taskID;
        public override MessageType GetId() { return SystemRequestIds.U2GS_GuildLoopTask_WantGet_Request; }
    }

    /// <summary>Give m_count of the wanted item to member m_roleID for wish m_id.</summary>
    public class U2GS_GuildLoopTask_Give_Request : SystemRequest
    {
        public ulong m_roleID;
        public ushort m_id;
        public uint m_count;
        public override MessageType GetId() { return SystemRequestIds.U2GS_GuildLoopTask_Give_Request; }
    }

    /// <summary>Ask for the donation record.</summary>
    public class U2GS_GuildLoopTask_History_Request : SystemRequest
    {
        public override MessageType GetId() { return SystemRequestIds.U2GS_GuildLoopTask_History_Request; }
    }

    /// <summary>Ask for the members' wishes and the player's own (answered by GS2U_GuildLoopTask_OpenUI_Ack).</summary>
    public class U2GS_GuildLoopTask_OpenUI_Request : SystemRequest
    {
        public override MessageType GetId() { return SystemRequestIds.U2GS_GuildLoopTask_OpenUI_Request; }
    }

    /// <summary>The members of guild m_guildID (answered by GS2U_RequestLookMemberList).</summary>
    public class U2GS_RequestLookMemberList : SystemRequest
    {
        public ulong m_guildID;
        public override MessageType GetId() { return SystemRequestIds.U2GS_RequestLookMemberList; }
    }

    /// <summary>Wish for fragments of item m_itemID from the guild.</summary>
    public class U2GS_Guild_Supplicate_Request : SystemRequest
    {
        public ushort m_itemID;
        public override MessageType GetId() { return SystemRequestIds.U2GS_Guild_Supplicate_Request; }
    }

    /// <summary>Ask for the guild battle sign-up list (answered by GS2U_GuildBattleApply).</summary>
    public class U2GS_GuildBattleApply_Request : SystemRequest
    {
        public override MessageType GetId() { return SystemRequestIds.U2GS_GuildBattleApply_Request; }
    }

    /// <summary>Select gem m_index of the date link board (answered by GS2U_DateLink_Select_Ack).</summary>
    public class U2GS_DateLink_Select_Request : SystemRequest
    {
        public int m_index;
        public override MessageType GetId() { return SystemRequestIds.U2GS_DateLink_Select_Request; }
    }

    /// <summary>Ask the guild goddess for her blessing (answered by GS2U_Guild_GodBless_Ack).</summary>
    public class U2GS_Guild_GodBless_Request : SystemRequest
    {
        public override MessageType GetId() { return SystemRequestIds.U2GS_Guild_GodBless_Request; }
    }

    /// <summary>Read mail m_mailID (answered by GS2U_Mail with its content).</summary>
    public class U2GS_ReadMail_Request : SystemRequest
    {
        public ulong m_mailID;
        public override MessageType GetId() { return SystemRequestIds.U2GS_ReadMail_Request; }
    }

    /// <summary>Take attachment m_itemUID of mail m_mailID; 0 takes every attachment and coin (GS2U_GetMailItemAll).</summary>
    public class U2GS_GetMailItem_Request : SystemRequest
    {
        public ulong m_mailID;
        public ulong m_itemUID;
        public override MessageType GetId() { return SystemRequestIds.U2GS_GetMailItem_Request; }
    }

    /// <summary>Lock (keep) or unlock mail m_mailID (answered by GS2U_LockMail / GS2U_UnlockMail).</summary>
    public class U2GS_LockMail_Request : SystemRequest
    {
        public ulong m_mailID;
        public bool m_isLock;
        public override MessageType GetId() { return SystemRequestIds.U2GS_LockMail_Request; }
    }

    /// <summary>Ask for the player's lucky wheel state (answered by GS2U_SelfDialInfo).</summary>
    public class U2GS_SelfDialInfo_Request : SystemRequest
    {
        public override MessageType GetId() { return SystemRequestIds.U2GS_SelfDialInfo_Request; }
    }

    /// <summary>Spin the lucky wheel (answered by GS2U_LuckyDrawResult).</summary>
    public class U2GS_LuckyDraw_Request : SystemRequest
    {
        public override MessageType GetId() { return SystemRequestIds.U2GS_LuckyDraw_Request; }
    }

    /// <summary>Sign up (the team, when its leader) for the battle royale (answered by GS2U_AliveApply_Ack).</summary>
    public class U2GS_AliveApply_Request : SystemRequest
    {
        public override MessageType GetId() { return SystemRequestIds.U2GS_AliveApply_Request; }
    }

    /// <summary>Cancel the battle royale sign-up (answered by GS2U_AliveCancel_Ack).</summary>
    public class U2GS_AliveCancel_Request : SystemRequest
    {
        public override MessageType GetId() { return SystemRequestIds.U2GS_AliveCancel_Request; }
    }

    /// <summary>Ask for the highest force among the battle royale's players.</summary>
    public class U2GS_AliveMaxForce_Request : SystemRequest
    {
        public override MessageType GetId() { return SystemRequestIds.U2GS_AliveMaxForce_Request; }
    }

    /// <summary>Change the PK mode to m_mode (answered by GS2U_ResponseChangePKMode).</summary>
    public class U2GS_ChangePKMode_Request : SystemRequest
    {
        public int m_mode;
        public override MessageType GetId() { return SystemRequestIds.U2GS_ChangePKMode_Request; }
    }
}
