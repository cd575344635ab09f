using System;
using System.Collections.Generic;
using UnityEngine;
using UniScene;

namespace PelnoTra
{
    /// <summary>
    /// The skin of a player model: its parts come from what the player wears
    /// (equipDataForEntity), through EntitySkinUtils.
    /// </summary>
    public class PlayerSkin : EntitySkin
    {
        public EquipDataForEntity equipDataForEntity = new EquipDataForEntity();

        int m_weaponType = -1;
        bool m_weaponTypeChanged;

        /// <summary>True once after the weapon type changed, until read.</summary>
        public bool weaponTypeChanged
        {
            get
            {
                bool v = m_weaponTypeChanged;
                m_weaponTypeChanged = false;
                return v;
            }
        }

        public void SetBaseInfo(Race race, Sex sex, Career career)
        {
            equipDataForEntity._race = race;
            equipDataForEntity._sex = sex;
            equipDataForEntity._career = career;
        }

        /// <summary>Records the equipped weapon id; a different weapon changes the idle/run animation set.</summary>
        public void SetWeaponType(int weaponId)
        {
            if (m_weaponType != weaponId)
            {
                m_weaponType = weaponId;
                m_weaponTypeChanged = true;
            }
        }

        /// <summary>Plays `anim` on the part `type` (the body's animation for the rider).</summary>
        public bool Play(SkinComponentsType type, string anim, WrapMode mode, bool crossFade = true)
        {
            AnimationPlayer ap = GetAnimationPlayer(type) ?? mainAnimationPlayer;
            return ap != null && ap.Play(anim, mode, crossFade);
        }

        /// <summary>The parts that the equipment data names (EntitySkinUtils.GetSkinPath's).</summary>
        static readonly SkinComponentsType[] s_equipParts =
        {
            SkinComponentsType.Body, SkinComponentsType.Head, SkinComponentsType.Face,
            SkinComponentsType.RightHand, SkinComponentsType.LeftHand, SkinComponentsType.Wing,
        };

        /// <summary>
        /// Loads every part that the equipment data names; a part it names none for (the off-hand
        /// of a weapon that has none) is taken off.
        /// </summary>
        public void RefreshAll()
        {
            Dictionary<SkinComponentsType, string> paths = EntitySkinUtils.GetSkinPath(equipDataForEntity);
            if (paths == null)
                return;
            SetSkinPath(paths, false);
            foreach (SkinComponentsType type in s_equipParts)
            {
                if (!paths.ContainsKey(type))
                    SetSkinPath(type, null);
            }
        }

        /// <summary>
        /// Loads the parts that the piece of slot `type` shows as: a weapon both hands (the
        /// off-hand taken off when the weapon has none), a breastplate the body, a wing the wing.
        /// </summary>
        public void RefreshEquip(EquipmentDefine.EquipmentType type)
        {
            switch (type)
            {
                case EquipmentDefine.EquipmentType.Weapon:
                    RefreshPart(SkinComponentsType.RightHand);
                    RefreshPart(SkinComponentsType.LeftHand);
                    break;
                case EquipmentDefine.EquipmentType.Breastplate:
                    RefreshPart(SkinComponentsType.Body);
                    break;
                case EquipmentDefine.EquipmentType.Wing:
                    RefreshPart(SkinComponentsType.Wing);
                    break;
            }
        }

        void RefreshPart(SkinComponentsType type)
        {
            SetSkinPath(type, EntitySkinUtils.GetSkinPath(type, equipDataForEntity));
        }
    }
}
