using System;
using System.Collections.Generic;
using UnityEngine;
using Common;
using Database;
using Network.Messages;

namespace MountAndPet
{
    /// <summary>
    /// The plunder page of the pet territory screen: the player's energy and the pets chosen to
    /// plunder with (set from the pet editing screen, slot number to pet).
    /// </summary>
    public class PetTerritoryRobPanel : MonoBehaviour
    {
        private Dictionary<int, PetTerritoryInfo> m_petInBattle = new Dictionary<int, PetTerritoryInfo>();

        public Dictionary<int, PetTerritoryInfo> petInBattle { get { return m_petInBattle; } }

        public void UpdateEnergy(uint energy)
        {
            Transform t = transform.Find("energy");
            UILabel label = t == null ? null : t.GetComponent<UILabel>();
            if (label != null)
                label.text = energy + "/" + Cfgglobalsetup.GetIntArray("petTerritory_vigorMax")[0];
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
    }
}
