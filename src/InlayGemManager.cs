/*
 * Keeps the client's copy of the gems set into each equipment position's holes, and derives from
 * it the red-point and merge checks the gem UI uses. m_gemInfos maps a position to an array of
 * hole records. ResetGemInfos builds six empty holes for each position, and the two server
 * messages fill or replace the m_info of those records. A full list only stores data. A single
 * update also tags each hole as New or LevelUp, then fires OnEquipGemInfoChanged. Both paths
 * recompute TotalLevel and flag the EquipInlay red point. Requests go out through GemOperate.
 */
using System.Collections.Generic;
using Network;
using Network.Messages;
using Goods;
using Database;

public class InlayGemManager : Singleton<InlayGemManager>
{
    public const int EquipHoleCount = 5;
    /// <summary>
    /// The number of identical gems a merge needs; CheckMergeByID compares bag counts against it.
    /// </summary>
    public const int UpGemCostNum = 2;

    public enum InlayExfectType
    {
        None = 0,
        New = 1,
        LevelUp = 2,
    }
    
    public class GemInfo
    {
        /// <summary>
        /// Set by Recv_GemIngoUpdate for the last update: New when an empty hole gained a gem,
        /// LevelUp when the gem's useParam3 rose, otherwise None.
        /// </summary>
        public InlayExfectType state;
        /// <summary>
        /// Starts as a fresh record, so a hole with no server data still has an m_info to read,
        /// with m_gemID 0 meaning empty.
        /// </summary>
        public GemEmbedInfo m_info = new GemEmbedInfo();
    }

    public int MaxGemLevel = 10;
    private NetMessageReg m_msgReg;
    private Dictionary<int, GemInfo[]> m_gemInfos;

    public Dictionary<int, GemInfo[]> EquipGemInfos { get { return m_gemInfos; } }

    /// <summary>
    /// Sum of useParam3 over every stored gem that has an item row. CalculateTotalLevel rebuilds it
    /// after each server message.
    /// </summary>
    public int TotalLevel;

    public delegate void EquipGemInfoChanged(int equipPos);

    public EquipGemInfoChanged OnEquipGemInfoChanged;

    //-------------------------------------------------------------------------
    public override void Initialize()
    {
        base.Initialize();
        m_msgReg = new NetMessageReg(
            NetMessageReg.Bind<GS2U_EquipGemInfos>(Recv_GemInfo),
            NetMessageReg.Bind<GS2U_EquipGemInfoUpdate>(Recv_GemIngoUpdate)
            );

        // Built here so the message handlers, which index the dictionary directly, find every
        // position and hole already present.
        ResetGemInfos();
    }

    public void ResetGemInfos()
    {
        m_gemInfos = new Dictionary<int, GemInfo[]>();

        for (int j = 0; j < (int)EquipmentDefine.EquipmentType.Count; j++)
        {
            // Six holes per position. CheckInlay starts at hole 1, so it never examines index 0.
            GemInfo[] data = new GemInfo[6];
            for (int i = 0; i < 6; i++)
            {
                data[i] = new GemInfo();
                data[i].m_info.m_gemID = 0;
            }
            m_gemInfos[j] = data;            
        }
    }

    public override void Uninitialize()
    {
        if (m_msgReg != null)
        {
            m_msgReg.Dispose();
            m_msgReg = null;
        }

        base.Uninitialize();
    }

    public void BackToLoginClearData()
    {
        // Clear empties the old dictionary for any code still holding it through EquipGemInfos,
        // then ResetGemInfos builds a new one.
        m_gemInfos.Clear();
        ResetGemInfos();
    }

    public GemInfo GetGemInfo(int equipPos,int gemPos)
    {
        if (m_gemInfos == null)
        {
            return null;
        }
        // Holes are read by index without a lower-bound check, so gemPos must not be negative.
        if (m_gemInfos.ContainsKey(equipPos) && gemPos < m_gemInfos[equipPos].Length)
        {
            return m_gemInfos[equipPos][gemPos];
        }
        return null;
    }

    public GemInfo[] GetGemInfoList(int equipPos)
    {
        if (m_gemInfos == null)
        {
            return null;
        }
        if (m_gemInfos.ContainsKey(equipPos))
        {
            return m_gemInfos[equipPos];
        }
        return null;
    }

