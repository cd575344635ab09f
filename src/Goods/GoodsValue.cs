using System;
using System.Globalization;
using UnityEngine;
using Database;
using Locale;

namespace Goods
{
    /// <summary>
    /// Values the item screens share: the colours and names of item qualities, the names of item
    /// and equipment kinds, and tuning values read from the global setup table (Cfgglobalsetup)
    /// with the default the caller gives when the table lacks the key.
    /// Qualities run from 0 (white) to 5 (red); unknown qualities show as white.
    /// </summary>
    public static class GoodsValue
    {
        static readonly Color[] s_qualityColors =
        {
            new Color(1f, 1f, 1f),              // 0: white
            new Color(0.2f, 0.86f, 0.2f),       // 1: green
            new Color(0.2f, 0.6f, 1f),          // 2: blue
            new Color(0.78f, 0.31f, 1f),        // 3: purple
            new Color(1f, 0.55f, 0.1f),         // 4: orange
            new Color(1f, 0.2f, 0.2f),          // 5: red
        };

        static readonly Color[] s_effectColors =
        {
            new Color(0.1f, 0.1f, 0.1f),
            new Color(0.02f, 0.25f, 0.02f),
            new Color(0.02f, 0.12f, 0.3f),
            new Color(0.2f, 0.04f, 0.3f),
            new Color(0.3f, 0.12f, 0.0f),
            new Color(0.3f, 0.02f, 0.02f),
        };

        static int QualityIndex(int quality)
        {
            return quality < 0 || quality >= s_qualityColors.Length ? 0 : quality;
        }

        public static Color GetColor(int quality)
        {
            return s_qualityColors[QualityIndex(quality)];
        }

        /// <summary>The quality colour as the NGUI colour tag wants it ("rrggbb").</summary>
        public static string GetRGBColor(int quality)
        {
            Color c = GetColor(quality);
            return string.Format("{0:x2}{1:x2}{2:x2}", (int)(c.r * 255f), (int)(c.g * 255f), (int)(c.b * 255f));
        }

        /// <summary>The colour of an item name in its tips; the same as the quality colour.</summary>
        public static Color GetTipsNameColor(int quality)
        {
            return GetColor(quality);
        }

        /// <summary>The outline colour of a label drawn in a quality colour.</summary>
        public static Color GetEffectColor(int quality)
        {
            return s_effectColors[QualityIndex(quality)];
        }

        /// <summary>The name of a quality (white, green, blue, purple, orange, red).</summary>
        public static string GetQualityColorName(int quality)
        {
            switch (quality)
            {
                case 0: return TextManager.GetText_S(TextDef.color_white);
                case 1: return TextManager.GetText_S(TextDef.color_green);
                case 2: return TextManager.GetText_S(TextDef.color_blue);
                case 3: return TextManager.GetText_S(TextDef.bussy_quality_purple);
                case 4: return TextManager.GetText_S(TextDef.color_yellow);
                case 5: return TextManager.GetText_S(TextDef.bussy_quality_red);
                default: return string.Empty;
            }
        }

        /// <summary>The name of a quality grade (pet star grades use the same names).</summary>
        public static string GetQualityName(int quality)
        {
            return GetQualityColorName(quality);
        }

        /// <summary>
        /// The stat bonus of an equipment quality, as a fraction: the quality-th value of the
        /// "equip_quality_improve" setup array.
        /// </summary>
        public static float GetQualityImprove(int quality)
        {
            float[] values = GetFloatArray("equip_quality_improve", new float[] { 0f, 0.1f, 0.2f, 0.3f, 0.4f, 0.5f });
            return quality >= 0 && quality < values.Length ? values[quality] : 0f;
        }

