using System;
using System.Collections.Generic;
using UnityEngine;
using Common;
using Database;
using Network.Messages;

namespace MountAndPet
{
    /// <summary>
    /// The search page of the pet territory screen (its "searchPanel" object): opening it hides
    /// the main page and asks the server for a territory to plunder (U2GS_FindTerritory_Request);
    /// the answer (GS2U_FindTerritory_Ack) is shown, and Back returns to the main page. A search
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
            Transform back = transform.Find("BtnBack");
            if (back != null)
                UIEventListener.Get(back.gameObject).onClick = Back;
            m_found = null;
            Singleton<MAndPManager>.Instance.RequestFindTerritory(0);
        }

        /// <summary>Leaves the page for the main page.</summary>
        public void Back(GameObject go)
        {
            gameObject.SetActive(false);
            if (m_mainObj != null)
                m_mainObj.SetActive(true);
        }

        /// <summary>Keeps and shows a found territory.</summary>
        public void UpdateSerchPanel(GS2U_FindTerritory_Ack msg)
        {
            m_found = msg;
            Transform empty = transform.Find("Empty");
            if (empty != null)
                empty.gameObject.SetActive(msg == null);
        }

        /// <summary>Shows the player's plunder energy.</summary>
        public void UpdateEnergy(uint energy)
        {
            Transform t = transform.Find("energy");
            UILabel label = t == null ? null : t.GetComponent<UILabel>();
            if (label != null)
                label.text = energy + "/" + Cfgglobalsetup.GetIntArray("petTerritory_vigorMax")[0];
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
            return RoleDefine.GetCoinNumByWealthyUseType(cfg.coinUseType) >= cfg.coinUseCount;
        }
    }
}
