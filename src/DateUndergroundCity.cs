/*
 * Lists the date link appointments and lets the player pick one, buy extra daily entries, invite a
 * team or enter its map. After the resources load, updatePanel clones the hidden Example row for
 * each appointment. It fills each row's counts, level, day text and pictures, then hands the list
 * to a WildBossSelectEd that starts at the appointment open today. Selecting a row runs
 * btnSelectMap, which switches the buttons by weekday, loads the map's buy cost table into
 * curMapBuyTimesCostMap and rebuilds the reward icons. The add button prices the next purchase
 * from that table, and a confirmed purchase registers this panel with DailyManager until OnDisable
 * clears it.
 */
using System;
using System.Collections.Generic;
using Common;
using Daily;
using Database;
using PelnoTra;
using Locale;
using Network;
using Network.Messages;
using UnityEngine;

public class DateUndergroundCity : MaximizeBasePanel
{
	public static int m_SurplusTimes;
	/// <summary>
	/// Position in the appointment table of the last appointment that is open today; updatePanel
	/// gives it to the list as the starting index.
	/// </summary>
	private int m_openIndex;
	private Transform m_Example;
	private Transform m_InvitationBtn;
	private Transform m_enterBtn;
	private Transform m_promptBtn;
	private Transform m_parentList;
	private Transform m_rewardItemGr;
	private UILabel m_txtdis;
	private GameObject m_selectOne;
	private WildBossSelectEd m_editor;
	/// <summary>
	/// Maps a purchase-count threshold to the cost of purchases from that number on.
	/// InitBuyCopyEnterTimesData fills it for the selected map, and GetBuyTimesCostByTimes reads
	/// it.
	/// </summary>
	public Dictionary<int, int> curMapBuyTimesCostMap = new Dictionary<int, int>();

	#region 资源加载
	public static DateUndergroundCity Open()
	{
		DateUndergroundCity session = UIManager.Instance.FindUISceneByType<DateUndergroundCity>(true);
		if (session == null)
		{
			session = UIManager.Instance.OpenScene<DateUndergroundCity>("UI/Panel/DateUndergroundCity/DateUndergroundCity");
		}
		else
		{
			session.rootGameObject.SetActive(true);
		}
		return session;
	}

	public override UISceneType sceneType
	{
		get
		{
			return UISceneType.POP_PANEL;
		}
	}

	protected override void OnUIResLoaded()
	{
		base.OnUIResLoaded();

		Transform panel = ((Component) this.m_panelOffset).transform.Find("Anchor/Offset");
		// Example is the template row; it stays hidden and is cloned once per appointment in
		// updatePanel.
		this.m_Example = panel.Find("Example");
		((Component) this.m_Example).gameObject.SetActive(false);
		this.m_InvitationBtn = panel.Find("InvitationBtn");
		this.m_enterBtn = panel.Find("enterBtn");
		this.m_promptBtn = panel.Find("PromptBtn");

		this.m_parentList = panel.Find("List/DragPanel");
		this.m_rewardItemGr = panel.Find("rewardGr/rewardItem");
		this.m_txtdis = panel.Find("rewardGr/txtdis_0").GetComponent<UILabel>();

		UIEventListener.Get(panel.Find("CloseButton").gameObject).onClick += this.OnClose;
		UIEventListener.Get(this.m_InvitationBtn.gameObject).onClick = this.btnInvitationHandler;
		UIEventListener.Get(this.m_enterBtn.gameObject).onClick = this.btnEnterHandler;
		UIEventListener.Get(this.m_promptBtn.gameObject).onClick = this.btnPromptHandler;
		this.LoadBgTextrue();
		this.updatePanel();
	}

	public void UpdateCount()
	{
		if (this.m_selectOne != null)
		{
			Cfgappointment info = this.m_selectOne.GetComponent<UIEventListener>().parameter as Cfgappointment;
			UILabel countTxt = this.m_selectOne.transform.Find("dailycount").GetComponent<UILabel>();

			uint todayCount = Singleton<DailyManager>.Instance.GetValue((DailyType) info.daily_type);
			int buyCount = Singleton<DailyManager>.Instance.GetBuyMapEnterTimesCount(info.mapid, 106);

			// Remaining entries are the daily allowance plus purchased entries minus today's uses.
			// Example: an allowance of 3, one purchase and two uses shows 2 of 3.
			countTxt.text = string.Format(TextManager.GetText_S(TextDef.date_link_dailycount),
				info.daily_count + buyCount - todayCount, info.daily_count);
		}
	}