        /// <summary>The name of an equipment slot (EquipmentDefine.EquipmentType).</summary>
        public static string GetEquipTypeName(int type)
        {
            switch ((EquipmentDefine.EquipmentType)type)
            {
                case EquipmentDefine.EquipmentType.Weapon: return TextManager.GetText_S(TextDef.goods_weapon);
                case EquipmentDefine.EquipmentType.Helmet: return TextManager.GetText_S(TextDef.goods_helmet);
                case EquipmentDefine.EquipmentType.Breastplate: return TextManager.GetText_S(TextDef.goods_breastplate);
                case EquipmentDefine.EquipmentType.Trousers: return TextManager.GetText_S(TextDef.goods_trousers);
                case EquipmentDefine.EquipmentType.Boot: return TextManager.GetText_S(TextDef.goods_boot);
                case EquipmentDefine.EquipmentType.Necklace: return TextManager.GetText_S(TextDef.goods_neckace);
                case EquipmentDefine.EquipmentType.Ring: return TextManager.GetText_S(TextDef.goods_ring);
                case EquipmentDefine.EquipmentType.Earrings: return TextManager.GetText_S(TextDef.goods_earrings);
                case EquipmentDefine.EquipmentType.Wing: return TextManager.GetText_S(TextDef.wingTitle);
                default: return string.Empty;
            }
        }

        /// <summary>
        /// The kind of a piece of equipment for its tips: a weapon names the weapon kind of its
        /// career (equipClass, the career that wears it: Cfgplayer_desc.weapon), anything else its slot.
        /// </summary>
        public static string GetEquipType(int equipClass, int type)
        {
            if (type == (int)EquipmentDefine.EquipmentType.Weapon)
            {
                Cfgplayer_desc career = Cfgplayer_desc.Get(equipClass);
                return TextManager.Instance.GetWeaponTextByType(career != null ? career.weapon : 0);
            }
            return GetEquipTypeName(type);
        }

        /// <summary>
        /// The kind of an item (Cfgitem.itemType) for its tips: a gem (4, the kind the inlay screen
        /// takes), furniture (ItemType.Furniture), a fragment (28, the kind whose cell shows the
        /// piece mark), fashion, or else an item.
        /// </summary>
        public static string GetItemType(int itemType)
        {
            switch (itemType)
            {
                case 4: return TextManager.GetText_S(TextDef.goods_gem);
                case 28: return TextManager.GetText_S(TextDef.goods_piece);
                case (int)ItemType.Furniture: return TextManager.GetText_S(TextDef.goods_furniture);
                case (int)ItemType.Fashion:
                case (int)ItemType.Fashion_Special: return TextManager.GetText_S(TextDef.goods_fashion);
                default: return TextManager.GetText_S(TextDef.goods_item);
            }
        }

        /// <summary>The name of the career an equipment rank row belongs to.</summary>
        public static string GetEquipCareer(int career)
        {
            return PlayerCareer.GetCareerName(career);
        }

        /// <summary>A rank number as the rank texts show it.</summary>
        public static string GetStringByNumber(int number)
        {
            return number.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>How many bag slots a new player has unlocked.</summary>
        public static int GetDefaultBox()
        {
            return GetInt("bag_default_num", 25);
        }

        static string GetSetting(string key)
        {
            string text = Cfgglobalsetup.GetString(key);
            return string.IsNullOrEmpty(text) ? null : text;
        }

        public static int GetInt(string key, int defaultValue)
        {
            string text = GetSetting(key);
            int value;
            return text != null && int.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue)
        {
            string text = GetSetting(key);
            float value;
            return text != null && float.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        /// <summary>A setup value of numbers separated by ',' (or '|' / ';').</summary>
        public static float[] GetFloatArray(string key, float[] defaultValue)
        {
            string text = GetSetting(key);
            if (string.IsNullOrEmpty(text))
            {
                return defaultValue;
            }
            string[] parts = text.Split(new char[] { ',', '|', ';' }, StringSplitOptions.RemoveEmptyEntries);
            float[] values = new float[parts.Length];
            for (int i = 0; i < parts.Length; ++i)
            {
                if (!float.TryParse(parts[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out values[i]))
                {
                    return defaultValue;
                }
            }
            return values.Length == 0 ? defaultValue : values;
        }
    }
}
