/*
 * Lists the reward tiers of one instance group. Tiers the player has not reached yet come first,
 * each with its star rank, a text line and its dropped items. Open ignores group 0, reuses or
 * opens the panel, and stores the group. InitData runs immediately if the panel is loaded, or
 * later from OnUIResLoaded. InitData gathers the group's copy data, sorts it against the current
 * star count, and fills one row per tier through CloneItemsForList. AddItems then fills each row's
 * item slots from drop_show.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Goods;
using Locale;
using UICommon;
using Res;
using Common;
using OpMap;
using Database;
using Network.Messages;

public class DevilRewardPanel : UIScene
{
    /// <summary>
    /// 0 means no group is selected, and InitData does nothing.
    /// </summary>
    int m_selectCopyGroup = 0;

    Transform m_rewardList;

    public static DevilRewardPanel Open(int copyGroup)
    {
        if(copyGroup == 0)
        {
            // Group 0 neither opens nor shows the panel, and the caller gets null.
            return null;
        }

        DevilRewardPanel rewardPanel = UIManager.Instance.FindUISceneByType<DevilRewardPanel>();
        if (rewardPanel == null)
        {
            rewardPanel = UIManager.Instance.OpenScene<DevilRewardPanel>("UI/Panel/Copy/DevilRewardPanel");
        }
        else
        {
            rewardPanel.gameObject.SetActive(true);
        }

        rewardPanel.m_selectCopyGroup = copyGroup;
        if (rewardPanel.hasLoaded)
        {
            rewardPanel.InitData();
        }

        return rewardPanel;
    }

    public static void Close()
    {
        var rankPanel = UIManager.Instance.FindUISceneByType<DevilRewardPanel>();
        if (rankPanel != null)
        {
            UIManager.Instance.CloseScene(rankPanel);
        }
    }

    protected override void OnUIResLoaded()
    {
        base.OnUIResLoaded();

        m_rewardList = rootTransform.Find("Rewards");

        InitEvent();

        InitData();
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
    }

    protected override void OnPreDestroy()
    {
        base.OnPreDestroy();
    }

    void InitData()
    {
        if(m_selectCopyGroup == 0)
        {
            return;
        }

        var mapDic = Database.Copy.InstanceGroup_RankCopy(m_selectCopyGroup);

        List<Database.Copy.CopyData> dataList = new List<Database.Copy.CopyData>();

        foreach(var item in mapDic)
        {
            dataList.Add(item.Value);
        }

        int curStar = Singleton<CopyManager>.Instance.GetInstanceGroupStar(m_selectCopyGroup);

        // Ranks above curStar sort before ranks at or below it, and each side is in ascending
        // order. For example, with curStar 2, ranks 1 to 4 sort as 3, 4, 1, 2.
        dataList.Sort((Database.Copy.CopyData a,Database.Copy.CopyData b) => 
        {
            if(a.m_map.rank <= curStar && b.m_map.rank > curStar)
            {
                return 1;
            }
            else if(a.m_map.rank > curStar && b.m_map.rank <= curStar)
            {
                return -1;
            }
            else
            {
                return a.m_map.rank - b.m_map.rank;
            }
        });

        CloneItemsForList(m_rewardList, dataList.Count,(Transform child,int index) =>
        {
            var map = dataList[index].m_map;
            UILabel star = child.Find("Star/Value").GetComponent<UILabel>();
            star.text = map.rank.ToString();

            // The "Get" marker is shown only for earned ranks, so reused rows are reset too.
            GameObject get = child.Find("Get").gameObject;
            get.SetActive(map.rank <= curStar);

            UILabel des = child.Find("Text").GetComponent<UILabel>();
            // The text line is the rank formatted by GoodsValue.GetStringByNumber, followed by the
            // reward-show text.
            des.text = GoodsValue.GetStringByNumber(map.rank) + TextManager.GetText_S(TextDef.ChallengeCopy_rewardshow);

            Transform items = child.Find("List");

            GameObject prefab = items.GetChild(0).gameObject;

            // Rows without a drop list show no items.
            if(map.drop_show == null)
            {
                PanelTool.HideAllChild(items);
                return;
            }            
           
            AddItems(items, map.drop_show);

        },true);
    }

    /// <summary>
    /// Each entry of itemList is a pair: [0] is the item id and [1] is the count, which is cast to
    /// uint.
    /// </summary>
    void AddItems(Transform parent,int[][] itemList)
    {
        // Every slot is hidden before the list is refilled.
        PanelTool.HideAllChild(parent);
        CloneItemsForList(parent, itemList.Length, (Transform subChild, int subIndex) =>
        {
            Cfgitem tableItem = Cfgitem.Get(itemList[subIndex][0]);

            // The slot's children are destroyed before ItemSet.SetItem fills the slot again.
            for(int x = 0; x < subChild.childCount;x++)
            {
                GameObject.Destroy(subChild.GetChild(x).gameObject);
            }

            ItemSet.SetItem(subChild.gameObject, tableItem, (uint)itemList[subIndex][1]);
            // The handler is assigned, so each refill of a reused slot replaces the previous tip
            // handler.
            UIEventListener.Get(subChild.gameObject).onClick = (GameObject _go) =>
            {
                // The lambda captures this call's subIndex, so each slot opens the tip for its own
                // item id.
                Singleton<UICommon.BaseTips>.Instance.TipsPanelShow(itemList[subIndex][0], subChild.gameObject, false, null, null, null, true);
            };
        },true);
    }

    void InitEvent()
    {
        UIEventListener.Get(rootTransform.Find("Close").gameObject).onClick += OnClick_Close;
    }

    void OnClick_Close(GameObject go)
    {
        Close();
    }
}
