/*
 * Drives a reward-tier panel in which each CfgRechargeFirst entry becomes a row with its diamond
 * threshold, career-filtered reward goods and a claim button. Awake hooks setting-change signals
 * and starts SetupUI on a shared coroutine runner. SetupUI builds the rows one at a time through
 * SetupReward1, then calls OnPrizeLevelChanged. OnPrizeLevelChanged reads a charge total and a
 * level from server settings, restyles every row through SetButtonGet, and re-sorts the rows with
 * SortItem so that taken rows sink to the bottom. Update refreshes the countdown label about once
 * per second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Locale;
using PelnoTra;
using Network;
using Network.Messages;
using Database;

public class Recharge7Day : MonoBehaviour
{
	#region UI OBJs
	private UILabel m_time = null;
	private UILabel m_recharged = null;
	/// <summary>
	/// Row transforms in build order; SortItem sorts this list and lays the rows out from it.
	/// </summary>
	private List<Transform> listNode = new List<Transform>();
	#endregion


	#region FIELD
	/// <summary>
	/// Seconds accumulated since the countdown label was last refreshed.
	/// </summary>
	private float m_timer = 0;
	#endregion

	void Awake()
	{
		// OnDestroy removes both handlers again, so the signals stop calling into a destroyed
		// component.
		Game.Sig.Setting.slot_RecvSettingInfo += new Game.SigDef.RecvSettingInfo(OnPrizeLevelChanged);
		Game.Sig.Setting.slot_RecvSettingInfoEX += new Game.SigDef.RecvSettingInfoEX(OnPrizeLevelChangedEx);
		
		Transform trans = null;

		trans = transform.FindChild("Time");
		m_time = (null == trans) ? null : (trans.GetComponent<UILabel>());
		
		trans = transform.FindChild("Recharged");
		m_recharged = (null == trans) ? null : (trans.GetComponent<UILabel>());

		trans = transform.FindChild("Recharge");
		if( trans ) UIEventListener.Get(trans.gameObject).onClick = OnClickRecharge;

		// Runs on the shared Common.Root.coro runner rather than on this component, so the
		// coroutine can outlive this object; that is why SetupUI and SetupReward1 check this ==
		// null after yields.
		Common.Root.coro.StartCoroutine( SetupUI() );
	}

	void OnDestroy()
	{
		// A new delegate built from the same instance method equals the one added in Awake, so
		// this removes that subscription.
		Game.Sig.Setting.slot_RecvSettingInfo -= new Game.SigDef.RecvSettingInfo(OnPrizeLevelChanged);
		Game.Sig.Setting.slot_RecvSettingInfoEX -= new Game.SigDef.RecvSettingInfoEX(OnPrizeLevelChangedEx);
	}

	void Update()
	{
		this.m_timer += Time.deltaTime;
		if (this.m_timer >= 1f) {
			
			// Resets to zero instead of subtracting one second, so the leftover fraction is
			// dropped and refreshes drift slightly later.
			this.m_timer = 0f;
			if( m_time ) {
				m_time.text = RechargeActivityPanel.remainSec;
			}
		}
	}

	/// <summary>
	/// Row spacing saved from the UIGrid before it is destroyed; it stays 0 if no grid was found,
	/// which stacks every row at y = 0 in SortItem.
	/// </summary>
	private float cellHeight = 0;
	IEnumerator SetupUI()
	{
		Transform trans = null;

		trans = transform.FindChild("Desc");		
		UILabel descLabel = (null == trans) ? null : (trans.GetComponent<UILabel>());
		if( descLabel ) {
			CfgRechargeFirst cfg3 = CfgRechargeFirst.Get( 3 );
			CfgRechargeAccumulation cfgDay7 = CfgRechargeAccumulation.Get( 4 );
			
			// Difference of the diamond amounts of configs 4 and 3, e.g. 500 and 300 give 200; it
			// is 0 if either entry is missing.
			int nDiamonds = (null != cfgDay7 && null != cfg3) ? (cfgDay7.diamond - cfg3.diamond) : 0;
			
			string text_desc = TextManager.GetText_S( TextDef.recharge_reward__7day_notice );
			text_desc = string.Format(text_desc,nDiamonds);
			descLabel.text = text_desc; 
		}

		// 加载配置列表
		var trans_reward = transform.FindChild("Rewards/List/Grid");
		UIGrid grid = (null == trans_reward) ? null : (trans_reward.GetComponent<UIGrid>());
		// The first existing child is the template that is cloned for rows beyond those already in
		// the hierarchy.
		var cell = (null == trans_reward) ? null : trans_reward.GetChild(0);
		GameObject cellGo = (null == cell) ? null : cell.gameObject;
		if( grid ) {
			var list = CfgRechargeFirst.GetAll();
			for (int i = 0; i < list.Length; ++i)
			{
				var node = null as GameObject;
				if( i < trans_reward.childCount ) {
					node = trans_reward.GetChild(i).gameObject;
				}
				else {
					node = NGUITools.AddChild(trans_reward.gameObject, cellGo);
				}

				this.listNode.Add(node.transform);
				// Waits until the row is finished, which can take seconds while the scene or local
				// player is missing; the null check stops if this panel was destroyed meanwhile.
				yield return Common.Root.coro.StartCoroutine( SetupReward1(node, list[i]) );
				if (this == null) yield break;
				
				UIScrollView scroll = trans_reward.parent.GetComponent<UIScrollView>();
				grid.repositionNow = true;
				if (scroll) scroll.ResetPosition();
			}

			cellHeight = grid.cellHeight;
			// Removing the grid stops it from repositioning the rows, which leaves layout to
			// SortItem and the saved cellHeight.
			GameObject.DestroyImmediate( grid );
		}

		// Runs after all rows exist, so their buttons and order can be updated.
		OnPrizeLevelChanged();
	}
	
	IEnumerator SetupReward1( GameObject go, CfgRechargeFirst config )
	{
		if (go != null && null != config)
		{
			Transform node = go.transform.FindChild("Text");
			
			UILabel descLabel = (null == node) ? null : (node.GetComponent<UILabel>());
			if( descLabel ) {
				string text_desc = TextManager.GetText_S( TextDef.recharge_reward_need );
				text_desc = string.Format(text_desc,"[ffff00]"+config.diamond+"[-]");
				descLabel.text = text_desc; 
			}
			
			node = go.transform.FindChild("Get");
			UIEventListener listener = (null == node) ? null : UIEventListener.Get(node.gameObject);	
			if( listener ) {
				// The config id stored here is sent as the grade by OnClickGet and read back by
				// SetButtonGet and CompareInfo as the row's level and sort key.
				listener.parameter = config.id;
				listener.onClick = OnClickGet;
				// With the default arguments isInit is true, so both the button and the Geted
				// marker stay hidden until OnPrizeLevelChanged sets their real state.
				SetButtonGet(node);
			}

			Scene scene = WorldState.activeScene;
			// Polls every second for a scene and then every two seconds for the local player,
			// because the player's career filters the rewards.
			while (null == scene)
			{
				yield return new WaitForSeconds(1f);
				if (this == null) yield break;
				scene = WorldState.activeScene;
			}
			
			LocalPlayer p = scene.GetLocalPlayer();
			while (null == p)
			{
				yield return new WaitForSeconds(2f);
				if (this == null) yield break;
				p = scene.GetLocalPlayer();
			}
			
			int nCareer = (int)p.GetProp_Career();
			
			node = go.transform.FindChild("List/Grid");
			Database.CfgRechargeFirst.Reward[] list = config.reward;
			int index = 0;
			if (node && null != list)
			{
				// Only rewards whose carrer is 0 or matches the player's career are shown; index
				// counts the shown rewards so that existing goods slots are reused in order.
				for (int i = 0; i < list.Length; ++i)
					if (0 == list[i].carrer || nCareer == list[i].carrer)
				{
					// Ids below 30000 are looked up in the item table, all others in the equipment
					// table.
					bool isItem = list[i].id < 30000;
					Database.Cfgitem item = null;
					Database.Cfgequipment equip = null;
					
					if( isItem ) item = Database.Cfgitem.GetFromDict(list[i].id);
					else equip = Database.Cfgequipment.GetFromDict(list[i].id);
					
					GoodGrid good = null;
					// Reuses the GoodGrid slot at this position if there is one; otherwise it
					// creates one and parents it with a reset transform and the grid's layer.
					if( node.childCount > index ) {
						good = node.GetChild(index).GetComponent<GoodGrid>();
						if( isItem ) good.Set(item, list[i].param);
						else good.Set(equip, list[i].param);
						good.gameObject.name = list[i].id.ToString();
						
					}
					else {
						if( isItem ) good = GoodGrid.Create(item, list[i].param);
						else good = GoodGrid.Create(equip, list[i].param);
						
						good.gameObject.name = list[i].id.ToString();
						
						Transform t = good.transform;
						t.parent = node.transform;
						t.localPosition = Vector3.zero;
						t.localRotation = Quaternion.identity;
						t.localScale = Vector3.one;
						
						good.gameObject.layer = node.gameObject.layer;
					}
					good.SetEffect( list[i].effect ? "UI/Skin/ItemEffect" : "" );

					UIGrid grid = node.GetComponent<UIGrid>();
					if (grid) grid.repositionNow = true;

					++index;
				}
				
				yield return new WaitForEndOfFrame();
			}
		}
	}
	
	void OnClickGet( GameObject go )
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		if (null != listener)
		{
			// 请求领取奖励
			Network.Messages.U2GS_RechargeGettingEvent msg = new U2GS_RechargeGettingEvent();
			msg.m_type = 1;
			// parameter holds the boxed config id, so it is unboxed as int before the uint
			// conversion.
			msg.m_grade = (uint) ( (int)listener.parameter );
			Network.Networker.Instance.SendMessage(msg);
		}
	}
	void OnClickUnGeteable(GameObject go)
	{
		ButtonInformation butCancel = new ButtonInformation ();
		butCancel.buttonName = TextManager.Instance.GetTextCancel();

		ButtonInformation butConfirm = new ButtonInformation ();
		butConfirm.buttonName = TextManager.Instance.GetTextConfirm();
		// Only the confirm button has a delegate, and it opens a cash recharge purchase.
		butConfirm.buttonDelegate = (GameObject o) => {
			RechargeData.RequstBuy(string.Empty, TRechargeType.cash, true);
		};
		string content = TextManager.GetText_S (TextDef.recharge_reward_not_enougth_recharge_confirm);
		SinglePanelMgr.Instance.MessagePanel (MsgType.SystemMsg, content, butConfirm, butCancel);
	}

	private void OnPrizeLevelChangedEx( GameSettingData.GameSettingType type )
	{
		// Only these two setting types refresh the rows and call
		// RechargeActivityPanel.RefreshGetAll.
		if( type == (GameSettingData.GameSettingType.PlayerVarReadOnly_GetAccChargePrizeLevel)
		   || type == (GameSettingData.GameSettingType.PlayerVarReadOnly_AccCharge) )
		{
			OnPrizeLevelChanged();
			RechargeActivityPanel.RefreshGetAll();
		}
	}
	
	void OnPrizeLevelChanged()
	{
		uint total = 0;
		uint level = 0;
		Singleton<GameSettingData>.Instance.TryGetServerDataFromDict((ushort)25008, out total);
		Singleton<GameSettingData>.Instance.TryGetServerDataFromDict((ushort)25009, out level);
		// Only the upper 16 bits are used as the level, e.g. 0x00030005 gives 3.
		int NLevel = (int)((level >> 16)&65535);

		// 当前充值状态
		if( m_recharged ) {
			m_recharged.text = string.Format("[00ff00]{0}[-]",total.ToString());
		}
		
		var grid = transform.FindChild("Rewards/List/Grid");
		if ( grid ) {
			for (int i = 0; i < grid.childCount; ++i)
			{
				Transform child = grid.GetChild(i);
				Transform child1 = child.FindChild("Get");
				// With isInit false, SetButtonGet shows either the button or the Geted marker;
				// effects on a row's goods are turned off once the row counts as taken.
				bool isGeted = SetButtonGet(child1, NLevel, total, false);
				if( isGeted ) {
					foreach( GoodGrid gg in child.GetComponentsInChildren<GoodGrid>()) {
						gg.DisableEffect();
					}
				}
			}
		}

		// Sorts after the loop so that the order reflects the Geted markers just updated.
		SortItem();

		// 更新充值活动最外层的主页签标亮
		{
			RechargeActivityPanel panel = Common.UIManager.Instance.FindUISceneByType<RechargeActivityPanel>();
			panel.UpdateLight( RechargeActivityPanel.TPageType.FirstCharge );
		}
	}

	void SortItem()
	{
		listNode.Sort (CompareInfo);
		int i;
		for(i=0;i<listNode.Count;i++){
			// Places the rows by hand from top to bottom; with cellHeight 100 the third row goes
			// to y = -200.
			listNode[i].localPosition = new Vector3(0,-cellHeight*i,0);
		}
		Transform gridNode = this.transform.FindChild ("Rewards/List");
		UIPanel panel = gridNode.GetComponent<UIPanel>();
		if (panel) {
			panel.SetDirty();
		}
	}

	/// <summary>
	/// The sort key is the row's config id, and 9999999 is added when the row's Geted marker is
	/// active; an untaken id 5 (key 5) therefore sorts before a taken id 1 (key 10000000).
	/// </summary>
	int CompareInfo(Transform a,Transform b){
		Transform node = a.FindChild ("Get");
		UIEventListener listener = node.GetComponent<UIEventListener>();
		int x1 = (listener == null) ? 0 : (int)listener.parameter; 
		Transform node1 = a.FindChild ("Geted");
		if(node1 != null && node1.gameObject.activeInHierarchy){
			//已领取排最后
			x1 = 9999999 + x1;
		}
		
		node = b.FindChild ("Get");
		listener = node.GetComponent<UIEventListener>();
		int y1= (listener == null) ? 0 : (int)listener.parameter; 
		
		Transform node2 = b.FindChild ("Geted");
		if(node2 != null && node2.gameObject.activeInHierarchy){
			//已领取排最后
			y1 = 9999999 + y1;
		}
		
		if(x1 == y1) return 0;
		else if(x1 > y1) return 1;
		else return -1;
	}

	/// <summary>
	/// Returns whether level has reached the row's config id; in init mode it only hides both the
	/// button and the Geted marker.
	/// </summary>
	bool SetButtonGet(Transform trans, int level = 0, uint total = 0, bool isInit = true)
	{
		bool isGeted = false;
		if( trans ) {
			UIEventListener listener = trans.GetComponent<UIEventListener>();
			int nLevel = (null == listener) ? 0 : (int)listener.parameter;
			isGeted = level >= nLevel;
			
			trans.gameObject.SetActive( !isGeted && !isInit);
			
			Transform geted = trans.parent.FindChild("Geted");
			if( geted ) {
				geted.gameObject.SetActive( isGeted && !isInit);
			}

			if( !isGeted && !isInit ) {
				CfgRechargeFirst data = CfgRechargeFirst.Get(nLevel);
				// The row is claimable only when its config exists and total covers its diamond
				// threshold. E.g. with threshold 300, total 350 gives a white button wired to
				// OnClickGet, and total 250 gives a gray one wired to OnClickUnGeteable.
				bool bOk = ( null != data && nLevel > level && ( data.diamond <= total ) );
				if( bOk ) listener.onClick =  OnClickGet;
				else listener.onClick = OnClickUnGeteable;

				UISprite sprite = trans.GetComponent<UISprite>();
				if( sprite ) sprite.color = bOk ? Color.white : Color.gray;

				UILabel label = trans.FindChild("Text").GetComponent<UILabel>();
				if( label ) label.text = TextManager.GetText_S( bOk ? TextDef.recharge_reward__reward : TextDef.recharge_reward_not_enougth_recharge);
			}
		}

		return isGeted;
	}
	void OnClickRecharge(GameObject go)
	{
		// Opens the cash recharge purchase directly, without the confirmation that
		// OnClickUnGeteable shows.
		RechargeData.RequstBuy(string.Empty, TRechargeType.cash, true);
	}
}
