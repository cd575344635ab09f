/*
 * Shows one usable backpack item with a use button and sends a use request for it.
 * BackpackInfoManager pushes the item to show through the updateItemQuickUse event. A null item,
 * closing the panel or entering cross-server state clears its itemQuickUseList and hides the panel
 * by scaling its root to zero. An experience book that would overflow experience at max level is
 * refused locally, and the next listed item is shown instead.
 */
using UnityEngine;
using System;

public class ItemQuickUse  : UIScene
{


    GameObject useBtn;
    UILabel btnLabel;
    UILabel itemName;
    UISprite itemIcon;
    UISprite itemQulity;
    UILabel itemNum;




    ItemQuickUseInfo currentItem;
    protected override void OnUIResLoaded()
    {
        
        base.OnUIResLoaded();
        useBtn = rootTransform.Find("useBtn").gameObject;
        // The subscriptions made here are removed in OnPreDestroy.
        UIEventListener.Get(useBtn).onClick = ClickUseBtn;
        btnLabel = useBtn.transform.Find("Label").GetComponent<UILabel>();
        itemName = rootTransform.Find("name").GetComponent<UILabel>();
        itemIcon = rootTransform.Find("Item/Icon").GetComponent<UISprite>();
        itemQulity = rootTransform.Find("Item/QualityBg").GetComponent<UISprite>();
        itemNum = rootTransform.Find("Item/Num").GetComponent<UILabel>();
        Goods.BackpackInfoManager.Instance.updateItemQuickUse += UpdatePanel;
		Game.Sig.property.slot_AttributeChange_int += OnBasePropertyChanged;
    }

	//判断跨服状态变化关闭快速使用界面
	public void OnBasePropertyChanged(PelnoTra.Character character, RolebaseAttribute type, int value, bool isrelative)
	{
		if (character != null && character.IsLocalPlayer() )
		{
			// A cross-server flag set to 1 closes the panel; other values do nothing.
			if (type == RolebaseAttribute.CrossFlaging)
			{
				if (value == 1)
				{
					ClosePanel();
				}
			}
		}
	}

    protected override void OnPreDestroy()
    {
        base.OnPreDestroy();
        if (Goods.BackpackInfoManager.Instance != null)
        {
            Goods.BackpackInfoManager.Instance.updateItemQuickUse -= UpdatePanel;
        }

		Game.Sig.property.slot_AttributeChange_int -= OnBasePropertyChanged;
    }

    public void UpdatePanel(ItemQuickUseInfo info)
    {
        currentItem = info;
        // Null empties the list and hides the panel by scale rather than deactivating it.
        if (currentItem == null)
        {
            //清空数据
            Goods.BackpackInfoManager.Instance.itemQuickUseList.Clear();
            this.rootTransform.localScale = Vector3.zero;
            return;
        }
        Database.Cfgitem item = Database.Cfgitem.Get(currentItem.itemID);
        // An unknown item id leaves the previous display in place, although currentItem has
        // already been replaced.
        if (item == null)
        {
            return;
        }
        itemName.text = item.name;
        itemName.color = Goods.GoodsValue.GetColor(item.quality);
        UIResourPath.SetAllIcon(ResourceType.Item,itemIcon, item.iconPath.ToString());
        UIResourPath.SetQualityBgGrid(itemQulity, item.quality);
        // The count is hidden for a single item; more than one switches the button to the use-all
        // text.
        itemNum.text = currentItem.num == 1 ? "" : currentItem.num.ToString();
        btnLabel.text = currentItem.num > 1 ? Locale.TextManager.GetText_S(Locale.TextDef.goods_alluse) : Locale.TextManager.GetText_S(Locale.TextDef.goods_use);
    }


    /// <summary>
    /// 关闭物品使用快捷栏
    /// </summary>
    public void ClosePanel()
    {
        //清空数据
        currentItem = null;
        Goods.BackpackInfoManager.Instance.itemQuickUseList.Clear();
        this.rootTransform.localScale = Vector3.zero;
    }

    /// <summary>
    /// 点击使用按钮
    /// </summary>
    /// <param name="obj"></param>
    void ClickUseBtn(GameObject obj)
    {
        if (currentItem == null)
        {
            return; 
        }
        Database.Cfgitem item = Database.Cfgitem.Get(currentItem.itemID);
        if (item != null && item.useType == (int)Database.EnumUseItemType.ExpBook)
        {
            PelnoTra.RolePropertyComponent prop = PelnoTra.LPersistentData.props;
            if (prop != null)
            {
                int level = prop.GetBaseProp<int>(RolebaseAttribute.Level);
                int exp = prop.GetBaseProp<int>(RolebaseAttribute.Exp);
                int maxExp = prop.GetBaseProp<int>(RolebaseAttribute.MaxExp);
                // For example, at max level with exp 900, maxExp 1000 and a book worth 200, 1100
                // exceeds 1000, so the book is not used.
                if (level == Database.Cfgglobalsetup.GetInt("player_maxlevel") && exp + item.useParam1 > maxExp)
                {
                    Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, 
                        Locale.TextManager.GetText_S(Locale.TextDef.quickuse_expbook_fail), null, null, 0, MsgPriority.Low, true, true);
                    var list = Goods.BackpackInfoManager.Instance.itemQuickUseList;
                    // With one entry or none left the panel hides; otherwise the first entry is
                    // dropped and the new first entry is shown.
                    if (list.Count <= 1)
                    {
						UpdatePanel(null);
                    }
                    else 
                    {
						list.RemoveAt(0);
						UpdatePanel(list[0]);
                    }
                    return;
                }
            }
        }
        
        // Sends the whole count, cast to ushort.
        Goods.BackpackInfoManager.SendPlayerUseItem(currentItem.uid, currentItem.itemID, (ushort)currentItem.num);
    }

}

/// <summary>
/// 物品可以使用快捷面板所需数据
/// </summary>
public class ItemQuickUseInfo
{
    public int itemID;
    public int num;
    public ulong uid;
    /// <summary>
    /// The argument order is uid, item id, count.
    /// </summary>
    public ItemQuickUseInfo(ulong uID,int id,int count)
    {
        uid = uID;
        itemID = id;
        num = count;
    }
}
