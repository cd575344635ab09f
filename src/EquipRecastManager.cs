/*
 * Keeps the per-slot equipment recast data sent by the server and derives red-point flags from it.
 * The init message replaces the whole list, sorted by equipment position. Each recast reply
 * replaces one slot's entry and passes the old entry, the score and the type to OnEquipRecastBack.
 * Both messages recompute the flags and mark the recast red point as changed. The flags cover
 * eight slots and come from matching the player's level and base career against the recast config
 * tables, while the request methods only send messages.
 */
using System.Collections.Generic;
using Database;
using PelnoTra;
using Network;
using Network.Messages;

public class EquipRecastManager :Singleton<EquipRecastManager>{

    public delegate void EquipRecastBack(RecastPosInfo oldInfo = null,int score = 1,int type = 1);

    public List<RecastPosInfo> equipRecastInfo;
    public EquipRecastBack OnEquipRecastBack;

    private NetMessageReg m_msgReg;

    /// <summary>
    /// One flag per slot, stored at index slot number - 1 and filled by CheckProperRecast and
    /// CheckMasteryRecast for the eight slots they scan.
    /// </summary>
    private bool[] m_partProperRecast = new bool[8];
    private bool[] m_partMasteryRecast = new bool[8];
    private bool m_canProperRecast;
    private bool m_canMasteryRecast;
    /// <summary>
    /// Tells CheckRedPoint whether its cached flags must be recomputed.
    /// </summary>
    private bool m_needCalculate;

    public int equipIndex = 1;//装备位置的序号,默认从1开始

    public override void Initialize()
    {
        // Routes both server messages to the matching OnNetMessage overload through this
        // registration, which Uninitialize disposes.
        m_msgReg = new NetMessageReg(
            NetMessageReg.Bind<GS2U_EquipRecastInfo>(OnNetMessage),
            NetMessageReg.Bind<GS2U_EquipRecastInfoInit>(OnNetMessage));
    }

    public override void Uninitialize()
    {
        if (m_msgReg != null)
        {
            m_msgReg.Dispose();
            m_msgReg = null;
        }
    }

    /// <summary>
    ///  清除数据
    /// </summary>
    public void ClearData()
    {
        equipIndex = 1;
        equipRecastInfo = null;
    }

    #region 装备重铸

    /// <summary>
    ///  请求装备重铸
    /// </summary>
    /// <param name="equipPos"></param>
    public void RequestEquipRecast(ushort equipPos)
    {
        U2GS_EquipRecast msg = new U2GS_EquipRecast();
        msg.m_equipPos = equipPos;
        Networker.Instance.SendMessage(msg);
    }

    /// <summary>
    ///  请求装备精炼
    /// </summary>
    /// <param name="equipPos"></param>
    /// <param name="pos"></param>
    public void ReqEquipRecastAdvance(ushort equipPos, ushort pos)
    {
        U2GS_EquipRecastAdvance msg = new U2GS_EquipRecastAdvance();
        msg.m_equipPos = equipPos;
        msg.m_pos = pos;
        Networker.Instance.SendMessage(msg);
    }

    #endregion

    #region CallBack

    /// <summary>
    ///  对应协议回调
    /// </summary>
    /// <param name="msg"></param>
    private void OnNetMessage(GS2U_EquipRecastInfoInit msg)
    {
        if (msg == null)
        {
            return;
        }
        if (msg.m_recastInfoList == null)
        {
            return;
        }

        // Sorting by m_equipPos lets later code index the list by position - 1, so with positions
        // 1 to 8, position 3 ends up at index 2.
        msg.m_recastInfoList.Sort(SortRecastPosInfo);
        for (int i = 0; i < msg.m_recastInfoList.Count; i++)
        {
            if (msg.m_recastInfoList[i].m_recastInfo != null)
            {
                msg.m_recastInfoList[i].m_recastInfo.Sort(SortRecastPropInfo);
            }
            if (msg.m_recastInfoList[i].m_recastInfo_ext != null)
            {
                msg.m_recastInfoList[i].m_recastInfo_ext.Sort(SortRecastPropInfo);
            }
        }

        // The message's own list object becomes the stored data.
        equipRecastInfo = msg.m_recastInfoList;
        CalculateRedPoint();
    }

