/*
 * Keeps the client's per-part equipment refining levels in step with server messages and answers
 * queries over them. Initialize binds three server message types. The level-list message replaces
 * the whole list and copies each part's level into the local player's base properties. A result
 * message either updates one entry through OnRefiningResult, which raises OnEquipRefiningBack and,
 * when the lowest level across all eight parts rises, OnSuitSucceed and a prompt, or only sets
 * another character's property. CheckCanEquipRefining scans worn parts for any affordable next
 * level to drive a red point.
 */
using System;
using System.Collections.Generic;
using Common;
using PelnoTra;
using Network;
using Network.Messages;
using Database;
using Goods;
using Network.FrequentlyControl;
public class EquipRefiningManager : Singleton<EquipRefiningManager>
{
#region Member
    /// <summary>
    /// Receives the part type and whether its level rose; this is also true when the part had no
    /// entry before.
    /// </summary>
    public delegate void EquipRefiningBack(byte part, bool succeed);
    public EquipRefiningBack OnEquipRefiningBack;

    /// <summary>
    /// One entry per part type. The level-list message replaces this list object outright, so a
    /// reference taken earlier through equipRefines keeps pointing at the old list.
    /// </summary>
    private List<EquipRefineLevel> m_equipRefines = new List<EquipRefineLevel>();
    public List<EquipRefineLevel> equipRefines
    {
        get
        {
            return m_equipRefines;
        }
    }

    /// <summary>
    /// Receives the new lowest level across all eight parts when that level's config row marks it
    /// as a suit level.
    /// </summary>
    public delegate void SuitSucceedCallBack(int lowestLevel);
    public SuitSucceedCallBack OnSuitSucceed;

    private NetMessageReg m_msgReg;

    #endregion

    /// <summary>
    /// Lazily cached from config; while the cached value is zero or less, the config is read again
    /// on each access.
    /// </summary>
    private int m_maxLevel = 0;
    public int maxLevel
    {
        get
        {
            if (m_maxLevel <= 0)
            {
                m_maxLevel = CfgequipIntenLevel.maxLevel;
            }
            return m_maxLevel;
        }
    }

    public override void Initialize()
    {
        // Routes each server message type to the matching OnNetMessage overload; the registration
        // is disposed in Uninitialize.
        m_msgReg = new NetMessageReg(
                    NetMessageReg.Bind<GS2U_EquipRefineLevel>(OnNetMessage),
                    NetMessageReg.Bind<GS2U_EquipRefineResult>(OnNetMessage),
                    NetMessageReg.Bind<GS2U_EquipRefineResultOneKey>(OnNetMessage)
        );
    }

    /// <summary>
    /// Local player's career, captured from the level-list message and passed to GetBonusInfoByType
    /// in OnRefiningResult; it stays 0 until that message arrives.
    /// </summary>
    int career = 0;
    protected override void OnReset()
    {
        m_equipRefines.Clear();
    }

    public override void Uninitialize()
    {
        if (m_msgReg != null)
        {
            m_msgReg.Dispose();
            m_msgReg = null;
        }
        // Clears the panel-opened flag so EquipStrengthRedPoint can report true again.
        PlayerInfo_Panel.RoleIntensify.m_panelOpened = false;
    }

