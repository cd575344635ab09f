using System;
using System.Collections.Generic;
using UnityEngine;
using Common;
using Network.Messages;

namespace Welfare
{
    /// <summary>
    /// The older welfare screen (UI/Panel/Welfare/WelfarePanel), still opened by the copy and
    /// daily screens for the money tree: it opens the page of a welfare entry (as NewWelfarePanel
    /// does) and holds the resource-update reward page (ResUpdateReward), the exchange page and the
    /// glory praise page.
    /// </summary>
    public class WelfarePanel : UIScene
    {
        public const string ViewPath = "UI/Panel/Welfare/WelfarePanel";

        private static WelfareType s_openType = WelfareType.Undefine;

        /// <summary>The resource-update reward page of the screen.</summary>
        public ResUpdateReward resUpdateReward;
        private MoneyTreePanel m_moneyTree;
        private OperatorActivity m_operatorActivity;
        private GloryPraisePanel m_gloryPraise;

        public static WelfarePanel Open(WelfareType type)
        {
            s_openType = type;
            WelfarePanel panel = UIManager.Instance.FindUISceneByType<WelfarePanel>(false);
            if (panel != null)
            {
                panel.ShowPage(type);
                return panel;
            }
            return UIManager.Instance.OpenScene<WelfarePanel>(ViewPath, true, false);
        }

        public static void Close()
        {
            WelfarePanel panel = UIManager.Instance.FindUISceneByType<WelfarePanel>(false);
            if (panel != null)
                UIManager.Instance.CloseScene(panel, true);
        }

        protected override void OnUIResLoaded()
        {
            base.OnUIResLoaded();
            UIEventListener.Get(rootTransform.Find("Anchor/BtnClose").gameObject).onClick = go => Close();
            resUpdateReward = Common.UnityUtils.RequireComponent<ResUpdateReward>(rootTransform.Find("Anchor/ResUpdate").gameObject);
            m_operatorActivity = Common.UnityUtils.RequireComponent<OperatorActivity>(rootTransform.Find("Anchor/OperatorActivity").gameObject);
            m_gloryPraise = Common.UnityUtils.RequireComponent<GloryPraisePanel>(rootTransform.Find("Anchor/GloryPraise").gameObject);
            ShowPage(s_openType);
        }

        protected override void OnPreDestroy()
        {
            if (m_moneyTree != null && !m_moneyTree.hasClosed)
                UIManager.Instance.CloseScene(m_moneyTree, false);
            base.OnPreDestroy();
        }

        private void ShowPage(WelfareType type)
        {
            if (!hasLoaded)
                return;
            resUpdateReward.gameObject.SetActive(type == WelfareType.ResUpdate);
            // The glory praise page asks for its rewards when it is first shown.
            m_gloryPraise.gameObject.SetActive(type == WelfareType.GloryPraise);
            // The exchange page shows the exchanges of the first listed exchange type and is named
            // after it (GetScript).
            WelfareInfo exchange = Singleton<WelfareManager>.Instance.m_dailyInfo.Find(o => o.type == WelfareType.OperatorActivity);
            m_operatorActivity.gameObject.SetActive(type == WelfareType.OperatorActivity && exchange != null);
            if (type == WelfareType.OperatorActivity && exchange != null)
            {
                m_operatorActivity.gameObject.name = exchange.param.ToString();
                m_operatorActivity.type = exchange.param;
            }
            if (type == WelfareType.MoneyTree && (m_moneyTree == null || m_moneyTree.hasClosed))
                m_moneyTree = UIManager.Instance.OpenScene<MoneyTreePanel>("UI/Panel/Welfare/MoneyTreePanel");
        }

        /// <summary>
        /// The page component T of the screen named after a page number (an operator activity
        /// type), or null when that page is not open.
        /// </summary>
        public T GetScript<T>(int page) where T : Component
        {
            T[] pages = rootTransform.GetComponentsInChildren<T>(true);
            for (int i = 0; i < pages.Length; i++)
            {
                if (pages[i].gameObject.name == page.ToString())
                    return pages[i];
            }
            return null;
        }

        /// <summary>The month card page, while it is open.</summary>
        public RechargeMonthCard monthCard
        {
            get { return UIManager.Instance.FindUISceneByType<RechargeMonthCard>(false); }
        }

        /// <summary>The money tree answered: the money tree page shows it.</summary>
        public void MoneyTreeCheckState(GS2U_MoneyTreeAck msg)
        {
            if (m_moneyTree != null && !m_moneyTree.hasClosed)
                m_moneyTree.UpdatePanel(msg);
        }
    }
}
