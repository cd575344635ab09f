/*
 * Builds one daily-activity panel for the activity type stored in m_type. After resources load,
 * InitContent reads the activity's CfgDailyInterface row and fills the level, time,
 * remaining-count, description, button, team shortcut, picture and up to six reward icons. The add
 * button opens a purchase prompt priced from the buy-cost tiers that InitBuyCopyEnterTimesData
 * loads from the map settings. King-city and king-war types also get quota and queue text from
 * DailyManager. Expired or invalid activities are greyed out by UpdateUI, and the experience-map
 * type refreshes its countdown every frame.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using Common;

using Locale;
using Network;
using Database;
using Network.Messages;
using Goods;
using System;
using PelnoTra;
using UI;
using UICommon;
using ProtoBuf;
using Res;
using GCGame.Table;
using GCGame;
using Object = UnityEngine.Object;

namespace Daily
{
    //动态状态面板
    public class ChallengePanelTemplate : UIScene
    {
        //挑战信息
        UITexture m_texture;
        UILabel m_content;
        UILabel m_queueNumber;
        UILabel m_isIMApply;
        UILabel m_openTime;
        UILabel m_openNum;
        GameObject m_addBtn;
        UILabel m_openLevel;
        private string m_currentPic = string.Empty;
        private string m_isIMApplyStr;
        private string m_queueNumberStr;
        private string m_limitLevel = string.Empty;
        private string m_limitTime = string.Empty;
        private string m_limitCount = string.Empty;
        GameObject m_QueueNumberObj;
        GameObject m_OpenNumObj;
        protected UILabel m_buttonName;
        protected Transform m_expMapTimeCountDown;
        GameObject m_button;
        Object m_node;                     //物品结点模板
        Transform m_list;                  //物品队列
        /// <summary>
        /// Six reward slots, one for each item_1 to item_6 column of the daily config row; null
        /// slots get no icon.
        /// </summary>
        Goods.ItemInfo[] m_itemAry = new Goods.ItemInfo[6];
        /// <summary>
        /// Materials loaded for the panel picture, unloaded in OnPreDestroy.
        /// </summary>
        private List<Material> m_dynaUsedMaterials = new List<Material>();

        /// <summary>
        /// Maps a purchase tier (the count of the purchase) to its cost, filled by
        /// InitBuyCopyEnterTimesData and read by GetBuyTimesCostByTimes.
        /// </summary>
        public Dictionary<int, int> curMapBuyTimesCostMap = new Dictionary<int, int>();

        /// <summary>
        /// Holds a DailyType value as a byte; it must be set through InitParam before resources
        /// load, because OnUIResLoaded branches on it.
        /// </summary>
        public byte m_type;                //挑战类型
        Transform m_team;                  //组队按钮

        protected override void OnUIResLoaded()
        {
            //按钮事件处理
            UIEventListener.Get(rootTransform.Find("ButtonChallenge").gameObject).onClick = OnClickButton;
            m_texture = rootTransform.Find("Bg/texture").GetComponent<UITexture>();       //图片
            m_content = rootTransform.Find("Content").GetComponent<UILabel>();            //挑战简介
            m_QueueNumberObj = rootTransform.Find("QueueNumber").gameObject;
            m_isIMApply = rootTransform.Find("QueueNumber/Content2").GetComponent<UILabel>();
            m_queueNumber = rootTransform.Find("QueueNumber/Content3").GetComponent<UILabel>();
            m_QueueNumberObj.SetActive(false);
            m_buttonName = rootTransform.Find("ButtonChallenge/Label").GetComponent<UILabel>();
            // Only the experience-map type shows and keeps the countdown transform, and
            // ExpMapTimeCountDown only runs for that type.
            if (m_type == (byte)DailyType.ExpMap) {
                //经验地图倒计时
                m_expMapTimeCountDown = rootTransform.Find("Buttom/expMapCountDown");
                m_expMapTimeCountDown.gameObject.SetActive(true);
            }
            m_button = rootTransform.Find("ButtonChallenge").gameObject;    //挑战
            m_list = rootTransform.Find("Buttom/List");                     //物品列表
            m_team = rootTransform.Find("QuickTeam");                       //组队
            //预加载物品节点
            m_node = ResManager.Instance.SyncLoadUIAsset<Object>("UI/Panel/PlayerInfoPanel/GoodsNode");
            (m_node as GameObject).AddComponent<GoodsNodeInfo>();
            // These format strings must be loaded before SetKingworldNumer, which prefixes the
            // description with them.
            m_limitLevel = TextManager.GetText_S(TextDef.daily_open_level);
            m_limitTime = TextManager.GetText_S(TextDef.daily_open_time);
            m_limitCount = TextManager.GetText_S(TextDef.daily_remain_count);
            InitContent();
            // isAwake gates SetKingworldNumer, so it is set first. The call runs after InitContent
            // because it relies on the label templates InitContent captures.
            if (m_type == (int)DailyType.KingCity || m_type == (int)DailyType.KingWar) {
                this.isAwake = true;
                SetKingworldNumer();
            }
            UpdateUI();
        }

        protected override void OnPreDestroy()
        {
            // Releases every picture material recorded by the async load callback.
            for (int i = 0; i < m_dynaUsedMaterials.Count; i++)
            {
                Material ma = m_dynaUsedMaterials[i];
                TextureLoader.UnloadMaterial(ma);
            }
            m_dynaUsedMaterials.Clear();
            //清除值
            if (m_list != null)
            {
                // Reward icons are destroyed from the last child down, so removals do not shift
                // the indices still to visit.
                for (int i = m_list.childCount - 1; i >= 0; --i)
                {
                    Destroy(m_list.GetChild(i).gameObject);
                }
            }
            // Clears the DailyManager back-reference that ClickAddBtn sets before a purchase, so
            // no reply is routed to a destroyed panel.
            if (DailyManager.Instance != null)
            {
                DailyManager.Instance.currentTmp = null;
            }
        }

        void OnDisable()
        {
            if (DailyManager.Instance != null)
            {
                DailyManager.Instance.currentTmp = null;
            }
        }

        protected void OnEnable()
        {
            // Before resources load, the cached labels are still null, so refreshing is skipped.
            if (!hasLoaded)
            {
                return;
            }

            UpdateUI();
        }

        //点击物品
        void OnSelected(GameObject go)
        {
            if (go != null)
            {
                // The data holder was set to the slot's ItemInfo by the reward loop in
                // InitContent.
                GoodsInfoBase item = (UICustomDataHolder.Get(go).data as GoodsInfoBase);
                if (item != null)
                    BaseTips.Instance.TipsPanelShow((int)item.m_id, go);
            }
        }

        //点击按钮
        void OnClickButton(GameObject go)
        {
            DailyManager.Instance.OnPanelButtonClick((DailyType)m_type);
        }

        void OnClickTeam(GameObject go)
        {
            var uiListener = go.GetComponent<UIEventListener>();
            if (uiListener)
            {
                // The map id is stored as the listener parameter by InitContent.
                int mapID = (int)uiListener.parameter;
                var newTeamManager = NewTeamManager.Instance;
                // Without a team, the team hall opens for this map. The leader opens the team
                // panel targeting the map. Other members open it with map id 0.
                if (newTeamManager.myTeamInfo == null)       //没有队伍则打开队伍大厅
                {
                    NewTeamHallPanel.Open(mapID);
                }
                else if (newTeamManager.myTeamInfo.m_base.m_leaderID == LPersistentData.props.GetBaseProp<ulong>(RolebaseAttribute.RoleID))
                {
                    NewTeamPanel.Open(true, mapID);
                }
                else
                {
                    NewTeamPanel.Open(true, 0);
                }

            }
        }

        //自身初始化
        public void InitParam(DailyType type)
        {
            m_type = (byte)type;
        }

        private void ClickAddBtn(GameObject addButton)
        {
            // The map id was stored as a string on the button by InitContent; int.Parse throws if
            // it is not numeric.
            string mapIdStr = Common.UICustomDataHolder.Get(addButton).data as string;
            int mapID = int.Parse(mapIdStr);
            Cfgmapsetting map = Cfgmapsetting.Get(mapID);
            if (map == null) { return; }
            int maxBuyCount = map.buytime;
            int buyCount = DailyManager.Instance.GetBuyMapEnterTimesCount(mapID, 106);
            // Once the purchased count reaches the map's buytime limit, only a notice is shown.
            // For example, with a buytime of 3 and 3 already bought, it stops here.
            if (buyCount >= maxBuyCount)
            {
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.UI_copy_times_buymax), null, null, 0, MsgPriority.Low, true);
                return;
            }
            // The price is for the next purchase, so with 2 already bought, the cost of tier 3 is
            // looked up.
            int nextTimesCost = GetBuyTimesCostByTimes(buyCount + 1);
            var playerinfo = WorldState.activeScene.GetLocalPlayer();
            int haveCost = playerinfo.props.GetBaseProp<int>(RolebaseAttribute.Diamond);
            int haveBindCost = playerinfo.props.GetBaseProp<int>(RolebaseAttribute.BindDiamond);

            ButtonInformation buy = new ButtonInformation();
            ButtonInformation cancel = new ButtonInformation();
            cancel.buttonName = Singleton<TextManager>.Instance.GetTextCancel();
            string context = "";
            // The purchase is offered if either the bound or the normal diamond balance alone
            // covers the cost; otherwise the button leads to recharge.
            if (nextTimesCost <= haveBindCost || nextTimesCost <= haveCost)
            {
                // For example, a buytime of 5 with 2 bought gives 3 purchases left to show in the
                // prompt.
                int nextTimesEnterCount = (maxBuyCount - buyCount);//获取下次可购买的剩余次数
                buy.buttonName = Singleton<TextManager>.Instance.GetTextConfirm();//确定
                buy.buttonDelegate = (go) =>
                {
                    // Registers this panel with DailyManager before sending, so the purchase reply
                    // can find the panel.
                    DailyManager.Instance.currentTmp = this;
                    U2GS_buy_action_count req = new U2GS_buy_action_count();
                    req.m_copyMapID = (ushort)mapID;
                    Networker.Instance.SendMessage(req);
                };
                context = string.Format(TextManager.GetText_S(TextDef.daily_timesbuy), nextTimesCost, nextTimesEnterCount);
            }
            else
            {
                buy.buttonName = TextManager.GetText_S(TextDef.recharge);
                buy.buttonDelegate = (go) =>
                {
                    RechargeData.RequstBuy("", TRechargeType.cash, true);
                };
                context = TextManager.GetText_S(TextDef.recharge_monthcard_buy_diamond_not_enought);
                context = string.Format(context, nextTimesCost);
            }
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, context, buy, cancel, 40, MsgPriority.Low, true);
        }

        /// <summary>
        /// Picks the last key in enumeration order that is not above times, then returns that key's
        /// cost. For a map of {1:10, 3:20, 5:50} and times 4, key 3 is chosen and 20 is returned.
        /// With keys entered in ascending order, this is the highest tier reached. If no key is at
        /// or below times, it looks up key 0 and returns 0 when that key is absent.
        /// </summary>
        public int GetBuyTimesCostByTimes(int times)
        {
            int findRankingTop = 0;
            foreach (KeyValuePair<int, int> pair in curMapBuyTimesCostMap)
            {
                if (pair.Key <= times)
                {
                    findRankingTop = pair.Key;
                }
            }
            if (curMapBuyTimesCostMap.ContainsKey(findRankingTop))
            {
                return curMapBuyTimesCostMap[findRankingTop];
            }
            return 0;
        }

        private void InitBuyCopyEnterTimesData(Cfgmapsetting map)
        {
            if (map == null) { return; }
            // The map is rebuilt from scratch on each call, so repeated refreshes do not hit
            // duplicate keys.
            curMapBuyTimesCostMap.Clear();
            // Each row is a pair: the purchase tier first, then its cost.
            int[][] buyCosts = map.buycost;
            // A single row whose tier is 0 leaves the map empty, so every purchase is priced at 0.
            if (buyCosts.Length == 1 && buyCosts[0][0] == 0)
            {
                return;
            }
            for (int i = 0; i < buyCosts.Length; ++i)
            {
                // Add throws if two rows share the same tier.
                curMapBuyTimesCostMap.Add(buyCosts[i][0], buyCosts[i][1]);
            }
        }

        /// <summary>
        /// Recomputes only the remaining-count label after an enter or purchase count changes,
        /// using the same formula as InitContent.
        /// </summary>
        public void UpdateCount() {
            int naturalnum = this.m_type;
            DailyType type = (DailyType)this.m_type;
            Database.CfgDailyInterface data = Database.CfgDailyInterface.Get(naturalnum);
            int count = Singleton<DailyManager>.Instance.GetMapEnterCountByType(type);
            int buyCount = Singleton<DailyManager>.Instance.GetBuyMapEnterTimesCount(Singleton<DailyManager>.Instance.GetMapIdByType(type), 106);
            if (data != null) {
                this.m_openNum = this.rootTransform.Find("OpenInfo/OpenNum").GetComponent<UILabel>();
                this.m_OpenNumObj = this.rootTransform.Find("OpenInfo/OpenNum").gameObject;
                this.m_OpenNumObj.SetActive(false);
                // A configured count of 0 means the count label stays hidden.
                if (data.num != 0) {
                    // Remaining equals the base allowance plus purchases minus entries. For
                    // example, 2 + 1 − 2 = 1.
                    int remaining = data.num + buyCount - count;
                    Cfgmapsetting map = Cfgmapsetting.Get(Singleton<DailyManager>.Instance.GetMapIdByType(type));
                    this.InitBuyCopyEnterTimesData(map);
                    this.m_OpenNumObj.SetActive(true);
                    this.m_openNum.text = remaining.ToString();
                }
            }
        }

        //初始化内容
        void InitContent()
        {
            int typeId = this.m_type;
            DailyType type = (DailyType)this.m_type;
            Database.CfgDailyInterface data = Database.CfgDailyInterface.Get(typeId);
            int count = Singleton<DailyManager>.Instance.GetMapEnterCountByType(type);
            int buyCount = Singleton<DailyManager>.Instance.GetBuyMapEnterTimesCount(Singleton<DailyManager>.Instance.GetMapIdByType(type), 106);
            // The builder comes from StringUtils and collects the description text before it is
            // assigned.
            StringBuilder builder = StringUtils.newStringBuilder;
            if (data != null) {
                this.m_openTime = this.rootTransform.Find("OpenInfo/OpenTime").GetComponent<UILabel>();
                this.m_openLevel = this.rootTransform.Find("OpenInfo/OpenLevel").GetComponent<UILabel>();
                this.m_openNum = this.rootTransform.Find("OpenInfo/OpenNum").GetComponent<UILabel>();
                this.m_OpenNumObj = this.rootTransform.Find("OpenInfo/OpenNum").gameObject;
                Transform addTransform = this.rootTransform.Find("OpenInfo/OpenNum/add");
                this.m_addBtn = addTransform.gameObject;
                // The add button carries its map id so ClickAddBtn can read it back from the data
                // holder.
                UICustomDataHolder.Get(this.m_addBtn).data = Singleton<DailyManager>.Instance.GetMapIdByType(type).ToString();
                UIEventListener.Get(this.m_addBtn).onClick = new UIEventListener.VoidDelegate(this.ClickAddBtn);
                this.m_openLevel.text = data.level.ToString();
                this.m_openTime.text = data.time;
                this.m_OpenNumObj.SetActive(false);
                if (data.num != 0) {
                    // For example, an allowance of 3, 0 bought and 1 entered shows 2.
                    int remaining = data.num + buyCount - count;
                    Cfgmapsetting map = Cfgmapsetting.Get(Singleton<DailyManager>.Instance.GetMapIdByType(type));
                    this.InitBuyCopyEnterTimesData(map);
                    this.m_OpenNumObj.SetActive(true);
                    this.m_openNum.text = remaining.ToString();
                    // The add button shows only while purchases remain under the map's buytime
                    // limit; an unknown map hides it.
                    this.m_addBtn.SetActive(map != null && buyCount < map.buytime);
                }
                // For king war with quota data present, data.txt is a format string. It gets the
                // attacker count 1 as {0} and the remaining online quota as {1}.
                if (typeId == (int)DailyType.KingWar && Singleton<DailyManager>.Instance.m_GS2U_AttackerDefenderQuotaNumberAck != null) {
                    int[][] arrayQuota = Cfgglobalsetup.GetIntArray_2d("fightall_attacker");
                    int onlineQuotaNumber = 0;
                    int attackNum = 1;
                    if (arrayQuota != null && arrayQuota[0] != null) {
                        // The remaining quota is the configured first value minus the
                        // server-reported count. For example, 50 − 12 = 38.
                        onlineQuotaNumber = arrayQuota[0][0] - Singleton<DailyManager>.Instance.m_GS2U_AttackerDefenderQuotaNumberAck.m_acctackerQuotaNum;
                    }
                    string activityText = string.Format(data.txt, attackNum, onlineQuotaNumber);
                    builder.Append(activityText);
                    this.m_content.text = builder.ToString();
                }
                else {
                    builder.Append(data.txt);
                    this.m_content.text = builder.ToString();
                }
                // On the first run, the labels still hold their original text, which is kept as
                // format templates for the apply state and queue count.
                if (this.m_isIMApplyStr == null) {
                    this.m_isIMApplyStr = this.m_isIMApply.text;
                    this.m_queueNumberStr = this.m_queueNumber.text;
                }
                if (typeId == (int)DailyType.KingCity && Singleton<DailyManager>.Instance.m_QueueNumber != null) {
                    this.m_isIMApplyStr = this.m_isIMApply.text;
                    this.m_queueNumberStr = this.m_queueNumber.text;
                    this.m_QueueNumberObj.SetActive(true);
                    string applyState = string.Format(Singleton<DailyManager>.Instance.m_QueueNumber.m_isIMApply ? TextManager.GetText_S(TextDef.attack_3) : TextManager.GetText_S(TextDef.attack_4), new object[0]);
                    this.m_isIMApply.text = string.Format(this.m_isIMApplyStr, applyState);
                    // The queue count is shown as current/20, for example 7/20.
                    string queueCount = string.Format("{0}/{1}", Singleton<DailyManager>.Instance.m_QueueNumber.m_queueNumber, 20);
                    this.m_queueNumber.text = string.Format(this.m_queueNumberStr, queueCount);
                }
                else {
                    this.m_QueueNumberObj.SetActive(false);
                }
                // Empty button text hides the challenge button entirely.
                if (!string.IsNullOrEmpty(data.button)) {
                    this.m_button.SetActive(true);
                    string buttonText = data.button;
                    // When the config holds this specific button text, it is replaced by team text
                    // chosen by whether the map's teamtype is above 0.
                    if (data.button == "前往挑战") {
                        int realMapID = Singleton<DailyManager>.Instance.GetMapIdByType(type);
                        Cfgmapsetting realMap = Cfgmapsetting.Get(realMapID);
                        if (realMap != null) {
                            buttonText = ((realMap.teamtype > 0) ? TextManager.GetText_S(TextDef.team_up) : TextManager.GetText_S(TextDef.team_string_44));
                        }
                    }
                    this.m_buttonName.text = buttonText;
                }
                else {
                    this.m_button.SetActive(false);
                }

                if (m_team != null)
                {
                    var playerInfo = WorldState.activeScene == null ? null : WorldState.activeScene.GetLocalPlayer();
                    // Without an active scene or local player, level 0 is used to pick the map.
                    int playerLevel = playerInfo == null ? 0 : playerInfo.GetProp_Level();
                    var mapID = data.GetMapId(playerLevel);
                    // A map id of 0 leaves the team button without a click handler or label
                    // change.
                    if (mapID != 0)
                    {
                        var uiListener = UIEventListener.Get(m_team.gameObject);
                        uiListener.parameter = mapID;
                        uiListener.onClick = OnClickTeam;
                        m_team.transform.Find("Label").GetComponent<UILabel>().text = NewTeamManager.Instance.myTeamInfo == null ? Locale.TextManager.GetText_S(Locale.TextDef.team_sample_team) : Locale.TextManager.GetText_S(Locale.TextDef.team_string_32);
                    }
                }
                //图片
                string pic = data.picture;
                //去扩展名
                string extension = Path.GetExtension(pic);
                // The extension is stripped because the loader takes the bare name. For example, a
                // .png name keeps only its base name.
                if (!string.IsNullOrEmpty(extension))
                {
                    pic = pic.Replace(extension, "");
                }
                m_currentPic = "Textures/DailyPanelImage/" + pic;
                var tPanel = this;
                // The panel may be destroyed before loading finishes. Unity's overloaded null
                // check on tPanel then fails, and the material is unloaded instead of kept.
                TextureLoader.AsyncLoadMaterialWithDefaultMask("Textures/DailyPanelImage/", pic, delegate(Object retObject)
                    {
                        var bg = retObject as Material;
                        if (tPanel != null)
                        {
                            if (bg != null)
                            {
                                m_texture.mainTexture = null;
                                m_texture.material = bg;
                            }
                            // Once recorded here, the material is released by OnPreDestroy.
                            m_dynaUsedMaterials.Add(bg);
                        }
                        else
                        {
                            TextureLoader.UnloadMaterial(bg);
                        }
                    });
                //物品奖励
                if (data.item_1 > 0)
                {
                    Goods.ItemInfo goods1 = new Goods.ItemInfo();
                    goods1.m_id = (uint)data.item_1;
                    goods1.isBind = true;
                    m_itemAry[0] = goods1;
                }
                if (data.item_2 > 0)
                {
                    Goods.ItemInfo goods2 = new Goods.ItemInfo();
                    goods2.m_id = (uint)data.item_2;
                    goods2.isBind = true;
                    m_itemAry[1] = goods2;
                }
                if (data.item_3 > 0)
                {
                    Goods.ItemInfo goods3 = new Goods.ItemInfo();
                    goods3.m_id = (uint)data.item_3;
                    goods3.isBind = true;
                    m_itemAry[2] = goods3;
                }
                if (data.item_4 > 0)
                {
                    Goods.ItemInfo goods4 = new Goods.ItemInfo();
                    goods4.m_id = (uint)data.item_4;
                    goods4.isBind = true;
                    m_itemAry[3] = goods4;
                }
                if (data.item_5 > 0)
                {
                    Goods.ItemInfo goods5 = new Goods.ItemInfo();
                    goods5.m_id = (uint)data.item_5;
                    goods5.isBind = true;
                    m_itemAry[4] = goods5;
                }
                if (data.item_6 > 0)
                {
                    Goods.ItemInfo goods6 = new Goods.ItemInfo();
                    goods6.m_id = (uint)data.item_6;
                    goods6.isBind = true;
                    m_itemAry[5] = goods6;
                }
                // Only filled slots get an icon, and each sits at x = −250 + 95·i, so slot 0 is at
                // −250 and slot 5 is at 225, with gaps left for empty slots.
                for (int i = 0; i < 6; ++i)
                {
                    Transform t = this.m_list.Find(i.ToString());
                    Goods.GoodsInfoBase item = this.m_itemAry[i];
                    if (item != null)
                    {
                        GameObject go = Instantiate(this.m_node) as GameObject;
                        t = go.transform;
                        t.name = i.ToString();
                        t.parent = m_list;
                        t.localScale = Vector3.one;
                        t.localPosition = new Vector3(-250 + 95 * i, -20.0f, 0.0f);
                        if(m_itemAry[i] != null)
                        {
                            m_itemAry[i].isBind = false;
                        }
                        // Both OnSelected and the listener parameter get the slot's item, so a
                        // click can open that item's tips.
                        UICustomDataHolder.Get(t.gameObject).data = m_itemAry[i];
                        UIEventListener.Get(t.gameObject).onClick = this.OnSelected;

                        GoodsNodeInfo screen = t.GetComponent<GoodsNodeInfo>();
                        UIEventListener.Get(t.gameObject).parameter = item;
                        if (screen != null)
                            screen.UpdateData();
                    }

                    
                }
                InitDifferentType(type);
            }
        }

        void InitDifferentType( DailyType eType)
        {
        }

        //用于王城战
        private bool isAwake = false;
        /// <summary>
        /// Rebuilds the description and queue text for the king-city and king-war types. It does
        /// nothing until OnUIResLoaded sets isAwake, and it also stops when no config row exists.
        /// </summary>
        public void SetKingworldNumer()
        {
            if (!this.isAwake) return;
            CfgDailyInterface data = CfgDailyInterface.Get(this.m_type);
            if (data==null) return;

            StringBuilder builder = StringUtils.newStringBuilder;
            // The open time and level are formatted into the templates loaded in OnUIResLoaded and
            // placed before the activity text.
            builder.Append(string.Format(this.m_limitTime, data.time));
            builder.Append(string.Format(this.m_limitLevel, data.level));

            if (m_type == (int)DailyType.KingWar && DailyManager.Instance.m_GS2U_AttackerDefenderQuotaNumberAck != null)
            {
                int[][] arrayQuota = Cfgglobalsetup.GetIntArray_2d("fightall_attacker");
                int onlineQuotaNumber = 0;
                int attackNum = 1;
                if (arrayQuota != null && arrayQuota[0] != null)
                {
                    onlineQuotaNumber = arrayQuota[0][0] - DailyManager.Instance.m_GS2U_AttackerDefenderQuotaNumberAck.m_acctackerQuotaNum;
                }
                string activityText = string.Format(data.txt, attackNum, onlineQuotaNumber);
                builder.Append(activityText);
                m_content.text = builder.ToString();
            }
            else
            {
                builder.Append(data.txt);
                m_content.text = builder.ToString();
            }
            if (m_type == (int)DailyType.KingCity && DailyManager.Instance.m_QueueNumber != null)
            {
                m_QueueNumberObj.SetActive(true);
                string tb = string.Format(DailyManager.Instance.m_QueueNumber.m_isIMApply ? TextManager.GetText_S(TextDef.attack_3) : TextManager.GetText_S(TextDef.attack_4));
                // m_isIMApplyStr and m_queueNumberStr must already have been captured by
                // InitContent to serve as format templates.
                m_isIMApply.text = string.Format(m_isIMApplyStr, tb);
                string qn = string.Format("{0}/{1}", DailyManager.Instance.m_QueueNumber.m_queueNumber, 20);
                m_queueNumber.text = string.Format(m_queueNumberStr, qn);
            }
            else
            {
                m_QueueNumberObj.SetActive(false);
            }
        }

        //更新界面
        void UpdateUI()
        {
            //活动列表开放时
            bool valid = DailyManager.Instance.CheckValid((DailyType)m_type);
            // An invalid activity turns the button grey and disables its collider, so it cannot be
            // clicked.
            Color clr = valid ? Color.white : Color.gray;

            // Nothing changes while the button label is inactive in the hierarchy.
            if (m_buttonName.gameObject.activeInHierarchy)
            {
                UISprite dnc = m_buttonName.parent.GetComponent<UISprite>();
                if (dnc != null)
                    dnc.color = clr;
                m_buttonName.color = clr;
                Collider dc = m_buttonName.parent.GetComponent<Collider>();
                if (dc != null)
                    dc.enabled = valid;

                // The button's parent is hidden when its label text is empty.
                m_buttonName.parent.gameObject.SetActive(m_buttonName.text.Length > 0);
            }
        }

        public override void OnUpdate()
        {
            // Runs each frame; ExpMapTimeCountDown returns at once for any type except the
            // experience map.
            ExpMapTimeCountDown();
        }

        //经验地图倒计时
        public void ExpMapTimeCountDown()
        {
            if (m_type != (int)DailyType.ExpMap)
            {
                return;
            }
            // The counter is divided by 1000 with integer division before it is subtracted from
            // the configured duration.
            int duringTime = Singleton<DailyManager>.Instance.GetDailyCounter((TDailyCounter)TDailyCounter.ExpmapEffectTime, 0);//玩家使用道具的时间
            int maxTime = Cfgglobalsetup.GetInt("expmaptime");//道具经验效果时长
            // For example, a maxTime of 7200 and a counter of 1500500 give 7200 − 1500 = 5700.
            float currentTime = (float)(maxTime - duringTime / 1000);
            // 5700 splits into 1 hour, 35 minutes and 0 seconds, so the hour-minute-second format
            // is used.
            int hour = (int)(Math.Floor(currentTime / 3600f));
            int min = (int)(Math.Floor((currentTime - hour * 3600) / 60f));
            int sec = (int)(currentTime - hour * 3600 - min * 60);
            string countDownText = "";
            // The larger units are dropped once they reach zero, so under an hour only minutes and
            // seconds show, and under a minute only seconds.
            if (hour > 0)
            {
                countDownText = string.Format(TextManager.GetText_S(TextDef.expMapDountDownLableHMS), hour, min, sec);
            }
            else if (min > 0)
            {
                countDownText = string.Format(TextManager.GetText_S(TextDef.expMapDountDownLableMS), min, sec);
            }
            else
            {
                countDownText = string.Format(TextManager.GetText_S(TextDef.expMapDountDownLableS), sec);
            }
            this.m_expMapTimeCountDown.GetComponent<UILabel>().text = countDownText;
        }
    }
}
