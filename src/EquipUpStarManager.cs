/*
 * Keeps the client's copy of per-part upgrade (star) records, fills it from server messages, and
 * answers queries about it using the Cfgequipstar table. Initialize binds the two server messages.
 * A full list fills equipStarInfos silently. A single result replaces one slot, may play an effect
 * and a sound when the level rose, notifies OnEquipUpStarBack and flags the EquipUpStar red point.
 * The query methods all read the same array, and GetInfoByType creates empty records on demand, so
 * later reads find a record instead of a null slot. CheckCanEquipStar combines these records with
 * backpack data and the player's level to decide whether any worn part can be upgraded now.
 */
using Database;
using Goods;
using Network;
using Network.Messages;
using System;
using UnityEngine;

public class EquipUpStarManager : Singleton<EquipUpStarManager>
{
    /// <summary>
    /// Receives the slot index from the result record, and whether the server's result code was 3.
    /// </summary>
    public delegate void EquipUpStarBack(int part, bool isSucceed);
    public EquipUpStarBack OnEquipUpStarBack;
    private NetMessageReg m_msgReg;
    /// <summary>
    /// Indexed by each record's m_pos. A null slot means no record has been received or created for
    /// that part yet.
    /// </summary>
    public EquipUpStarInfo[] equipStarInfos = new EquipUpStarInfo[8];

    /// <summary>
    /// Earliest Time.time at which the level-up effect may play again, so the effect starts at most
    /// once every 1.5 seconds.
    /// </summary>
    private float vfxTime;

    #region Singleton

    public override void Initialize()
    {
        // Both bindings route to the two overloads of OnNetMessage. Uninitialize releases the
        // registration.
        m_msgReg = new NetMessageReg(
            NetMessageReg.Bind<GS2U_EquipUpStarInfoList>(OnNetMessage),
            NetMessageReg.Bind<GS2U_EquipUpStarRes>(OnNetMessage)
            );
    }

    public override void Uninitialize()
    {
        if (m_msgReg != null)
        {
            m_msgReg.Dispose();
            m_msgReg = null;
        }
        // Clearing the array on teardown gives the next session null slots, so GetStarMinLv
        // reports 0 until records arrive.
        UninitializeData();
    }

    public void UninitializeData()
    {
        for (int i = 0; i < equipStarInfos.Length; i++)
        {
            equipStarInfos[i] = null;
        }
    }

    private void OnNetMessage(GS2U_EquipUpStarInfoList msg)
    {
        if(msg != null && msg.m_equipUpStars != null)
        {
            for (int i = 0; i < msg.m_equipUpStars.Count; i++)
            {
                // isInit is left as true, so a full list never triggers the level-up effect or
                // sound.
                SetEquipStartInfo(msg.m_equipUpStars[i]);
            }
        }
    }

    private void OnNetMessage(GS2U_EquipUpStarRes msg)
    {
        if(msg != null)
        {
            // A result code of 4 shows the equip_star_faild system prompt. The record is still
            // stored and the callback still runs.
            if(msg.m_res == 4)
            {
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.equip_star_faild), null, null, 0);
            }
            
