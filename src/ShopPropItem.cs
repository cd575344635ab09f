/*
 * Builds the merchant's goods grid and turns clicks in it into calls on the owning NPCShopPanel.
 * Initialize has a coroutine fill the template row with each goods entry and clone it under this
 * object, one row per frame, naming each clone by its sort id. GetClickItem later maps a clicked
 * clone back to its entry by that name. The selected clone is held in the static clickObj, so a
 * new pick clears the marker on the previous one; SetNPCShopPanel must be set before Initialize,
 * which calls into the panel at once.
 */
using Common;
using Database;
using PelnoTra;
using Locale;
using Network;
using Network.Messages;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShopPropItem : MonoBehaviour
{
    public int maxColumns = 4;

    public int spacing = 100;

    public int padding = 90;

    public GameObject targetItem;

    /// <summary>
    /// Clone currently marked as selected; static, so it is shared by every grid.
    /// </summary>
    public static GameObject clickObj = null;

    private UISprite m_icon;
    private UISprite m_quality;
    private UISprite m_qualityBg;
    private UILabel m_name;
    private UILabel m_price;
    private UISprite m_priceIcon;
    private NPCShopPanel shopPanel;

    /// <summary>
    /// Goods list from the panel; SetItem writes item quality into these entries.
    /// </summary>
    private List<LookInfoItem> props;

    /// <summary>
    /// Timer for the delayed reselect of the last bought row, removed in OnDestroy.
    /// </summary>
    private int timeID;

	/// <summary>
	/// 设置npcShopPanel
	/// </summary>
	public NPCShopPanel SetNPCShopPanel
	{
		set
		{
			this.shopPanel = value;
		}
	}
	/// <summary>
	/// 开始逐帧遍历所有物品
	/// </summary>
	public void Initialize(List<LookInfoItem> props)
	{
        shopPanel.SetActiveShowMessage(false);
		GetComponent ();
        this.props = props;
		if (this.targetItem != null)
		{
            this.targetItem.transform.localPosition = GameUtil.Impossible_3DPosition;
            this.targetItem.SetActive(true);
            ItemManagement.GetSelectObj(this.targetItem.transform).SetActive(false);
            base.StartCoroutine(this.UpdateAllIEnumerator());
		}
	}
	/// <summary>
	/// 初始化每个物品
	/// </summary>
	private IEnumerator UpdateAllIEnumerator()
	{
        for (int i = props.Count - 1; i >= 0; i--)
        {
            SetItem(targetItem, props[i]);
            GameObject boxItemBase = NGUITools.AddChild(gameObject, this.targetItem);
            UIEventListener.Get(boxItemBase).onClick += OnClick_Item;
            // The sort id used as the name is the only link GetClickItem has from a clone back to
            // its entry.
            boxItemBase.name = Convert.ToString(props[i].m_sortid);
            if (props[i].m_sortid == NPCShop.oldBuySortId)
            {
                shopPanel.SetActiveShowMessage(true);
                // The row matching the last purchase is clicked again after 0.1 s; the this !=
                // null test uses Unity's destroyed-object check, so the callback does nothing once
                // the grid is gone.
                timeID = TimerUtil.SetTimeOut(0.1f, delegate
                {
                    if (this != null)
                    {
                        OnClick_Item(boxItemBase);
                    }
                });
            }
            gameObject.GetComponent<UIGrid>().Reposition();
            yield return new WaitForEndOfFrame();
        }
        shopPanel.SetDragAmount(0, 0, false);
	}
	/// <summary>
	/// 点击道具
	/// </summary>
	private void OnClick_Item(GameObject go)
	{
		if (clickObj != null)
		{
			ItemManagement.GetSelectObj(clickObj.transform).SetActive(false);
		}
		clickObj = go;
		ItemManagement.GetSelectObj(go.transform).SetActive(true);
        LookInfoItem _item = GetClickItem();
        shopPanel.ShowPropInfo(_item);
        // The goods' info panel, hidden while the list is built, shows the goods picked.
        shopPanel.SetActiveShowMessage(true);
	}
	/// <summary>
	/// 赋值
	/// </summary>
	private void SetItem(GameObject go, LookInfoItem info)
	{
        Cfgitem item = Cfgitem.GetFromDict(info.m_itemid);
        Database.Cfgequipment equip=Database.Cfgequipment.GetFromDict(info.m_itemid);
        string name = null;
        if (item != null)
        {
            info.m_quality = (byte)item.quality;
            name=item.name;
            UIResourPath.SetAllIcon(ResourceType.Item,m_icon, item.iconPath.ToString());
        }
        else if (equip != null)
        {
            name = equip.Name;
            UIResourPath.SetAllIcon(ResourceType.Equip,m_icon, equip.Icon.ToString());
        }
        m_name.text=name;
        m_price.text = info.m_value.ToString();
        UIResourPath.SetAllSprite(ResourceType.Public,m_priceIcon, UIResourPath.GetMoneyIcon(info.m_type));
        UIResourPath.GetQualityGrid(m_quality, info.m_quality);
        UIResourPath.SetQualityBgGrid(m_qualityBg, info.m_quality);
    }
    /// <summary>
    /// 获取组件
    /// </summary>
    private void GetComponent()
    {
        Transform tf = targetItem.transform;
        m_icon = tf.FindChild("Pic").GetComponent<UISprite>();
        m_quality = tf.FindChild("Pic/Quality").GetComponent<UISprite>();
        m_qualityBg = tf.FindChild("Pic/QualityBG").GetComponent<UISprite>();
        m_name = tf.FindChild("Name").GetComponent<UILabel>();
        m_price=tf.FindChild("Price").GetComponent<UILabel>();
        m_priceIcon=tf.FindChild("Price/BG").GetComponent<UISprite>();
    }
    /// <summary>
    /// 获取点击道具的类型、索引
    /// </summary>
    private LookInfoItem GetClickItem()
    {
        if (clickObj != null)
        {
            uint sortId = Convert.ToUInt32(clickObj.name);
            for (int i = 0; i < props.Count; ++i)
            {
                if (props[i].m_sortid == sortId)
                {
                    return props[i];
                }
            }
        }
        return null;
    }
    /// <summary>
    /// 清空物体中所有物体
    /// </summary>
    private void ClearAllChild(Transform root)
    {
        while (root.childCount > 0)
        {
            DestroyImmediate(root.GetChild(0));
        }
    }
    
    void OnDestroy()
    {
        TimerUtil.RemoveTimeOut(timeID);
    }
}
