/*
 * Displays the in-game mall: on load it wires the recharge and VIP buttons, enables the first four
 * category tabs and asks the server for mall data by sending ShopManager's Seed. UpdateList later
 * builds a grid of item cards for the category in the static m_curType from ShopManager.ShopList,
 * reusing cards by their index name and cloning the template List/0 when there are too few.
 * Clicking a card runs OnSelected, which checks the player's diamond balances and either opens
 * ShopDetailPanel or jumps to a way of getting the missing currency. SetOpenParam can set the
 * static category and an item to pre-select before opening; OnPreDestroy resets both and cancels
 * the highlight timer.
 */
using System;
using System.Collections.Generic;
using Network.Messages;
using Network;
using Common;
using Welfare;
using Goods;
using UICommon;
using Database;

namespace Shop
{
    public class ShopPanel : UIScene
    {
        /// <summary>
        /// Values match the numeric names of the Option tab objects, since OnChoiceType parses a
        /// tab's name into m_curType, and they are compared against MallInfo.m_mainmenu to filter
        /// items.
        /// </summary>
        public enum SubType
        {
            UnDefine = 0,
            DailyLimit = 1,
            Material = 2,
            Function = 3,
            BindDiamond = 4,
        }
        /// <summary>
        /// Handle of the timeout that shrinks the pre-selection highlight back; kept so
        /// OnPreDestroy can cancel it.
        /// </summary>
        private int timeID;
        private UnityEngine.GameObject m_actCodeBtn;
        /// <summary>
        /// Card whose Selected child is currently shown; OnSelected hides the old one before
        /// showing the new one.
        /// </summary>
        private UnityEngine.GameObject m_curSelected;
        private UnityEngine.Transform m_list;
        /// <summary>
        /// m_list holds cards for every category except DailyLimit, and m_list2 holds the
        /// DailyLimit cards; m_bg and m_bg2 are swapped the same way.
        /// </summary>
        private UnityEngine.Transform m_list2;       
        private UnityEngine.GameObject m_bg;
        private UnityEngine.GameObject m_bg2;
        private UnityEngine.GameObject m_vipButton;
        private UILabel m_tips;
        private UILabel m_vipBtnLabel;     
        private UISprite m_vipBtnSprite;

        //limitCount颜色
        private UnityEngine.Color limitCountColor = new UnityEngine.Color(0.4862745f, 0.32156864f, 0.14117648f);
        private UnityEngine.GameObject m_RechargeBtn;
        /// <summary>
        /// Template card (List/0) that UpdateList clones; it is also the first card of m_list, so
        /// the cleanup loops leave index 0 in place.
        /// </summary>
        private UnityEngine.Transform m_node;
        
		/// <summary>
		/// Tab toggles in Option order, so toggles[n] belongs to sub type n + 1; OpenCoinTab relies
		/// on that.
		/// </summary>
		public List<UIToggle> toggles=new List<UIToggle>();
        /// <summary>
        /// Set by UpdateButton and read by OnClick_GetVip to decide between showing a prompt and
        /// opening the VIP card panel.
        /// </summary>
        private bool hasCurVip;
        /// <summary>
        /// Static so SetOpenParam can choose the tab before the panel exists; reset to DailyLimit
        /// in OnPreDestroy.
        /// </summary>
        public static sbyte m_curType = (sbyte)SubType.DailyLimit;
        //首次打开商城时 指定选中物品的标记值；
        public static ulong m_openSelectItem = 0;

