using System;
using System.Collections.Generic;
using UnityEngine;
using Common;
using Network.Messages;

namespace MountAndPet
{
    /// <summary>
    /// The exploit page of the pet territory screen: the territory chosen to exploit, the pets
    /// sent (from the pet editing screen), the exploit request and the star rows of the pets.
    /// </summary>
    public class SelectPetTerritoryPanel : MonoBehaviour
    {
        private GameObject m_model;
        private uint m_territoryID;
        private Dictionary<int, PetTerritoryInfo> m_petInBattle = new Dictionary<int, PetTerritoryInfo>();

        public uint territoryID { get { return m_territoryID; } }
        public Dictionary<int, PetTerritoryInfo> petInBattle { get { return m_petInBattle; } }

        /// <summary>Shows the page for a territory; the territory model is hidden meanwhile.</summary>
        public void OpenSelectPanel(GameObject model, uint territoryID)
        {
            m_model = model;
            m_territoryID = territoryID;
            if (m_model != null)
                m_model.SetActive(false);
            gameObject.SetActive(true);
            Transform back = transform.Find("BtnBack");
            if (back != null)
                UIEventListener.Get(back.gameObject).onClick = go =>
                {
                    gameObject.SetActive(false);
                    if (m_model != null)
                        m_model.SetActive(true);
                };
            UIEventListener.Get(transform.Find("BtnEdit").gameObject).onClick = go => OpenEditPet();
            UIEventListener.Get(transform.Find("BtnExploit").gameObject).onClick = go => Exploit();
        }

        /// <summary>The pet editing screen (on the screen's editePet object) picks the pets; its Save hands them here.</summary>
        private void OpenEditPet()
        {
            PetTerritoryPanel panel = UIManager.Instance.FindUISceneByType<PetTerritoryPanel>();
            bool loaded = panel.EditPetPanel != null;
            if (!loaded)
                panel.EditPetPanel = panel.EditePet.RequireComponent<EditPetPanel>();
            // Opened first, so that the list is rebuilt knowing that exploiting pets are taken (after a plunder's line-up).
            panel.EditPetPanel.Open(gameObject);
            if (loaded)
                panel.EditPetPanel.SetPet();
        }

        /// <summary>Sends the chosen pets to exploit the territory (the first time and level of pet_territory_time), clears the line-up and goes back to the territories.</summary>
        private void Exploit()
        {
            List<uint> pets = new List<uint>();
            foreach (PetTerritoryInfo pet in m_petInBattle.Values)
                if (pet != null)
                    pets.Add(pet.m_petID);
            MAndPManager mgr = Singleton<MAndPManager>.Instance;
            mgr.RequestTerritoryExploit(m_territoryID, pets, (uint)mgr.TimeInfos[0], (uint)mgr.LevelInfos[0]);
            m_petInBattle = new Dictionary<int, PetTerritoryInfo>(); // the next territory starts with empty slots
            PetTerritoryPanel panel = UIManager.Instance.FindUISceneByType<PetTerritoryPanel>();
            if (panel.EditPetPanel != null)
                panel.EditPetPanel.ClearData();
            gameObject.SetActive(false);
            if (m_model != null)
                m_model.SetActive(true);
        }

        /// <summary>Takes the chosen pets and the count text the editing screen shows.</summary>
        public void UpdatePetInBattle(Dictionary<int, PetTerritoryInfo> pets, string countText)
        {
            m_petInBattle = pets ?? new Dictionary<int, PetTerritoryInfo>();
            Transform t = transform.Find("petCount/value");
            UILabel label = t == null ? null : t.GetComponent<UILabel>();
            if (label != null)
                label.text = countText;
        }

        /// <summary>Shows a pet's stars on a star row, or hides the row.</summary>
        public static void SetPetStars(bool show, int star, Transform stars)
        {
            if (stars == null)
                return;
            stars.gameObject.SetActive(show);
            if (show)
                MAndPInfoPanel.SetStartUpInfo(star, stars);
        }
    }
}
