/*
 * Keeps the client's life-skill state and trades it with the server. Skill info and daily counters
 * sit in two arrays indexed by the numeric skill type. EnterToLoginInitData creates them and
 * BackToLoginClearData drops them, so the message handlers and most getters need the first call to
 * have run. UseLifeSkill checks the remaining count and spirit, then sends the request. Server
 * replies add gained experience, a level-up flag and merged reward items into the result-popup
 * data. That data is cleared when a use starts, when it finishes, or on each update while
 * single-shot reset is active.
 */
using Network;
using Network.Messages;
using System.Collections.Generic;
using UnityEngine;

public class LifeSkillManager : Singleton<LifeSkillManager>
{
    /// <summary>
    /// Daily counters for one skill type, filled field by field from SetDailyInfo; GetCount treats
    /// buyUseCount minus useCount as the remaining uses.
    /// </summary>
    public struct LifeSkillDailyInfo
    {
        public uint useCount;
        public uint buyTimes;
        public uint buyUseCount;
    }
    //采集结果弹窗的数据
    int m_addExp;
    public int addExp { get { return m_addExp; } }
    /// <summary>
    /// When true, every skill update clears the popup data first, so only the latest gain is kept.
    /// UseLifeSkill sets it false for fishing and mining so gains from repeated updates add up
    /// until FinishLifeSkill or a break.
    /// </summary>
    bool m_resetMemory = true;
    List<itemInfo> m_getItem = new List<itemInfo>();
    public List<itemInfo> getItem { get { return m_getItem; } }
    //这个是做id查询基本信息表的，因为初始给的数据是类型，所以要分辨两次
    LifeSkillInfo[] m_lifeSkills;
    LifeSkillDailyInfo[] m_dailyInfo;
    bool m_isLeveUp;
    public bool isLevelUp { get { return m_isLeveUp; } }
    protected NetMessageReg m_msgReg;
    public const string AUTO_HUNT = "AutoHunt_";

    public delegate void GiveRewordCallBack(GS2U_GiveRewardAck msg);
    public delegate void UpdateSkillInfoCallBack(GS2U_UpdateLifeSkill msg);
    public delegate void UpdateUseingCountCallBack(LifeSkillType type);

    public GiveRewordCallBack OnGiveReword;
    public UpdateSkillInfoCallBack OnUpdateSkillInfo;

    public UpdateUseingCountCallBack OnUpdateUseingCount;

    /// <summary>
    /// The registration is created only when none exists; Uninitialize disposes and nulls it, so a
    /// later Initialize binds the five handlers again.
    /// </summary>
    public override void Initialize()
    {
        base.Initialize();
        if (m_msgReg == null)
        {
            m_msgReg = new NetMessageReg(new KeyValuePair<MessageType, NetMessageHandler>[]
            {
                NetMessageReg.Bind<GS2U_InitLifeSkillList>(Recv_InitLifeSkill),
                NetMessageReg.Bind<GS2U_UpdateLifeSkill>(Recv_UpdateLifeSkill),
                NetMessageReg.Bind<GS2U_GiveRewardAck>(Recv_RewardAck),
                NetMessageReg.Bind<GS2U_BreakLifeSkill>(Recv_BreakLifeSkill),
                NetMessageReg.Bind<GS2U_LifeSkillCanUseCount>(Recv_LifeSkillCanUseCount),
            });
        }
    }
    public override void Uninitialize()
    {
        base.Uninitialize();

        if (m_msgReg != null)
        {
            m_msgReg.Dispose();
            m_msgReg = null;
        }
    }

    public void EnterToLoginInitData()
    {
        // Both arrays have six slots and are indexed directly by the LifeSkillType value or by the
        // server's type number.
        m_lifeSkills = new LifeSkillInfo[6];
        m_dailyInfo = new LifeSkillDailyInfo[6];
    }
    public void BackToLoginClearData()
    {
        m_lifeSkills = null;
        m_dailyInfo = null;
    }

