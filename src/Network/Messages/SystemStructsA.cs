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
        public bool m_calcType;
        public int m_propAffix;
    }

    /// <summary>The star level of one equipment slot (m_type) of an inspected player.</summary>
    public class EquipStarLevel : SerializeAble
    {
        public int m_type;
        public int m_level;
        public uint m_itemID;
    }





    /// <summary>An opponent of the ladder arena.</summary>
    public class LadderTargetInfo : SerializeAble
    {
        public ulong m_roleID;
        public string m_name;
        public int m_ranksort;
        public int m_career;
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
        public byte m_isRequest;
    }

    /// <summary>A member of the player's guild: name, level and guild title (TGuildTitle).</summary>
    public class GuildMemberInfo : SerializeAble
    {
        public ulong m_roleID;
        public string m_roleName;
        public int m_level;
        public int m_guildTitle;
    }



    /// <summary>A guild member's wish for a loop-task item.</summary>
    public class GuildLoopTask_Get : SerializeAble
    {
        public uint m_id;
        public ulong m_roleID;
        public string m_roleName;
        public byte m_race;
        public byte m_sex;
        public int m_career;
        public int m_head;
        public int m_level;
        public int m_roleGuildLevel;
        public ushort m_itemID;
        public int m_itemM;
        public int m_itemN;
        public bool m_isGive;
    }

    /// <summary>One loop-task donation between two members.</summary>
    public class GuildLoopTaskGiveHistory : SerializeAble
    {
        public ulong m_roleID;
        public ulong m_tarRoleID;
        public string m_roleName;
        public string m_tarRoleName;
        public ushort m_itemID;
        public uint m_itemNum;
        public uint m_time;
    }

    /// <summary>A donation record with the portrait of the other member.</summary>
    public class GuildLoopTaskGiveHistory2 : SerializeAble
    {
        public GuildLoopTaskGiveHistory m_history = new GuildLoopTaskGiveHistory();
        public byte m_race;
        public byte m_sex;
        public int m_career;
        public int m_head;
        public int m_level;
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
        public int m_rank;
        public int m_scroe;
    }

    /// <summary>Who killed the player.</summary>
    public class DeadInfo : SerializeAble
    {
        public string m_killerName;
        public ulong m_killerCode;
    }







    /// <summary>An item that can be bought for resources.</summary>
    public class ExchangeResource : SerializeAble
    {
        public uint m_id;
        public uint m_itemID;
        public int m_limit;
        public uint m_playerLevel;
        public List<PayItemOfExchange> m_payItem = new List<PayItemOfExchange>();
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
