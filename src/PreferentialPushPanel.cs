//
//Desc:后台推送商品界面
using System;
using System.Collections.Generic;
using UnityEngine;

using Newbie;
using Utility;
using Locale;
using Network;
using Network.Messages;
using static Common.Global;
using Shop;
using PelnoTra;
using GameSystem.Operation;
using Common;
using SimpleJSON;

public class PreferentialPushPanel : UIScene
{
	/// <summary>
	/// Id of the single push entry that both receive paths build. Its daily suppression is keyed by
	/// this string.
	/// </summary>
	private const string KOnlyOneceID	= "only_one";
    /// <summary>
    /// PlayerPrefs key holding the suppressed push ids with their timestamps, as "id_time;" pairs.
    /// </summary>
    private const string KeyOfPushSetting = "key_of_push_setting";
    public enum TPushType
    {
        Cash = 0,
        Mall = 1,
    }
    public class TPropsInfo
    {
        public int m_bat_id;
        public int m_itemid;
        public int m_itemNum;
        public int m_limit;
        public bool m_isBind;
    }
    /// <summary>
    /// One queued push: Cash entries use m_data plus m_props keyed by TPayData.item, and Mall
    /// entries use m_malls with m_props set to null.
    /// </summary>
    protected class PushData
    {
        public string m_id;
        public TPushType m_type;
        public List<TPayData> m_data;
        public Dictionary<string, TPropsInfo> m_props = new Dictionary<string, TPropsInfo>();
        public List<MallInfo> m_malls;
    }
    /// <summary>
    /// Latest props-type limit acknowledgement. OnRecvPushPayList builds nothing while it is null,
    /// and OnRecvPushMallData leaves its queue empty while it is null.
    /// </summary>
    static Network.Messages.GS2U_RequestForeverLimitIDAck s_limitIds = null;
    /// <summary>
    /// Push id mapped to the time it was suppressed. It is lazily loaded from PlayerPrefs by
    /// CanPush or DisablePush.
    /// </summary>
    static Dictionary<string, DateTime> s_disableDay = null;
    /// <summary>
    /// Pushes waiting to be shown. CheckPush pops them from the front, one per panel opening.
    /// </summary>
    static List<PushData> s_pushDatas = new List<PushData>();
    private PushData m_data;
    private UILabel m_time;
    /// <summary>
    /// Set by the Choose toggle. When it is set, closing the panel suppresses this push id for the
    /// rest of the day.
    /// </summary>
    private bool m_disableNextPush;
    public static void QueryPushPayData()
    {
        PelnoTra.Scene scene = WorldState.activeScene;
        PelnoTra.LocalPlayer player = (scene == null) ? null : scene.GetLocalPlayer();
        // With no active scene or player the level counts as 0, so nothing is requested unless the
        // configured minimum is 0 or less.
        int level = (player == null) ? 0 : player.GetProp_Level();
        int minlevel = Database.Cfgglobalsetup.GetInt("push_buylevel");
        if(level < minlevel)
        {
            return;
        }
        // Requests are made only while the recommend setting is on. Clearing s_limitIds first
        // keeps the builders from using an old acknowledgement until the new one arrives.
        bool reccomend = Singleton<GameSettingData>.Instance.TryGetEnumIndexedServerDataFromDict_Bool((uint)TMElementType.Recommend);
        if(reccomend)
        {
            s_limitIds = null;
            Network.Messages.U2GS_RequesForeverLimitID msg = new Network.Messages.U2GS_RequesForeverLimitID();
            msg.m_type = (byte)TRechargeType.props;
            Networker.Instance.SendMessage(msg);
        }
    }
    /// <summary>
    /// A props-type ack is stored and triggers the Push mall query, whose result arrives in
    /// OnRecvPushMallData. Any other ack or a null message clears the stored ack.
    /// </summary>
    public static void OnRecvPushPayData(Network.Messages.GS2U_RequestForeverLimitIDAck msg)
    {
        if(msg != null && msg.m_type == (byte)TRechargeType.props)
        {
            s_limitIds = msg;
            Singleton<ShopManager>.Instance.QueryMallData(TMallType.Push, OnRecvPushMallData);
        }
        else
        {
            s_limitIds = null;
        }
    }
    /// <summary>
    /// Builds the Cash push from recharge items. Nothing happens unless type is props and both
    /// rcData and s_limitIds are present.
    /// </summary>
    static protected void OnRecvPushPayList(TRechargeType type, List<TPayData> rcData)
    {
        if(type != TRechargeType.props)
            return;
        if(rcData != null && s_limitIds != null)
        {
            // The queue is rebuilt from scratch each time, so it is emptied even when the push is
            // suppressed for today.
            s_pushDatas.Clear();
            if(CanPush(KOnlyOneceID) && rcData.Count > 0)
            {
                PushData data = new PushData();
                data.m_id = KOnlyOneceID;
                data.m_data = rcData;
                data.m_props = new Dictionary<string, TPropsInfo>();
                data.m_malls = null;
                data.m_type = TPushType.Cash;
                string boughtIds = "";
                // Counts purchases per id from the limit ack. For example, m_iDList [5, 5, 7]
                // gives {5: 2, 7: 1}.
                Dictionary<int, int> iDList = new Dictionary<int, int>();
                int idlen = (s_limitIds.m_iDList == null) ? 0 : s_limitIds.m_iDList.Count;
                for(int i = 0; i < idlen; ++i)
                {
                    int item_id = s_limitIds.m_iDList[i];
                    if(!iDList.ContainsKey(item_id))
                    {
                        iDList.Add(item_id, 1);
                    }
                    else
                    {
                        iDList[item_id] += 1;
                    }
                    boughtIds += item_id + ",";
                }
                for(int i = 0; i < rcData.Count; ++i)
                {
                    TPropsInfo prop = new TPropsInfo();
                    TPayData pd = rcData[i];
                    //测试json前面有\\,需要替换掉
                    string jsonstr = pd.item_code.Replace("\\", "");
                    UnityEngine.Debug.Log("payData.item_code: " + jsonstr);
                    JSONNode props = JSONNode.Parse(jsonstr);
                    if(props == null)
                        continue;
                    // Only the first element of the parsed JSON is read. An empty or unparsable
                    // code skips the item.
                    JSONNode jprop = (props.Count == 0) ? null : props[0];
                    if(jprop == null)
                        continue;
                    // Missing fields default to item_id 0, item_num 1, limit 0, bind false and
                    // bat_id 0. A negative limit is clamped to 0, meaning unlimited.
                    prop.m_itemid = jprop["item_id"] == null ? 0 : Convert.ToInt32(jprop["item_id"].Value);
                    prop.m_itemNum = jprop["item_num"] == null ? 1 : Convert.ToInt32(jprop["item_num"].Value);
                    prop.m_limit = jprop["item_limit"] == null ? 0 : Convert.ToInt32(jprop["item_limit"].Value);
                    prop.m_limit = prop.m_limit < 0 ? 0 : prop.m_limit;
                    prop.m_isBind = jprop["item_bind"] == null ? false : Convert.ToBoolean(jprop["item_bind"].Value);;
                    prop.m_bat_id = jprop["bat_id"] == null ? 0 : Convert.ToInt32(jprop["bat_id"].Value);
                    //如果礼包ID存在，则用礼包的
                    int item_id = (prop.m_bat_id == 0) ? prop.m_itemid : prop.m_bat_id;
                    // An item is dropped once its purchase count reaches its limit. For example,
                    // with limit 3 and 3 bought it is skipped, and with limit 0 it is never
                    // skipped.
                    if(prop.m_limit > 0 && iDList.ContainsKey(item_id))
                    {
                        if(iDList[item_id] >= prop.m_limit)
                        {
                            continue;
                        }
                    }
                    // If two entries share the same item key, the first one is kept.
                    if(!data.m_props.ContainsKey(pd.item))
                    {
                        data.m_props.Add(pd.item, prop);
                    }
                }

                // With no offer left, any push panel already on screen is closed instead of
                // queueing an empty list.
                if(data.m_props.Count > 0)
                {
                    s_pushDatas.Add(data);
                }
                else
                {
                    Close();
                }
            }
			
			// Runs whenever both inputs were present, so an already queued or empty queue is
			// handled the same way as a new entry.
			CheckPush();
		}
    }
    /// <summary>
    /// Builds the Mall push from the Push mall query. The queue is cleared first on every call,
    /// even when the inputs are missing.
    /// </summary>
    static protected void OnRecvPushMallData(List<MallInfo> list)
    {
        s_pushDatas.Clear();
        if(s_limitIds != null && list != null)
        {
            if(CanPush(KOnlyOneceID))
            {
                PushData data = new PushData();
                data.m_id = KOnlyOneceID;
                data.m_data = null;
                data.m_props = null;
                data.m_malls = new List<MallInfo>();
                data.m_type = TPushType.Mall;
                for(int i = 0; i < list.Count; ++i)
                {
                    MallInfo info = list[i];
                    // Only entries whose m_mainmenu equals TMallType.Show are offered.
                    if(info.m_mainmenu != (byte)TMallType.Show)
                    {
                        continue;
                    }
                    data.m_malls.Add(info);
                }
                if(data.m_malls.Count > 0)
                {
                    s_pushDatas.Add(data);
                }
                else
                {
                    Close();
                }
            }
        }
        // Shows the queue's head if there is one. An empty queue opens nothing.
        CheckPush();
    }
    /// <summary>
    /// Reuses the existing scene when found, otherwise loads it. Either way SetData rebuilds the
    /// list for this push.
    /// </summary>
    static protected PreferentialPushPanel Open(PushData data)
    {
        PreferentialPushPanel panel = UIManager.Instance.FindUISceneByType<PreferentialPushPanel>(false);
		if (panel == null)
		{
			panel = UIManager.Instance.OpenScene<PreferentialPushPanel>("UI/Panel/Shop/PreferentialPushPanel", true, true);
		}
		else
		{
            panel.rootGameObject.SetActive(true);
		}
        panel.SetData(data);
		return panel;
    }
    /// <summary>
    /// Does nothing when no push panel exists. Otherwise OnClose also shows the next queued push.
    /// </summary>
    static public void Close()
    {
        PreferentialPushPanel panel = UIManager.Instance.FindUISceneByType<PreferentialPushPanel>(false);
        if(panel != null)
        {
            panel.OnClose();
        }
    }
    static protected void LoadSetting()
    {
        if(s_disableDay == null)
        {
            s_disableDay = new Dictionary<string, DateTime>();
        }
        s_disableDay.Clear();
        DateTime nt = DateTime.Now;
        string setting = PlayerPrefs.GetString(KeyOfPushSetting, "");
        // Each piece must split on '_' into exactly two parts, so the empty piece after the final
        // ';' and any malformed piece are skipped.
        string[] data = setting.Split(';');
        for(int i = 0; i < data.Length; ++i)
        {
            string[] split = data[i].Split('_');
            if(split.Length != 2)
            {
                continue;
            }
            string id = split[0];
            DateTime tc = DateTime.Parse(split[1]);
            // An entry is kept only while the current year, month and day are all not greater than
            // the stored ones, the same test CanPush uses.
            bool newonce = (nt.Year > tc.Year || nt.Month > tc.Month || nt.Day > tc.Day);
            if(id.Length > 0 && !newonce)
            {
                s_disableDay.Add(id, tc);
            }
        }
    }
    /// <summary>
    /// Writes the whole dictionary back, replacing the stored string. It is built from DateTime's
    /// default string form, which LoadSetting parses back.
    /// </summary>
    static protected void SaveSetting()
    {
        if(s_disableDay != null)
        {
            string setting = "";
            foreach(var iter in s_disableDay)
            {
                setting += iter.Key + "_" + iter.Value + ";";
            }
            PlayerPrefs.SetString(KeyOfPushSetting, setting);
        }
    }
    /// <summary>
    /// Any earlier stamp for this id is replaced by now, then everything is saved, so the id stays
    /// suppressed until CanPush's date test passes.
    /// </summary>
    static protected void DisablePush(string id)
    {
        if(s_disableDay == null)
        {
            LoadSetting();
        }
        if(s_disableDay.ContainsKey(id))
        {
            s_disableDay.Remove(id);
        }
        DateTime nt = DateTime.Now;
        s_disableDay.Add(id, nt);
        SaveSetting();
    }
    /// <summary>
    /// An id without a stamp may always push. A stamped id may push again, and loses its in-memory
    /// stamp, once year, month or day of now exceeds the stamp's. For example, a stamp from the
    /// 10th blocks on the 10th and allows on the 11th.
    /// </summary>
    static protected bool CanPush(string id)
    {
        if(s_disableDay == null)
        {
            LoadSetting();
        }
        DateTime nt = DateTime.Now;
        DateTime time;
        if(s_disableDay.TryGetValue(id, out time))
        {
            bool ret = (nt.Year > time.Year || nt.Month > time.Month || nt.Day > time.Day);
            if(ret)
            {
                s_disableDay.Remove(id);
            }
            return ret;
        }
        return true;
    }
    /// <summary>
    /// Removes the head before opening, so each queued push is shown only once.
    /// </summary>
    static public void CheckPush()
    {
        if(s_pushDatas.Count > 0)
        {
            PushData data = s_pushDatas[0];
            s_pushDatas.RemoveAt(0);
            Open(data);
        }
    }
    /// <summary>
    /// The Choose and Close buttons are wired here. The list itself is built later by SetData.
    /// </summary>
    protected override void OnUIResLoaded()
    {
        Debug.Log("PreferentialPushPanel Awake");
        m_time = rootTransform.FindChild("Anchor/Time").GetComponent<UILabel>();
        Transform tf = null;
        tf = rootTransform.FindChild("Anchor/Choose");
        UIEventListener.Get(tf.gameObject).onClick = OnClickChoose;
        tf = rootTransform.FindChild("Anchor/Close");
        UIEventListener.Get(tf.gameObject).onClick = OnClickClose;
    }
    /// <summary>
    /// The suppression is recorded only when the Choose option was toggled on and a push had been
    /// set.
    /// </summary>
    protected override void OnPreDestroy()
    {
        base.OnPreDestroy();
        if(m_disableNextPush && m_data != null)
        {
            DisablePush(m_data.m_id);
        }
    }
    private void SetData(PushData data)
    {
        m_data = data;
        SetupUI();
    }
    /// <summary>
    /// After this panel closes, the next queued push, if any, is opened at once.
    /// </summary>
    private void OnClose()
    {
        UIManager.Instance.CloseScene(this);
        CheckPush();
    }
    public override void OnUpdate()
    {
        
    }
    /// <summary>
    /// A null m_data leaves the panel unchanged. Otherwise the push type selects which builder
    /// fills the list.
    /// </summary>
    private void SetupUI()
    {
        if(m_data == null)
            return;
        switch(m_data.m_type)
        {
        case TPushType.Cash:
            SetupByPayData();
            break;
        case TPushType.Mall:
            SetupByMallData();
            break;
        }
    }
    private void SetupByMallData()
    {
        UIScrollView SW_part = rootTransform.FindChild("Anchor/List").GetComponent<UIScrollView>();
        Transform grid_tf = rootTransform.FindChild("Anchor/List/Grid");
        UIGrid grid = (grid_tf == null) ? null : grid_tf.GetComponent<UIGrid>();
        GameObject child = rootTransform.FindChild("Anchor/List/Grid/Item").gameObject;
        if(grid_tf != null)
        {
            // All existing rows are hidden first, so rows left over from a longer earlier list
            // stay invisible.
            for(int i = 0; i < grid_tf.childCount; ++i)
            {
                grid_tf.GetChild(i).gameObject.SetActive(false);
            }
            for(int i = 0; i < m_data.m_malls.Count; ++i)
            {
                MallInfo m_mallInfo = m_data.m_malls[i];
                GameObject oj = null;
                // Child 0 is never used for an entry. Entry i uses child i+1 and clones the Item
                // template only when the grid lacks that child. For example, with 3 children
                // entries 0 and 1 reuse children 1 and 2, and entry 2 gets a clone.
                if(i + 1 < grid_tf.childCount)
                {
                    oj = grid_tf.GetChild(i + 1).gameObject;
                }
                else
                {
                    oj = NGUITools.AddChild(grid_tf.gameObject, child);
                }
                oj.SetActive(true);

                // Diamond price wins when both are set. With neither set, the price stays 0 in
                // bind diamonds.
                int original_price = 0;
                WealthType wealthtype = WealthType.BindDiamond;
                if (m_mallInfo.m_gold > 0)
                {
                    wealthtype = WealthType.Diamond;
                    original_price = m_mallInfo.m_gold;
                }
                else if (m_mallInfo.m_bind_gold > 0)
                {
                    wealthtype = WealthType.BindDiamond;
                    original_price = m_mallInfo.m_bind_gold;
                }
                //优惠价格
                int cur_price = original_price * m_mallInfo.m_rebate / 100 * m_mallInfo.m_buyNumDefalut;
                // Never shows less than 1. For example, rebate 0 or a zero base price displays 1.
                cur_price = Math.Max(cur_price, 1);
                Transform tf = null;
                // Price
                tf = oj.transform.FindChild("Price");
                if(tf != null)
                    tf.gameObject.SetActive(false);
                tf = oj.transform.FindChild("Gold");
                if(tf != null)
                    tf.gameObject.SetActive(true);
                UISprite gold_icon = oj.transform.FindChild("Gold/Icon").GetComponent<UISprite>();
                UILabel curr_text = oj.transform.FindChild("Gold/Tex").GetComponent<UILabel>();
                if(curr_text != null)
                {
                    curr_text.text = cur_price.ToString();
                }

                if (gold_icon != null)
                {
                    UIResourPath.SetMoneyIcon(wealthtype, gold_icon);
                    if(gold_icon.atlas != null)
                    {
                        //明确SIZE
                        UISpriteData info = gold_icon.atlas.GetSprite(gold_icon.spriteName);
                        gold_icon.width = info.width;
                        gold_icon.height = info.height;
                    }
                }
                // The first child under Item is reused as the item cell, otherwise a new one is
                // created and reset under it. Mall items are always shown unbound.
                tf = oj.transform.FindChild("Item");
                Database.Cfgitem cfg = Database.Cfgitem.GetFromDict((int)m_mallInfo.m_itemid);
                // Item
                if(cfg != null)
                {
                    if(tf.childCount > 0)
                    {
                        GoodGrid goodGrid = tf.GetChild(0).GetComponent<GoodGrid>();
                        goodGrid.Set(cfg, m_mallInfo.m_buyNumDefalut);
                        goodGrid.SetBind(false);
                    }
                    else
                    {
                        GoodGrid goodGrid = GoodGrid.Create(cfg, m_mallInfo.m_buyNumDefalut);
                        goodGrid.SetBind(false);
                        goodGrid.gameObject.name = "Grid_" + i;
                        Transform itf = goodGrid.transform;
                        itf.parent = tf;
                        itf.localPosition = Vector3.zero;
                        itf.localRotation = Quaternion.identity;
                        itf.localScale = Vector3.one;
                        goodGrid.gameObject.layer = grid.gameObject.layer;
                    }
                }

                // The row's MallInfo rides on the button listener, so OnClickBuy knows which entry
                // was clicked.
                Transform buybtn = oj.transform.FindChild("Buy");
                if(buybtn != null)
                {
                    UIEventListener listener = UIEventListener.Get(buybtn.gameObject);
                    listener.onClick = OnClickBuy;
                    listener.parameter = m_mallInfo;
                }
            }
        }
        if(grid != null)
        {
            grid.repositionNow = true;
        }
        if(SW_part != null)
        {
            SW_part.ResetPosition();
        }
    }
    private void SetupByPayData()
    {
        UIScrollView SW_part = rootTransform.FindChild("Anchor/List").GetComponent<UIScrollView>();
        Transform grid_tf = rootTransform.FindChild("Anchor/List/Grid");
        UIGrid grid = (grid_tf == null) ? null : grid_tf.GetComponent<UIGrid>();
        GameObject child = rootTransform.FindChild("Anchor/List/Grid/Item").gameObject;
        if(grid_tf != null)
        {
            for(int i = 0; i < grid_tf.childCount; ++i)
            {
                grid_tf.GetChild(i).gameObject.SetActive(false);
            }
            // Entries whose item has no parsed props, such as those dropped by their purchase
            // limit, are skipped. Their row stays hidden.
            for(int i = 0; i < m_data.m_data.Count; ++i)
            {
                TPayData pd = m_data.m_data[i];
                TPropsInfo prop = null;
                if(!m_data.m_props.TryGetValue(pd.item, out prop))
                {
                    Debug.Log("item info not find:" + pd.item + "= > " + pd.item_code);
                    continue;
                }
                GameObject oj = null;
                if(i + 1 < grid_tf.childCount)
                {
                    oj = grid_tf.GetChild(i + 1).gameObject;
                }
                else
                {
                    oj = NGUITools.AddChild(grid_tf.gameObject, child);
                }
                oj.SetActive(true);
                // Cash rows show the Price block and hide Gold, the reverse of mall rows. The
                // discount label is cleared.
                string cash = "￥ ";
                // Price
                Transform tf = oj.transform.FindChild("Price");
                if(tf != null)
                    tf.gameObject.SetActive(true);
                tf = oj.transform.FindChild("Gold");
                if(tf != null)
                    tf.gameObject.SetActive(false);
                UILabel ori_text = oj.transform.FindChild("Price/Ori/Tex").GetComponent<UILabel>();
                UILabel curr_text = oj.transform.FindChild("Price/Cur/Tex").GetComponent<UILabel>();
                UILabel off_text = oj.transform.FindChild("Price/Off/Tex").GetComponent<UILabel>();
                if(ori_text != null)
                {
                    ori_text.text = cash + pd.price;
                }
                if(curr_text != null)
                {
                    curr_text.text = cash + pd.discount_price;
                }
                if(off_text != null)
                {
                    off_text.text = "";
                }
                tf = oj.transform.FindChild("Item");
                Database.Cfgitem cfg = Database.Cfgitem.GetFromDict(prop.m_itemid);
                // Item
                if(cfg != null)
                {
                    // The bind flag comes from the parsed item_bind field.
                    if(tf.childCount > 0)
                    {
                        GoodGrid goodGrid = tf.GetChild(0).GetComponent<GoodGrid>();
                        goodGrid.Set(cfg, prop.m_itemNum);
                        goodGrid.SetBind(prop.m_isBind);
                    }
                    else
                    {
                        GoodGrid goodGrid = GoodGrid.Create(cfg, prop.m_itemNum);
                        goodGrid.SetBind(prop.m_isBind);
                        goodGrid.gameObject.name = "Grid_" + i;
                        Transform itf = goodGrid.transform;
                        itf.parent = tf;
                        itf.localPosition = Vector3.zero;
                        itf.localRotation = Quaternion.identity;
                        itf.localScale = Vector3.one;
                        goodGrid.gameObject.layer = grid.gameObject.layer;
                    }
                }

                // The TPayData travels on the button listener for OnClickPay.
                Transform buybtn = oj.transform.FindChild("Buy");
                if(buybtn != null)
                {
                    UIEventListener listener = UIEventListener.Get(buybtn.gameObject);
                    listener.onClick = OnClickPay;
                    listener.parameter = pd;
                }
            }
        }
        if(grid != null)
        {
            grid.repositionNow = true;
        }
        if(SW_part != null)
        {
            SW_part.ResetPosition();
        }
    }
    private void OnClickClose(GameObject go)
    {
        Close();
    }
    private void OnClickBuy(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        MallInfo d = (listener == null) ? null : listener.parameter as MallInfo;
        if(d != null)
        {
            int original_price = 0;
            WealthType wealthtype = WealthType.BindDiamond;
            if (d.m_gold > 0)
            {
                wealthtype = WealthType.Diamond;
                original_price = d.m_gold;
            }
            else if (d.m_bind_gold > 0)
            {
                wealthtype = WealthType.BindDiamond;
                original_price = d.m_bind_gold;
            }
            //优惠价格
            int cur_price = original_price * d.m_rebate / 100;
            cur_price = Math.Max(cur_price, 1);
            PelnoTra.Scene scene = WorldState.activeScene;
            PelnoTra.LocalPlayer player = (scene == null) ? null : scene.GetLocalPlayer();
            int dp = 0;
            // Without a player the balance counts as 0, so the shortage prompt is shown.
            if(player != null)
            {
                dp = player.props.GetBaseProp<int>(wealthtype == WealthType.BindDiamond ? RolebaseAttribute.BindDiamond : RolebaseAttribute.Diamond);
            }
            // The purchase request goes out only when the chosen currency covers the price.
            // OnBuyResponce then re-queries pushes.
            if(dp >= cur_price)
            {
				Singleton<ShopManager>.Instance.BuyRequest(d, d.m_buyNumDefalut, wealthtype, OnBuyResponce);
            }
            else
            {
                ButtonInformation okinfo = new ButtonInformation();
                ButtonInformation noinfo = new ButtonInformation();
                okinfo.buttonName = Singleton<TextManager>.Instance.GetText(TextDef.recharge);
                noinfo.buttonName = Singleton<TextManager>.Instance.GetTextCancel();
                okinfo.buttonDelegate = (GameObject o) =>
                {
                    RechargeData.RequstBuy("", TRechargeType.cash, true);
                };
                // Short on bind diamonds, the player gets a plain prompt with no buttons. Short on
                // diamonds, a dialog offers a cash recharge.
                if(wealthtype == WealthType.BindDiamond)
                {
                    Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Singleton<TextManager>.Instance.GetText(TextDef.D_2), null, null, 0, MsgPriority.Low);
                }
                else
                {
                    Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, Singleton<TextManager>.Instance.GetText(TextDef.push_mall_diamond), okinfo, noinfo, 0, MsgPriority.Low);
                }
            }
        }
    }
    /// <summary>
    /// Restarts the whole push query, so the queue is rebuilt with updated purchase limits.
    /// </summary>
    private void OnBuyResponce(uint dbid, uint num)
    {
        QueryPushPayData();
    }
    private void OnClickPay(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        TPayData d = (listener == null) ? null : listener.parameter as TPayData;
        if(d != null && m_data != null && m_data.m_props != null)
        {
            ButtonInformation okinfo = new ButtonInformation();
            ButtonInformation noinfo = new ButtonInformation();
            okinfo.buttonName = Singleton<TextManager>.Instance.GetText(TextDef.fashion_buy);
            noinfo.buttonName = Singleton<TextManager>.Instance.GetTextCancel();
            // Confirming pays for the item and closes this panel, which also shows the next queued
            // push.
            okinfo.buttonDelegate = (GameObject o) =>
            {
                RechargeData.Pay(d);
                Close();
            };
            string item_desc = "";
            TPropsInfo prop = null;
            m_data.m_props.TryGetValue(d.item, out prop);
            Database.Cfgitem itemCfg = (prop == null) ? null : Database.Cfgitem.GetFromDict(prop.m_itemid);
            if (itemCfg != null)
            {
                // The item line is colored by quality and includes the count, for example
                // "[color]Name x3[-]". It stays empty when the props or config are missing.
                item_desc = string.Format("[{0}]{1}x{2}[-]", Goods.GoodsValue.GetRGBColor(itemCfg.quality), itemCfg.name, prop.m_itemNum);
            }

            string msg = Singleton<TextManager>.Instance.GetText(TextDef.promotion_item);
            // The template receives the red cash price as {0} and the item line as {1}.
            msg = string.Format(msg, "[ff0000]" + RechargeData.GetCashFlag() + d.discount_price + "[-]", item_desc);

            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, msg, okinfo, noinfo, 0, MsgPriority.Low);
        }
    }
    /// <summary>
    /// Each click flips the flag and shows or hides the Select mark to match.
    /// </summary>
    private void OnClickChoose(GameObject go)
    {
        m_disableNextPush = !m_disableNextPush;
        Transform tf = rootTransform.FindChild("Anchor/Choose/Select");
        if(tf)
        {
            tf.gameObject.SetActive(m_disableNextPush);
        }
    }
}