        // 当页面被加载完的时候调用
        protected override void OnUIResLoaded()
        {
            m_list = _rootTransform.Find("List");
            m_list2 = _rootTransform.Find("List2");
            m_bg = _rootTransform.Find("Static").gameObject;
            m_bg2 = _rootTransform.Find("Static2").gameObject;
            m_vipButton = _rootTransform.Find("Static2/btn").gameObject;
            m_vipBtnLabel = base.rootTransform.Find("Static2/btn/label").GetComponent<UILabel>();
            m_vipBtnSprite = base.rootTransform.Find("Static2/btn/vipIcon").GetComponent<UISprite>();
            m_tips = _rootTransform.Find("Static2/Tips").GetComponent<UILabel>();
            m_node = _rootTransform.Find("List/0");
            m_RechargeBtn = _rootTransform.FindChild("RechargeBtn").gameObject;
            // The recharge button is shown only when this server setting reads true.
            bool isRecharge = GameSettingData.Instance.TryGetEnumIndexedServerDataFromDict_Bool(1673665u);
            m_RechargeBtn.gameObject.SetActive(isRecharge);
            UIEventListener.Get(m_RechargeBtn).onClick += OnRecharge;
            UIEventListener.Get(m_vipButton).onClick += OnClick_GetVip;
            int count = 0;
			// count is 4 (Function + 1), so Option/1 to Option/4 become tabs and Option/5 is
			// hidden; an option object that is not found is skipped.
			count = (int)SubType.Function + 1;
			toggles.Clear();
            //多选项卡
            for (int i = 1; i <= 5; ++i)
            {
                UnityEngine.Transform transformB = _rootTransform.Find("Option/" + i);
                if (transformB != null)
                {
                    if (i <= count)
                    {
                        toggles.Add(transformB.GetComponent<UIToggle>());
                        // onChange also fires for toggles turning off; OnChoiceType acts only on
                        // the one whose value becomes true.
                        transformB.GetComponent<UIToggle>().onChange.Add(new EventDelegate(OnChoiceType));
                    }
                    else
                    {
                        transformB.gameObject.SetActive(false);
                    }
                }
            }

            // Asks the server for mall data using ShopManager's seed; the card list itself is
            // built by UpdateList, which this method does not call.
            Network.Messages.U2GS_MallInfo info = new Network.Messages.U2GS_MallInfo();
            info.m_seed = ShopManager.Instance.Seed;
            Networker.Instance.SendMessage(info);
        }

        // 当页面被销毁前被调用
        protected override void OnPreDestroy()
        {
            UIManager uiManager = UIManager.Instance;
            if (uiManager != null)
            {
                // Closes the detail popup opened from a card so it does not outlive the shop.
                ShopDetailPanel panel = uiManager.FindUISceneByType<ShopDetailPanel>();
                if (panel != null)
                {
                    uiManager.CloseScene(panel);
                }
            }

            if (m_list != null && m_list.childCount > 0)
            {
                // The loops stop at index 0, so the first child of each list survives; for List
                // that child is the template m_node.
                for (int i = m_list.childCount - 1; i > 0; i--)
                {
                    UnityEngine.GameObject.Destroy(m_list.GetChild(i).gameObject);
                }
            }

            if (m_list2 != null && m_list2.childCount > 0)
            {
                for (int i = m_list2.childCount - 1; i > 0; i--)
                {
                    UnityEngine.GameObject.Destroy(m_list2.GetChild(i).gameObject);
                }
            }

            // Clears the static open parameters so the next opening starts on the DailyLimit tab
            // with nothing pre-selected.
            m_curType = (sbyte)SubType.DailyLimit;
            m_openSelectItem = 0;

            TimerUtil.RemoveTimeOut(timeID);
        }

        //跳转充值界面
        private void OnRecharge(UnityEngine.GameObject go)
        {
            RechargeData.RequstBuy("", TRechargeType.cash, true);
        }

