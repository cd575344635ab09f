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

        public EquipDataForEntity Clone()
        {
            return (EquipDataForEntity)MemberwiseClone();
        }
    }
}
