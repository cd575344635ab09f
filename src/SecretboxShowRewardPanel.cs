/*
 * Lists the possible rewards of the box, grouping reward config rows by their jackpot value (1 to
 * 4) into four display areas inside one scroll view. OnUIResLoaded finds the areas, wires the
 * close button and calls InitPanel, so the grid is built once per load, while Open only
 * reactivates an existing panel. UpdateData lays out up to ten cells per area. showRewardItemList
 * creates each cell as an item, equipment or rune; item and equipment cells get scroll dragging
 * and a collider, and item cells also get a click that shows tips by ID.
 */
using Network.Messages;
using System;
using System.Collections.Generic;
using UnityEngine;
using UICommon;
using Goods;
using Locale;
using Common;
using Database;

public class SecretboxShowRewardPanel : UIScene
{
    private Transform m_RewardShow_0;
    private Transform m_RewardShow_1;
    private Transform m_RewardShow_2;
    private Transform m_RewardShow_3;
    private UIScrollView m_ScrollView;
    /// <summary>
    /// Left x offset of the first cell in each row of every reward area.
    /// </summary>
    private float m_x = -155f;

    public static SecretboxShowRewardPanel Open()
    {
        SecretboxShowRewardPanel panel = UIManager.Instance.FindUISceneByType<SecretboxShowRewardPanel>(false);
        if (panel == null)
        {
            panel = UIManager.Instance.OpenScene<SecretboxShowRewardPanel>("UI/Panel/Secretbox/SecretboxShowRewardPanel", true);
        }
        else
        {
            panel.gameObject.SetActive(true);
        }
        return panel;
    }

    protected override void OnUIResLoaded()
    {
        m_ScrollView = rootTransform.Find("rewardDragRoot").GetComponent<UIScrollView>();
        m_RewardShow_0 = rootTransform.Find("rewardDragRoot/RewardShow_0");
        m_RewardShow_1 = rootTransform.Find("rewardDragRoot/RewardShow_1");
        m_RewardShow_2 = rootTransform.Find("rewardDragRoot/RewardShow_2");
        m_RewardShow_3 = rootTransform.Find("rewardDragRoot/RewardShow_3");

        Transform bt = rootTransform.FindChild("CloseBtn");
        UIEventListener.Get(bt.gameObject).onClick = delegate(GameObject _go)
        {
            UIManager.Instance.CloseScene(this);
        };

        InitPanel();
    }

    private void InitPanel()
    {
        Cfgstarmoonbox[] starbox = Cfgstarmoonbox.GetAll();

        List<int> idList = new List<int>();
        List<int> idList_1 = new List<int>();
        List<int> idList_2 = new List<int>();
        List<int> idList_3 = new List<int>();
        for (int i = 0; i < starbox.Length; i++)
        {
            // Rows with a jackpot value outside 1 to 4 are not shown, and an empty group leaves
            // its area untouched.
            if (starbox[i].jackpot == 1)
            {
                idList.Add(starbox[i].item);
            }
            else if (starbox[i].jackpot == 2)
            {
                idList_1.Add(starbox[i].item);
            }
            else if (starbox[i].jackpot == 3)
            {
                idList_2.Add(starbox[i].item);
            }
            else if (starbox[i].jackpot == 4)
            {
                idList_3.Add(starbox[i].item);
            }
        }
        UpdateData(m_RewardShow_0, idList, m_x);
        UpdateData(m_RewardShow_1, idList_1, m_x);
        UpdateData(m_RewardShow_2, idList_2, m_x);
        UpdateData(m_RewardShow_3, idList_3, m_x);
    }

    /// <summary>
    /// Places at most ten cells in two rows of five, 100 units apart: for example, i = 7 with start
    /// -155 goes to column 2, x = 45, in the lower row at y = -93.
    /// </summary>
    void UpdateData(Transform rewardShow, List<int> idlist, float start = 0)
    {
        //对不同id的物品进行逻辑处理
        if (idlist.Count <= 0)
        {
            return;
        }
        Transform rewardShowTran = rewardShow.Find("rewardShow");
        int itemNum = Mathf.Min(idlist.Count, 10);
        for (int i = 0; i < itemNum; i++)
        {
            Vector3 pos = Vector3.zero;
            if (i < 5)
            {
                pos = new Vector3(start + i * 100, -3f, 0f);
            }
            else
            {
                pos = new Vector3(start + (i - 5) * 100, -93f, 0f);
            }
            // Each cell shows a count of 1.
            showRewardItemList(rewardShowTran, idlist[i], 1, pos);
        }
    }

    private void showRewardItemList(Transform parent, int itemID, int num, Vector3 pos)
    {
        Cfgitem item = null;
        Cfgequipment equipment = null;
        Goods.GoodsInfoBase data = new Goods.ItemInfo();
        data.m_id = (uint)itemID;
        data.isBind = true;
        data.m_count = (uint)num;
        GameObject root = null;
        // IDs below 30000 are looked up in the item config and all others in the equipment config;
        // when neither yields a cell, the rune config is tried.
        bool isItem = itemID < 30000;
        if (isItem)
        {
            item = Cfgitem.GetFromDict(itemID);
        }
        if (isItem && item != null)
        {
            root = ItemSet.SetItem(parent.gameObject, item, (uint)num, true, false);
        }
        if (!isItem)
        {
            equipment = Cfgequipment.GetFromDict(itemID);
            if (equipment != null)
            {
                root = ItemSet.SetEquip(parent.gameObject, equipment.ID, false, true, equipment.QualityType);
            }
        }
        // A rune cell, or no cell, ends the method here, so only item and equipment cells get the
        // drag, position, collider and click setup below.
        if (root == null)
        {
            var rune = Cfgrune.Get(itemID);
            if (rune != null)
            {
                root = ItemSet.SetRune(parent.gameObject, rune.ID, false, true, rune.quality);
            }
            return;
        }
        UIDragScrollView drag = root.AddComponent<UIDragScrollView>();
        drag.scrollView = m_ScrollView;
        root.gameObject.name = itemID.ToString();
        root.transform.localScale = Vector3.one;
        root.transform.position = Vector3.zero;
        root.transform.localPosition = pos;

        BoxCollider bcollider = root.AddComponent<BoxCollider>();
        // The 100-by-100 collider matches the cell spacing and lets each cell receive the drag and
        // click events.
        bcollider.size = new Vector3(100, 100, 0);
        if (isItem)
        {
            // Only item cells store their ID and open tips on click; OnSelected reads the ID back.
            UICustomDataHolder.Get(root.gameObject).data = (int)data.m_id;
            UIEventListener.Get(root.gameObject).onClick = OnSelected;
            GoodsNodeInfo info = root.GetComponent<GoodsNodeInfo>();
            if (info != null)
            {
                info.UpdateData(null);
            }
        }
    }

    private void OnSelected(GameObject go)
    {
        if (go != null)
        {
            int id = (int)UICustomDataHolder.Get(go).data;
            // IDs of zero or less show no tips.
            if (id > 0)
            {
                BaseTips.Instance.TipsPanelShow(id, go, true);
            }
        }
    }
}
