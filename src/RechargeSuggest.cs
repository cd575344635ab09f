/*
 * Fills a recharge suggestion widget with two reward text labels, a per-career list of
 * first-recharge reward icons, and a GetAll button that claims every reward tier the player can
 * take. Awake wires the buttons, sets the button state and starts SetupUI. SetupUI writes the
 * texts at once, then waits for a scene and a local player before filling both reward grids.
 * CanGetSomeReward reads the cash total and a packed claimed-levels value from server data, and
 * stores the highest claimable tiers in m_accLevel and m_7dayLevel. OnClickGetAll sends claim
 * messages for those stored tiers, so a claim uses the levels from the last RefreshButtonGetAll
 * call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PelnoTra;
using Database;
using Goods;
using Network.Messages;

public class RechargeSuggest : MonoBehaviour
{
    /// <summary>
    /// Number of leading CfgRechargeFirstAD entries shown in the Reward1 grid; SetupUI starts the
    /// Reward2 grid at this index, so the two grids split one table.
    /// </summary>
    const int KReward1MaxNum = 3;

    UILabel m_time = null;
    /// <summary>
    /// Seconds accumulated since Update last refreshed the time label.
    /// </summary>
    float m_timer = 0;

    /// <summary>
    /// Highest claimable accumulated-recharge tier id found by CanGetSomeReward, 0 when none; sent
    /// as the SUM grade by OnClickGetAll.
    /// </summary>
    int m_accLevel = 0;
    /// <summary>
    /// Highest claimable first-recharge tier id found by CanGetSomeReward, 0 when none; sent as the
    /// ACTIVITY grade by OnClickGetAll.
    /// </summary>
    int m_7dayLevel = 0;

	void Awake()
	{
		Transform t = transform.FindChild("Recharge");
		if (t) { UIEventListener.Get(t.gameObject).onClick = OnClickRecharge; }

		t = transform.FindChild("GetAll");
		if (t)
		{
			UIEventListener.Get(t.gameObject).onClick = OnClickGetAll;
			// Sets the button look from current server data, which also fills m_accLevel and
			// m_7dayLevel before the first click.
			RefreshButtonGetAll();
		}

		t = transform.FindChild("Time");
		m_time = t == null ? null : t.GetComponent<UILabel>();

        // The coroutine is started on RechargeActivityPanel.panel, so Unity ties its lifetime to
        // that panel's object rather than to this component.
        RechargeActivityPanel.panel.StartCoroutine(SetupUI());
	}

    void Update()
    {
        m_timer += Time.deltaTime;
        // Refreshes the countdown text about once per second; resetting to 0 drops any time past
        // the full second.
        if (m_timer >= 1)
        {
            m_timer = 0;
            if (m_time)
            {
                m_time.text = RechargeActivityPanel.remainSec;
            }
        }
    }

    /// <summary>
    /// Labels are filled at once; the grids wait because they need the local player's career. Each
    /// grid entry is followed by a grid reposition, a scroll reset and a frame wait, so the layout
    /// settles as entries appear.
    /// </summary>
    IEnumerator SetupUI()
    {
        Database.CfgRechargeFirst cfg = Database.CfgRechargeFirst.Get(3);
        string sNotice = Locale.TextManager.GetText_S(Locale.TextDef.recharge_activity_suggest_notice);

		Transform t = transform.FindChild("Reward1/Text");
		UILabel label = t == null ? null : t.GetComponent<UILabel>();
		if (label)
		{
			string s = Locale.TextManager.GetText_S(Locale.TextDef.recharge_activity_suggest_need);
			// The diamond amount of first-recharge tier 3 is wrapped in an NGUI colour tag; a
			// missing config shows 0.
			s = string.Format(s, "[ffff00]" + (cfg == null ? 0 : cfg.diamond) + "[-]");
			label.text = s;
		}
		t = transform.FindChild("Reward2/Text");
		label = t == null ? null : t.GetComponent<UILabel>();
		if (label)
		{
			CfgRechargeAccumulation nextCfg = CfgRechargeAccumulation.Get(4);
			// Difference between accumulation tier 4 and first-recharge tier 3, e.g. 1000 and 300
			// give 700; 0 if either config is missing.
			int need = nextCfg == null || cfg == null ? 0 : nextCfg.diamond - cfg.diamond;
			string s = Locale.TextManager.GetText_S(Locale.TextDef.recharge_activity_suggest_add_need);
			s = string.Format(s, "[ffff00]" + need + "[-]");
			label.text = s;
		}
		t = transform.FindChild("Reward2/Text1");
		label = t == null ? null : t.GetComponent<UILabel>();
		if (label)
		{
			label.text = sNotice;
		}

		m_timer = 0;
        var scene = WorldState.activeScene;
        // Polls once a second until a scene exists, then every two seconds until it has a local
        // player; the coroutine keeps waiting as long as either is missing.
        while (scene == null)
        {
            yield return new WaitForSeconds(1.0f);
            scene = WorldState.activeScene;
        }

        var player = scene.GetLocalPlayer();

        while (player == null)
        {
            yield return new WaitForSeconds(2.0f);
            player = scene.GetLocalPlayer();
        }

        var career = (int)player.GetProp_Career();

        t = transform.FindChild("Reward1/List/Grid");
        var reward1Grid = t == null ? null : t.GetComponent<UIGrid>();
        // Child 0 of the grid is the template cloned when the grid has fewer children than
        // entries.
        var reward1Template = t == null ? null : t.GetChild(0);
        var reward1Item = reward1Template == null ? null : reward1Template.gameObject;
        if (reward1Grid)
        {
            var dbReward1 = Database.CfgRechargeFirstAD.GetAll();
            // Stops at KReward1MaxNum or the table length, whichever comes first.
            for (int i = 0; i != KReward1MaxNum && i != dbReward1.Length; ++i)
            {
                GameObject go = null;
                if (i < t.childCount)
                {
                    go = t.GetChild(i).gameObject;
                }
                else
                {
                    go = NGUITools.AddChild(t.gameObject, reward1Item);
                }

                var data = dbReward1[i];
                var rewards = data.reward;

                CfgRechargeFirstAD.Reward reward = null;
                // Picks the first reward whose carrer equals the player's career or is 0, which is
                // accepted for every career.
                for (int k = 0; rewards != null && k < rewards.Length; ++k)
                {
                    if (rewards[k].carrer == career || rewards[k].carrer == 0)
                    {
                        reward = rewards[k];
                        break;
                    }
                }

                SetupReward1(go, reward);
                // Entries with no reward for this career keep their row but are hidden.
                go.SetActive(reward != null);

                var grid = t.GetComponent<UIGrid>();
                var scroll = t.parent.GetComponent<UIScrollView>();

                if (grid)
                {
                    grid.repositionNow = true;
                }

                if (scroll)
                {
                    scroll.ResetPosition();
                }

                // wait a frame
                yield return new WaitForEndOfFrame();
            }
        }

        int count = 0;
        t = transform.FindChild("Reward2/List/Grid");
        if (t)
        {
            var dbReward2 = Database.CfgRechargeFirstAD.GetAll();
            // Entries past the first KReward1MaxNum go to Reward2; count tracks how many icons
            // were placed, so existing children are reused in order and entries without a reward
            // leave no gap.
            for (int i = KReward1MaxNum; i < dbReward2.Length; ++i)
            {
                var data = dbReward2[i];
                var rewards = data.reward;

                CfgRechargeFirstAD.Reward reward = null;
                for (int k = 0; rewards != null && k < rewards.Length; ++k)
                {
                    if (rewards[k].carrer == career || rewards[k].carrer == 0)
                    {
                        reward = rewards[k];
                        break;
                    }
                }

                // skip no reward entry
                if (reward == null || (reward.carrer != 0 && reward.carrer != career))
                    continue;

                Database.Cfgitem item = null;
                Database.Cfgequipment equipment = null;
                // Ids below 30000 are looked up as items, others as equipment; SetupReward1 uses
                // the same split.
                bool isItem = reward.id < 30000;
                if (isItem)
                {
                    item = Database.Cfgitem.GetFromDict(reward.id);
                }
                else
                {
                    equipment = Database.Cfgequipment.GetFromDict(reward.id);
                }

                // reuse an existing good icon or create a new one
                GoodGrid goodGrid = null;
                // Reuses the child at index count when one exists; otherwise creates a GoodGrid
                // under the grid with a reset local transform and the grid's layer.
                if (t.childCount > count)
                {
                    goodGrid = t.GetChild(count).GetComponent<GoodGrid>();
                    if (isItem)
                    {
                        goodGrid.Set(item, reward.param);
                    }
                    else
                    {
                        goodGrid.Set(equipment, reward.param);
                    }
                    goodGrid.name = reward.id.ToString();
                }
                else
                {
                    if (isItem) { goodGrid = GoodGrid.Create(item, reward.param); }
                    else { goodGrid = GoodGrid.Create(equipment, reward.param); }
                    goodGrid.name = reward.id.ToString();
                    Transform tr = goodGrid.transform;
                    tr.parent = t.transform;
                    tr.localPosition = Vector3.zero;
                    tr.localRotation = Quaternion.identity;
                    tr.localScale = Vector3.one;
                    goodGrid.gameObject.layer = t.gameObject.layer;
                }

                // wait a frame
                yield return new WaitForEndOfFrame();

                var grid = t.GetComponent<UIGrid>();
                var scroll = t.parent.GetComponent<UIScrollView>();

                if (grid)
                {
                    grid.repositionNow = true;
                }

                if (scroll)
                {
                    scroll.ResetPosition();
                }

                ++count;
            }
        }
    }

    /// <summary>
    /// Fills one Reward1 row: the Desc label gets the item or equipment name and a colour, and the
    /// Icon child gets a GoodGrid, reused if one is already there. Does nothing when go or reward
    /// is null.
    /// </summary>
    void SetupReward1(GameObject go, CfgRechargeFirstAD.Reward reward)
    {
        if (go != null && reward != null)
        {
            Database.Cfgitem item = null;
            Database.Cfgequipment equipment = null;
            bool isItem = reward.id < 30000;
            if (isItem)
            {
                item = Database.Cfgitem.GetFromDict(reward.id);
            }
            else
            {
                equipment = Database.Cfgequipment.GetFromDict(reward.id);
            }

            var t = go.transform.FindChild("Desc");
            var desc = t == null ? null : t.GetComponent<UILabel>();
            if (desc)
            {
                desc.text = isItem ? item == null ? "" : item.name : equipment == null ? "" : equipment.Name;
                // Items use their quality for the colour; equipment passes reward.param to
                // GetColor instead. A missing item gives an empty name and quality 0.
                desc.color = GoodsValue.GetColor(isItem ? item == null ? 0 : item.quality : reward.param);
            }

            t = go.transform.FindChild("Icon");
            if (t)
            {
                GoodGrid goodGrid = null;

                if (t.childCount > 0)
                {
                    goodGrid = t.GetChild(0).GetComponent<GoodGrid>();
                    if (isItem)
                    {
                        goodGrid.Set(item, reward.param);
                    }
                    else
                    {
                        goodGrid.Set(equipment, reward.param);
                    }
                    goodGrid.name = reward.id.ToString();
                }
                else
                {
                    if (isItem) { goodGrid = GoodGrid.Create(item, reward.param); }
                    else { goodGrid = GoodGrid.Create(equipment, reward.param); }
                    goodGrid.name = reward.id.ToString();
                    Transform tr = goodGrid.transform;
                    tr.parent = t.transform;
                    tr.localPosition = Vector3.zero;
                    tr.localRotation = Quaternion.identity;
                    tr.localScale = Vector3.one;
                    goodGrid.gameObject.layer = t.gameObject.layer;
                }

                // An empty path is passed when the reward has no effect flag.
                goodGrid.SetEffect(reward.effect ? "UI/Skin/ItemEffect" : "");
            }
        }
    }

    public void RefreshButtonGetAll()
    {
        var getable = CanGetSomeReward();
        SetButtonGet(getable);
    }

	/// <summary>
	/// Disabling turns off the button colour component and its BoxCollider, so it takes no clicks,
	/// and greys the sprite and the Text label.
	/// </summary>
	void SetButtonGet(bool enable)
	{
		Transform t = transform.FindChild("GetAll");
		if (t)
		{
			var btn = t.GetComponent<UIButtonColor>();
			if (btn)
			{
				btn.enabled = enable;
			}

			var coll = t.GetComponent<BoxCollider>();
			if (coll)
			{
				coll.enabled = enable;
			}

			var spt = t.GetComponent<UISprite>();
			if (spt)
			{
				spt.color = enable ? Color.white : Color.gray;
			}

			var textLabel = t.FindChild("Text").GetComponent<UILabel>();
			if (textLabel)
			{
				textLabel.color = enable ? Color.white : Color.gray;
			}
		}
	}

    /// <summary>
    /// recharge_reseAD packs claimed levels: the low 16 bits for accumulation, the high 16 bits for
    /// first recharge, so 0x00020003 gives accLevel 3 and firstLevel 2. A tier is claimable when
    /// its id is above the claimed level and its diamond cost is at most totalCash. The highest
    /// such id per table is stored, and the result is true if any tier is claimable.
    /// </summary>
    bool CanGetSomeReward()
    {
        bool result = false;

        uint totalCash;
        uint redData;
        // Cleared first so a call with nothing claimable leaves both at 0, and OnClickGetAll then
        // sends no claim for them.
        m_7dayLevel = 0;
        m_accLevel = 0;
        Singleton<GameSettingData>.Instance.TryGetServerDataFromDict((ushort)ServerData.cash_total, out totalCash);
        Singleton<GameSettingData>.Instance.TryGetServerDataFromDict((ushort)ServerData.recharge_reseAD, out redData);

        int accLevel = (int)redData & 0xffff;
        foreach (var cfg in CfgRechargeAccumulation.GetAll())
        {
            bool used = cfg.id > accLevel && !(cfg.diamond > totalCash);
            result |= used;
            if (used && m_accLevel < cfg.id) { m_accLevel = cfg.id; }
        }
        int firstLevel = ((int)redData >> 16) & 0xffff;
        foreach (var cfg in CfgRechargeFirst.GetAll())
        {
            bool used = cfg.id > firstLevel && !(cfg.diamond > totalCash);
            result |= used;
            if (used && m_7dayLevel < cfg.id) { m_7dayLevel = cfg.id; }
        }
        return result;
    }

	void OnClickRecharge(GameObject go)
	{
        RechargeData.RequstBuy("", TRechargeType.cash, true);
	}

	void OnClickGetAll(GameObject go)
	{
		// The button stays disabled until RefreshButtonGetAll is called again.
		SetButtonGet(false);
		if (m_7dayLevel > 0)
	        {
	            U2GS_RechargeGettingEvent msg = new U2GS_RechargeGettingEvent();
			msg.m_type = (uint)RechargeType.ACTIVITY;
			msg.m_grade = (uint)m_7dayLevel;
			Network.Networker.Instance.SendMessage(msg);
	        }
		if (m_accLevel > 0)
	        {
	            U2GS_RechargeGettingEvent msg2 = new U2GS_RechargeGettingEvent();
			msg2.m_type = (uint)RechargeType.SUM;
			msg2.m_grade = (uint)m_accLevel;
			Network.Networker.Instance.SendMessage(msg2);
	        }
        // Re-reads the claimed accumulation level so the loop below covers only tiers above it.
        uint redData;
        Singleton<GameSettingData>.Instance.TryGetServerDataFromDict((ushort)ServerData.recharge_reseAD, out redData);
        int accLevel = (int)redData & 0xffff;

        // Sends one VIP reward request per newly claimable accumulation tier; e.g. claimed level 1
        // and m_accLevel 3 send levels 2 and 3, and m_accLevel 0 sends none.
        for (int i = accLevel + 1; i <= m_accLevel; ++i)
        {
            U2GS_GetVipReward msg3 = new U2GS_GetVipReward();
            msg3.m_vipLevel = (Int16)i;
            Network.Networker.Instance.SendMessage(msg3);
        }
	}
}