    /// <summary>
    /// 使用生活技能
    /// </summary>
    /// <param name="type">生活技能类型</param>
    /// <param name="npcCode">NPC事件号</param>
    /// <param name="param">参数（配方ID）</param>
    /// <param name="makeCount">制作数量</param>
    public bool UseLifeSkill(LifeSkillType type, ulong npcCode = 0, long param = 0, int makeCount = 1)
    {
        // Only these three types are limited by the daily counter. A count of zero or less shows a
        // message with a buy button that opens LifeSkillBuyPanel for the same type, and nothing is
        // sent.
        if (type == LifeSkillType.Fishing ||
            type == LifeSkillType.Mining ||
            type == LifeSkillType.Hunting)
        {
            int cnt = GetCount(type);
            if (cnt <= 0)
            {
                ButtonInformation item = new ButtonInformation();
                ButtonInformation cancel = new ButtonInformation();

                int strID = 0;
                switch (type)
                {
                    case LifeSkillType.Fishing:
                        strID = 26298;
                        break;
                    case LifeSkillType.Hunting:
                        strID = 26300;
                        break;
                    case LifeSkillType.Mining:
                        strID = 26299;
                        break;
                }
                string text = Locale.TextManager.GetText_S(strID);
                item.buttonName = Locale.TextManager.GetText_S(Locale.TextDef.fashion_buy);
                item.buttonFunc = delegate() { LifeSkillBuyPanel.Open(type); };
                cancel.buttonName = Singleton<Locale.TextManager>.Instance.GetTextCancel();

                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg,
                    text, item, cancel, MsgAlignType.DefaultButtonCT, MsgPriority.Low, true, true);
                return false;
            }
        }
        //检查技能消耗的热能
        Database.Cfglifeskill skill = Database.Cfglifeskill.GetSkillDataByTypeAndLevel((int)type, GetSkillInfo(type).m_level);
        int cost = Database.Cfglifeskill_info.Get(skill.product[0]).energy_cost;
        int mana = PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.PriProp_SpiritValue);
        if(mana < cost)
        {
            LifeSkillBuySpiritPanel.Open(false);
            return false;
        }

        U2GS_UseLifeSkill useSkillMsg = new U2GS_UseLifeSkill();
        useSkillMsg.m_type = (short)(int)type;
        useSkillMsg.m_npcCode = (long)npcCode;
        useSkillMsg.m_param = param;
        useSkillMsg.m_times = (short)makeCount;
        Networker.Instance.SendMessage(useSkillMsg);
        // Popup data is cleared before the server's updates for this use arrive, so results from
        // an earlier use never mix in.
        m_isLeveUp = false;
        m_addExp = 0;
        m_getItem.Clear();
        m_resetMemory = (type != LifeSkillType.Fishing &&
            type != LifeSkillType.Mining);
        // Fishing and mining go on at the spot until finished or broken off (UseLifeSkill state).
        if (!m_resetMemory)
            PelnoTra.LPersistentData.localPlayer.DoLifeSkill(type);
        return true;
    }
    /// <summary>
    /// Requests the reward; the server's answer arrives in Recv_RewardAck, which merges the items
    /// into getItem.
    /// </summary>
    public void GiveReward(LifeSkillType type, ulong npcCode = 0, long param = 0)
    {
        U2GS_GiveReward giveMsg = new U2GS_GiveReward();
        giveMsg.m_type = (short)type;
        giveMsg.m_npcCode = (long)npcCode;
        giveMsg.m_param = param;
        Networker.Instance.SendMessage(giveMsg);
    }
    public void FinishLifeSkill(LifeSkillType type)
    {
        U2GS_FinishLifeSkill finishSkillMsg = new U2GS_FinishLifeSkill();
        finishSkillMsg.m_type = (short)type;
        Networker.Instance.SendMessage(finishSkillMsg);

        // For fishing and mining the result popup opens only when at least one item was collected;
        // all popup data is then reset and single-shot mode restored.
        if (type == LifeSkillType.Fishing ||
            type == LifeSkillType.Mining)
            if (m_getItem.Count > 0)
            {
                LifeSkillResultPanel.Open(type, 0);
            }
        m_isLeveUp = false;
        m_addExp = 0;
        m_getItem.Clear();
        m_resetMemory = true;
    }
    public void BuyCount(LifeSkillType type, int count)
    {
        U2GS_LifeSkillBuyCount useSkillMsg = new U2GS_LifeSkillBuyCount();
        useSkillMsg.m_type = (short)type;
        useSkillMsg.m_count = (short)count;
        Networker.Instance.SendMessage(useSkillMsg);
    }
    public void BuySpirit()
    {
        U2GS_BuySpirit useSkillMsg = new U2GS_BuySpirit();
        Networker.Instance.SendMessage(useSkillMsg);
    }

    //服务端初始含义
    void Recv_InitLifeSkill(GS2U_InitLifeSkillList msg)
    {
        if (msg == null)
            return;
        // Each entry is stored at the index given by its own type number, so order in the list
        // does not matter.
        for (int i = 0; i < msg.m_infos.Count; i++)
        {
            m_lifeSkills[msg.m_infos[i].m_type] = msg.m_infos[i];
        }
    }
    void Recv_UpdateLifeSkill(GS2U_UpdateLifeSkill msg)
    {
        if (msg == null)
            return;
        if (m_resetMemory)
        {
            m_isLeveUp   = false;
            m_addExp     = 0;
            m_getItem.Clear();
        }
        int type = msg.m_info.m_type;
        // isFirst counts an unseen skill as level 0 with 0 experience, so its whole current
        // experience counts as gained.
        bool isFirst = m_lifeSkills[type] == null;
        int oldLevel = isFirst ? 0 : m_lifeSkills[type].m_level;
        bool levelChanged = oldLevel != msg.m_info.m_level;
        m_isLeveUp |= levelChanged;
        // On a level change the gain is what was left to the old level's cap plus the new
        // experience. For example, level 2 at 80 of a 100 cap moving to level 3 at 30 adds 100 −
        // 80 + 30 = 50. Without a level change, 40 → 55 adds 15.
        if (levelChanged && !isFirst)
        {
            int maxExp = Database.Cfglifeskill.GetSkillDataByTypeAndLevel(type, oldLevel).skill_exp;
            m_addExp += maxExp - m_lifeSkills[type].m_exp + msg.m_info.m_exp;
        }
        else
        {
            m_addExp += msg.m_info.m_exp - (isFirst ? 0 : m_lifeSkills[type].m_exp);
        }
        m_lifeSkills[type] = msg.m_info;
        if (OnUpdateSkillInfo != null)
            OnUpdateSkillInfo(msg);
    }
    void Recv_RewardAck(GS2U_GiveRewardAck msg)
    {
        if (msg == null)
            return;
        AddGetItem(msg.m_infos);
        if (OnGiveReword != null)
            OnGiveReword(msg);
    }

    /// <summary>
    /// Items are merged by m_itemID. The first itemInfo with an ID is stored itself, and later
    /// amounts with the same ID are added into that object. A null list is ignored.
    /// </summary>
    public void AddGetItem(List<itemInfo> items)
    {
        if (items == null)
            return;
        bool isFind = false;
        for (int i = 0; i < items.Count; i++)
        {
            isFind = false;
            for (int j = 0; j < m_getItem.Count; j++)
            {
                if (m_getItem[j].m_itemID == items[i].m_itemID)
                {
                    m_getItem[j].m_itemNum += items[i].m_itemNum;
                    isFind = true;
                    break;
                }
            }
            if (!isFind)
                m_getItem.Add(items[i]);
        }
    }

    public void SetDailyInfo(lifeSkillCanUseCount info)
    {
        // The server number packs type and counter kind as three per type, starting at 1. For
        // example, 5 gives type (5 − 1) / 3 + 1 = 2 and kind (5 − 1) % 3 = 1, which is buyTimes.
        // The values 1, 2 and 3 map to useCount, buyTimes and buyUseCount of type 1.
        int type = (info.m_type - 1) / 3 + 1;
        int No = (info.m_type - 1) % 3;
        if (No == 0)
        {
            m_dailyInfo[type].useCount = info.m_count;
        }
        else if (No == 1)
        {
            m_dailyInfo[type].buyTimes = info.m_count;
        }
        else if (No == 2)
        {
            m_dailyInfo[type].buyUseCount = info.m_count;
        }
        if(OnUpdateUseingCount != null)
            OnUpdateUseingCount((LifeSkillType)type);
    }


    public void Recv_BreakLifeSkill(GS2U_BreakLifeSkill info)
     {
         // Returns quietly unless the local player's state machine is currently in the
         // UseLifeSkill state, which is then told to leave.
         var player = PelnoTra.LPersistentData.localPlayer;
         if (player == null) 
             return;
         if (player.fsm == null) 
             return;
         PelnoTra.UseLifeSkill curState = player.fsm.GetCurrentState() as PelnoTra.UseLifeSkill;
         if (curState == null) 
             return;
         curState.SetOutState();

        // For server type numbers 1 and 3 the collected items are shown before the list is
        // cleared. Experience and the level-up flag are not reset here.
        if(info.m_type == 1 || info.m_type == 3)
            if (m_getItem.Count > 0)
            {
                LifeSkillResultPanel.Open((LifeSkillType)info.m_type, 0);
            }
        m_getItem.Clear();
    }

    public void Recv_LifeSkillCanUseCount(GS2U_LifeSkillCanUseCount msg)
    {
        //采集或者采购
        for(int i = 0;i < msg.m_listNew.Count;i ++)
        {
            SetDailyInfo(msg.m_listNew[i]);
        }
    }

    /// <summary>
    /// Returns an empty string for types without an entry; GetSubName returns "{}" in that case.
    /// </summary>
    public string GetSkillTypeString(LifeSkillType type)
    {
        switch (type)
        {
            case LifeSkillType.Fishing:
                return Locale.TextManager.GetText_S(Locale.TextDef.lifeskill_fish_cite);
            case LifeSkillType.Hunting:
                return Locale.TextManager.GetText_S(Locale.TextDef.lifeskill_hunt_cite);
            case LifeSkillType.Mining:
                return Locale.TextManager.GetText_S(Locale.TextDef.lifeskill_mine_cite);
            case LifeSkillType.Cooking:
                return Locale.TextManager.GetText_S(Locale.TextDef.lifeskill_cook_cite);
            case LifeSkillType.Making:
                return Locale.TextManager.GetText_S(Locale.TextDef.lifeskill_decorate_cite);
            default:
                return "";
        }
    }
    public string GetBuyPanelTitle(LifeSkillType type)
    {
        switch (type)
        {
            case LifeSkillType.Fishing:
                return Locale.TextManager.GetText_S(Locale.TextDef.lifeskill_buybait);
            case LifeSkillType.Hunting:
                return Locale.TextManager.GetText_S(Locale.TextDef.lifeskill_buybow);
            case LifeSkillType.Mining:
                return Locale.TextManager.GetText_S(Locale.TextDef.lifeskill_buyhoe);
            default:
                return "";
        }
    }
    public string GetSubName(LifeSkillType type)
    {
        switch (type)
        {
            case LifeSkillType.Fishing:
                return Locale.TextManager.GetText_S(Locale.TextDef.lifeskill_fish);
            case LifeSkillType.Hunting:
                return Locale.TextManager.GetText_S(Locale.TextDef.lifeskill_hunt);
            case LifeSkillType.Cooking:
                return Locale.TextManager.GetText_S(Locale.TextDef.lifeskill_cook);
            case LifeSkillType.Mining:
                return Locale.TextManager.GetText_S(Locale.TextDef.lifeskill_mine);
            case LifeSkillType.Making:
                return Locale.TextManager.GetText_S(Locale.TextDef.lifeskill_decorate);
            default:
                return "{}";
        }
    }
    /// <summary>
    /// Returns null before login data exists, or when the server has not yet sent that type.
    /// </summary>
    public LifeSkillInfo GetSkillInfo(LifeSkillType type)
    {
        if (m_lifeSkills == null)
            return null;
        return m_lifeSkills[(int)type];
    }
    public LifeSkillDailyInfo GetDailyInfo(LifeSkillType type)
    {
        if (m_lifeSkills == null)
            return new LifeSkillDailyInfo();
        return m_dailyInfo[(int)type];
    }
    public int GetSkillCD(LifeSkillType type)
    {
        Database.Cfglifeskill skill = Database.Cfglifeskill.GetSkillDataByTypeAndLevel((int)type, m_lifeSkills[(int)type].m_level);
        if (skill != null)
            return skill.cd;
        return 10;
    }

    public int GetSkillLevel(LifeSkillType type)
    {
        // Returns 0 for missing arrays, types past the array end, or skills the server has not
        // sent yet.
        if (m_lifeSkills == null || (int)type >= m_lifeSkills.Length)
            return 0;
        if (m_lifeSkills[(int)type] != null)
            return m_lifeSkills[(int)type].m_level;
        return 0;
    }

    public int[][] GetBuyArray(LifeSkillType type)
    {
        int level = GetSkillLevel(type);
        return Database.Cfglifeskill.GetBuyInfo((int)type, level);
    }
    public int GetLimitBuyTimes(LifeSkillType type)
    {
        int level = GetSkillLevel(type);
        return Database.Cfglifeskill.GetLimitTimes((int)type);
    }

    /// <summary>
    /// Remaining purchases are the configured limit for the type minus today's bought count.
    /// </summary>
    public int GetLastBuyTimes(LifeSkillType type)
    {
        int level = GetSkillLevel(type);
        return Database.Cfglifeskill.GetLimitTimes((int)type) - (int)GetDailyInfo(type).buyTimes;
    }

    public int GetCount(LifeSkillType type)
    {
        // The subtraction is on uint values. In the default unchecked context a use count above
        // the bought count wraps and then casts back to a negative int, e.g. 7 − 10 gives −3.
        return (int)(m_dailyInfo[(int)type].buyUseCount - m_dailyInfo[(int)type].useCount);
    }

    /// <summary>
    /// Walks every mining level from 1 up to the current level. It returns true as soon as any
    /// product's target list contains npcID, and returns false at the first level with no config
    /// row.
    /// </summary>
    public bool CheckCanMining(int npcID)
    {
        int maxLevel = m_lifeSkills[(int)LifeSkillType.Mining].m_level;
        for(int i = 1;i <= maxLevel;i ++)
        {
            var data = Database.Cfglifeskill.GetSkillDataByTypeAndLevel((int)LifeSkillType.Mining,i);
            if (data == null)
                return false;
            for(int j = 0;j < data.product.Length;j ++)
            {
                var productInfo = Database.Cfglifeskill_info.Get(data.product[j]);
                if(productInfo != null && productInfo.target != null)
                {
                    for(int k = 0;k < productInfo.target.Length;k ++)
                    {
                        if (productInfo.target[k] == npcID)
                            return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Returns a fixed value that does not depend on any state.
    /// </summary>
    public int GetDailyExp()
    {
        return 2000;
    }

    //红点
    public bool CheckRedPointShow()
    {
        // The red point depends only on whether cooking or making has at least one craftable
        // recipe.
        if (CheckCanOutput(LifeSkillType.Cooking) || CheckCanOutput(LifeSkillType.Making))
            return true;
        return false;
    }

    /// <summary>
    /// A recipe counts only when its type matches, the skill level reaches its level, and every
    /// material entry is met. The inner loop stops at the first shortfall. Null, empty or
    /// unknown-item entries also leave cnt below the entry count. For example, materials [A×2, B×1]
    /// with 3 A and 0 B in the bag give cnt 1 of 2.
    /// </summary>
    public bool CheckCanOutput(LifeSkillType type)
    {
        int t = (int)type;
        int level = GetSkillLevel(type);
        Database.Cfglifeskill_info[] all = Database.Cfglifeskill_info.GetAll();
        if (all == null)
            return false;
        for(int i = 0;i < all.Length;i ++)
        {
            if(all[i].type == t && level >= all[i].level)
            {
                int[] stuff;
                int cnt = 0;
                for (int j = 0; j < all[i].stuff.Length; j++)
                {
                    stuff = all[i].stuff[j];
                    if(stuff != null && stuff.Length > 0)
                    {
                        Database.Cfgitem item = Database.Cfgitem.GetFromDict(stuff[0]);
                        if(item != null && stuff.Length >= 2)
                        {
                            int w = Goods.BackpackInfoManager.Instance.GetItemCountInBag(item.id);
                            if (w < stuff[1])
                                break;
                            else
                                cnt++;
                        }
                    }
                }
                if (cnt == all[i].stuff.Length)
                    return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The preference key is AUTO_HUNT plus the player's code. When the key was never set, the
    /// default 1 reads as open.
    /// </summary>
    public bool IsAutoHuntOpen()
    {
        var player = PelnoTra.LPersistentData.localPlayer;
        return PlayerPrefs.GetInt(AUTO_HUNT + player.code,1) == 1;
    }

    public void SetAutoHuntState(bool isOpen)
    {
        var player = PelnoTra.LPersistentData.localPlayer;
        PlayerPrefs.SetInt(AUTO_HUNT + player.code, isOpen ? 1 : 0);
    }
}
