using System;
using System.Collections.Generic;
using UnityEngine;
using Common;
using Database;

namespace MountAndPet
{
    /// <summary>
    /// Base of the pet information pages, with the helpers the pet screens share: the star at
    /// which a pet skill slot is released, and putting a pet model's materials back after it was
    /// moved to the UI camera.
    /// </summary>
    public class MAndPInfoBasePanel : MonoBehaviour
    {
        /// <summary>
        /// The level at which a pet's skill slot is released: the reborn row of the pet's reborn
        /// group (Cfgpet.EnhCost) marking that slot (star_up) gives its level. False when no row
        /// releases the slot.
        /// </summary>
        public static bool GetPetSkillReleaseLevel(ushort petID, int skillIndex, ref int level)
        {
            Cfgpet pet = Cfgpet.Get(petID);
            Cfgpetreborn[] all = Cfgpetreborn.GetAll();
            if (pet == null || all == null)
                return false;
            int released = 0;
            Cfgpetreborn found = null;
            List<Cfgpetreborn> rows = new List<Cfgpetreborn>();
            for (int i = 0; i < all.Length; i++)
            {
                if (all[i] != null && all[i].groupid == pet.EnhCost)
                    rows.Add(all[i]);
            }
            rows.Sort((a, b) => a.lv.CompareTo(b.lv));
            for (int i = 0; i < rows.Count; i++)
            {
                if (rows[i].star_up != 1)
                    continue;
                released++;
                if (released == skillIndex)
                {
                    found = rows[i];
                    break;
                }
            }
            if (found == null)
                return false;
            level = found.lv;
            return true;
        }

        /// <summary>
        /// Gives every renderer of a model its shared materials back, so a model shown in a
        /// screen does not keep the scene's effect materials.
        /// </summary>
        public static void ResetMaterials(Transform model)
        {
            if (model == null)
                return;
            Renderer[] renderers = model.GetComponentsInChildren<Renderer>(true);
            for (int i = 0; i < renderers.Length; i++)
            {
                renderers[i].materials = renderers[i].sharedMaterials;
            }
        }
    }
}
