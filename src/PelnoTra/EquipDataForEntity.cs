using System;
using System.Collections.Generic;

namespace PelnoTra
{
    /// <summary>
    /// What a player model wears: race, sex and career pick the base model; the ids of the
    /// equipment, head, wing, mount and fashion parts pick the parts (see EntitySkinUtils).
    /// </summary>
    public class EquipDataForEntity
    {
        public Race _race;
        public Sex _sex;
        public Career _career;
        public int _head;
        public int _weapon;
        public int _body;
        public int _wing;
        public int _mount;
        public int _fashionBody;
        public int _fashionHead;
        public int _fashionExpression;
        public int _fashionWeapon;
        public int _fashionSprite;
        public int _fashionWing;

        /// <summary>Stores an equipment id by slot name (Weapon, Breastplate/Body, Wing); other slots do not show.</summary>
        public void SetEquip(EquipmentDefine.EquipmentType type, int id)
        {
            switch (type.ToString())
            {
                case "Weapon": _weapon = id; break;
                case "Breastplate":
                case "Body": _body = id; break;
                case "Wing": _wing = id; break;
            }
        }

        /// <summary>Stores a fashion id by fashion slot name.</summary>
        public void SetFashion(EquipmentDefine.FashionEquipType type, int id)
        {
            switch (type.ToString())
            {
                case "Body":
                case "Clothes": _fashionBody = id; break;
                case "Head": _fashionHead = id; break;
                case "Expression": _fashionExpression = id; break;
                case "Weapon":
                case "MajorHand": _fashionWeapon = id; break;
                case "Spirit":
                case "Sprite": _fashionSprite = id; break;
                case "Wing": _fashionWing = id; break;
            }
        }

        /// <summary>Wears the fashions `ids` (each goes to its table slot); the other slots are emptied.</summary>
        public void SetFashion(List<int> ids)
        {
            _fashionBody = _fashionHead = _fashionExpression = _fashionWeapon = _fashionSprite = _fashionWing = 0;
            if (ids == null) return;
            for (int i = 0; i < ids.Count; ++i)
            {
                Database.Cfgfashion cfg = Database.Cfgfashion.Get(ids[i]);
                if (cfg != null)
                    SetFashion((EquipmentDefine.FashionEquipType)cfg.SubType, ids[i]);
            }
        }

        /// <summary>Stores the fashion `id` of the skin part `type`.</summary>
        public void SetFashionPartEquip(UniScene.SkinComponentsType type, int id)
        {
            switch (type)
            {
                case UniScene.SkinComponentsType.Body: _fashionBody = id; break;
                case UniScene.SkinComponentsType.Head: _fashionHead = id; break;
                case UniScene.SkinComponentsType.Face: _fashionExpression = id; break;
                case UniScene.SkinComponentsType.Wing: _fashionWing = id; break;
                case UniScene.SkinComponentsType.LeftHand:
                case UniScene.SkinComponentsType.RightHand: _fashionWeapon = id; break;
                case UniScene.SkinComponentsType.VFXBody: _fashionSprite = id; break;
            }
        }

        public EquipDataForEntity Clone()
        {
            return (EquipDataForEntity)MemberwiseClone();
        }
    }
}
