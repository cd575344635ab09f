/*
 * Handles crafting replies and material checks shared by the crafting panels. Initialize
 * subscribes to single-slot goods updates and registers OnNetMessage for combine acknowledgements;
 * Uninitialize disposes that registration and removes the subscription, so the two calls are
 * paired. A reply refreshes the sub-panel of an open ResourceMakePanel chosen by the recipe's
 * sourceType and then the red points, while goods changes refresh the item panel's detail. The
 * static GetNoEnoughMaterialId and GetNoEnoughMaterialList compare recipe costs with backpack
 * contents, and the panels also call them directly.
 */
using Game;
using System.Collections.Generic;
using Common;
using Network;
using Network.Messages;
using UnityEngine;
using Database;
using UniScene;
using Goods;

public class ResourceMakeManager : Singleton<ResourceMakeManager>
{
    /// <summary>
    /// Id of the last effect started by a successful reply, or 0 for none. A non-zero id is
    /// unloaded before the next effect plays, so only one such effect runs at a time.
    /// </summary>
    private uint vfxID;
    /// <summary>
    /// Refilled by UpdateEquipRedPoint on each call and read only there.
    /// </summary>
    private Dictionary<int, List<Database.CfgItemTinker.MakeEquimentInfo>> dataGroup;
    private NetMessageReg m_msgReg;

    public override void Initialize()
    {
        (Game.Sig.goods).slot_GoodsUpdateOne+= OnGoodsUpdateOne;
        m_msgReg = new NetMessageReg(
            NetMessageReg.Bind<GS2U_EqupmentCombinAck>(OnNetMessage)
        );
    }

    public override void Uninitialize()
    {
        if (m_msgReg != null)
        {
            m_msgReg.Dispose();
            m_msgReg = null;
        }
        UninitializeData();
        (Game.Sig.goods).slot_GoodsUpdateOne -= OnGoodsUpdateOne;
    }

    public void UninitializeData()
    {
        ClearInfo();
    }
    /// <summary>
    /// On success, sourceType 1 recipes open the mask on the equipment sub-panel, while any other
    /// sourceType reports through m_makeItemsPanel and plays the effect at its targetPos; the sound
    /// and UpdatePrompt follow in both cases. Red points are refreshed whether or not the craft
    /// succeeded, and an unknown recipe id ends the handler early.
    /// </summary>
    void OnNetMessage(GS2U_EqupmentCombinAck msg)
    {
        CfgItemTinker tinker = CfgItemTinker.Get(msg.m_combinID);
        if (tinker == null)
            return;
        bool isr = tinker.sourceType == 1;
        ResourceMakePanel panel = UIManager.Instance.FindUISceneByType<ResourceMakePanel>(false);
        if (msg != null && msg.m_success)
        {
            if (isr == false && panel != null)
            {
                panel.m_makeItemsPanel.ItemMessagePanel();
                if (vfxID != 0)
                {
                    VFXManager.Instance.Unload(vfxID);
                }
                vfxID = VFXManager.Instance.PlayAt("ui/vfx_25_69", panel.m_makeItemsPanel.targetPos, LayerUtils.UITop);
            }
            else if (isr && panel != null)
                panel.m_makeEquipsPanel.OpenMask();
            EventSound.play("ui_diput");
            if (panel != null)
            {
                panel.UpdatePrompt(msg.m_combinID);
            }
        }
        if (panel != null)
            panel.UpdateRedPoint();
        Singleton<RedPointManager>.Instance.MarkRedPointChange(RedPointType.ResourceMake);
    }
    void ClearInfo()
    {
    }
    /// <summary>
    /// Returns true when every cost is covered and lists each short id in noEnoughId; a null cost
    /// gives true and an empty list. Negative ids are currency read with their sign flipped, ids
    /// below 30000 are items, and ids from 30000 up are equipment.
    /// </summary>
    public static bool GetNoEnoughMaterialId(Database.Materialcost[] cost , out List<int> noEnoughId)
    {
        bool isEnough = true;
        uint itemNum = 0;
        noEnoughId = new List<int>();
        List<Database.Materialcost> equipCost = new List<Database.Materialcost>();
        if (cost != null)
        {
            for (int i = 0; i < cost.Length; i++)
            {
                if (cost[i] != null)
                {
                    Database.Materialcost tmpCost = null;
                    if (cost[i].id < 0)//货币
                    {
                        itemNum = (uint)Goods.BackpackInfoManager.GetItemNum(1, -(cost[i].id), true);
                    }
                    else if (cost[i].id < 30000) //物品
                    {
                        itemNum = (uint)Goods.BackpackInfoManager.GetItemNum(0, cost[i].id, false);
                    }
                    else //装备 需要计算
                    {
                        // Equipment needNum is not used: each occurrence of an id counts as one
                        // required piece, e.g. cost entries 30005, 30005 need two pieces of 30005,
                        // checked after this loop.
                        tmpCost = equipCost.Find(t => t.id == cost[i].id);
                        if (tmpCost == null)
                        {
                            tmpCost = new Materialcost();
                            tmpCost.id = cost[i].id;
                            tmpCost.needNum = 1;
                            equipCost.Add(tmpCost);
                        }
                        else
                            tmpCost.needNum++;
                        continue;
                    }
                    // Currency and item shortfalls are recorded with the id as written in the
                    // cost, so currency ids stay negative in noEnoughId.
                    if (itemNum < cost[i].needNum)
                    {
                        noEnoughId.Add(cost[i].id);
                        isEnough = false;
                    }
                }
            }
        }
        for (int i = 0; i < equipCost.Count; i++)
        {
            // Equipment held is the number of entries GetEquipListById returns for that id.
            itemNum = (uint)Singleton<Goods.BackpackInfoManager>.Instance.GetEquipListById(equipCost[i].id).Count;
            if (itemNum < equipCost[i].needNum)
            {
                noEnoughId.Add(equipCost[i].id);
                isEnough = false;
            }
        }
        return isEnough;
    }