            SetEquipStartInfo(msg.m_equipUpStarInfo, false);
            if(OnEquipUpStarBack != null)
            {
                // isSucceed is true only for result code 3. Every other code, including 4, reports
                // false.
                OnEquipUpStarBack(msg.m_equipUpStarInfo.m_pos, msg.m_res == 3);
            }
        }

        // This sits outside the null check, so the red point is marked for recalculation even when
        // the message is null.
        Singleton<RedPointManager>.Instance.MarkRedPointChange(RedPointType.EquipUpStar);
    }

    private void SetEquipStartInfo(EquipUpStarInfo info, bool isInit = true)
    {
        // A record whose m_pos is 8 or more is dropped with no effect.
        if (info != null && info.m_pos < equipStarInfos.Length)
        {
            EquipUpStarInfo oldInfo = equipStarInfos[info.m_pos];
            equipStarInfos[info.m_pos] = info;

            // Effects need a previous record with a lower level. A first record for a slot, or an
            // equal or lower level, only changes the data.
            if (!isInit)
            {
                if(oldInfo != null)
                {
                    if(oldInfo.m_level < info.m_level)
                    {
                        if(vfxTime < Time.time)
                        {
                            // Example: a rise at time 10.0 plays the effect and sets vfxTime to
                            // 11.5. Another rise at 11.0 plays only the sound.
                            vfxTime = Time.time + 1.5f;
                            Singleton<UniScene.VFXManager>.Instance.PlayAt("ui/g_31", new Vector3(0, 0, 0), UniScene.LayerUtils.UITop, null, 1, 1, false, true);
                        }

                        EventSound.play(EventSound.TEvent.PhaseFinish, false);
                    }
                }
            }
        }
    }

    #endregion
    //-------------------------------------------------------------------------------
    #region GetInfo

    /// <summary>
    /// 根据装备类型 获取装备升星信息
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public EquipUpStarInfo GetInfoByType(byte type)
    {
        // Returns null when type is 8 or more. Otherwise a missing slot gets a new record with
        // m_pos set to type, stored in the array, so repeated calls return the same object.
        EquipUpStarInfo info = null;
        if(type < equipStarInfos.Length)
        {
            info = equipStarInfos[type];
            if(info == null)
            {
                info = new EquipUpStarInfo();
                info.m_pos = type;
                equipStarInfos[type] = info;
            }
        }
        return info;
    }

    /// <summary>
    /// 获取品阶最低的装备
    /// </summary>
    /// <returns></returns>
    public EquipUpStarInfo GetLowestLevelPartInfo()
    {
        EquipUpStarInfo info = null;
        for (int i = 0; i < equipStarInfos.Length; i++)
        {
            // Only parts with an item in their equipment slot count; if none do, the result is
            // null. Strict less-than keeps the lowest index on ties: levels 2, 1, 1 return the
            // record at index 1.
            if (equipStarInfos[i] != null && Singleton<BackpackInfoManager>.Instance.GetEquipInfoByType((EquipmentDefine.EquipmentType)equipStarInfos[i].m_pos) != null) //穿戴了这个装备
            {
                if (info == null || equipStarInfos[i].m_level < info.m_level)
                {
                    info = equipStarInfos[i];
                }
            }
        }
        return info;
    }

    /// <summary>
    /// 获取全装备最低等级和下一个全装备最低等级
    /// </summary>
    /// <param name="curLevel"></param>
    /// <param name="nextLevel"></param>
    public void GetAllUpLevel(out int curLevel, out int nextLevel)
    {
        // curLevel becomes the last type-0 row with isup 1 whose level is at most the lowest part
        // level. nextLevel becomes the first such row above it, scanning rows in the order GetAll
        // returns them. Example: isup rows at levels 3, 6 and 9 with a lowest level of 7 give
        // curLevel 6 and nextLevel 9. With no row above 7, nextLevel stays 0.
        int lowLv = GetStarMinLv();
        curLevel = 0;
        nextLevel = 0;
        bool isup = false;
        Cfgequipstar[] starinfos = Cfgequipstar.GetAll();
        for (int i = 0; i < starinfos.Length; i++)
        {
            if (starinfos[i].type == 0)
            {
                isup = starinfos[i].isup == 1;
                if (isup && starinfos[i].level > lowLv)
                {
                    nextLevel = starinfos[i].level;
                    return;
                }
                else if (isup && starinfos[i].level <= lowLv)
                {
                    curLevel = starinfos[i].level;
                    isup = false;
                }

                if (starinfos[i].isup == 1)
                {
                    isup = true;
                }
            }
        }
    }

    /// <summary>
    /// 根据等级和部位类型 获取加成属性
    /// </summary>
    /// <param name="level"></param>
    /// <param name="type"></param>
    /// <returns></returns>
    public TProperty[] GetBonusInfoByType(int level, int type)
    {
        Cfgequipstar cfginfo = null;
        // Passing EquipmentType.Count asks for the whole-set bonus, read from the part-0 row's
        // allImproInfo. Values 0 to Count-1 give that part's improInfo; any other value gives
        // null.
        if(type == (int)EquipmentDefine.EquipmentType.Count)
        {
            cfginfo = Cfgequipstar.GetStarByLvAndPart(level, 0);
            return cfginfo.allImproInfo;
        }
        else if(type >= 0 && type < (int)EquipmentDefine.EquipmentType.Count)
        {
            cfginfo = Cfgequipstar.GetStarByLvAndPart(level, type);
            if(cfginfo != null)
            {
                return cfginfo.improInfo;
            }
        }
        return null;
    }

    /// <summary>
    /// 根据装备类型 获取装备名
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public string GetUpStarNamebyType(int type)
    {
        string name = GoodsValue.GetEquipTypeName(type);
        return name + Locale.TextManager.GetText_S(Locale.TextDef.improveStar);
    }

    /// <summary>
    /// 根据装备类型 获取对应属性的加成系数
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public float GetAddValueByType(byte type)
    {
        // Looks up the row for the part's current level, and GetStarLvByType may create an empty
        // record for the part along the way.
        Cfgequipstar cfg = Cfgequipstar.GetStarByLvAndPart(GetStarLvByType(type), type);
        if(cfg != null)
        {
            return cfg.ratio;
        }
        return 0f;
    }

    /// <summary>
    /// 根据装备类型 获取升星等级
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public int GetStarLvByType(byte type)
    {
        // Goes through GetInfoByType, so an out-of-range type yields 0 and an in-range missing
        // slot is created first.
        EquipUpStarInfo info = GetInfoByType(type);
        if(info != null)
        {
            return info.m_level;
        }
        return 0;
    }

    /// <summary>
    /// 取品阶最低等级
    /// </summary>
    /// <returns></returns>
    public int GetStarMinLv()
    {
        // Any null slot makes the result 0 at once, so the minimum is taken only when all 8 slots
        // hold records. For example, levels 4, 2, 5, 3, 6, 2, 7, 8 give 2.
        int minLv = int.MaxValue;
        for (int i = 0; i < equipStarInfos.Length; i++)
        {
            if(equipStarInfos[i] == null)
            {
                return 0;
            }
            if(equipStarInfos[i].m_level < minLv)
            {
                minLv = equipStarInfos[i].m_level;
            }
        }
        if(equipStarInfos.Length == 0)
        {
            minLv = 0;
        }
        return minLv;
    }

    #endregion

    /// <summary>
    /// 检查是否可以提升装备
    /// </summary>
    /// <returns></returns>
    public bool CheckCanEquipStar()
    {
        if (!MainMenuPanel.IsMenuActive(TMenuType.EquipUpStar)) return false;
        var props = PelnoTra.LPersistentData.props;
        // Player level defaults to 0 when there are no persisted properties, which fails any row
        // whose limit_level is above 0.
        int lv = props == null ? 0 : props.GetBaseProp<int>(RolebaseAttribute.Level);
        for (int i = 0; i < (int)EquipmentDefine.EquipmentType.Count; i++)
        {
            if (Singleton<BackpackInfoManager>.Instance.GetEquipIDByType((EquipmentDefine.EquipmentType)i) != 0) //穿戴了这个装备
            {
                EquipUpStarInfo oriinfo = Singleton<EquipUpStarManager>.Instance.GetInfoByType((byte)i);
                if (oriinfo != null)
                {
                    // The current level's row must allow the player's level, and a row for the
                    // next level must exist, before any cost is checked. At the top level, the
                    // missing next row ends the check for that part.
                    Cfgequipstar ori_cfginfo = Cfgequipstar.GetStarByLvAndPart(oriinfo.m_level, oriinfo.m_pos);
                    if (ori_cfginfo != null)
                    {
                        if (ori_cfginfo == null || ori_cfginfo.limit_level <= lv)
                        {
                            Cfgequipstar cfginfo = Cfgequipstar.GetStarByLvAndPart(oriinfo.m_level + 1, oriinfo.m_pos);
                            if (cfginfo != null)
                            {
                                int backitemnum = BackpackInfoManager.GetItemNum(0, ori_cfginfo.transform_item);
                                int cfgnum = ori_cfginfo.transform_num;
                                // Items of transform_item count toward cost_item at transform_num
                                // per unit, using integer division. Example: 10 such items with
                                // transform_num 3 add 3. With 2 cost items and cost_num 5, 2 + 3
                                // meets the cost, and coin must also reach cost_coin.
                                backitemnum = cfgnum > 0 ? backitemnum / cfgnum : backitemnum;
                                int transNum = BackpackInfoManager.GetItemNum(0, ori_cfginfo.cost_item);
                                long coin = BackpackInfoManager.GetItemNum(1, 1);
                                if (transNum + backitemnum >= ori_cfginfo.cost_num && coin >= ori_cfginfo.cost_coin)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
        }
        return false;
    }    
}