        //操作逻辑区域
        private void OnSelected(UnityEngine.GameObject go)
        {
            if (go != null)
            {
                UIButtonDefine define = go.GetComponent<UIButtonDefine>();
                if (define != null)
                {
                    //判断当前listener上面的回调函数长度，长度为1时，即为第一次回调，此时播放按键音效。
                    if (UIEventListener.Get(go).onClick.GetInvocationList().Length < 2)
                    {
                        CfgUiSoundCfg cfg = CfgUiSoundCfg.Get((int)define.type + 1);
                        if (cfg != null && !string.IsNullOrEmpty(cfg.sound))
                        {
                            EventSound.play(cfg.sound);
                        }
                    }
                }
            }
            // Moves the Selected highlight from the old card to go; passing null only clears it,
            // which is how UpdateList resets the selection.
            if (m_curSelected != null)
            {
                m_curSelected.transform.Find("Selected").gameObject.SetActive(false);
            }
            m_curSelected = go;
            if (m_curSelected != null)
            {
                m_curSelected.transform.Find("Selected").gameObject.SetActive(true);
            }

            if (m_curSelected != null)
            {
                // The MallInfo stored on the card by UpdateList decides the path: a bind-diamond
                // price is checked first, then a diamond price, otherwise the detail panel opens
                // directly.
                MallInfo data = UICustomDataHolder.Get(m_curSelected).data as MallInfo;
                if (data != null)
                {
                    int bindDaimond = PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.BindDiamond);
                    int daimond = PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Diamond);
                  

                    if (data.m_bind_gold>0)
                    {
                        // A bind-diamond price may be covered by bind and normal diamonds
                        // together: a price of 100 with 30 bind and 50 normal exceeds 80, so the
                        // player is sent to the item jump for bind diamonds instead of the detail
                        // panel.
                        if (data.m_bind_gold>bindDaimond+daimond)
                        {
                            Cfgitem cfg = Cfgitem.Get(ItemSet.GetWealthyItemId(WealthType.BindDiamond));
                            ItemJumpPanel.ItemJump(cfg.id);
                            return;
                        }
                        ShopDetailPanel.Open(data);
                        return;
                    }

                    if (data.m_gold > 0)
                    {
                     
                        // A normal-diamond price is compared with normal diamonds only; bind
                        // diamonds do not count here.
                        if (data.m_gold > daimond)
                        {
                            Cfgitem cfg = Cfgitem.Get(ItemSet.GetWealthyItemId(WealthType.Diamond));
                            ItemJumpPanel.ItemJump(cfg.id);
                            return;
                        }
                       
                        ShopDetailPanel.Open(data);
                        return;
                    }
                  
                   
                    // Items with neither price above zero open the detail panel without any
                    // balance check.
                    ShopDetailPanel.Open(data);
                  
                }
            }
        }

        private void OnChoiceType()
        {
            if (UIToggle.current.value == true)
            {
                // Toggle names are numeric and become the sub type, e.g. toggle "3" selects
                // Function.
                m_curType = sbyte.Parse(UIToggle.current.name);
                this.UpdateList();
            }
        }

        /// <summary>
        /// Passing isResetPos as false leaves the scroll position of m_list where it was.
        /// </summary>
        public void UpdateList(bool isResetPos = true)
        {

            // DailyLimit uses the second list and background, which carry the VIP button and tips,
            // so UpdateButton runs only for that tab.
            bool isFirstPage = m_curType == (System.SByte)SubType.DailyLimit;
            m_list.gameObject.SetActive(!isFirstPage);
            m_list2.gameObject.SetActive(isFirstPage);
            m_bg.gameObject.SetActive(!isFirstPage);
            m_bg2.gameObject.SetActive(isFirstPage);
            UnityEngine.Transform listRoot = m_curType != (System.SByte)SubType.DailyLimit ? m_list : m_list2;
         
            if (isFirstPage)
            {
                this.UpdateButton();
            }
          
            List<MallInfo> mallInfos = ShopManager.Instance.ShopList;
            int itemCount = 0;
            // The template is hidden first; when it is reused as card 0 of m_list it is re-enabled
            // below, otherwise it stays hidden.
            m_node.gameObject.SetActive(false);
            // itemCount counts only items of the current sub type, so card names and positions run
            // 0, 1, 2... without gaps.
            for (int i = 0; mallInfos != null && i < mallInfos.Count; i++)
            {
          
                MallInfo _data = mallInfos[i];

               
                if (_data.m_mainmenu != m_curType)
                {
                    continue;
                }
                // Cards are found by their index name so they are reused across refreshes; only
                // missing ones are cloned.
                UnityEngine.Transform _node = listRoot.Find(itemCount.ToString());
                if (_node == null)
                {
                    UnityEngine.GameObject go = UnityEngine.Object.Instantiate(m_node.gameObject) as UnityEngine.GameObject;
                    _node = go.transform;
                    _node.name = itemCount.ToString();
                    _node.parent = listRoot;
                    _node.localScale = UnityEngine.Vector3.one;
                    // Three columns 380 apart starting at x = -380 and rows 260 apart starting at
                    // y = 185: card 4 sits in column 1, row 1, at (0, -75).
                    _node.localPosition = new UnityEngine.Vector3(((itemCount % 3) * 380) - 380, 185 - ((itemCount / 3) * 260), 0);
                }


                _node.gameObject.SetActive(true);
                UICustomDataHolder.Get(_node.gameObject).data = _data;

                // Assigned with = rather than +=, so a reused card keeps a single select handler.
                UIEventListener.Get(_node.gameObject).onClick = OnSelected;

                UISprite qualitySpt = _node.Find("Item/Quality").GetComponent<UISprite>();
                UISprite isConditionSpt = _node.Find("IsCondition").GetComponent<UISprite>();
                UISprite typeSpt = _node.Find("Type").GetComponent<UISprite>();
                UILabel nameLabel = _node.Find("Name").GetComponent<UILabel>();
                UISprite moneySpt = _node.Find("Money1/MoneyIcon").GetComponent<UISprite>();
                UILabel money1Label = _node.Find("Money1").GetComponent<UILabel>();
                UILabel money2Label = _node.Find("Money2").GetComponent<UILabel>();
                UILabel discountLabel = _node.Find("Type/Value").GetComponent<UILabel>();
                UILabel limitCountLabel = _node.Find("limitCount").GetComponent<UILabel>();
                UnityEngine.GameObject soldoutLabel = _node.Find("limitCount/soldout").gameObject;

                _node.Find("Selected").gameObject.SetActive(false);
                // m_rebate is a percentage of the base price; 100 means no discount, which hides
                // the crossed-price flag and the discount tag.
                _node.Find("Money2/RateFlag").gameObject.SetActive(_data.m_rebate != 100);
                // The condition marker is shown only for limit type 3.
                isConditionSpt.gameObject.SetActive(_data.m_limitType == 3);
                typeSpt.gameObject.SetActive(_data.m_rebate == 100 ? false : true);

                // The tag shows m_rebate / 10 with integer division, so a rebate of 85 shows 8.
                discountLabel.text = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.shop_rateDes), _data.m_rebate / 10); ;
                nameLabel.text = "";
                qualitySpt.spriteName = "";
                Cfgitem item = Cfgitem.GetFromDict((int)_data.m_itemid);
                if (item != null)
                {
                    UIResourPath.SetAllIcon(ResourceType.Item, _node.Find("Item/Icon").GetComponent<UISprite>(), item.iconPath.ToString());
                    UIResourPath.SetQualityBgGrid(qualitySpt, item.quality);
                    nameLabel.text = item.name;
                    nameLabel.color = GoodsValue.GetColor(item.quality);
                    UIEventListener.Get(_node.Find("Item").gameObject).parameter = item;
                    UIEventListener.Get(_node.Find("Item").gameObject).onClick += OnClickItemTips;
                }

                // Any positive limit type shows remaining/maximum, plus the sold-out mark once
                // nothing is left.
                if (_data.m_limitType > 0)
                {
                    limitCountLabel.gameObject.SetActive(true);
                    limitCountLabel.text = _data.m_leftcount + "/" + _data.m_leftcountMax;
                    soldoutLabel.SetActive(_data.m_leftcount <= 0);
                }
                else
                {
                    limitCountLabel.gameObject.SetActive(false);
                }


                int currency = 0;
                moneySpt.gameObject.SetActive(true);
                // When both prices are set, the bind-diamond icon is chosen; otherwise the icon
                // follows whichever price is positive.
                if (_data.m_gold > 0 && _data.m_bind_gold > 0)
                {
                    UIResourPath.SetMoneyIcon(WealthType.BindDiamond, moneySpt);
                }
                else if (_data.m_gold > 0)
                {
                    UIResourPath.SetMoneyIcon(WealthType.Diamond, moneySpt);
                }
                else
                {
                    UIResourPath.SetMoneyIcon(WealthType.BindDiamond, moneySpt);
                }

                if (_data.m_bind_gold > 0)
                {
                    currency = _data.m_bind_gold;
                }
                // Checked after bind gold, so when both prices are positive the amount shown is
                // m_gold.
                if (_data.m_gold > 0)
                {
                    currency = _data.m_gold;
                }

                if (_data.m_rebate != 100)
                {
                    money2Label.gameObject.SetActive(true);
                    // The discounted price rounds down and is at least 1: 50 at rebate 80 gives
                    // 40, and 1 at rebate 50 gives 0, raised to 1; the undiscounted amount goes to
                    // money2Label.
                    int money = (currency * _data.m_rebate) / 100;
                    money = Math.Max(money, 1);
                    money1Label.text = money.ToString();
                    money2Label.text = currency.ToString();
                   
                }
                else
                {
                    money2Label.gameObject.SetActive(false);
                    money1Label.text = currency.ToString();
                }
                money2Label.transform.localPosition = _data.m_rebate != 100 ? new UnityEngine.Vector3(-36, -98f, 0f) : new UnityEngine.Vector3(-36, -98f, 0f);
                // money1Label moves right when the original price is shown beside it.
                money1Label.transform.localPosition = _data.m_rebate != 100 ? new UnityEngine.Vector3(51, -100, 0) : new UnityEngine.Vector3(20, -100, 0);
               
                itemCount++;
            }

            // Removes m_list children beyond the filled cards but keeps at least child 0, the
            // template: with 7 children and 3 cards, children 6 down to 3 are destroyed.
            for (int j = m_list.childCount - 1, count = Math.Max(itemCount, 1); j >= count; j--)
            {
                UnityEngine.GameObject.Destroy(m_list.GetChild(j).gameObject);
            }

            if (isResetPos)
            {
                // Resets the scroll view on m_list.
                UIScrollView view = m_list.GetComponent<UIScrollView>();
                view.ResetPosition();
            }

            // Pre-selection from SetOpenParam: the card holding that item id is found, scrolled
            // to, highlighted and pulsed, then the request is cleared so later refreshes do not
            // repeat it.
            if (m_openSelectItem != 0)
            {
                for (int index = 0; index < itemCount; index++)
                {
                    UnityEngine.Transform child = listRoot.GetChild(index);
                    MallInfo info = UICustomDataHolder.Get(child.gameObject).data as MallInfo;
                    if (info != null && info.m_itemid == m_openSelectItem)
                    {
                        float v = (float)((index + 1) / 3 + ((index + 1) % 3 == 0 ? 0 : 1)) / (itemCount / 3);

						// With at most two rows of items, or an item in the first two rows, the
						// list stays at the top; otherwise the drag amount is the item's row minus
						// one over the row count, so 12 cards and index 7 give ceil(5/3) /
						// ceil(12/3) = 2/4 = 0.5.
						if (itemCount <= 6) // 一页显示2行物品
						{
							v = 0f;
						}
						else if (index <= 5)
						{
							v = 0f;
						}
						else
						{
							v = (float)UnityEngine.Mathf.CeilToInt(((index + 1) - 3) / 3f) / UnityEngine.Mathf.CeilToInt(itemCount / 3f);
						}
                        UIScrollView scollView = m_list.GetComponent<UIScrollView>();
                        scollView.SetDragAmount(0, v, false);//直接将拖动条拖动到选中位置
                        // Recorded as m_curSelected so the next OnSelected hides this highlight.
                        m_curSelected = child.gameObject;//将显示指定的图标设置为选中状态；
                        var select = child.Find("Selected").gameObject;
                        select.SetActive(true);
                        var selectedTweenScale = child.Find("Selected").GetComponent<TweenScale>();
                        selectedTweenScale.enabled = true;
                        selectedTweenScale.Play(true);
                        // After 1.6 seconds the pulse is played in reverse and the scale reset;
                        // the callback returns early once the panel has closed.
                        timeID = TimerUtil.SetTimeOut(1.6f, () =>
                        {
                            if (hasClosed || selectedTweenScale == null ) return;
                            selectedTweenScale.Play(false);
                            selectedTweenScale.enabled = false;
                            selectedTweenScale.transform.localScale = UnityEngine.Vector3.one;
                        });
                        break;
                    }
                }

                m_openSelectItem = 0;//定位置成功后清零；
                // Returning skips OnSelected(null), which would otherwise clear the highlight just
                // set.
                return;
            }
            // With no pending pre-selection, any previous highlight is cleared.
            OnSelected(null);
        }

       
        //更新Vip礼包按钮label和tips显示
        private void UpdateButton()
        {
            // The VIP card effect is looked up by the fixed id 3; its Param1 gives the percentage
            // in the tips, and its VIP level decides the button state.
            int effectId = 3;
            //获取vip的跳转ui和激活状态
            if (effectId != 0)
            {
                Cfgvip_card_effect cfg = WelfareManager.Instance.GetVipCardEffect(effectId);
                // The percentage is (Param1 - 1) * 100 followed by "%".
                m_tips.text = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.vip_everyday_discounts), (cfg.Param1 - 1) * 100 + "%");
                int vipLevel = WelfareManager.Instance.GetVipLevelByEffectId(effectId);
                int leftDay = 0;
                hasCurVip = WelfareManager.Instance.CheckVipOpen(vipLevel, out leftDay);
                m_vipBtnSprite.spriteName = WelfareManager.Instance.GetVipIconName(vipLevel);
                m_vipBtnSprite.color = hasCurVip ? UnityEngine.Color.white : UnityEngine.Color.gray;
                // An active VIP level gets a different button sprite, a white icon and the
                // activated text; otherwise the icon is grey and the text asks the player to
                // activate.
                m_vipButton.GetComponent<UISprite>().spriteName = hasCurVip ? "Base_Btn_0_3" : "Base_Btn_0_1";
                m_vipBtnLabel.text = hasCurVip ? Locale.TextManager.GetText_S(Locale.TextDef.fashion_activate) : Locale.TextManager.GetText_S(Locale.TextDef.vip_go_to_activate);
            }
        }

        public void OnClick_GetVip(UnityEngine.GameObject go)
        {
            if (hasCurVip)
            {
                // When that VIP level is already active, a prompt is shown instead of opening the
                // VIP card panel.
                SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.vip_yet_own));
                return;
            }
            WelfareManager.Instance.OpenVipCardPanel();
        }

        void OnClickItemTips(UnityEngine.GameObject go)
        {
            // The Cfgitem was stored as the listener parameter in UpdateList.
            Cfgitem data = UIEventListener.Get(go).parameter as Cfgitem;
            BaseTips.Instance.TipsPanelShow(data.id, go, true);
        }

        /// <summary>
        /// 开启金币Tab页面
        /// </summary>
        public void OpenCoinTab()
        {
            // Maps the static sub type to a toggle position, since toggles[0] is sub type 1;
            // setting a toggle to true fires OnChoiceType, which rebuilds the list.
            int index = m_curType - 1;
            for (int i = 0; i < toggles.Count; i++)
            {
                if (i == index)
                    toggles[i].value = true;
                else
                    toggles[i].value = false;
            }
            // For index 0 the list is also rebuilt here directly.
            if (index == 0) UpdateList();
        }

        public static void SetOpenParam(int subType,int itemID)
        {
            // A subType of 0 means none was given and falls back to DailyLimit.
            if (subType == 0)
            {
                subType = (int)SubType.DailyLimit; //一个子type都没有选的情况下，默认选择第一个子Type   
            }
            m_curType = (sbyte)subType;
            // Stored as the item id to pre-select; UpdateList consumes it on its next refresh.
            m_openSelectItem = (ulong)itemID;
        }

    }
}
