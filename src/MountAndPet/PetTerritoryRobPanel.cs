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
    /// The plunder page of the pet territory screen (its "robPanel" object): the territory found,
    /// the player's energy and the pets chosen to plunder with (chosen on the pet editing screen
    /// opened for a plunder, slot number to pet); Plunder sends them (U2GS_TerritoryPlunder_Request).
    /// </summary>
    public class PetTerritoryRobPanel : MonoBehaviour
    {
        private GameObject m_searchObj;
        private GS2U_FindTerritory_Ack m_target;
        private Dictionary<int, PetTerritoryInfo> m_petInBattle = new Dictionary<int, PetTerritoryInfo>();

        public Dictionary<int, PetTerritoryInfo> petInBattle { get { return m_petInBattle; } }

        /// <summary>Shows the page for the territory found in place of the search page; no pets are chosen yet.</summary>
        public void Open(GameObject searchObj, GS2U_FindTerritory_Ack target)
        {
            m_searchObj = searchObj;
            m_target = target;
            m_searchObj.SetActive(false);
            gameObject.SetActive(true);
            transform.Find("name").GetComponent<UILabel>().text = target.m_name;
            transform.Find("territory").GetComponent<UILabel>().text = TextManager.GetText_S(TextDef.orphans_strings_16) + target.m_info.m_territoryID;
            List<PetTerritoryInfo> pets = Singleton<MAndPManager>.Instance.petTerritoryList;
            int count = pets == null ? 0 : pets.Count;
            UpdatePetInBattle(null, count + "/" + count);
            UIEventListener.Get(transform.Find("BtnBack").gameObject).onClick = go =>
            {
                gameObject.SetActive(false);
                m_searchObj.SetActive(true);
            };
            UIEventListener.Get(transform.Find("BtnEdit").gameObject).onClick = go => OpenEditPet();
            UIEventListener.Get(transform.Find("BtnPlunder").gameObject).onClick = go => Plunder();
            Singleton<MAndPManager>.Instance.RequestTerritoryVigor();
        }

        /// <summary>The pet editing screen (on the screen's editePet object) picks the pets for a plunder; its Save hands them here.</summary>
        private void OpenEditPet()
        {
            PetTerritoryPanel panel = UIManager.Instance.FindUISceneByType<PetTerritoryPanel>();
            bool loaded = panel.EditPetPanel != null;
            if (!loaded)
                panel.EditPetPanel = panel.EditePet.RequireComponent<EditPetPanel>();
            // Opened first, so that the list is rebuilt knowing that a plunder may take pets that are exploiting.
            panel.EditPetPanel.Open(gameObject, true);
            if (loaded)
                panel.EditPetPanel.SetPet();
        }

        /// <summary>Sends the chosen pets to plunder the territory found, clears the line-up and goes back to the territories.</summary>
        private void Plunder()
        {
            List<uint> pets = new List<uint>();
            foreach (PetTerritoryInfo pet in m_petInBattle.Values)
                if (pet != null)
                    pets.Add(pet.m_petID);
            Singleton<MAndPManager>.Instance.RequestTerritoryPlunder(m_target.m_roleID, m_target.m_info.m_territoryID, pets);
            m_petInBattle = new Dictionary<int, PetTerritoryInfo>();
            PetTerritoryPanel panel = UIManager.Instance.FindUISceneByType<PetTerritoryPanel>();
            if (panel.EditPetPanel != null)
                panel.EditPetPanel.ClearData();
            gameObject.SetActive(false);
            panel.MainObj.SetActive(true);
        }

        public void UpdateEnergy(uint energy)
        {
            transform.Find("energy").GetComponent<UILabel>().text = energy + "/" + Cfgglobalsetup.GetIntArray("petTerritory_vigorMax")[0];
        }

        /// <summary>Takes the chosen pets and the count text the editing screen shows.</summary>
        public void UpdatePetInBattle(Dictionary<int, PetTerritoryInfo> pets, string countText)
        {
            m_petInBattle = pets ?? new Dictionary<int, PetTerritoryInfo>();
            transform.Find("petCount/value").GetComponent<UILabel>().text = countText;
        }
    }
}
