using System;
using System.Collections.Generic;

// Records carried inside the game server's messages for the item, equipment, arena, guild,
// friend, home and activity systems. They are written and read field by field in declaration
// order (SerializeAble's default), the order the server uses.
namespace Network.Messages
{
    /// <summary>A piece of equipment as the server describes it.</summary>
    public class EquipItemInfo : SerializeAble
    {
        public ulong m_itemUID;
        public uint m_itemID;
        public byte m_containerType;
        public byte m_index;
        public byte m_quality;
        public bool m_isBind;
        public bool m_isLocked;
        public uint m_expiredTime;
        public bool m_isMake;
        public int m_replaceTimes;
        public List<EquipProp> m_equipProps = new List<EquipProp>();
    }

    /// <summary>One property line of a piece of equipment (see Goods.Info).</summary>
    public class EquipProp : SerializeAble
    {
        public byte m_propType;
        public int m_propKey;
        public float m_propValue;
        public byte m_calcType;
        public int m_propAffix;
    }

    /// <summary>The star level of one equipment slot (m_type) of an inspected player.</summary>
    public class EquipStarLevel : SerializeAble
    {
        public int m_type;
        public int m_level;
        public uint m_itemID;
    }

    /// <summary>A gem set into a slot of a piece of equipment.</summary>
    public class GemEmbedInfo : SerializeAble
    {
        public int m_slot;
        public int m_gemID;
    }

    /// <summary>Goods dropped by a copy (shown on the result and sweep screens).</summary>
    public class CopyMapDropItem : SerializeAble
    {
        public ulong m_itemUID;
        public int m_itemID;
        public int m_number;
        public bool m_isBind;
        public byte m_quality;
    }

    /// <summary>Damage done in a copy by a player and by the player's pet.</summary>
    public class CopyMapStatHurt : SerializeAble
    {
        public ulong m_roleID;
        public string m_name;
        public uint m_playerHurt;
        public uint m_petHurt;
    }

    /// <summary>A high rank of the cross-server arena.</summary>
    public class CrosArenaBattleHighRank : SerializeAble
    {
        public ulong m_roleID;
        public string m_name;
        public string m_servername;
        public byte m_career;
        public uint m_force;
        public int m_arenaVal;
        public uint m_time;
    }

    /// <summary>An opponent of the ladder arena.</summary>
    public class LadderTargetInfo : SerializeAble
    {
        public ulong m_roleID;
        public string m_name;
        public int m_ranksort;
        public byte m_career;
        public byte m_race;
        public byte m_sex;
        public int m_head;
        public uint m_fightingCapacity;
        public int m_cur_ChallengeTimes;
        public int m_max_ChallengeTimes;
        public int m_moneyType;
        public int m_money;
        public int m_wingLevel;
        public List<uint> m_equipIDList = new List<uint>();
        public List<uint> m_fashionIDs = new List<uint>();
    }

    /// <summary>An arena king the players can worship.</summary>
    public class KingRole : SerializeAble
    {
        public ulong m_roleID;
        public string m_roleName;
        public int m_ranksort;
        public int m_worshipTimes;
    }

    /// <summary>A guild of the guild battle sign-up list.</summary>
    public class GuildBattleInfo : SerializeAble
    {
        public ulong m_guildID;
        public string m_guildName;
        public string m_leaderName;
        public int m_guildLevel;
        public uint m_fightForce;
        public uint m_denoter;
    }

    /// <summary>A guild of the guild list.</summary>
    public class GuildInfo : SerializeAble
    {
        public ulong m_guildID;
        public string m_guildName;
        public string m_leaderName;
        public int m_guildLevel;
        public uint m_fightForce;
        public int m_memberNumber;
        public int m_maxMemberNumber;
        public bool m_isRequest;
    }

    /// <summary>A guild's damage to the guild boss.</summary>
    public class GuildHurtList : SerializeAble
    {
        public int m_rank;
        public string m_name;
        public string m_guildname;
        public uint m_hurt;
        public uint m_myhurt;
        public int m_buffLevel;
        public uint m_useTime;
    }

    /// <summary>One of the fastest guild boss kills.</summary>
    public class GuildFastrecord : SerializeAble
    {
        public string m_name;
        public string m_guildname;
        public uint m_hurt;
        public uint m_useTime;
    }

    /// <summary>A guild member's wish for a loop-task item.</summary>
    public class GuildLoopTask_Get : SerializeAble
    {
        public uint m_id;
        public ulong m_roleID;
        public string m_roleName;
        public byte m_race;
        public byte m_sex;
        public byte m_career;
        public int m_head;
        public int m_level;
        public int m_roleGuildLevel;
        public ushort m_itemID;
        public uint m_itemM;
        public uint m_itemN;
        public bool m_isGive;
    }

    /// <summary>One loop-task donation between two members.</summary>
    public class GuildLoopTaskGiveHistory : SerializeAble
    {
        public ulong m_roleID;
        public ulong m_tarRoleID;
        public string m_roleName;
        public string m_tarRoleName;
        public uint m_itemID;
        public uint m_itemNum;
        public uint m_time;
    }

    /// <summary>A donation record with the portrait of the other member.</summary>
    public class GuildLoopTaskGiveHistory2 : SerializeAble
    {
        public GuildLoopTaskGiveHistory m_history = new GuildLoopTaskGiveHistory();
        public byte m_race;
        public byte m_sex;
        public byte m_career;
        public int m_head;
        public int m_level;
    }

    /// <summary>Damage rank of a world boss.</summary>
    public class BossRankInfo : SerializeAble
    {
        public int m_rank;
        public string m_name;
        public uint m_hurt;
    }

