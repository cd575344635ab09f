/*
 * Hosts the consignment panel. The static Open and Close reuse or create the single scene instance
 * through UIManager. OnUIResLoaded attaches BussyBuy, BussySell and BussyHistory to the Buy, Sell
 * and History nodes, and BussyItem and PopupListEx to their templates. CreateDynamicToggle fills
 * the Buy sub-toggle list from the CfgbussyItemTree config and stores each config row as that
 * toggle's listener parameter; OnClick_SubToggle reads the row back and shows BussyBuy filtered by
 * it. Access to the Sell tab depends on the VIP effect in m_vipEffect: when that effect is not
 * open, the Sell toggle is disabled and clicking it shows the VipTips popup, which can open the
 * VIP card purchase panel.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Welfare;
using Common;
using Database;
using Res;
using Locale;

namespace Bussiness
{
    public class BussyPanel : MaximizeBasePanel
    {
        public static BussyPanel Open()
        {
            BussyPanel panel = UIManager.Instance.FindUISceneByType<BussyPanel>(true);
            if (panel == null)
            {
                // When no instance is found, the prefab is loaded and opened; otherwise the found
                // instance is reactivated and returned.
                panel = UIManager.Instance.OpenScene<BussyPanel>("UI/Panel/Bussiness/BussyPanel", true, false);
            }
            else
            {
                panel.gameObject.SetActive(true);
            }
            return panel;
        }

        public static void Close()
        {
            BussyPanel panel = UIManager.Instance.FindUISceneByType<BussyPanel>(false);
            if (panel != null)
            {
                UIManager.Instance.CloseScene(panel, true);
            }
        }

        /// <summary>
        /// VIP effect id checked for the Sell tab and used to pick the VIP icon; every VIP check on
        /// this panel reads it.
        /// </summary>
        int m_vipEffect = 11;

        BussyBuy m_buy;
        BussySell m_sell;
        BussyHistory m_history;

        UISprite m_vipIcon;
        GameObject m_vipTips;
        UISprite m_vipTipsIcon;

        UnityEngine.Object m_node;
        public UnityEngine.Object M_Node
        {
            get { return m_node; }
        }

        protected override void OnUIResLoaded()
        {
            base.OnUIResLoaded();

            GameObject baseObj = m_panelOffset.Find("Buy").gameObject;
            // Templates get their components before BussyBuy is added. AddComponent on an active
            // object runs Awake at once, so by then the templates already carry BussyItem and
            // PopupListEx.
            baseObj.transform.Find("Goods/List/Clone/BussyItem").gameObject.AddComponent<BussyItem>();
            baseObj.transform.Find("Search/Level/PopupList").gameObject.AddComponent<PopupListEx>();
            baseObj.transform.Find("Search/Quality/PopupList").gameObject.AddComponent<PopupListEx>();
            baseObj.transform.Find("Search/Weapon/PopupList").gameObject.AddComponent<PopupListEx>();
            baseObj.transform.Find("Search/Career/PopupList").gameObject.AddComponent<PopupListEx>();
            m_buy = baseObj.AddComponent<BussyBuy>();

			
            baseObj = m_panelOffset.Find("Sell").gameObject;
            baseObj.transform.Find("OnShelf/Clone/BussyItem").gameObject.AddComponent<BussyItem>();

            // Loaded synchronously and given GoodsNodeInfo on the asset itself, so copies
            // instantiated from M_Node carry the component.
            m_node = ResManager.Instance.SyncLoadUIAsset<UnityEngine.Object>("UI/Panel/PlayerInfoPanel/GoodsNode", null);
            (m_node as UnityEngine.GameObject).AddComponent<GoodsNodeInfo>();

            baseObj.transform.Find("Shelf/Other/Clone/BussyItem").gameObject.AddComponent<BussyItem>();
            m_sell = baseObj.AddComponent<BussySell>();

            baseObj = m_panelOffset.Find("History").gameObject;
            m_history = baseObj.AddComponent<BussyHistory>();


            // Selects the first main toggle before the sub toggles below are regrouped and one of
            // them is picked.
            OnClick_MainToggle(m_mainToggleList.GetChild(0).gameObject);

            // Each sub toggle under the first main toggle is put in the second main toggle's
            // group, so the sub toggles and the main toggles act as one radio group and selecting
            // one clears the others.
            for (int i = 0; i < m_mainToggleList.GetChild(0).Find("SubList").childCount; i++)
            {
                Transform toggle = m_mainToggleList.GetChild(0).Find("SubList").GetChild(i);
                if (toggle.GetComponent<UIToggle>() != null)
                {
                    toggle.GetComponent<UIToggle>().group = m_mainToggleList.GetChild(1).GetComponent<UIToggle>().group;
                }
            }
            // The child at index 1 of that sub list is opened and checked as the initial page.
            Transform buy = m_mainToggleList.GetChild(0).Find("SubList").GetChild(1);
            OnClick_SubToggle(buy.gameObject);
            buy.GetComponent<UIToggle>().value = true;

            //Sell Page VipIcon
            m_vipIcon = (m_mainToggleList.Find("Sell/VipIcon")).GetComponent<UISprite>();
            m_vipIcon.gameObject.SetActive(true);
            // The icon shows the VIP level that grants the effect, white when the effect is open
            // and gray otherwise; the tips icon below copies both.
            int vipLvl = WelfareManager.Instance.GetVipLevelByEffectId(m_vipEffect);
            m_vipIcon.spriteName = WelfareManager.Instance.GetVipIconName(vipLvl);
            m_vipIcon.color = WelfareManager.Instance.CheckVipOpenByEffect(m_vipEffect) ? Color.white : Color.gray;

            //VipSell Tips
            m_vipTips = m_panelOffset.Find("VipTips").gameObject;
            // Fills the first VIP card's name into the sold-tip text template.
            string tipText = string.Format(TextManager.GetText_S(TextDef.vip_tips_business_sold), TextManager.GetText_S(TextDef.vip_card1_name));
            (m_vipTips.transform.Find("Desc")).GetComponent<UILabel>().text = tipText;
            m_vipTipsIcon = (m_vipTips.transform.Find("Button/Icon")).GetComponent<UISprite>();
            m_vipTipsIcon.spriteName = m_vipIcon.spriteName;
            m_vipTipsIcon.color = m_vipIcon.color;
            UIEventListener.Get(m_vipTips.transform.Find("Button").gameObject).onClick = OnClick_OpenVipCard;
            UIEventListener.Get(m_vipTips.transform.Find("Close").gameObject).onClick = OnClick_CloseVipTips;
        }

        protected override void OnPreDestroy()
        {
            
        }

        protected override void CreateDynamicToggle()
        {
            base.CreateDynamicToggle();

            Transform subList = m_mainToggleList.Find("Buy/SubList");
            // Buy joins the Sell toggle's group, and each sub toggle created below joins it too.
            m_mainToggleList.Find("Buy").GetComponent<UIToggle>().group = m_mainToggleList.Find("Sell").GetComponent<UIToggle>().group;
            Database.CfgbussyItemTree[] treeInfoArr = Database.CfgbussyItemTree.GetAll();
            // A missing or empty config returns here, which also skips the Sell lock at the end of
            // this method.
            if (treeInfoArr == null || treeInfoArr.Length == 0)
            {
                return;
            }

            Transform toggle = null;
            for (int i = 0; i < treeInfoArr.Length; i++)
            {
                // Only rows with isFirst equal to 1 get a toggle. The row itself becomes the
                // listener parameter that OnClick_SubToggle casts back to CfgbussyItemTree.
                if (treeInfoArr[i].isFirst == 1)
                {
                    toggle = UnityEngine.Object.Instantiate(m_subToggleClone, subList).transform;
                    toggle.name = treeInfoArr[i].text;
                    toggle.Reset();
                    toggle.Find("Name").GetComponent<UILabel>().text = treeInfoArr[i].text;
                    toggle.Find("Check/Name").GetComponent<UILabel>().text = treeInfoArr[i].text;
                    toggle.GetComponent<UIToggle>().group = m_mainToggleList.Find("Sell").GetComponent<UIToggle>().group;
                    UIEventListener toggleEvent = UIEventListener.Get(toggle.gameObject);
                    toggleEvent.parameter = treeInfoArr[i];
                }
            }


            UIToggle sellMain = (m_mainToggleList.Find("Sell")).GetComponent<UIToggle>();
            bool vipOpen = WelfareManager.Instance.CheckVipOpenByEffect(m_vipEffect);
            // Without the VIP effect the Sell toggle cannot be switched on and its check mark is
            // hidden; OnClick_MainToggle shows the tips instead.
            sellMain.enabled = vipOpen;
            sellMain.transform.Find("Check").gameObject.SetActive(vipOpen);
        }
        //关闭界面
        void OnClick_Close(GameObject go)
        {
            Close();
        }
        //主页签
        protected override void OnClick_MainToggle(GameObject go)
        {
            // The tips appear on a locked Sell click, but the base handling still runs afterward.
            if (go.name == "Sell" && !WelfareManager.Instance.CheckVipOpenByEffect(m_vipEffect))
            {
                m_vipTips.SetActive(true);
            }
            base.OnClick_MainToggle(go);
        }

        //打开Vip特权购买界面
        void OnClick_OpenVipCard(GameObject go)
        {
            Singleton<WelfareManager>.Instance.OpenVipCardPanel();
            m_vipTips.SetActive(false);
        }

        void OnClick_CloseVipTips(GameObject go)
        {
            m_vipTips.SetActive(false);
        }

        /// <summary>
        /// 子列表
        /// </summary>
        protected override void OnClick_SubToggle(GameObject go)
        {
            base.OnClick_SubToggle(go);

            // History and Sell are hidden first, so only BussyBuy can be visible after either
            // branch.
            m_history.gameObject.SetActive(false);
            m_sell.gameObject.SetActive(false);

            //我的
            if (go.name.Equals("Self"))
            {
                // The Self toggle asks for the player's own goods (trade class 3, item class 2)
                // with every filter at -1, then shows BussyBuy without a sub-list row.
                BussyManager.Instance.QueryTrade(3, 2, null, -1, -1, -1, -1, -1, -1);
                m_buy.gameObject.SetActive(true);
                m_buy.SetSubList(null);
                return;
            }


            // Toggles built from config carry their row here. Any other toggle yields null, so
            // only the two pages hidden above change.
            CfgbussyItemTree treeInfo = UIEventListener.Get(go).parameter as CfgbussyItemTree;
            if (treeInfo != null && m_buy != null)
            {
                m_buy.gameObject.SetActive(true);
                m_buy.SetSubList(treeInfo);
            }
        }
    }
}