    private void OnNetMessage(GS2U_EquipRefineLevel iMsg)
    {
        // The whole message is dropped while the local player's props are not loaded, so the old
        // list stays.
        if (LPersistentData.props != null)
        {
            career = LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Career);
            if (iMsg.m_equipRefines != null)
            {
                // Adopts the server's list object itself rather than copying its entries.
                m_equipRefines = iMsg.m_equipRefines;
                for (int i = 0; i < m_equipRefines.Count; i++)
                {
                    // A part's property sits at its type offset from EquipRefineLevelWeaponType,
                    // e.g. type 3 maps to EquipRefineLevelWeaponType + 3.
                    RolebaseAttribute roleProp = RolebaseAttribute.EquipRefineLevelWeaponType + m_equipRefines[i].m_type;
                    LPersistentData.props.SetBaseProp(roleProp, m_equipRefines[i].m_level);
                }
            }
            else
            {
                // Base properties set by an earlier message are left unchanged here.
                m_equipRefines.Clear();
            }
        }
    }

    private void OnNetMessage(GS2U_EquipRefineResult iMsg)
    {
        RolebaseAttribute roleProp = RolebaseAttribute.EquipRefineLevelWeaponType + iMsg.m_type;
        // Results for the local player update the list, play a sound and refresh the red point;
        // results for anyone else only set that character's property.
        if (iMsg.m_code == LPersistentData.playerCode)
        {
            EventSound.play(EventSound.TEvent.EquipImprove, false);
            // Runs before the property is written, so its callbacks see the new list entry but the
            // old property value.
            OnRefiningResult(iMsg.m_type, iMsg.m_level, iMsg.m_bless);
            LPersistentData.props.SetBaseProp(roleProp, (int)iMsg.m_level);
            Singleton<RedPointManager>.Instance.MarkRedPointChange(RedPointType.EquipRefining);
        }
        else
        {
            // The character may be absent from the active scene, in which case the result is
            // dropped.
            PelnoTra.Character target = WorldState.activeScene.Find<PelnoTra.Character>(iMsg.m_code);
            if (target != null && target.props != null)
            {
                target.props.SetBaseProp(roleProp, (int)iMsg.m_level);
            }
        }
    }

    private void OnNetMessage(GS2U_EquipRefineResultOneKey msg)
    {
        if (msg == null)
        {
            return;
        }

        // Only the red point is refreshed; the message's contents are not read.
        Singleton<RedPointManager>.Instance.MarkRedPointChange(RedPointType.EquipRefining);
    }

    public void OnRefiningResult(byte type, byte level, ushort bless)
    {
        // Snapshot taken before the update so that a rise in the lowest level can be detected; it
        // is 0 until all eight parts have entries.
        int orgLowestLevel = GetLowestLevel();

        bool isExist = false;
        bool hasLevelUp = false;

        for (int i = 0; i < m_equipRefines.Count; i++)
        {
            if (m_equipRefines[i].m_type == type)
            {
                isExist = true;
                // Only a strictly higher level counts as a level-up; an equal or lower result
                // still overwrites level and bless.
                if (level > m_equipRefines[i].m_level)
                {
                    hasLevelUp = true;
                }
                m_equipRefines[i].m_level = level;
                m_equipRefines[i].m_bless = bless;

                break;
            }
        }

        if (!isExist)
        {
            // The first result for a part adds an entry and always counts as a level-up.
            EquipRefineLevel info = new EquipRefineLevel();
            info.m_level = level;
            info.m_bless = bless;
            info.m_type = type;
            m_equipRefines.Add(info);

            hasLevelUp = true;
        }

        if (OnEquipRefiningBack != null)
        {
            OnEquipRefiningBack(type, hasLevelUp);
        }

        int lowestLevel = GetLowestLevel();
        // Example: seven parts at 5 and one at 4; refining that part to 5 raises the lowest from 4
        // to 5 and enters here. Filling the eighth entry also enters, since the lowest jumps from
        // 0.
        if (orgLowestLevel < lowestLevel)
        {
            // The suit flag is read from the part-0 row at the new lowest level.
            CfgequipIntenLevel cfg = CfgequipIntenLevel.GetDataByLevelAndPart(lowestLevel, 0);
            if (cfg.SuitIs == 1 && OnSuitSucceed != null)
            {
                OnSuitSucceed(lowestLevel);
            }

            // Type 8 asks for the all-parts bonus; the prompt appears only when that lookup yields
            // entries.
            TProperty[] bonusPropertys = GetBonusInfoByType(lowestLevel, career, 8);
            if (bonusPropertys != null && bonusPropertys.Length > 0)
            {
                SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt, string.Format(Locale.TextManager.GetText_S(Locale.TextDef.equip_refining_all_level_up), lowestLevel), null);
            }
        }
    }

    public int GetLowestLevel()
    {
        int lowestLevel = 0;

        // Only a set of exactly eight entries yields a level; any other count returns 0.
        if (m_equipRefines != null && m_equipRefines.Count > 0 && m_equipRefines.Count == 8)
        {
            lowestLevel = m_equipRefines[0].m_level;
            for (int i = 1; i < m_equipRefines.Count; i++)
            {
                lowestLevel = m_equipRefines[i].m_level < lowestLevel ? m_equipRefines[i].m_level : lowestLevel;
            }
        }

        return lowestLevel;
    }

    public int GetLevelByType(Cfgequipment equip)
    {
        if (equip != null)
        {
            return GetLevelByType(equip.Type);
        }
        return 0;
    }

    /// <summary>
    /// Scans without an early exit, so if a type appears twice the last match wins; a missing type
    /// gives 0.
    /// </summary>
    public int GetLevelByType(int nType)
    {
        int nRet = 0;
        if (m_equipRefines != null)
        {
            m_equipRefines.ForEach((item) =>
            {
                if (item.m_type == nType)
                {
                    nRet = item.m_level;
                }
            });
        }
        return nRet;
    }

    /// <summary>
    /// Never returns null. An absent part yields a fresh zeroed entry that is not added to the
    /// list, so changing it leaves stored state alone.
    /// </summary>
    public EquipRefineLevel GetInfoByType(int type)
    {
        EquipRefineLevel nRet = null;
        if (m_equipRefines != null)
        {
            m_equipRefines.ForEach((item) =>
            {
                if (item.m_type == type)
                {
                    nRet = item;
                }
            });
        }
        if (nRet == null)
        {
            nRet = new EquipRefineLevel();
            nRet.m_type = (byte)type;
            nRet.m_bless = 0;
            nRet.m_level = 0;
        }
        return nRet;
    }

    /// <summary>
    /// Type 8 returns the all-parts bonus for the level. Other types combine the career's per-part
    /// growth values with the level's bonus table.
    /// </summary>
    public TProperty[] GetBonusInfoByType(int level, int career, int type)
    {
        TProperty[] dt = null;
        var data = CfgequipIntenLevel.Get(level);

        if (type == 8)
        {
            if (data != null)
            {
                return data.arrAllbonus;
            }
            else
            {
                // With no row for this level, returns the next level's bonus ids with default
                // values, or null if that row is missing too.
                data = CfgequipIntenLevel.Get(level + 1);
                if (data != null)
                {
                    dt = new TProperty[data.arrAllbonus.Length];
                    for (int j = 0; j < dt.Length; j++)
                    {
                        dt[j] = new TProperty();
                        dt[j].id = data.arrAllbonus[j].id;
                    }
                }
                return dt;
            }
        }

        int baseCarrer = Cfgplayer_desc.GetBaseCareer(career);
        CfgequipNewInten.ImproInfo[] arrInfos = CfgequipNewInten.GetEquipImproInfoByCareerType(baseCarrer, type);
        // Each growth entry gets a slot holding only its id. Values are filled below only when the
        // level has a row with a matching bonus id.
        dt = new TProperty[arrInfos.Length];
        for (int i = 0; i < arrInfos.Length; i++)
        {
            dt[i] = new TProperty();
            dt[i].id = arrInfos[i].key;
        }

        if (data == null)
        {
            return dt;
        }

        if (arrInfos != null && data.arrBonus != null)
        {
            for (int i = 0; i < arrInfos.Length; i++)
            {
                for (int j = 0; j < data.arrBonus.Length; j++)
                {
                    if (arrInfos[i].key == data.arrBonus[j].id)
                    {
                        dt[i].calcType = data.arrBonus[j].calcType;
                        // Example: bonus value 10, valueOne 2, valueTwo 3 at level 4 gives 10×2 +
                        // 3×4 = 32.
                        dt[i].value = data.arrBonus[j].value * arrInfos[i].valueOne + arrInfos[i].valueTwo * level;
                        break;
                    }
                }
            }
        }

        return dt;
    }

    public class AllBonusInfo
    {
        public int id;
        public int func;
        public float value;
    }

    /// <summary>
    /// Reads each nested row as id, value, func at indexes 0, 1 and 2; a null table gives null
    /// rather than an empty list.
    /// </summary>
    public List<AllBonusInfo> GetBonusFromTable(DataTable dt)
    {
        List<AllBonusInfo> infos = null;
        if (dt != null)
        {
            infos = new List<AllBonusInfo>();
            int count = dt.GetArrayCount();
            for (int i = 0; i < count; i++)
            {
                AllBonusInfo bonus = new AllBonusInfo();
                DataTable tableProps = dt.Get<DataTable>(i);

                bonus.id = tableProps.Get<int>(0);
                bonus.value = tableProps.Get<float>(1);
                bonus.func = tableProps.Get<int>(2);

                infos.Add(bonus);
            }
        }
        return infos;
    }

    /// <summary>
    /// Maps part types 0 to 7 to localized names; any other type gives an empty string.
    /// </summary>
    public string GetNamebyType(int type)
    {
        string strName = "";
        switch (type)
        {
            case 0:
                strName = Locale.TextManager.GetText_S(Locale.TextDef.goods_weapon);
                break;
            case 3:
                strName = Locale.TextManager.GetText_S(Locale.TextDef.goods_breastplate);
                break;
            case 7:
                strName = Locale.TextManager.GetText_S(Locale.TextDef.goods_boot);
                break;
            case 1:
                strName = Locale.TextManager.GetText_S(Locale.TextDef.goods_helmet);
                break;
            case 5:
                strName = Locale.TextManager.GetText_S(Locale.TextDef.goods_trousers);
                break;
            case 6:
                strName = Locale.TextManager.GetText_S(Locale.TextDef.goods_ring);
                break;
            case 4:
                strName = Locale.TextManager.GetText_S(Locale.TextDef.goods_neckace);
                break;
            case 2:
                strName = Locale.TextManager.GetText_S(Locale.TextDef.goods_earrings);
                break;
            default:
                break;
        }
        return strName;
    }

    public string GetImproveNamebyType(int type)
    {
        string strName = GetNamebyType(type);
        strName = strName + Locale.TextManager.GetText_S(Locale.TextDef.H_8);
        return strName;
    }

    //检查装备是否可以进行淬炼
    public bool CheckCanEquipRefining()
    {
        // A disabled menu or unloaded props means no red point.
        if (!MainMenuPanel.IsMenuActive(TMenuType.EquipRefining))
        {
            return false;
        }

        if (LPersistentData.props == null)
        {
            return false;
        }

        int mylevel = LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Level);

        int currentlevel = 0;
        bool maxlevel = false;
        int eqipLevel = 0;
        int goodsID = 0;
        int goodsNum = 0;
        int goodsNumInBag = 0;
        EquipRefineLevel info = null;

        int equipedID = 0;
        // Parts 0 to 7 are checked in order, and the first worn part that can afford its next
        // level returns true.
        for (int i = 0; i < 8; ++i)
        {
            equipedID = BackpackInfoManager.Instance.GetEquipIDByType((EquipmentDefine.EquipmentType)i);
            if (equipedID == 0)       //未穿戴的不检查
            {
                continue;
            }

            // A missing entry means the part has never been refined, so it starts at level 0.
            info = GetEquipRefineInfo(i);
            if (info != null)
            {
                currentlevel = info.m_level;
            }
            else
            {
                currentlevel = 0;
            }

            CfgequipIntenLevel cfg = CfgequipIntenLevel.GetDataByLevelAndPart(currentlevel, i);
            // Proceeds when the current row is missing or the player's level reaches limit_level;
            // with a missing row, the inner check still skips the part.
            if (cfg == null || cfg.limit_level <= mylevel)
            {
                maxlevel = Singleton<EquipRefiningManager>.Instance.maxLevel == currentlevel;
                if (!maxlevel)
                {
                    eqipLevel = currentlevel + 1;
                    // The next level must exist in the config. Its cost comes from the current
                    // level's row, so a part without that row is skipped here.
                    CfgequipIntenLevel ncfg = CfgequipIntenLevel.GetDataByLevelAndPart(eqipLevel, i);
                    if (ncfg != null && cfg != null)
                    {
                        goodsID = cfg.arrMaterialcost.id;
                        goodsNum = cfg.arrMaterialcost.needNum;
                        goodsNumInBag = BackpackInfoManager.Instance.GetItemCountInBag(goodsID);
                        // This first-time check and the repeat check below compare the same
                        // counts; they differ only in whether an entry exists.
                        if (info == null && goodsNumInBag >= goodsNum)
                        {
                            //第一次淬炼
                            return true;
                        }
                        if (info != null && goodsNumInBag >= goodsNum)
                        {
                            return true;
                        }

                        // Transform materials count toward the cost in whole batches, e.g. 7 items
                        // with needNum 3 add 2.
                        int transID = cfg.arrMaterialTransform[0] != null ? cfg.arrMaterialTransform[0].id : 0;
                        int transNum = cfg.arrMaterialTransform[0] != null ? cfg.arrMaterialTransform[0].needNum : 0;
                        int itemcount = BackpackInfoManager.GetItemNum(0, transID, false);
                        goodsNumInBag += transID == 0 ? 0 : itemcount / transNum;

                        // Only parts that already have an entry can pass by counting converted
                        // materials.
                        if (info != null && goodsNumInBag >= goodsNum)
                        {
                            return true;
                        }
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the first entry for the type, or null; unlike GetInfoByType it creates nothing.
    /// </summary>
    private EquipRefineLevel GetEquipRefineInfo(int type)
    {
        for (int i = 0; i < m_equipRefines.Count; i++)
        {
            if (m_equipRefines[i].m_type == type)
            {
                return m_equipRefines[i];
            }
        }

        return null;
    }

    public bool EquipStrengthRedPoint()
    {
        // Shows the red point only while the refining panel is closed.
        return !PlayerInfo_Panel.RoleIntensify.m_panelOpened && CheckCanEquipRefining();
    }

}