    /// <summary>Kill rank of a battlefield.</summary>
    public class BattleInfo : SerializeAble
    {
        public int m_rankPos;
        public string m_name;
        public int m_killCount;
    }

    /// <summary>Score rank of the all-server quiz.</summary>
    public class ActivityAnswerRankData : SerializeAble
    {
        public string m_name;
        public int m_value;
    }

    /// <summary>Who killed the player.</summary>
    public class DeadInfo : SerializeAble
    {
        public string m_killerName;
        public ulong m_killerCode;
    }

    /// <summary>The level of one god weapon and of its skill.</summary>
    public class GodWeaponInfo : SerializeAble
    {
        public int m_weaponID;
        public int m_weaponLevel;
        public int m_skillLevel;
    }

    /// <summary>A fashion owned until m_time (0: for ever).</summary>
    public class FashionInfo : SerializeAble
    {
        public uint m_fashionID;
        public uint m_time;
    }

    /// <summary>A gift given to or by a friend.</summary>
    public class GiftHistory : SerializeAble
    {
        public ulong m_roleID;
        public string m_roleName;
        public uint m_itemID;
        public uint m_itemNum;
        public uint m_time;
        public bool m_isSend;
    }

    /// <summary>A player near the player on the map (nearby friends).</summary>
    public class LBSRole : SerializeAble
    {
        public ulong m_id;
        public string m_name;
        public byte m_sex;
        public byte m_race;
        public byte m_career;
        public int m_level;
        public int m_head;
        public string m_face;
        public string m_server;
        public uint m_maxForceAll;
        public float m_dist;
        public double m_lat;
        public double m_lng;
    }

    /// <summary>A visit of a friend's or neighbour's home.</summary>
    public class HomeVisit : SerializeAble
    {
        public ulong m_roleID;
        public string m_roleName;
        public byte m_race;
        public byte m_sex;
        public byte m_career;
        public int m_head;
        public int m_closeness;
        public bool m_isdecorate;
    }

    /// <summary>An item for sale in an NPC or portable store.</summary>
    public class LookInfoItem : SerializeAble
    {
        public int m_sortid;
        public int m_itemid;
        public int m_type;
        public int m_value;
        public byte m_quality;
        public int m_useLevel;
    }

    /// <summary>An item that can be bought for resources.</summary>
    public class ExchangeResource : SerializeAble
    {
        public int m_id;
        public int m_itemID;
        public int m_limit;
        public uint m_playerLevel;
        public List<PayItemOfExchange> m_payItem = new List<PayItemOfExchange>();
    }

    /// <summary>A currency spent, for the rebate activity.</summary>
    public class CoinConsume : SerializeAble
    {
        public int m_id;
        public int m_coinType;
        public ulong m_value;
        public int m_claimNum;
    }

    /// <summary>An item of an operation-activity reward.</summary>
    public class ActivitySuccessItem : SerializeAble
    {
        public int m_itemID;
        public int m_num;
    }

    /// <summary>A rule of a recharge or spending activity and whether its reward was taken.</summary>
    public class ChargeOrUseRuleInfo : SerializeAble
    {
        public int m_ruleID;
        public bool m_hasTake;
    }

    /// <summary>An angel-investment tier: whether its return can be claimed and how many are left.</summary>
    public class AngelInvestmentData : SerializeAble
    {
        public int m_id;
        public bool m_isCanGet;
        public int m_leftNumber;
    }

    /// <summary>The badges of one map.</summary>
    public class BadgeInfo : SerializeAble
    {
        public int m_mapID;
        public List<int> m_itemList = new List<int>();
    }

    /// <summary>A floating-stone piece and whether its reward was taken.</summary>
    public class FloatingAward : SerializeAble
    {
        public int m_pieceID;
        public bool m_isGeted;
    }

    /// <summary>A floating-stone clue and whether it is done.</summary>
    public class Conditions : SerializeAble
    {
        public uint m_cluesID;
        public bool m_condComplete;
    }

    /// <summary>Goods of the group-buy activity.</summary>
    public class GroupBuyGoodsInfo : SerializeAble
    {
        public int m_id;
        public uint m_item1_id; public uint m_item1_num;
        public uint m_item2_id; public uint m_item2_num;
        public uint m_item3_id; public uint m_item3_num;
        public uint m_item4_id; public uint m_item4_num;
        public uint m_item5_id; public uint m_item5_num;
        public uint m_rebate1_price; public uint m_rebate1_num;
        public uint m_rebate2_price; public uint m_rebate2_num;
        public uint m_rebate3_price; public uint m_rebate3_num;
        public uint m_rebate4_price; public uint m_rebate4_num;
        public uint m_rebate5_price; public uint m_rebate5_num;
        public ulong m_buy_count;
        public int m_collect_num;
    }

    /// <summary>What every friend record has: the player's simple card, online code, likes and force.</summary>
    public class Friend2InfoBase : SerializeAble
    {
        public Friend2InfoSimple m_simple = new Friend2InfoSimple();
        /// <summary>0 while the player is offline.</summary>
        public int m_code;
        public uint m_like;
        public bool m_isGiveLike;
        public uint m_force;
    }

    /// <summary>A member of a cross-server arena team.</summary>
    public class ArenaTeamMemberInfo : SerializeAble
    {
        public ulong m_roleID;
        public ulong m_code;
        public string m_name;
        public int m_level;
        public int m_career;
        public uint m_force;
        public uint m_arenaVal;
        public bool m_isLeader;
        public bool m_isPrepare;
    }
}
