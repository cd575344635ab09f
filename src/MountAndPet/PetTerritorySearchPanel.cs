using System;
using System.Collections.Generic;
using UnityEngine;
using Common;
using Database;
using Locale;
using Network.Messages;

namespace MountAndPet
{
    /// <summary>
    /// The search page of the pet territory screen (its "searchPanel" object): opening it hides
    /// the main page and asks the server for a territory to plunder (U2GS_FindTerritory_Request).
    /// The answer (GS2U_FindTerritory_Ack) shows the player found, the territory and its rewards,
    /// with a way on to the plunder page and a new search; Back returns to the main page. A search
    /// costs what the search row of today's search count asks (Cfgpet_territory_search).
    /// </summary>
    public class PetTerritorySearchPanel : MonoBehaviour
    {
        private GameObject m_mainObj;
        private GS2U_FindTerritory_Ack m_found;

        /// <summary>The territory found last, or null.</summary>
        public GS2U_FindTerritory_Ack found { get { return m_found; } }

        /// <summary>Shows the page over the main page and starts a search.</summary>
        public void Open(GameObject mainObj)
        {
            m_mainObj = mainObj;
            if (m_mainObj != null)
                m_mainObj.SetActive(false);
            gameObject.SetActive(true);
            UIEventListener.Get(transform.Find("BtnBack").gameObject).onClick = Back;
            UIEventListener.Get(transform.Find("found/BtnRob").gameObject).onClick = ClickRob;
            UIEventListener.Get(transform.Find("found/BtnSearch").gameObject).onClick = ClickSearch;
            Search();
        }

        /// <summary>Leaves the page for the main page.</summary>
        public void Back(GameObject go)
        {
            gameObject.SetActive(false);
            if (m_mainObj != null)
                m_mainObj.SetActive(true);
        }

        /// <summary>Shows the searching picture until the answer comes, and asks for the player's energy.</summary>
        private void Search()
        {
            m_found = null;
            transform.Find("searchingPanel").gameObject.SetActive(true);
            transform.Find("found").gameObject.SetActive(false);
            MAndPManager mgr = Singleton<MAndPManager>.Instance;
            mgr.RequestFindTerritory(0);
            mgr.RequestTerritoryVigor();
        }

        /// <summary>Keeps and shows a found territory: its owner, its number and the rewards it holds.</summary>
        public void UpdateSerchPanel(GS2U_FindTerritory_Ack msg)
        {
            m_found = msg;
            transform.Find("searchingPanel").gameObject.SetActive(false);
            Transform found = transform.Find("found");
            found.gameObject.SetActive(true);
            found.Find("name").GetComponent<UILabel>().text = msg.m_name;
            found.Find("territory").GetComponent<UILabel>().text = TextManager.GetText_S(TextDef.orphans_strings_16) + msg.m_info.m_territoryID;
            PetTerritoryResultPanel.ShowRewards(found.Find("items/grid").GetComponent<UIGrid>(), found.Find("itemTmp").gameObject,
                msg.m_info.m_cfgReward, msg.m_info.m_rewardCount1, msg.m_info.m_rewardCount2);
        }

        /// <summary>Shows the player's plunder energy.</summary>
        public void UpdateEnergy(uint energy)
        {
            transform.Find("energy").GetComponent<UILabel>().text = energy + "/" + Cfgglobalsetup.GetIntArray("petTerritory_vigorMax")[0];
        }

        /// <summary>On to the plunder page with the territory found.</summary>
        private void ClickRob(GameObject go)
        {
            PetTerritoryPanel panel = UIManager.Instance.FindUISceneByType<PetTerritoryPanel>();
            if (panel.TerritoryRobPanel == null)
                panel.TerritoryRobPanel = panel.RobPanel.RequireComponent<PetTerritoryRobPanel>();
            panel.TerritoryRobPanel.Open(gameObject, m_found);
        }

        /// <summary>
        /// A new search, at the cost of the next search row: asked to confirm unless it is free;
        /// the confirm tells when the player lacks the money.
        /// </summary>
        private void ClickSearch(GameObject go)
        {
            int searchCount = Singleton<Daily.DailyManager>.Instance.GetDailyCounter(Daily.TDailyCounter.PetTerritoryRobCount);
            Cfgpet_territory_search searchCfg = null;
            bool costIsEnough = CostIsEnough((uint)searchCount, ref searchCfg);
            if (searchCfg == null)
                return;
            if (searchCfg.coinUseCount == 0)
            {
                Search();
                return;
            }
            string coinName = GetCoinName(searchCfg.coinUseType);
            ButtonInformation btnSure = new ButtonInformation();
            ButtonInformation btnCancle = new ButtonInformation();
            btnSure.buttonName = TextManager.GetText_S(TextDef.C_4);
            btnSure.buttonFunc = delegate()
            {
                if (!costIsEnough)
                    SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt, string.Format(TextManager.GetText_S(TextDef.notEnough), coinName), null, null, 0, MsgPriority.Low, true, true);
                else
                    Search();
            };
            btnCancle.buttonName = Singleton<TextManager>.Instance.GetTextCancel();
            SinglePanelMgr.Instance.MessagePanel(MsgType.SystemMsg, string.Format(TextManager.GetText_S(TextDef.pet_territory_text_search), searchCfg.coinUseCount + coinName), btnSure, btnCancle, 0, MsgPriority.Low, true, true);
        }

        /// <summary>
        /// The cost row of the next search (searchCount searches done today; past the last row the
        /// last row holds) and whether the player has what it costs.
        /// </summary>
        public static bool CostIsEnough(uint searchCount, ref Cfgpet_territory_search cfg)
        {
            cfg = Cfgpet_territory_search.Get((int)searchCount + 1);
            if (cfg == null)
            {
                Cfgpet_territory_search[] all = Cfgpet_territory_search.GetAll();
                if (all != null && all.Length > 0)
                    cfg = all[all.Length - 1];
            }
            if (cfg == null)
                return false;
            return RoleDefine.GetCoinNumByWealthyUseType((int)GetCoinWealth(cfg.coinUseType)) >= cfg.coinUseCount;
        }

        /// <summary>The wealth a search cost type names: 100 gold, 103 bound diamonds, 105 diamonds (the types GetCoinIcon draws).</summary>
        private static WealthType GetCoinWealth(int coinType)
        {
            if (coinType == 103)
                return WealthType.BindDiamond;
            if (coinType == 105)
                return WealthType.Diamond;
            return WealthType.Gold;
        }

        /// <summary>The name of a search cost type, as the rob button's confirm names it.</summary>
        private static string GetCoinName(int coinType)
        {
            if (coinType == 100)
                return TextManager.GetText_S(TextDef.role_gold);
            if (coinType == 103 || coinType == 105)
                return TextManager.GetText_S(TextDef.role_diamond);
            return "";
        }
    }
}