    private void CalculateTotalLevel()
    {
        TotalLevel = 0;
        if (m_gemInfos != null)
        {
            // Treats keys as 0 to Count-1, so a key at or above the number of entries is not
            // summed.
            for (int i = 0; i < m_gemInfos.Count; i++)
            {
                if (m_gemInfos.ContainsKey(i))
                {
                    for (int j = 0; j < m_gemInfos[i].Length; j++)
                    {
                        if(m_gemInfos[i][j] != null)
                        {
                            // A hole whose gem id has no item row adds nothing.
                            Cfgitem item = Cfgitem.GetFromDict(m_gemInfos[i][j].m_info.m_gemID);
                            if(item != null)
                            {
                                TotalLevel += item.useParam3;
                            }                            
                        }
                    }
                }
            }
        }
    }
    
    //-------------------------------------------------------------------------
    public bool CheckRedPointShow()
    {
        return CheckInlay();
    }

    private bool CheckInlay()
    {
        // Each early false keeps the red point off: the menu is inactive, the bag has not been
        // received, there is no gem data, no equipment is worn, or the bag holds no gem.
        if (!MainMenuPanel.IsMenuActive(TMenuType.EquipInlayGem))
            return false;
        //获取背包镶嵌宝石
        BackpackInfo bag = BackpackInfoManager.Instance.GetBackpackInfoByType(ContainerType.Item_Location_Bag);
        if (bag == null) return false;//第一次链接创角发包，可能为null

        if (m_gemInfos==null) return false;//重连未调用ResetGemInfos

        GemInfo[] gemInfo = null;
        EquipInfo[] equipInfo = new EquipInfo[(int)EquipmentDefine.EquipmentType.Count];
        bool haveEquip = false;

        for (int i = 0; i < (int)EquipmentDefine.EquipmentType.Count; ++i)
        {
            equipInfo[i] = BackpackInfoManager.Instance.GetEquipInfoByType((EquipmentDefine.EquipmentType)i) as EquipInfo;
            if (equipInfo[i] != null)
            {
                haveEquip = true;
            }
        }

        if (!haveEquip) return false;//没有装备，不开宝石红点
        


        // Four entries indexed by useParam4. Each holds the highest useParam3 among bag items of
        // itemType 4 with that useParam4. Example: bag gems with useParam4 2 at levels 3 and 5
        // leave gems[2] at 5.
        int[] gems={0,0,0,0};
        bool haveGem = false;//没有宝石，不开宝石红点

        for (byte i = 0; i < bag.m_openedCount; i++)
        {
            GoodsInfoBase item = null;
            bag.m_goodsOfIndex.TryGetValue(i, out item);
            ItemInfo itemInfo = item as ItemInfo;
            if (itemInfo != null)
            {
                Cfgitem _item = Cfgitem.Get((int)itemInfo.m_id);
                if (_item != null)
                {
                    if (_item.itemType == 4)
                    {
                        if (gems[_item.useParam4] < _item.useParam3)//记录背包中最高级的宝石
                        {
                            gems[_item.useParam4] = _item.useParam3;
                            // haveGem is set only when an entry rises, so gems whose useParam3 is
                            // 0 never count.
                            haveGem = true;
                        }
                    }
                }
            }
        }

        if (!haveGem) return false;

        foreach (KeyValuePair<int, GemInfo[]> pair in m_gemInfos)
        {
            // equipInfo is indexed by position, so this relies on the keys staying within 0 to
            // Count-1.
            EquipInfo equip = equipInfo[pair.Key]; 
            if (equip == null)
            {
                continue;
            }
            gemInfo = pair.Value; 
            for (byte i = 1; i < gemInfo.Length; ++i)
            {
                Cfggembox_info cfgEquipInlay = Cfggembox_info.GetFromDict(pair.Key, i);
                Cfgequipment cfgEquipment = Cfgequipment.GetFromDict((int)equip.m_id);
                // A hole counts only once the worn item's EquipLevel reaches the level in that
                // hole's Cfggembox_info row.
                if (cfgEquipment.EquipLevel >= cfgEquipInlay.level)//装备等级达到开孔等级
                {
                    
                    if (gemInfo[i] == null ||gemInfo[i].m_info.m_gemID == 0)
                    {
                        //该孔原本宝石已经被拿出/没有宝石                        
                        if (gems[cfgEquipInlay.color] <= 0)
                        {
                            continue;//该孔颜色与镶嵌库宝石不匹配
                        }
                        else
                        {
                            return true;//该孔颜色匹配，且镶嵌库有宝石
                        }
                    }
                    else
                    {
                        Cfgitem item = Cfgitem.GetFromDict(gemInfo[i].m_info.m_gemID);
                        if (item != null)
                        {                            
                            // A filled hole lights the red point when the bag holds a higher
                            // useParam3 for its useParam4, such as a level-4 gem against a gems
                            // entry of 5. Otherwise it lights only when the gem itself can be
                            // merged.
                            if (item.useParam3 < gems[item.useParam4]) //有更高级宝石，红点提示
                            {
                                return true;
                            }
                            else
                            {
                                if(item.useParam2>0 && CheckMergeByID(item.id))
                                {
                                    //达到合成条件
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

    /// <summary>
    /// 背包里面是否有可合成宝石
    /// </summary>
    /// <returns></returns>
    private bool CheckMerge()
    {
        // Returns true on the first bag item whose row allows merging (useParam2 above 0) and
        // which CheckMergeByID accepts.
        List<GoodsInfoBase> gemList = BackpackInfoManager.Instance.GetBaseInfo(ContainerType.Item_Location_Bag);
        if (gemList == null || gemList.Count == 0) return false;
        for (int i = 0; i < gemList.Count; ++i)
        {
            Cfgitem itemCfg = Cfgitem.GetFromDict((int)gemList[i].m_id);
            if (itemCfg != null && itemCfg.useParam2 > 0 && CheckMergeByID((int)gemList[i].m_id))
            {
                return true;
            } 
        }
        return false;
    }

    /// <summary>
    /// 有无更好的宝石镶嵌
    /// </summary>
    /// <param name="equipPos"></param>
    /// <param name="holeIndex"></param>
    /// <returns></returns>
    public bool HaveBetterGemForInlay(int equipPos, int holeIndex)
    {
        Cfggembox_info gembox = Cfggembox_info.GetFromDict(equipPos, holeIndex);
        if (gembox == null) return false;
        List<GoodsInfoBase> gemList = BackpackInfoManager.Instance.GetBaseInfo(ContainerType.Item_Location_Bag);
        GemInfo gem = GetGemInfo(equipPos, holeIndex);

        // An item qualifies when it has itemType 4 and the hole's color as its useParam4. The hole
        // then counts as improvable if it is empty, if its gem id has no item row, or if the bag
        // gem's useParam3 is higher.
        for (int i = 0; i < gemList.Count; ++i)
        {
            Cfgitem itemCfg = Cfgitem.GetFromDict((int)gemList[i].m_id);

            if (itemCfg != null && itemCfg.itemType == 4)
            {
                if (itemCfg.useParam4 == gembox.color)//颜色相同就可以镶嵌
                {
                    if (gem == null || gem.m_info == null)
                    {
                        return true;//可以直接镶嵌红点提示
                    }
                    else
                    {
                        if (gem != null && gem.m_info != null)
                        {
                            Cfgitem gemItem = Cfgitem.GetFromDict(gem.m_info.m_gemID);
                            if (gemItem == null)
                            {
                                return true;//可以直接镶嵌红点提示
                            }
                            else
                            {
                                if (gemItem.useParam3 < itemCfg.useParam3)//等级比旧的高，红点提示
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

    /// <summary>
    /// 孔位的宝石能否可合成数
    /// </summary>
    /// <param name="equipPos"></param>
    /// <param name="holeIndex"></param>
    /// <returns></returns>
    public bool CheckHoleGemCanUp(int equipPos, int holeIndex)
    {
        GemInfo gem = GetGemInfo(equipPos, holeIndex);
        if (gem == null || gem.m_info == null) return false;
        // Passing true counts the gem in the hole as one copy, so a single matching gem in the bag
        // reaches UpGemCostNum of 2.
        return CheckMergeByID(gem.m_info.m_gemID, true);
    }

    /// <summary>
    /// 通过宝石id检测是否达到合成条件
    /// </summary>
    /// <param name="itemID"></param>
    /// <returns></returns>
    private bool CheckMergeByID(int itemID, bool haveNumNeedAdd = false)
    {
        Cfgitem itemCfg = Cfgitem.GetFromDict(itemID);
        if (itemCfg != null && itemCfg.useParam2 > 0) //是宝石，且能合成
        {
            // Example without the extra copy: 1 gem in the bag fails, while 2 move on to the cost
            // check.
            int itemNum = BackpackInfoManager.Instance.GetItemCountInBag(itemCfg.id) + (haveNumNeedAdd ? 1 : 0);
            if (itemNum >= UpGemCostNum)
            {
                // The merge cost comes from the Cfggemproperty row keyed by useParam4 and
                // useParam3. Gold must be strictly greater than cost[0][1], so equal gold fails.
                Cfggemproperty cfg = Cfggemproperty.GetFromDict(itemCfg.useParam4, itemCfg.useParam3);
                if (cfg != null)
                {
                    int coin = cfg.cost[0][1];
                    float curCoin = PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Gold);
                    if (curCoin > coin)
                    {
                        return true;//满足合成条件
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// 通过宝石id 获取属性数值
    /// </summary>
    /// <param name="itemID"></param>
    public void Getproperty(int itemID, out string desc, out float value, out int battleID)
    {
        // Outputs start at empty, 0 and 0, and each missing table row returns early with whatever
        // has been set so far. value is filled before the battle property lookup, so it can be
        // nonzero while desc stays empty and battleID stays 0.
        desc = string.Empty;
        value = 0f;
        battleID = 0;
        Cfgitem itemCfgChoosed = Cfgitem.GetFromDict(itemID);
        if(itemCfgChoosed == null)
        {
            return;
        }
        Cfggemproperty cfgproperty = Cfggemproperty.GetFromDict(itemCfgChoosed.useParam4, itemCfgChoosed.useParam3);
        if (cfgproperty == null)
        {
            return;
        }
        value = cfgproperty.pro[0][1];
        CfgbattlePropInfo cfgPropInfo = CfgbattlePropInfo.Get(cfgproperty.pro[0][0]);
        if (cfgPropInfo == null)
        {
            return;
        }
        // Property ids 136 and 137 share the gem_attack text, and 138 and 139 share the gem_def
        // text; all others use the battle property's own desc.
        if (cfgproperty.pro[0][0] == 136 || cfgproperty.pro[0][0] == 137)
        {
            desc = Locale.TextManager.GetText_S(Locale.TextDef.gem_attack);
        }
        else if (cfgproperty.pro[0][0] == 138 || cfgproperty.pro[0][0] == 139)
        {
            desc = Locale.TextManager.GetText_S(Locale.TextDef.gem_def);
        }
        else
        {
            desc = cfgPropInfo.desc;
        }
        battleID = cfgPropInfo.propertyId;
    }

    public List<ItemInfo> GetInlayGemList(int equipPos, int holeIndex)
    {
        Cfggembox_info cfgEquipInlay = Cfggembox_info.GetFromDict(equipPos, holeIndex);
        if (cfgEquipInlay == null)
        {
            return null;
        }

        // The method returns null when the hole has no table row, and an empty list when nothing
        // in the bag matches the hole's color.
        List<ItemInfo> list = new List<ItemInfo>();
        List<GoodsInfoBase> gemList = BackpackInfoManager.Instance.GetBaseInfo(ContainerType.Item_Location_Bag);
        for (int i = 0; i < gemList.Count; ++i)
        {
            Cfgitem itemCfg = Cfgitem.GetFromDict((int)gemList[i].m_id);
            if (itemCfg != null && itemCfg.itemType == 4)
            {
                if (itemCfg.useParam4 == cfgEquipInlay.color)//颜色相同就可以镶嵌
                {
                    list.Add(gemList[i] as ItemInfo);
                }
            }
        }
      
        return list;
    }

    private void Recv_GemInfo(GS2U_EquipGemInfos msg)
    {
        // Slots are written into the arrays built by ResetGemInfos, so m_equipPos must be an
        // existing key and m_slot must be below 6. Hole state flags are left untouched here.
        if (msg == null || msg.m_equipGemInfos == null || msg.m_equipGemInfos.Count == 0) return;
        for (int i = 0; i < msg.m_equipGemInfos.Count; i++)
        {
            for (int j = 0; j < msg.m_equipGemInfos[i].m_gemList.Count; j++)
            {
                m_gemInfos[msg.m_equipGemInfos[i].m_equipPos][msg.m_equipGemInfos[i].m_gemList[j].m_slot].m_info
                    = msg.m_equipGemInfos[i].m_gemList[j];
            }
        }
        CalculateTotalLevel(); 
        Singleton<RedPointManager>.Instance.MarkRedPointChange(RedPointType.EquipInlay);
    }

    private void Recv_GemIngoUpdate(GS2U_EquipGemInfoUpdate msg)
    {
        if (msg == null) return;

        GemInfo[] gemInfoTemp;
        if (!m_gemInfos.ContainsKey(msg.m_equipGemInfo.m_equipPos))
        {
            // A new entry holds four holes, each pre-filled with an empty gem so its fields can be
            // read.
            gemInfoTemp = new GemInfo[4];            
            for (int k = 0; k < gemInfoTemp.Length; k++)
            {
                gemInfoTemp[k] = new GemInfo();
                gemInfoTemp[k].m_info.m_gemID = 0;
            }
            m_gemInfos[msg.m_equipGemInfo.m_equipPos] = gemInfoTemp;
        }

        int pos = msg.m_equipGemInfo.m_equipPos;
        List<GemEmbedInfo> embedList = msg.m_equipGemInfo.m_gemList;
        GemInfo gemInfo = null;
        for (int i = 0; i < msg.m_equipGemInfo.m_gemList.Count; i++)
        {
            // The state is worked out from the old m_info before it is replaced at the end of the
            // loop body.
            gemInfo = m_gemInfos[pos][embedList[i].m_slot];

            gemInfo.state = InlayExfectType.None;
            if (gemInfo.m_info.m_gemID == 0 && embedList[i] != null && embedList[i].m_gemID != 0)
            {
                gemInfo.state = InlayExfectType.New;
            }
            // Example: a hole holding a gem with useParam3 2 that receives one with useParam3 3
            // becomes LevelUp. A swap for an equal or lower level leaves None, and so does a
            // removal (new id 0).
            if (gemInfo.m_info.m_gemID != 0 && embedList[i] != null && embedList[i].m_gemID != 0)
            {
                Cfgitem item = Cfgitem.GetFromDict(gemInfo.m_info.m_gemID);
                Cfgitem gemItem = Cfgitem.GetFromDict(embedList[i].m_gemID);
                if(item.useParam3 < gemItem.useParam3)
                {
                    gemInfo.state = InlayExfectType.LevelUp;
                }
            }
            
            // The hole's GemInfo object stays the same and only its m_info is replaced, so code
            // holding it from GetGemInfo sees the new data and state.
            m_gemInfos[msg.m_equipGemInfo.m_equipPos][embedList[i].m_slot].m_info = embedList[i];
        }
        CalculateTotalLevel();       
        if (OnEquipGemInfoChanged != null)
        {
            OnEquipGemInfoChanged(msg.m_equipGemInfo.m_equipPos);
        }
        Singleton<RedPointManager>.Instance.MarkRedPointChange(RedPointType.EquipInlay);
    }
    
    //----------------------------------------------------------------------------
    public void GemOperate(int type, int equipPos, int gemPos, ulong param = 0)
    {
        U2GS_GemOperate msg = new U2GS_GemOperate();
        // Each value is narrowed by a cast to its field's width, so type and equipPos must fit in
        // a ushort and gemPos in a byte.
        msg.m_opType = (ushort)type;
        msg.m_equipPos = (ushort)equipPos;
        msg.m_gemPos = (byte)gemPos;
        msg.m_params = param;
        Networker.Instance.SendMessage(msg);
    }    
}