	private void ClickAdd(GameObject obj)
	{
		if (this.m_selectOne == null)
		{
			return;
		}

		Cfgappointment info = this.m_selectOne.GetComponent<UIEventListener>().parameter as Cfgappointment;
		if (info == null)
		{
			return;
		}

		Cfgmapsetting mp = Cfgmapsetting.Get(info.mapid);
		if (mp == null)
		{
			return;
		}

		int maxBuyCount = mp.buytime;
		int buys = Singleton<DailyManager>.Instance.GetBuyMapEnterTimesCount(mp.id, 106);
		// Once the map's purchase limit is reached, only a prompt is shown.
		if (buys >= maxBuyCount)
		{
			Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt,
				TextManager.GetText_S(TextDef.UI_copy_times_buymax), null, null, 0, MsgPriority.Low, true);
			return;
		}

		PelnoTra.LocalPlayer player = WorldState.activeScene.GetLocalPlayer();
		// The price is for the next purchase, number buys + 1.
		int mCost = this.GetBuyTimesCostByTimes(buys + 1);
		int mDiamond = player.props.GetBaseProp<int>(RolebaseAttribute.Diamond);
		int binDiamond = player.props.GetBaseProp<int>(RolebaseAttribute.BindDiamond);

		ButtonInformation confirmButton = new ButtonInformation();
		ButtonInformation cancelButton = new ButtonInformation();
		cancelButton.buttonName = Singleton<TextManager>.Instance.GetTextCancel();
		string message = "";
		// Either the bound diamonds or the diamonds alone must cover the cost; the two balances
		// are never added together.
		if (mCost <= binDiamond || mCost <= mDiamond)
		{
			// left still counts the purchase being offered. Example: with a limit of 3 and one
			// purchase made, the dialog shows the price of purchase 2 and 2 left.
			int left = maxBuyCount - buys;
			confirmButton.buttonName = Singleton<TextManager>.Instance.GetTextConfirm();
			confirmButton.buttonDelegate = (GameObject o) =>
			{
				// The panel is registered before the request is sent; OnDisable clears this
				// reference.
				Singleton<DailyManager>.Instance.currentDateUndergroundCity = this;
				var request = new U2GS_buy_action_count();
				request.m_copyMapID = (ushort) mp.id;
				Networker.Instance.SendMessage(request);
			};
			message = string.Format(TextManager.GetText_S(TextDef.daily_timesbuy), mCost, left);
		}
		else
		{
			// Without enough diamonds, the confirm button opens cash recharge instead of buying.
			confirmButton.buttonName = TextManager.GetText_S(TextDef.recharge);
			confirmButton.buttonDelegate = (GameObject o) =>
			{
				RechargeData.RequstBuy("", TRechargeType.cash, true);
			};
			message = TextManager.GetText_S(TextDef.recharge_monthcard_buy_diamond_not_enought);
			message = string.Format(message, mCost);
		}

		Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, message,
			confirmButton, cancelButton, 40, MsgPriority.Low, true);
	}

	public int GetBuyTimesCostByTimes(int times)
	{
		// Keeps the last key at or below times met during enumeration; with keys added in
		// ascending order, that is the highest such threshold. Example with {1:10, 3:20, 5:50}:
		// times 4 gives 20. Times 0 leaves key 0, which is absent, so the cost is 0.
		int key = 0;
		foreach (KeyValuePair<int, int> kvp in this.curMapBuyTimesCostMap)
		{
			if (kvp.Key <= times)
			{
				key = kvp.Key;
			}
		}

		if (this.curMapBuyTimesCostMap.ContainsKey(key))
		{
			return this.curMapBuyTimesCostMap[key];
		}

		return 0;
	}

	private void InitBuyCopyEnterTimesData(Cfgmapsetting map)
	{
		this.curMapBuyTimesCostMap.Clear();

		int[][] costs = map.buycost;
		// A single row with threshold 0 means the map has no costs, so the map stays empty and
		// every purchase is priced at 0.
		if (costs.Length == 1 && costs[0][0] == 0)
		{
			return;
		}

		for (int i = 0; i < costs.Length; i++)
		{
			// Dictionary.Add throws on a repeated key, so the thresholds in buycost must be
			// distinct.
			this.curMapBuyTimesCostMap.Add(costs[i][0], costs[i][1]);
		}
	}
	#endregion 资源加载

	private void OnDisable()
	{
		// Clears the reference set when a purchase is confirmed, provided the manager still
		// exists.
		if (Singleton<DailyManager>.Instance != null)
		{
			Singleton<DailyManager>.Instance.currentDateUndergroundCity = null;
		}
	}

	private void updatePanel()
	{
		int upToDayCount;

		Cfgappointment[] appointments = Cfgappointment.GetAll();
		for (var i = 0; i < appointments.Length; i++)
		{
			if (appointments[i] == null)
			{
				continue;
			}

			GameObject row = Instantiate(this.m_Example.gameObject) as GameObject;
			row.transform.parent = this.m_parentList;
			row.SetActive(true);
			row.name = appointments[i].id.ToString();
			row.transform.localScale = Vector3.one;
			Cfgappointment info = appointments[i];
			// The appointment is attached to the row here; btnSelectMap and the button handlers
			// read it back.
			UICustomDataHolder.Get(row).data = info;

			GameObject addButton = row.transform.Find("dailycount/add").gameObject;
			Cfgmapsetting mp = Cfgmapsetting.Get(info.mapid);
			if (mp != null)
			{
				int buys = Singleton<DailyManager>.Instance.GetBuyMapEnterTimesCount(mp.id, 106);
				// The add button is shown only while purchases are below the map's limit; a map
				// with no settings keeps it hidden.
				addButton.SetActive(buys < mp.buytime);
			}
			else
			{
				addButton.SetActive(false);
			}
			UIEventListener.Get(addButton).onClick = this.ClickAdd;

			UILabel show = row.transform.Find("dailycount").GetComponent<UILabel>();
			uint todayCount = Singleton<DailyManager>.Instance.GetValue((DailyType) info.daily_type);
			int buyCounts = Singleton<DailyManager>.Instance.GetBuyMapEnterTimesCount(info.mapid, 106);
			// When today's uses reach the allowance, a red 0 is shown even if entries were bought.
			// Otherwise the remaining count, which includes purchases, is shown in cyan.
			string number = info.daily_count - todayCount <= 0 ? "[ff0000]" + 0 + "[-]" : "[6cd9d0]" + (int)(info.daily_count + buyCounts - todayCount) + "[-]";
			show.text = string.Format(TextManager.GetText_S(TextDef.date_link_dailycount), number, "[6cd9d0]" + info.daily_count);

			show = row.transform.Find("name").GetComponent<UILabel>();
			show.text = info.name;

			show = row.transform.Find("neetLevel").GetComponent<UILabel>();
			show.text = string.Format(TextManager.GetText_S(TextDef.date_link_level), info.level);

			this.addTextrue(info.picture, row.transform.Find("bgTextrue"));
			this.addTextrue(info.picture, row.transform.Find("Select/Select"));
			show = row.transform.Find("startDay").GetComponent<UILabel>();
			UISprite mask = row.transform.Find("mask").GetComponent<UISprite>();
			// Type 1 appointments get no day text and leave the mask as the template has it.
			if (info.type == 1)
			{
				show.text = "";
			}
			else
			{
				DateTime newTime = GameTime.beginAt;

				// The weekday comes from the game start time plus the current time minus 14400
				// seconds. Sunday, which is 0 in DayOfWeek, becomes 7, so days run from 1 to 7
				// against param.
				upToDayCount = (int) (newTime.AddSeconds(GameTime.GetCurTime - 14400).DayOfWeek);
				int day = upToDayCount == 0 ? 7 : upToDayCount;

				// A match clears the text, hides the mask, records this row as open and stops the
				// loop. Each miss before it writes the opening days and shows the mask. Example:
				// with param [2,4] on day 4, the two-day text is written first and then cleared at
				// the match.
				for (int j = 0; j < info.param.Length; j++)
				{
					if (day == info.param[j])
					{
						show.text = "";
						mask.gameObject.SetActive(false);
						this.m_openIndex = i;
						break;
					}
					else if (info.param.Length == 1)
					{
						show.text = string.Format(TextManager.GetText_S(TextDef.date_link_time), info.param[0]);
					}
					else
					{
						show.text = string.Format(TextManager.GetText_S(TextDef.date_link_time2), info.param[0], info.param[1]);
					}
					mask.gameObject.SetActive(true);
				}
			}
		}
		
		// The selector is added to the list parent if it is missing, starts at m_openIndex and
		// reports selections to SelectBoss.
		this.m_editor = Common.UnityUtils.RequireComponent<WildBossSelectEd>(this.m_parentList.gameObject);
		this.m_editor.spaceH = 80;
		this.m_editor.spaceW = 700;
		this.m_editor.Scale = 5;
		this.m_editor.Index = this.m_openIndex;

		this.m_editor.OnAction = this.SelectBoss;
	}

	private void SelectBoss(int Index, GameObject entry)
	{
		UIEventListener listener = entry.GetComponent<UIEventListener>();
		if (listener != null)
		{
			this.btnSelectMap(entry);
		}
	}

	private void addTextrue(string pt, Transform trans)
	{
		// The callback keeps the picture only while the panel still exists, where this != null is
		// Unity's destroyed-object check; otherwise it unloads the picture.
		string texturePath = "Textures/DailyPanelImage/" + pt;
		TextureLoader.AsyncLoadTexture(texturePath, (UnityEngine.Object retObject) =>
		{
			Texture2D texture = retObject as UnityEngine.Texture2D;
			if (texture == null)
			{
				return;
			}

			if (this.m_dynaUsedTextures != null && this != null && base.rootTransform != null)
			{
				this.m_dynaUsedTextures.Add(texture);
				if (trans != null)
				{
					UITexture iconTexture = trans.GetComponent<UITexture>();
					if (iconTexture != null)
					{
						iconTexture.mainTexture = texture;
					}
				}
			}
			else
			{
				TextureLoader.UnloadTexture(ref texture);
			}
		});
	}

	private void LoadBgTextrue()
	{
		// Follows the same keep-or-unload rule as addTextrue, for the background texture.
		string texturePath = "Textures/UI/BG_Luna";
		TextureLoader.AsyncLoadTexture(texturePath, (UnityEngine.Object retObject) =>
		{
			Texture2D texture = retObject as UnityEngine.Texture2D;
			if (texture == null)
			{
				return;
			}

			if (this.m_dynaUsedTextures != null && this != null && base.rootTransform != null)
			{
				this.m_dynaUsedTextures.Add(texture);
				Transform trans = ((Component) this.m_panelOffset).transform.Find("Anchor/Offset/BGTexture");
				if (trans != null)
				{
					UITexture iconTexture = trans.GetComponent<UITexture>();
					if (iconTexture != null)
					{
						iconTexture.mainTexture = texture;
					}
				}
			}
			else
			{
				TextureLoader.UnloadTexture(ref texture);
			}
		});
	}

	private void btnSelectMap(GameObject go)
	{
		if (this.m_selectOne != null)
		{
			// The previous row's highlight is hidden before the new one is shown; m_selectOne is
			// updated only at the end.
			this.m_selectOne.transform.Find("Select").gameObject.SetActive(false);
		}

		go.transform.Find("Select").gameObject.SetActive(true);
		Cfgappointment info = UICustomDataHolder.Get(go).data as Cfgappointment;

		Cfgmapsetting mp = Cfgmapsetting.Get(info.mapid);
		// Takes the weekday from server time, with Sunday mapped to 7 to match param.
		int day = GameTime.GetDataTimeBySerTime(GameTime.GetCurServeTime).DayOfWeek == DayOfWeek.Sunday ? 7 : (int) GameTime.GetDataTimeBySerTime(GameTime.GetCurServeTime).DayOfWeek;

		bool dayMatched = false;

		// With an empty param list, the three buttons keep whatever state they had before.
		for (int i = 0; i < info.param.Length; i++)
		{
			// Once a day has matched, dayMatched stops later non-matching entries from switching the
			// buttons back to the prompt.
			if (day == info.param[i])
			{
				this.m_InvitationBtn.gameObject.SetActive(true);
				this.m_enterBtn.gameObject.SetActive(true);
				this.m_promptBtn.gameObject.SetActive(false);

				dayMatched = true;
			}
			else if (!dayMatched)
			{
				this.m_InvitationBtn.gameObject.SetActive(false);
				this.m_enterBtn.gameObject.SetActive(false);
				this.m_promptBtn.gameObject.SetActive(true);
			}
		}

		if (mp != null)
		{
			// Loads this map's price table so the add button prices purchases against the selected
			// map.
			this.InitBuyCopyEnterTimesData(mp);
		}

		if (info != null)
		{
			this.m_txtdis.text = info.txt;
			// Object.Destroy takes effect at the end of the frame, so childCount does not shrink
			// while this loop runs.
			for (int i = 0; i < this.m_rewardItemGr.childCount; i++)
			{
				UnityEngine.Object.Destroy(this.m_rewardItemGr.GetChild(i).gameObject);
			}

			for (int i = 0; i < info.reward_show.Length; i++)
			{
				this.showRewardItemList(this.m_rewardItemGr, info.reward_show[i]);
			}

			this.m_rewardItemGr.GetComponent<UIGrid>().repositionNow = true;
		}

		this.m_selectOne = go;
	}

	private void btnEnterHandler(GameObject go)
	{
		if (this.m_selectOne != null)
		{
			// The panel closes before the team manager is asked to go to the map.
			this.OnClose(go);
			Cfgappointment info = UICustomDataHolder.Get(this.m_selectOne).data as Cfgappointment;

			Singleton<NewTeamManager>.Instance.ToTeam(info.mapid);
		}
	}

	private void btnPromptHandler(GameObject go)
	{
		if (this.m_selectOne != null)
		{
			Cfgappointment info = UICustomDataHolder.Get(this.m_selectOne).data as Cfgappointment;
			TheTutorialPanel.Open(info);
		}
	}

	private void btnInvitationHandler(GameObject go)
	{
		if (this.m_selectOne != null)
		{
			Cfgappointment info = UICustomDataHolder.Get(this.m_selectOne).data as Cfgappointment;

			// The team menu must be available before any team panel is shown.
			if (!MainMenuPanel.IsMenuActive(TMenuType.Team))
			{
				Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt,
					TextManager.GetText_S(TextDef.team_string_28), null, null, 0, MsgPriority.Low, true);
				return;
			}

			// Without a team, the team panel opens and request 1 is sent for the map. A leader
			// only gets the panel. A member who is not the leader gets an error prompt.
			if (Singleton<NewTeamManager>.Instance.myTeamInfo == null)
			{
				NewTeamPanel.Open(false, info.mapid);
				Singleton<NewTeamManager>.Instance.RequestTeamOp(1, (ulong) info.mapid, 0);
			}
			else if (Singleton<NewTeamManager>.Instance.myTeamInfo != null && Singleton<NewTeamManager>.Instance.IsLeader())
			{
				NewTeamPanel.Open(true, info.mapid);
			}
			else if (Singleton<NewTeamManager>.Instance.myTeamInfo != null && !Singleton<NewTeamManager>.Instance.IsLeader())
			{
				Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt,
					TextManager.GetText_S(TextDef.team_datefrienderror), null, null, 0, MsgPriority.Low, true);
			}
		}
	}

	private void showRewardItemList(Transform parent, int itemID)
	{
		Cfgitem item = null;
		GoodGrid node = null;
		// Unlike DateRewardPanel's version, this checks for the item before creating a node: only
		// ids below 30000 that have an item in the table add an icon.
		bool isItemId = itemID < 30000;
		if (isItemId)
		{
			item = Cfgitem.GetFromDict(itemID);
		}

		if (item == null)
		{
			return;
		}

		if (isItemId && item != null)
		{
			node = GoodGrid.Create(item, 0);
		}

		node.transform.parent = parent;
		node.transform.localScale = Vector3.one;
		node.gameObject.name = itemID.ToString();
		node.transform.Find("Icon").GetComponent<UISprite>().depth = 22;
		node.transform.Find("QualityBG").GetComponent<UISprite>().depth = 21;
		node.transform.Find("Bind").gameObject.SetActive(true);
		node.transform.Find("Num").GetComponent<UILabel>().depth = 21;
		Transform bg = node.transform.Find("BG");
		bg.GetComponent<UISprite>().depth = 21;
	}

	private void OnClose(GameObject go)
	{
		UIManager.Instance.CloseScene(this);
	}
}
