/*
 * Keeps one tab per shown welfare entry in m_tabs and one page scene in m_page, which is opened as
 * a separate UIScene next to the screen. A requested type is kept in s_openType until the screen
 * has loaded, then applied by SelectPage after BuildTabs. Changes to an entry come in through
 * ChangeCheckState: a change in visibility rebuilds the whole tab strip, while any other change
 * only re-marks one tab. Server answers are forwarded to the open page, but only when that page is
 * of the matching type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Common;
using Network.Messages;

namespace Welfare
{
    /// <summary>
    /// The welfare screen (UI/Panel/Welfare/NewWelfarePanel): one tab per welfare entry shown now
    /// (WelfareManager.m_dailyInfo, in sort order), its effect mark while the entry wants the
    /// player's attention, and the page of the chosen entry opened beside the tabs (money tree,
    /// sign-in, online reward, mobile binding, level rewards). Opening with WelfareType.Undefine
    /// picks the first tab.
    /// </summary>
    public class NewWelfarePanel : UIScene
    {
        public const string ViewPath = "UI/Panel/Welfare/NewWelfarePanel";

        /// <summary>
        /// Static so that Open can record the type before the instance exists; OnUIResLoaded reads
        /// it once the screen has loaded.
        /// </summary>
        private static WelfareType s_openType = WelfareType.Undefine;

        private Transform m_tabGrid;
        private GameObject m_tabTemplate;
        private UIScene m_page;
        private WelfareType m_curType = WelfareType.Undefine;
        private readonly Dictionary<WelfareType, GameObject> m_tabs = new Dictionary<WelfareType, GameObject>();

        public WelfareType curType { get { return m_curType; } }

        public static NewWelfarePanel Open(WelfareType type)
        {
            // Set before the lookup, so a screen that is still loading also picks up the latest
            // request.
            s_openType = type;
            NewWelfarePanel panel = UIManager.Instance.FindUISceneByType<NewWelfarePanel>(false);
            if (panel != null)
            {
                panel.SelectPage(type);
                return panel;
            }
            return UIManager.Instance.OpenScene<NewWelfarePanel>(ViewPath, true, false);
        }

        public static void Close()
        {
            NewWelfarePanel panel = UIManager.Instance.FindUISceneByType<NewWelfarePanel>(false);
            if (panel != null)
                UIManager.Instance.CloseScene(panel, true);
        }

        protected override void OnUIResLoaded()
        {
            base.OnUIResLoaded();
            UIEventListener.Get(rootTransform.Find("Anchor/BtnClose").gameObject).onClick = go => Close();
            m_tabGrid = rootTransform.Find("Anchor/Tabs");
            m_tabTemplate = rootTransform.Find("Anchor/Tab").gameObject;
            m_tabTemplate.SetActive(false);
            BuildTabs();
            // Must follow BuildTabs, since SelectPage chooses among the keys of m_tabs.
            SelectPage(s_openType);
        }

        protected override void OnPreDestroy()
        {
            // The page is its own scene, so it is closed here along with the screen.
            ClosePage();
            base.OnPreDestroy();
        }

        private static bool IsShown(WelfareInfo info)
        {
            // An entry needs both a showType other than NoShow and a met menu condition.
            return info.showType != WelfareShowType.NoShow && MainMenuPanel.IsMenuActive(info.openconditions, info.parameter);
        }

        private void BuildTabs()
        {
            m_tabs.Clear();
            List<WelfareInfo> infos = Singleton<WelfareManager>.Instance.m_dailyInfo;
            for (int i = 0; i < infos.Count; i++)
            {
                WelfareInfo info = infos[i];
                // Only the first entry of each type gets a tab.
                if (!IsShown(info) || m_tabs.ContainsKey(info.type))
                    continue;
                GameObject tab = NGUITools.AddChild(m_tabGrid.gameObject, m_tabTemplate);
                tab.SetActive(true);
                tab.name = info.type.ToString();
                tab.transform.Find("Label").GetComponent<UILabel>().text = info.name;
                tab.transform.Find("Vfx").gameObject.SetActive(info.needVfx && info.showType == WelfareShowType.ShowAndVfx);
                // Copied to a local so that each click handler keeps the type of its own tab.
                WelfareType type = info.type;
                UIEventListener.Get(tab).onClick = go => SelectPage(type);
                m_tabs.Add(type, tab);
            }
            UIGrid grid = m_tabGrid.GetComponent<UIGrid>();
            if (grid != null)
                grid.Reposition();
        }

        /// <summary>Shows the page of a welfare entry (Undefine: the first tab).</summary>
        public void SelectPage(WelfareType type)
        {
            // Before loading, the type is only remembered for OnUIResLoaded.
            if (!hasLoaded)
            {
                s_openType = type;
                return;
            }
            // An Undefine or missing type falls back to the first key m_tabs enumerates. With no
            // tabs, the type stays Undefine and OpenPage gives no page.
            if (type == WelfareType.Undefine || !m_tabs.ContainsKey(type))
            {
                type = WelfareType.Undefine;
                foreach (WelfareType t in m_tabs.Keys)
                {
                    type = t;
                    break;
                }
            }
            // Choosing the tab that is already shown does nothing while its page is open. If that
            // page has gone, the tab reopens it.
            if (type == m_curType && m_page != null)
                return;
            // The old page is closed before the new one opens, so only one page exists at a time.
            ClosePage();
            m_curType = type;
            foreach (KeyValuePair<WelfareType, GameObject> kv in m_tabs)
            {
                kv.Value.transform.Find("Selected").gameObject.SetActive(kv.Key == type);
            }
            m_page = OpenPage(type);
        }

        /// <summary>
        /// Types without a case, such as LeavedExp, give null, so no page opens.
        /// </summary>
        private static UIScene OpenPage(WelfareType type)
        {
            switch (type)
            {
                case WelfareType.MoneyTree: return UIManager.Instance.OpenScene<MoneyTreePanel>("UI/Panel/Welfare/MoneyTreePanel");
                case WelfareType.EveryDay: return UIManager.Instance.OpenScene<NewEveryDayPanel>("UI/Panel/Welfare/NewEveryDayPanel");
                case WelfareType.OnlineReward: return UIManager.Instance.OpenScene<OnlineRewardPanel>("UI/Panel/Welfare/OnlineRewardPanel");
                case WelfareType.MobileBind: return UIManager.Instance.OpenScene<MobileBind>("UI/Panel/Welfare/MobileBind");
                case WelfareType.FoodsGet: return UIManager.Instance.OpenScene<FoodsGetPanel>("UI/Panel/FoodsGetPanel");
                case WelfareType.LevelReward: return UIManager.Instance.OpenScene<LevelRewardPanel>(LevelRewardPanel.ViewPath);
                case WelfareType.GoddessRefindRes: return UIManager.Instance.OpenScene<GoddessRefindRespanel>("UI/Panel/GoddessRefindRespanel");
                // These types open the older WelfarePanel, which is then held as m_page and closed
                // with this screen.
                case WelfareType.ResUpdate: return WelfarePanel.Open(WelfareType.ResUpdate);
                case WelfareType.MonthCard: return UIManager.Instance.OpenScene<RechargeMonthCard>("UI/Panel/RechargeMonthCard");
                case WelfareType.VIPCard: return UIManager.Instance.OpenScene<VipCard>("UI/Panel/VipCard");
                case WelfareType.OperatorActivity: return WelfarePanel.Open(WelfareType.OperatorActivity);
                case WelfareType.GloryPraise: return WelfarePanel.Open(WelfareType.GloryPraise);
                default: return null;
            }
        }

        private void ClosePage()
        {
            // A page that has already closed on its own is not closed a second time.
            if (m_page != null && !m_page.hasClosed)
                UIManager.Instance.CloseScene(m_page, false);
            m_page = null;
        }

        /// <summary>Opens the offline-experience (meditation) page from the main screen's muse icon.</summary>
        public void OpenMusePanel()
        {
            SelectPage(WelfareType.LeavedExp);
        }

        /// <summary>A welfare entry changed: its tab is added, removed or re-marked.</summary>
        public void ChangeCheckState(WelfareInfo info)
        {
            // Calls made before loading are ignored, because BuildTabs reads the current entries
            // when the screen loads.
            if (!hasLoaded || info == null)
                return;
            MobileBind bind = m_page as MobileBind;
            if (bind != null && info.type == WelfareType.MobileBind)
                bind.ChangeBtnState();
            bool shown = IsShown(info);
            GameObject tab;
            // The tab's visibility changed. Object.Destroy only takes effect at the end of the
            // frame, so each old tab is detached first, letting the rebuilt grid reposition
            // without the old tabs.
            if (shown != m_tabs.ContainsKey(info.type))
            {
                foreach (GameObject old in m_tabs.Values)
                {
                    old.transform.parent = null;
                    Destroy(old);
                }
                BuildTabs();
                // If the current page's tab vanished, the first remaining tab is shown instead.
                if (!m_tabs.ContainsKey(m_curType))
                    SelectPage(WelfareType.Undefine);
                return;
            }
            // Visibility is unchanged, so only the effect mark is refreshed.
            if (m_tabs.TryGetValue(info.type, out tab))
                tab.transform.Find("Vfx").gameObject.SetActive(info.needVfx && info.showType == WelfareShowType.ShowAndVfx);
        }

        /// <summary>The money tree answered: the open money tree page shows it.</summary>
        public void MoneyTreeCheckState(GS2U_MoneyTreeAck msg)
        {
            // Ignored unless the open page is the money tree.
            MoneyTreePanel page = m_page as MoneyTreePanel;
            if (page != null)
                page.UpdatePanel(msg);
        }

        /// <summary>The daily food (stamina) claim answered.</summary>
        public void FoodGetsCheckState(bool succeeded)
        {
            // A failed claim changes nothing.
            if (succeeded)
            {
                // Updates WelfareManager's FoodsGet entry before the open food page rechecks its
                // button.
                Singleton<WelfareManager>.Instance.ChangeDailyInfo(WelfareType.FoodsGet, 0);
                FoodsGetPanel page = m_page as FoodsGetPanel;
                if (page != null)
                    page.CheckBtn();
            }
        }
    }
}
