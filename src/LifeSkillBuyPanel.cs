/*
 * Shows the purchasable use counts for one life skill type, one row per four-int entry returned by
 * LifeSkillManager.GetBuyArray. Open either reactivates the existing instance or opens the prefab,
 * then sets the type and rebuilds the rows. InitData reads m_list, m_title and m_limitCount, which
 * OnUIResLoaded assigns, so it depends on that having run by the time Open calls it. Each Buy
 * button carries its row's array as the listener parameter, so OnClick_Buy checks the wallet
 * against that row and then asks the manager to buy.
 */
using System.Collections.Generic;

using UnityEngine;
using Common;
using Common.CommonHelper;
using Database;

public class LifeSkillBuyPanel : UIScene
{
	LifeSkillType m_openType;
	Transform m_list;
	UILabel m_limitCount;
	UILabel m_title;

	public static LifeSkillBuyPanel Open(LifeSkillType type)
	{
		LifeSkillBuyPanel ret = UIManager.Instance.FindUISceneByType<LifeSkillBuyPanel>();
        if (ret == null)
        {
            ret = UIManager.Instance.OpenScene<LifeSkillBuyPanel>("UI/Panel/LifeSkill/LifeSkillBuyPanel");
        }
        else
        {
            ret.gameObject.SetActive(true);
        }
		// The type is assigned on every Open, before InitData reads it, so a reused panel rebuilds
		// for the newly requested type.
		ret.m_openType = type;
		ret.InitData();
		return ret;
	}
	
	public static void Close()
	{
		LifeSkillBuyPanel ret = UIManager.Instance.FindUISceneByType<LifeSkillBuyPanel>();
		if( ret != null ) UIManager.Instance.CloseScene(ret);
	}

	protected override void OnUIResLoaded()
	{
		base.OnUIResLoaded();

		Transform offset = rootTransform.Find("Offset");
		m_list = offset.Find("List");
		m_limitCount = offset.Find("Limit").GetComponent<UILabel>();
		m_title = offset.Find("Title").GetComponent<UILabel>();

		InitEvent();
	}

	public override void OnUpdate()
	{
		base.OnUpdate();
	}

	protected override void OnPreDestroy()
	{
		base.OnPreDestroy();
	}
	
	private void InitEvent()
	{
		UIEventListener.Get(rootTransform.Find("Offset/Close").gameObject).onClick = OnClick_Close;
	}
	
	private void InitData()
	{
		//重置UI
		PanelTool.HideAllChild(m_list);
		// For None, every row stays hidden and the title and limit labels keep whatever text they
		// had before.
		if( m_openType == LifeSkillType.None )
			return;

		int[][] info = LifeSkillManager.Instance.GetBuyArray(m_openType);
		// Row layout: data[0] is the count bought, data[1] a use type converted to a currency,
		// data[2] the price and data[3] the item id for the row icon. For example, {5, t, 100, id}
		// shows "x5" and a cost of "100". Entries of any other length hide their row.
		CloneItemsForList(m_list, info.Length, delegate(Transform child, int index) {
			int[] data = info[index];
			if( data.Length == 4 ){
				UILabel lab = child.Find("Num").GetComponent<UILabel>(); ;
				lab.text = "x" + data[0];
				int itemId = ItemSet.GetWealthyItemId(RoleDefine.GetWealthTypeOfUseType(data[1]));
				Cfgitem cfg = Cfgitem.GetFromDict(itemId);
				UISprite icon = child.Find("Cost/Icon").GetComponent<UISprite>();
				UIResourPath.SetAllIcon(ResourceType.Item, icon, cfg.iconPath.ToString());
				lab = child.Find("Cost").GetComponent<UILabel>();
				lab.text = data[2].ToString();
				cfg = Cfgitem.GetFromDict(data[3]);
				icon = child.Find("Icon").GetComponent<UISprite>();
				UIResourPath.SetAllIcon(ResourceType.Item, icon, cfg.iconPath.ToString());
				GameObject buyBtn = child.Find("Buy").gameObject;
				UIEventListener listner = UIEventListener.Get(buyBtn);
				listner.onClick = this.OnClick_Buy;
				// The whole array is stored on the button, so OnClick_Buy reads back exactly the
				// row that was clicked.
				listner.parameter = data;
			}else {
				child.gameObject.SetActive(false);
			}
		}, true);

		m_limitCount.text = "";
		m_title.text = LifeSkillManager.Instance.GetBuyPanelTitle(m_openType);
	}

	private void OnClick_Buy( GameObject go )
	{
		int[] data = (int[])UIEventListener.Get(go).parameter;
		int itemId = ItemSet.GetWealthyItemId(RoleDefine.GetWealthTypeOfUseType(data[1]));
		// The check uses >=, so holding exactly the price is enough. On success the manager is
		// asked to buy data[0] uses of the open type.
		if(Goods.BackpackInfoManager.GetItemNum(1,(int)RoleDefine.GetWealthTypeOfUseType(data[1]), true) >= data[2])
		{			
			LifeSkillManager.Instance.BuyCount(m_openType, data[0]);
			EventSound.play(10);
		}else {
			Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, global::Locale.TextManager.GetText_S(Locale.TextDef.mallsourcelack),null,null,0,MsgPriority.Low,true,true);
			EventSound.play(22);
		}
		// Close runs after both branches, so the panel closes after a purchase request and also
		// after the shortage message.
		Close();
	}

	private void OnClick_Close(GameObject go){
		Close();
	}
}