    /// <summary>
    /// Returns true as soon as one recipe in the list has all its materials. Recipes for another
    /// career are skipped, as are those whose level band, from the recipe level up to 19 above it,
    /// excludes the player, e.g. a level 40 recipe counts for players of level 40 to 59. The player
    /// level is taken as 0 when props is null.
    /// </summary>
    public static bool GetNoEnoughMaterialList(List<CfgItemTinker> Listcost)
    {
        bool onlyNoEnough = false;//onlyNoEnough只是用来提前返回！不然有多个条件不足时会走很多不必要的工作。
        List<int> ids = new List<int>();
        int level = PelnoTra.LPersistentData.props == null ? 0 : PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Level);
        if (Listcost != null)
        {
            for (int i = 0; i < Listcost.Count; i++)
            {
                if (!ItemCheck.CheckEquipCareer(Listcost[i].Occupation)) continue;
                if (Listcost[i].level > level || Listcost[i].level + 19 < level) continue;

                onlyNoEnough = ResourceMakeManager.GetNoEnoughMaterialId(Listcost[i].NeedItem, out ids);
                if (onlyNoEnough)
                    return true;
            }
        }
        return onlyNoEnough;
	}

    public bool UpdateRedPointHandler()
    {
        return false;
    }

    /// <summary>
    /// Rebuilds dataGroup from the type 1 equipment groups and returns true at the first suit list
    /// that GetNoEnoughMaterialList reports as having a recipe with all materials held, or false
    /// when none does.
    /// </summary>
    public bool UpdateEquipRedPoint()
    {
        Database.CfgItemTinker.GetMakeEquimentList(1, out dataGroup);
        List<Database.CfgItemTinker.MakeEquimentInfo> tmpEquimenInfos = null;
        foreach (var group in dataGroup)
        {
            tmpEquimenInfos = group.Value;
            if (tmpEquimenInfos != null)
            {
                for (int j = 0; j < tmpEquimenInfos.Count; j++)
                {
                    List<Database.CfgItemTinker> Listcost = Database.CfgItemTinker.GetSuitList(tmpEquimenInfos[j].m_index);
                    if (GetNoEnoughMaterialList(Listcost))//材料数量足够
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Any single goods change refreshes the item sub-panel's detail while a ResourceMakePanel is
    /// open; GoodsChangedUpdate itself skips the work while that panel is unloaded or closed.
    /// </summary>
    private void OnGoodsUpdateOne(byte bagType, byte sortId)
    {
        var panel = UIManager.Instance.FindUISceneByType<ResourceMakePanel>(false);
        if (panel != null && panel.m_makeItemsPanel != null)
        {
            panel.m_makeItemsPanel.GoodsChangedUpdate();
        }   
    }
}