    /// <summary>
    ///  对应协议回调（装备精炼）
    /// </summary>
    /// <param name="msg"></param>
    void OnNetMessage(GS2U_EquipRecastInfo msg)
    {
        if (msg == null)
        {
            return;
        }
        ushort equipScore = msg.m_score;
        ushort recastType = msg.m_recastType;
        RecastPosInfo part = msg.m_recastInfo;
        // Replies that arrive before the init message are dropped, because there is no list to
        // update yet.
        if (equipRecastInfo == null)
        {
            return;
        }
        // Positions start at 1 and the list is sorted by position, so slot 3 is updated at index
        // 2. The entry it replaces is kept for the callback.
        RecastPosInfo oldPart = equipRecastInfo[part.m_equipPos - 1];
        equipRecastInfo[part.m_equipPos - 1] = part;
        if (equipRecastInfo[part.m_equipPos -1] == null)
        {
            return;
        }
        if (equipRecastInfo[part.m_equipPos - 1].m_recastInfo != null)
        {
            equipRecastInfo[part.m_equipPos - 1].m_recastInfo.Sort(SortRecastPropInfo);
        }
        if (equipRecastInfo[part.m_equipPos - 1].m_recastInfo_ext != null)
        {
            equipRecastInfo[part.m_equipPos - 1].m_recastInfo_ext.Sort(SortRecastPropInfo);
        }

        CalculateRedPoint();
        if (OnEquipRecastBack != null)
        {
            // Listeners receive the slot's previous data together with the reply's score and
            // recast type.
            OnEquipRecastBack(oldPart, equipScore, recastType);
        }
    }
    #endregion//} CallBack

    #region 对下发属性列表的排序处理

    private int SortRecastPropInfo(RecastPropInfo r1, RecastPropInfo r2)
    {
        return r1.m_pos - r2.m_pos;
    }

    /// <summary>
    ///  对装备属性列表的排序
    /// </summary>
    /// <param name="r1"></param>
    /// <param name="r2"></param>
    /// <returns></returns>
    private int SortRecastPosInfo(RecastPosInfo r1, RecastPosInfo r2)
    {
        return r1.m_equipPos - r2.m_equipPos;
    }

    #endregion

    #region 红点

    /// <summary>
    /// The first call after CalculateRedPoint returns the flags computed there. That call then sets
    /// m_needCalculate, so every later call recomputes both checks.
    /// </summary>
    public bool CheckRedPoint()
    {
        if (m_needCalculate)
        {
            m_canProperRecast = CheckProperRecast();
            m_canMasteryRecast = CheckMasteryRecast();
        }
        m_needCalculate = true;
        return m_canProperRecast || m_canMasteryRecast;
    }

    private void CalculateRedPoint()
    {
        // Computes both flag sets at once and clears m_needCalculate, so the next CheckRedPoint
        // reuses them instead of recomputing.
        m_needCalculate = false;
        m_canProperRecast = CheckProperRecast();
        m_canMasteryRecast = CheckMasteryRecast();

        Singleton<RedPointManager>.Instance.MarkRedPointChange(RedPointType.EquipRecast);
    }

