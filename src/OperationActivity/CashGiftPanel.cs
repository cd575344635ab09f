/*
 * Shows a paid gift window in one of two modes: a single online promotion offer, or a list of
 * direct-purchase gift bags. OpenCashPanel checks the menu and activity data, caches the activity
 * lists, asks the server for the player's purchase record and subscribes ReceivePlayerData. The
 * reply is stored in the static PlayerInfo and opens the scene, whose resource-loaded callback
 * wires the buttons and builds the view chosen by isfrist. Static fields carry this state between
 * the static entry points and the panel instance, and the "don't show today" choices persist in
 * PlayerPrefs.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Database;
using GameLoader.Utils;
using Common;
using GameLoader.Utils.XMLManager;
using Locale;
using GameLoader.IO;
using Network.Messages;

namespace OperationActivity
{
    public class CashGiftPanel : UIScene
    {
        public static bool isfrist = false;   //是否是打开付费礼包界面
        /// <summary>
        /// Last purchase record from the server, set in ReceivePlayerData before the panel opens;
        /// both view builders read its m_claimNum, so it must be set before IntiPanel runs.
        /// </summary>
        private static Network.Messages.GS2U_BusinessPlayerInfo PlayerInfo = null;    //类型信息
        private static Transform StaticPanel;

        private Transform OnePanel;          //界面二：买一个
        /// <summary>
        /// Purchase limit of the first online promotion entry, refreshed on every server reply and
        /// compared against the player's claim count to suppress the promotion.
        /// </summary>
        private static UInt32 OnePanelNum;
        private static List<OperationActivityInfo> ListPanelInfo;  //type为1的活动列表
        private static  List<OperationActivityInfo> OnePanelInfo;  //type为3 属性一为1 的活动

        private Transform ListPanel;      //界面一：植树节活动
        private GameObject listTime;    //界面一时间
        private UILabel listTimeValue;
        /// <summary>
        /// Role id captured in OpenCashPanel; it prefixes the PlayerPrefs key that records the day
        /// the promotion switch was last used.
        /// </summary>
        private static UInt64 playerid;           //玩家唯一标示
        /// <summary>
        /// Appended to the role id to form the PlayerPrefs key for the list view's daily hide flag.
        /// </summary>
        public const string ListPanelOneShowFlag = "_ListPanelOneShow"; //每日显示的标志
        private GameObject listPanelOneShow;    //界面一当日显示控件
        private GameObject listPanelOneShowSelect;
        private GameObject listPanelOneShowBtn;

        private UIGrid preViewGrid;
        private GameObject preViewTmp;
        private Transform preViewPanel;
        private GameObject preViewClose;
        private UIScrollView preViewScroll;

        public static CashGiftPanel Open()
        {
            // An existing instance is reactivated instead of loading the prefab a second time.
            CashGiftPanel p = Common.UIManager.Instance.FindUISceneByType<CashGiftPanel>(true);
            if(p == null)
            {
                p = UIManager.Instance.OpenScene<CashGiftPanel>("UI/Panel/OperationActivity/CashGiftPanel", false, true);
            }
            else
            { 
                p.gameObject.SetActive(true); 
            }
            return p;
        }
        public static void Close()
        {
            // Passing false here, unlike Open, so only a scene found under that flag is closed.
            CashGiftPanel p = Common.UIManager.Instance.FindUISceneByType<CashGiftPanel>(false);
            if (p != null)
            { 
                Common.UIManager.Instance.CloseScene(p, true); 
            }
        }

        public override UISceneType sceneType
        {
            get
            {
                return UISceneType.Fixed;
            }
        }
        protected override void OnUIResLoaded()
        { 
            base.OnUIResLoaded();

            // The same notice text is written to both views' Des1 labels further down.
            string des1 = TextManager.GetText_S(TextDef.cash_sale_notice);
            //界面一
            OnePanel = rootTransform.Find("OnePanel");
            ListPanel = rootTransform.FindChild("ListPanel");
                //当日是否显示控件
            listPanelOneShow = rootTransform.Find("ListPanel/todayshow").gameObject;  
            listPanelOneShowSelect = rootTransform.Find("ListPanel/todayshow/selected").gameObject;
            listPanelOneShowBtn = rootTransform.Find("ListPanel/todayshow/Switch").gameObject;
            UIEventListener.Get(listPanelOneShowBtn).onClick += (GameObject o) =>
            {
                // The selected marker's current state decides the action: if it was showing, the
                // stored flag is cleared; otherwise today's date is stored, then the marker is
                // flipped.
                bool f = listPanelOneShowSelect.activeSelf;
                if (f)
                {
                    PlayerPrefs.SetString(PelnoTra.LPersistentData.props.GetBaseProp<UInt64>(RolebaseAttribute.RoleID) + ListPanelOneShowFlag, "");
                }
                else
                {
                    var t = GameTime.GetCurDateTime;
                    // Year, month and day are joined without padding or separators, so the flag is
                    // only meant to be compared for equality against a value built the same way.
                    string flagvalue = t.Year.ToString() + t.Month.ToString() + t.Day.ToString();
                    PlayerPrefs.SetString(PelnoTra.LPersistentData.props.GetBaseProp<UInt64>(RolebaseAttribute.RoleID) + ListPanelOneShowFlag, flagvalue);
                }
                listPanelOneShowSelect.SetActive(!f);
            };

            rootTransform.Find("OnePanel/Des1").GetComponent<UILabel>().text = des1;
            rootTransform.Find("ListPanel/Des1").GetComponent<UILabel>().text = des1;
            listTime = rootTransform.Find("ListTime").gameObject;
            listTimeValue = rootTransform.Find("ListTime/time").GetComponent<UILabel>();

            StaticPanel = rootTransform.FindChild("Static");
            //物品预览界面
            preViewPanel = rootTransform.Find("preViewPanel");
            preViewGrid = rootTransform.Find("preViewPanel/panel/grid").GetComponent<UIGrid>();
            preViewTmp = rootTransform.Find("preViewPanel/tmp").gameObject;
            preViewClose = rootTransform.Find("preViewPanel/close").gameObject;
            preViewScroll = rootTransform.Find("preViewPanel/panel").GetComponent<UIScrollView>();
            // Closing the preview hides it by scaling to zero rather than deactivating it;
            // InitPreViewPanel scales it back to one, and the scroll is reset so the next preview
            // starts at the top.
            UIEventListener.Get(preViewClose).onClick += (GameObject o) =>{
                preViewScroll.ResetPosition();
                preViewPanel.localScale = Vector3.zero;
            };


            UIEventListener.Get(rootTransform.FindChild("Static/mask").gameObject).onClick += OnClick_Close;
            UIEventListener.Get(rootTransform.FindChild("Static/Close").gameObject).onClick += OnClick_Close;

            // IntiPanel must run after all lookups above, since both view builders use OnePanel,
            // ListPanel, listTime and listTimeValue.
            IntiStatic();

            IntiPanel();

        }
        protected override void OnPreDestroy()
        {
            if (Singleton<OperationActivityManager>.Instance != null)
            {
                // The handler is static, so without this it would keep reopening the panel on
                // later server replies after the scene is destroyed.
                Singleton<OperationActivityManager>.Instance.OnPlayerBusinessInfoBack -=ReceivePlayerData;
            }
        }
        public static void OpenCashPanel(bool isfrist)
        {
            // Only the online promotion path depends on this server setting flag; the
            // direct-purchase path skips the check.
            if (isfrist && !Singleton<GameSettingData>.Instance.TryGetEnumIndexedServerDataFromDict_Bool(1673660u))
            {//潜规则单手机在线礼包非0不执行相关逻辑
                return;
            }
            if (!MainMenuPanel.IsMenuActive(TMenuType.CashGift))
            {
                return;
            }
            // Set before any request so that ReceivePlayerData, IntiPanel and Update all see the
            // mode this call chose.
            CashGiftPanel.isfrist = isfrist;

            playerid = Singleton<LoginLogic>.Instance.loginInfo.reConnData_GS.roleID;//玩家唯一标示
            // Without direct-purchase data nothing is requested and the handler is not subscribed,
            // so no panel opens in either mode.
            if (Singleton<OperationActivityManager>.Instance.GetDataByType(OperationActivityType.CashGiftBag) == null)
            {
                return;
            }
           
            // The lists must be cached before the request, because the reply handler may open the
            // panel, which reads them.
            SetPanelInfo();
            if (isfrist)
            {
                // Neither branch opens the panel directly; it opens only when the server reply
                // reaches ReceivePlayerData.
                Singleton<OperationActivityManager>.Instance.RequestBusinessInfo(OperationActivityType.OnlinePromotion);

            }
            else
            {//请求当前玩家买了什么
                Singleton<OperationActivityManager>.Instance.RequestBusinessInfo(OperationActivityType.CashGiftBag);
            }
            // The handler is removed again in OnPreDestroy. Any earlier subscription is removed
            // first, so at most one is held.
            Singleton<OperationActivityManager>.Instance.OnPlayerBusinessInfoBack -= ReceivePlayerData;
            Singleton<OperationActivityManager>.Instance.OnPlayerBusinessInfoBack += ReceivePlayerData;
        }

        private static void SetPanelInfo()
        { 
            //直购信息
            ListPanelInfo = Singleton<OperationActivityManager>.Instance.GetDataByType(OperationActivityType.CashGiftBag);
            //在线礼包信息
            OnePanelInfo = Singleton<OperationActivityManager>.Instance.GetDataByType(OperationActivityType.OnlinePromotion);
            // "000" is returned when no date was stored, which never equals a formatted date, so a
            // new player starts with the promotion shown.
            string SPNAME = PlayerPrefs.GetString(playerid.ToString() + "open_promotion_time", "000");


            // The stored day is the day the switch was last clicked; once the short date differs,
            // the hidden state is reset, so "hide" lasts only for that day.
            if (SPNAME != GameTime.GetCurDateTime.ToString("d"))
            {
                isshow = true;
            }
        }
        /// <summary>
        /// Stored under a key without the role id, so the flag is shared by every role on the
        /// device; a missing key reads as 1, meaning shown.
        /// </summary>
        static bool isshow
        {
            get
            {
                if (PlayerPrefs.GetInt("promot_ishow",1) != 1)
                {
                    return false;
                }
                else
                {
                    return true;
                }

            }
            set
            {
                if (value)
                {
                    PlayerPrefs.SetInt("promot_ishow", 1);
                }
                else
                {
                    PlayerPrefs.SetInt("promot_ishow", 0);
                }
            }
        }


        //此处接受从服务器返回的购物信息
        static void ReceivePlayerData(OperationActivityType type, Network.Messages.GS2U_BusinessPlayerInfo info)
        {
            switch (type)
            {
                case OperationActivityType.CashGiftBag:
                case OperationActivityType.OnlinePromotion:
                    // The limit is read from the first online promotion entry for both message
                    // types, when that list has an entry.
                    var promotions = Singleton<OperationActivityManager>.Instance.GetDataByType(OperationActivityType.OnlinePromotion);
                    // Guarded so an empty promotion list leaves the previous limit in place
                    // instead of indexing an empty list.
                    if (promotions != null && promotions.Count > 0) OnePanelNum = promotions[0].business.m_claimNum;
                    if (type == OperationActivityType.OnlinePromotion)
                    {
                        if (!isshow ) return;   //如果选择当天不显示则返回
                        // Only the first claim entry is compared; for example with a limit of 3
                        // and a first entry showing 3 claims, the reply is dropped and no panel
                        // opens.
                        if (info.m_claimNum != null && info.m_claimNum[0].m_claimNum >= OnePanelNum) return;//购买次数用完则返回
                       
                        
                    }
                    PlayerInfo = info;
                    // When the panel is closed it is opened, and its load callback builds the view
                    // from the PlayerInfo just stored; an open panel is rebuilt only for
                    // direct-purchase replies.
                    if (Common.UIManager.Instance.FindUISceneByType<CashGiftPanel>(false) == null)
                    {
                        OperationActivity.CashGiftPanel.Open();
                    }
                    else if (type == OperationActivityType.CashGiftBag)
                    {
                        // The scene is looked up again for each call; Clear must come first or the
                        // rows from the previous build would stay beside the new ones.
                        Common.UIManager.Instance.FindUISceneByType<CashGiftPanel>(false).Clear();
                        Common.UIManager.Instance.FindUISceneByType<CashGiftPanel>(false).IntiPanel();
                    }

                    break;

                default:
                    break;
            }
        }

        void IntiPanel()
        {
            if (isfrist)
            {//在线礼包
                IntiOnePanel();
            }
            else
            {//直购
                IntiListPanel();
            }
        }
        void IntiStatic()
        {
            Transform entrance_bg = StaticPanel.FindChild("BG");
        }
        void IntiOnePanel()
        {
            // The background image comes from the first entry of the list cached in SetPanelInfo,
            // while the offer itself is read from a fresh query below; both use element zero, so
            // an empty list would throw here.
            AddTextrue(OnePanelInfo[0].business.m_pic, rootTransform.Find("Static/BG_One"));
            Business promotion1 = null;
            OnePanel.gameObject.SetActive(true);
            var infoes = Singleton<OperationActivityManager>.Instance.GetDataByType(OperationActivityType.OnlinePromotion);
            promotion1 = infoes[0].business;
            if (promotion1 != null)
            {
                // The activity's description string is used as the format, with the player's
                // bought count as {0} and the limit as {1}.
                OnePanel.FindChild("Des").GetComponent<UILabel>().text = string.Format(promotion1.m_des, GetPlayNumBylist(PlayerInfo.m_claimNum, (int)(promotion1.m_id)), promotion1.m_claimNum);
                Transform award = OnePanel.FindChild("Award");
                SetAwardItem(award.FindChild("1"), promotion1.m_item1, promotion1.m_num1);
                SetAwardItem(award.FindChild("2"), promotion1.m_item2, promotion1.m_num2);
                SetAwardItem(award.FindChild("3"), promotion1.m_item3, promotion1.m_num3);
                OnePanel.FindChild("BuyBtn/Label").GetComponent<UILabel>().text = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.bussiness_money), promotion1.m_claimMoney.ToString());
                // The buy request is sent without checking the count here; the panel closes
                // straight after sending it.
                UIEventListener.Get(OnePanel.FindChild("BuyBtn").gameObject).onClick += (GameObject go) =>
                {
                    //确认，promotion是购买内容
                    Singleton<OperationActivityManager>.Instance.RequstBuy(promotion1);
                    OperationActivity.CashGiftPanel.Close();

                };
                OnePanel.FindChild("todayshow/Detail/Label_Font").GetComponent<UILabel>().text = Locale.TextManager.GetText_S(Locale.TextDef.bussiness_day_tips);

                // The toggle shows the stored flag; each click flips it and stamps today's date so
                // SetPanelInfo can reset it on another day.
                OnePanel.FindChild("todayshow/Switch").GetComponent<UIToggle>().SetValue(isshow);
                UIEventListener.Get(OnePanel.FindChild("todayshow/Switch").gameObject).onClick += (GameObject go) =>{
                    isshow = !isshow;
                    PlayerPrefs.SetString(playerid.ToString() + "open_promotion_time", GameTime.GetCurDateTime.ToString("d"));
                };

            }
        }
        void Clear()
        {
            // Children are removed from the last one backwards with DestroyImmediate, which lowers
            // childCount at once; a deferred Destroy would leave the count unchanged and this loop
            // would not end.
            while (0 < ListPanel.FindChild("ListPanel/List").childCount)
            {
                Transform tran = ListPanel.FindChild("ListPanel/List").GetChild(ListPanel.FindChild("ListPanel/List").childCount - 1);
                GameObject.DestroyImmediate(tran.gameObject);
            }
        }
        void SetAwardItem(Transform tran, int id, int num)
        {
            // Any exception while filling the slot is caught and discarded, so the remaining award
            // slots are still filled.
            try
            {
            tran.FindChild("num").GetComponent<UILabel>().text = num.ToString();
            // SetTipsItem builds a full item view; the loops below hide every sprite except the
            // one named Icon, and all labels, leaving only the icon and this method's own count
            // label.
            GameObject go = ItemSet.SetTipsItem(tran.FindChild("item").gameObject, id, (UInt32)num, false, true, false);
            go.GetComponent<UISprite>().enabled = false;
            // GetComponentsInChildren includes the root object, so the root sprite is also
            // switched off here and re-enabled afterwards.
            UISprite[] sprites = go.GetComponentsInChildren<UISprite>();
            foreach (UISprite sprite in sprites)
            {
                if (sprite.gameObject.name == "Icon") continue;

                sprite.enabled = false;
            }
            UILabel[] labels = go.GetComponentsInChildren<UILabel>();
            foreach (UILabel label in labels)
            {
                label.enabled = false;
            }

            go.GetComponent<UISprite>().enabled = true;//添加底框
            // The root sprite is re-enabled but given no sprite name, so it keeps its size and
            // draws nothing of its own.
            go.GetComponent<UISprite>().spriteName = null;
            }
            catch (System.Exception)
            {

            }
            
        }

        void IntiListPanel()
        {
            // This reads element zero before the sort below, so the background comes from
            // whichever entry the list held first, not the lowest id.
            AddTextrue(ListPanelInfo[0].business.m_pic, rootTransform.Find("Static/BG_List"));
            listTime.SetActive(true);
            ListPanel.gameObject.SetActive(true);
            GameObject cloneObj = ListPanel.FindChild("Clone").gameObject;
            // Sorts in place by ascending m_id, which fixes row order and makes entry zero the one
            // whose times are shown.
            ListPanelInfo.Sort(delegate(OperationActivityInfo a, OperationActivityInfo b) { return a.business.m_id < b.business.m_id ? -1 : (a.business.m_id > b.business.m_id ? 1 : 0); });


            // Start and end are stored as second offsets from GameTime.beginAt.
            DateTime tbegin = GameTime.beginAt.AddSeconds(ListPanelInfo[0].business.m_startTime);
            DateTime tend = GameTime.beginAt.AddSeconds(ListPanelInfo[0].business.m_endTime);
            // The localised text supplies the month and day from {0} and {1}; hour and minute are
            // appended zero-padded, so 9 and 5 render as 09:05.
            string bT = string.Format(TextManager.GetText_S(TextDef.friend_14) + "{2:D2}:{3:D2}", tbegin.Month, tbegin.Day, tbegin.Hour, tbegin.Minute);
            string eT = string.Format(TextManager.GetText_S(TextDef.friend_14) + "{2:D2}:{3:D2}", tend.Month, tend.Day, tend.Hour, tend.Minute);
            listTimeValue.text = bT + "~" + eT;

            UIScrollView scrollView = ListPanel.Find("ListPanel").GetComponent<UIScrollView>();
            int playnum = 0;
            string temp = TextManager.GetText_S(TextDef.bussiness_grow_money_buied);//"已购买",
            UIGrid grid = ListPanel.FindChild("ListPanel/List").GetComponent<UIGrid>();

            GameObject itemobj = null;
            for (int i = 0; i < ListPanelInfo.Count; i++)
            {
                GameObject clone = NGUITools.AddChild(grid.gameObject, cloneObj);
                clone.transform.FindChild("title/Des").GetComponent<UILabel>().text = ListPanelInfo[i].business.m_des;

                playnum = GetPlayNumBylist(PlayerInfo.m_claimNum, (int)(ListPanelInfo[i].business.m_id));
                clone.transform.FindChild("Des").GetComponent<UILabel>().text = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.bussiness_buy_limit), playnum, ListPanelInfo[i].business.m_claimNum);//购买限制
                // The price is shown while bought is below the limit; for example a limit of 2
                // with 2 bought shows the "bought" text instead.
                clone.transform.FindChild("Buy").GetComponent<UILabel>().text = playnum < ListPanelInfo[i].business.m_claimNum
                   ? string.Format(Locale.TextManager.GetText_S(Locale.TextDef.bussiness_money), ListPanelInfo[i].business.m_claimMoney) : temp;

                itemobj = clone.transform.FindChild("item").gameObject;
                ItemSet.SetTipsItem(itemobj, ListPanelInfo[i].business.m_rewardPackageID,1, false, false, false);
                UIEventListener.Get(itemobj).onClick += ClickItemObj;
                // The whole activity info is stored on the icon so ClickItemObj can open its item
                // list in the preview.
                UICustomDataHolder.Get(itemobj).data = ListPanelInfo[i];
                UIEventListener itemLis = UIEventListener.Get(clone.transform.FindChild("Buy").gameObject);

                // The Business record travels on the button's listener for OnClick_Buy to read
                // back.
                itemLis.parameter = ListPanelInfo[i].business;
                itemLis.onClick += OnClick_Buy;

                clone.AddComponent<UIDragScrollView>().scrollView = scrollView;

                clone.gameObject.SetActive(true);
                // Rows are named by activity id, following the sorted order.
                clone.name = ListPanelInfo[i].business.m_id.ToString();
            }

            grid.Reposition();
        }
        void ClickItemObj(GameObject obj)
        {
            OperationActivityInfo info = UICustomDataHolder.Get(obj).data as OperationActivityInfo;
            // Activities without an item list open no preview.
            if (info == null || info.itemList == null) return;
            InitPreViewPanel(info.itemList);
        }
        void InitPreViewPanel(List<Item> info)
        {
            Database.Cfgitem cfg = null;
            Transform tmp = null;
            for (int i = 0; i < info.Count; i++)
            {
                cfg = Database.Cfgitem.Get(info[i].itemId);
                if (cfg == null) continue;
                // Slots are reused by index name, so repeated previews add objects only when a
                // longer list arrives.
                tmp = preViewGrid.transform.Find(i.ToString());
                if (tmp == null)
                {
                    tmp = NGUITools.AddChild(preViewGrid.gameObject, preViewTmp).transform;
                }
                tmp.gameObject.SetActive(true);
                tmp.name = i.ToString();


                UIResourPath.SetAllIcon(ResourceType.Item, tmp.Find("icon").GetComponent<UISprite>(), cfg.iconPath.ToString());
                tmp.Find("name").GetComponent<UILabel>().text = cfg.name;
                tmp.Find("desc").GetComponent<UILabel>().text = cfg.desc;
                var itemCount = info[i].itemNum;
                // Counts of zero or less leave the number label blank.
                tmp.Find("num").GetComponent<UILabel>().text = itemCount > 0 ? itemCount.ToString() : "";
                UISprite bg = tmp.Find("bg").GetComponent<UISprite>();
                UIResourPath.SetQualityBgGrid(bg, cfg.quality);
                UICustomDataHolder.Get(bg.gameObject).data = cfg.id.ToString();
                // Assigned with = rather than +=, so reusing a slot replaces its handler instead
                // of stacking another.
                UIEventListener.Get(bg.gameObject).onClick = ClickItem;


            }
            // Slots beyond the current list are hidden; an empty list hides them all and still
            // shows the panel.
            for (int i = info.Count; i < preViewGrid.transform.childCount; i++)
            {
                tmp = preViewGrid.transform.Find(i.ToString());
                if (tmp != null)
                {
                    tmp.gameObject.SetActive(false);
                }
            }

            preViewGrid.Reposition();
            preViewPanel.localScale = Vector3.one;
        }
        void ClickItem(GameObject obj)
        {
            // The id was stored as a string in InitPreViewPanel and is parsed back; an id of zero
            // shows no tips.
            System.Int32 itemId = System.Int32.Parse(UICustomDataHolder.Get(obj).data as string);
            if (itemId != 0)
            {
                Singleton<UICommon.BaseTips>.Instance.TipsPanelShow(itemId, obj, true, null, null, null, true);
            }
        }
        /// <summary>
        /// Returns the claim count of the first entry whose id matches; a null list or no match
        /// counts as zero purchases.
        /// </summary>
        int GetPlayNumBylist(List<ActivityNum> list, int id)
        {
            if (list == null) return 0;
            foreach (var key in list)
            {
                if (key.m_id == id)
                {
                    return (int)key.m_claimNum;
                }
            }
            return 0;
        }

        void Update()
        {
            // Checked every frame, so the promotion closes as soon as a guide action starts, even
            // after it has opened.
            if (isfrist)
            {//如果是首次进入且有引导，则关闭此界面
                if (GuideSys.GuideSysManager.GetInstance().IsDoingGuideAction() > 0)
                {
                    OperationActivity.CashGiftPanel.Close();
                }
            }
        }


        void OnClick_Close(GameObject go)
        {
            OperationActivity.CashGiftPanel.Close();
        }
        void OnClick_Buy(GameObject go)
        {
            Business promotion1 = UIEventListener.Get(go).parameter as Business;
            if (promotion1 == null)
                return;

            // Packs id, gold and limit; only the id and limit are used by the check below.
            int[] datatemp = { (int)promotion1.m_id, (int)promotion1.m_claimGold, (int)promotion1.m_claimNum };
            if (PlayerInfo.m_claimNum != null)
            {
                foreach (var key in PlayerInfo.m_claimNum)
                {
                    // Client-side limit check; for example with m_id 5 and a limit of 2, a record
                    // for id 5 with 2 claims returns without sending a request.
                    if (key.m_id == datatemp[0] && key.m_claimNum >= datatemp[2])
                    {//如果这个礼包玩家买过且购买次数已经购买了则返回
                        return;
                    }
                }
            }

            Singleton<OperationActivityManager>.Instance.RequstBuy(promotion1);
           
        }

        void AddTextrue(string path, Transform trans)
        {
            // The target is activated before the texture arrives, so it shows empty until the load
            // completes.
            trans.gameObject.SetActive(true);
            
            TextureLoader.AsyncLoadTexture(@"Textures/Recharge/" + path, (UnityEngine.Object retObject) =>
            {
                Texture2D texture = retObject as Texture2D;
                if (texture != null)
                {
                    // The callback can fire after the panel is gone; the Unity null check on this
                    // and rootTransform tells whether the scene is still alive before the texture
                    // is kept.
                    if (m_dynaUsedTextures != null && this != null && rootTransform != null)
                    {
                        m_dynaUsedTextures.Add(texture);
                        if (trans != null)
                        {
                            UITexture ui = trans.GetComponent<UITexture>();
                            if (ui != null)
                            {
                                ui.mainTexture = texture;
                            }
                        }
                    }
                    else
                    {
                        // When the panel no longer exists the loaded texture is unloaded here, as
                        // nothing else holds it and the load was made uncached.
                        TextureLoader.UnloadTexture(ref texture);
                    }
                }
            }, (int)CachedTextureOption.NotCache);
        }
    }
}
