using System;
using System.Collections.Generic;
using UnityEngine;
using Common;
using Network.Messages;

namespace MountAndPet
{
    /// <summary>
    /// The exploit page of the pet territory screen: the territory chosen to exploit, the pets
    /// sent (from the pet editing screen) and the star rows of the pets.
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