    /// <summary>
    /// Flags a slot when three things hold: its config is found, SetMaterial returns false for the
    /// cost row chosen by its current recast value, and at least one basic attribute is below its
    /// maximum.
    /// </summary>
    private bool CheckProperRecast()
    {
        bool result = false;

        LocalPlayer localPlayer = LPersistentData.localPlayer;
        if (localPlayer == null || equipRecastInfo == null)
        {
            return false;
        }

        int level = localPlayer.props.GetBaseProp<int>(RolebaseAttribute.Level);
        int career = Cfgplayer_desc.GetBaseCareer(localPlayer.props.GetBaseProp<int>(RolebaseAttribute.Career));
        int nextlevel = 0;
        uint recastValue = 0;
        CfgequipRecastInit equipRecastInit = null;
        int[] costs = null;

        // Indexes equipRecastInfo by slot - 1 for slots 1 to 8, so it expects the stored list to
        // hold an entry for each of them.
        for (int i = 0; i < 8; i++)
        {
            m_partProperRecast[i] = false;
            equipRecastInit = GetEquipRecastInit(level, career, i + 1, out nextlevel);
            if (equipRecastInit == null)
            {
                continue;
            }
            costs = equipRecastInit.cost[0];
            // Cost row 0 is the default. With more than one ReCastValue bound, the row is picked
            // by the range that holds the slot's recast value: bounds {0, 100, 200} and value 150
            // match j = 2 and use cost[2].
            if (equipRecastInit.ReCastValue.Length > 1)
            {
                for (int j = 1; j < equipRecastInit.ReCastValue.Length; j++)
                {
                    recastValue = equipRecastInfo[i].m_recastVal;
                    if (recastValue >= equipRecastInit.ReCastValue[j - 1] && recastValue <= equipRecastInit.ReCastValue[j])
                    {
                        costs = equipRecastInit.cost[j];
                        break;
                    }
                }
            }
            // The material check is made with no label; a false result, together with any
            // attribute still below its maximum, flags the slot.
            if (UILabelTool.SetMaterial(null, costs[0], costs[1]) == false)
            {
                List<RecastPropInfo> attrs = equipRecastInfo[i].m_recastInfo ?? new List<RecastPropInfo>();

                for (int j = 0; j < attrs.Count; j++)
                {
                    if (attrs[j].m_propValue < attrs[j].m_propValMax)
                    {
                        m_partProperRecast[i] = true;
                        result = true;
                    }
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Works like CheckProperRecast but over the extended attributes. Each of up to three
    /// attributes not yet at its maximum takes its cost table from Cost_1 to Cost_3 and its bounds
    /// from Props_1 to Props_3. The slot is flagged when the chosen cost row makes SetMaterial
    /// return false.
    /// </summary>
    private bool CheckMasteryRecast()
    {
        bool result = false;

        LocalPlayer localPlayer = LPersistentData.localPlayer;
        if (localPlayer == null || equipRecastInfo == null)
        {
            return false;
        }

        int level = localPlayer.props.GetBaseProp<int>(RolebaseAttribute.Level);
        int career = Cfgplayer_desc.GetBaseCareer(localPlayer.props.GetBaseProp<int>(RolebaseAttribute.Career));
        int nextlevel = 0;
        CfgequipRecastAdvance equipRecastAdvance = null;
        int[][] costs = null;
        float[] propVals = null;
        int[] curCost = null;

        for (int i = 0; i < 8; i++)
        {
            m_partMasteryRecast[i] = false;
            equipRecastAdvance = GetEquipRecastAdvance(level, career, i + 1, out nextlevel);
            if (equipRecastAdvance == null)
            {
                continue;
            }

            RecastPosInfo part = equipRecastInfo[i];
            List<RecastPropInfo> attrs = part.m_recastInfo_ext;
            if (attrs == null)
            {
                continue;
            }

            for (int j = 0; j < attrs.Count; j++)
            {
                if (attrs[j].m_propValue >= attrs[j].m_propValMax)
                {
                    continue;
                }

                if (j == 0)
                {
                    costs = equipRecastAdvance.Cost_1;
                    // propVals holds the first Length - 2 entries of the props row, so a row of
                    // four values gives two bounds.
                    propVals = new float[equipRecastAdvance.Props_1.Length - 2];
                    for (int k = 2; k < equipRecastAdvance.Props_1.Length; k++)
                    {
                        propVals[k - 2] = equipRecastAdvance.Props_1[k - 2];
                    }
                    
                }
                else if (j == 1)
                {
                    costs = equipRecastAdvance.Cost_2;
                    propVals = new float[equipRecastAdvance.Props_2.Length - 2];
                    for (int k = 2; k < equipRecastAdvance.Props_2.Length; k++)
                    {
                        propVals[k - 2] = equipRecastAdvance.Props_2[k - 2];
                    }
                    
                }
                else if (j == 2)
                {
                    costs = equipRecastAdvance.Cost_3;
                    propVals = new float[equipRecastAdvance.Props_3.Length - 2];
                    for (int k = 2; k < equipRecastAdvance.Props_3.Length; k++)
                    {
                        propVals[k - 2] = equipRecastAdvance.Props_3[k - 2];
                    }
                }
                curCost = costs[0];
                // With several cost rows, the first k whose bound propVals[k - 1] is at or below
                // the attribute maximum selects costs[k - 1]; if none matches, row 0 stays.
                if (costs.GetLength(0) > 1)
                {
                    for (int k = 1; k < propVals.Length; k++)
                    {
                        if (attrs[j].m_propValMax >= propVals[k - 1])
                        {
                            curCost = costs[k - 1];
                            break;
                        }
                    }
                }
                if (UILabelTool.SetMaterial(null, curCost[0], curCost[1]) == false)
                {
                    m_partMasteryRecast[i] = true;
                    result = true;
                }
            }
        }

        return result;
    }

    public bool GetPartProperRecast(int part)
    {
        // Parts outside the array return false instead of throwing.
        return part >= 0 && part < m_partProperRecast.Length && m_partProperRecast[part];
    }

    public bool GetPartMasteryRecast(int part)
    {
        return part >= 0 && part < m_partMasteryRecast.Length && m_partMasteryRecast[part];
    }
    #endregion//} 红点

    #region 接口1
    /// <summary>
    ///  获取部位装备属性配表
    /// </summary>
    /// <param name="level"></param>
    /// <param name="slot"></param>
    /// <param name="nextlevel"></param>
    /// <returns></returns>
    public CfgequipRecastInit GetEquipRecastInit(int level, int career, int slot, out int nextlevel)
    {
        // Starts at int.MaxValue, so callers see that value when no row above the player's level
        // exists for this slot and career.
        nextlevel = int.MaxValue;
        CfgequipRecastInit equipRecastInit = null;

        CfgequipRecastInit[] inits = CfgequipRecastInit.GetAll();
        // Among rows that match slot and career, keeps the highest Level not above the player's
        // level and records the lowest Level above it as nextlevel. Rows at 10, 30 and 50 with
        // player level 35 return the level-30 row and nextlevel 50. The scan runs backwards, so on
        // equal levels the row with the lower index wins.
        for (int i = inits.Length - 1; i >= 0; i--)
        {
            if (inits[i].Slot == slot && inits[i].Career == career)
            {
                if (level >= inits[i].Level)
                {
                    equipRecastInit = equipRecastInit == null ? inits[i] : (equipRecastInit.Level > inits[i].Level ? equipRecastInit : inits[i]);
                }
                else
                {
                    if (inits[i].Level < nextlevel)
                    {
                        nextlevel = inits[i].Level;
                    }
                }
            }
        }
        
        return equipRecastInit;
    }

    public CfgequipRecastAdvance GetEquipRecastAdvance(int level, int career, int slot, out int nextlevel)
    {
        nextlevel = int.MaxValue;
        CfgequipRecastAdvance equipRecastAdvance = null;
        CfgequipRecastAdvance[] advances = CfgequipRecastAdvance.GetAll();
        // Uses the same selection rule as GetEquipRecastInit, applied to the advance table.
        for (int i = advances.Length - 1; i >= 0; i--)
        {
            if (advances[i].Slot == slot && advances[i].Career == career)
            {
                if (level >= advances[i].Level)
                {
                    equipRecastAdvance = equipRecastAdvance == null ? advances[i] : (equipRecastAdvance.Level > advances[i].Level ? equipRecastAdvance : advances[i]);
                }
                else
                {
                    if (advances[i].Level < nextlevel)
                    {
                        nextlevel = advances[i].Level;
                    }
                }
            }
        }
        return equipRecastAdvance;
    }
    #endregion//} 接口1

    /// <summary>
    /// part is a list index, one less than the slot's equipment position once the list is sorted.
    /// </summary>
    public RecastPosInfo GetRecastInfo(int part)
    {
        if (equipRecastInfo == null)
        {
            return null;
        }
        if (part >= equipRecastInfo.Count)
        {
            return null;
        }
        return equipRecastInfo[part];
    }
}
