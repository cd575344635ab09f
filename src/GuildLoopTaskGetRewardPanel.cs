/*
 * Shows a popup of reward items scaled by a donation count. Open stores the rewards, task and
 * count in static fields, then either opens the scene or reactivates the existing one and redraws
 * it. OnUIResLoaded wires the close handlers and draws from the same statics once the prefab has
 * loaded. OnPreDestroy clears those statics, and clicking an item shows its tips.
 */
using UnityEngine;
using Goods;
using Database;
using UICommon;
using System.Collections.Generic;

public class GuildLoopTaskGetRewardPanel : UIScene
{
	private GameObject rewardClose;
	private GameObject rewardTmp;
	private UIGrid rewardGrid;
	private static List<CfgguildDonation_reward.Donation_reward> rewards;
	private static Cfgtask task;
	private static uint donateCount = 1;

	public static GuildLoopTaskGetRewardPanel Open(List<CfgguildDonation_reward.Donation_reward> _rewards, Cfgtask _task, uint _donateCount)
	{
		// A zero count is stored as 1, so rewards are never multiplied by zero.
		donateCount = _donateCount > 0 ? _donateCount : 1;
		rewards = _rewards;
		task = _task;
		var _panel = Common.UIManager.Instance.FindUISceneByType<GuildLoopTaskGetRewardPanel>();
		if (_panel == null)
		{
			_panel = Common.UIManager.Instance.OpenScene<GuildLoopTaskGetRewardPanel>("UI/Panel/Guild/GuildLoopTaskGetRewardPanel");
		} else {
			_panel.gameObject.SetActive(true);
			if (_panel.rewardGrid != null && rewards != null && task != null)
				_panel.ShowReward(rewards, task);
		}

		return _panel;
	}

	public static void Close()
	{
		var _panel = Common.UIManager.Instance.FindUISceneByType<GuildLoopTaskGetRewardPanel>();
		if (_panel != null)
			Common.UIManager.Instance.CloseScene(_panel);
	}

	protected override void OnPreDestroy ()
	{
		base.OnPreDestroy ();
		rewards = null;
		task = null;
		// Open sets donateCount again before any later draw.
		donateCount = 0;
	}

	protected override void OnUIResLoaded()
	{
		rewardClose = rootTransform.Find("close").gameObject;
		// The mask and the close button share one handler through chained assignment.
		UIEventListener.Get(rootTransform.Find("mask").gameObject).onClick = 
		UIEventListener.Get(rewardClose).onClick = (GameObject o) => {
			Close();
		};

		rewardTmp = rootTransform.Find("tmp").gameObject;
		rewardGrid = rootTransform.Find("panel/grid").GetComponent<UIGrid>();

		if (rewards != null && task != null)
		{
			ShowReward(rewards, task);
		}
	}

	private void ShowReward(List<CfgguildDonation_reward.Donation_reward> rewards, Cfgtask task)
	{
		Cfgitem _cfgItem = null;
		Transform _item;
		int count = 0;
		int itemId = 0;
		for (int i=0; i<rewards.Count; i++)
		{
			// Integer division: a reward count of 5 with target_conf[1] of 2 gives 2, and a
			// donateCount of 3 then makes it 6. A count below target_conf[1] gives 0, and that
			// entry is skipped.
			count = rewards[i].count / task.target_conf[1];
			if (count != 0) {
				count = count * (int)donateCount;

				// For non-item rewards the id holds a WealthType, which is mapped to its item id.
				itemId = rewards[i].type==(int)WealthType.ITEM ? rewards[i].id : ItemSet.GetWealthyItemId((WealthType)rewards[i].id);
				_cfgItem = Cfgitem.Get(itemId);
				if (_cfgItem == null)
					continue;
				
				// Cells are named by reward index, so redrawing reuses existing cells instead of
				// adding duplicates.
				_item = rewardGrid.transform.Find(i.ToString());
				if (_item == null)
				{
					_item = NGUITools.AddChild(rewardGrid.gameObject, rewardTmp).transform;
					_item.name = i.ToString();
				}
				_item.gameObject.SetActive(true);
				Goods.ItemInfo _item_info = new Goods.ItemInfo ();
				_item_info.m_id = (uint)itemId;

				var _pic = _item.Find("item").gameObject;
				Common.UICustomDataHolder.Get (_pic).data = _item_info;
				UIEventListener.Get(_pic).onClick = ClickItem;

				UIResourPath.SetAllIcon(ResourceType.Item, _item.Find("item/icon").GetComponent<UISprite>(), _cfgItem.iconPath.ToString()); 
				_item.Find("item/num").GetComponent<UILabel>().text = count.ToString();
			}
		}

		// Lays out the grid after all cells are added.
		rewardGrid.Reposition();
	}

	void ClickItem(GameObject icon)
	{
		// Reads the info that ShowReward stored on the icon; if it is absent, no tips are shown.
		GoodsInfoBase _goodsInfo = Common.UICustomDataHolder.Get(icon).data as GoodsInfoBase;
		if (_goodsInfo != null)
		{	
			Singleton<BaseTips>.Instance.TipsPanelShow((int)_goodsInfo.m_id, 
				icon, 
				true, 
				null, 
				null, 
				null, 
				true
				);
		}
	}
}
