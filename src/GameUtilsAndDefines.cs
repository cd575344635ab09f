using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>Easing and colour-tag helpers.</summary>
public static class EasyMath
{
    /// <summary>Cubic ease-out between start and end at t in [0, 1].</summary>
    public static float easeOutCubic(float start, float end, float t)
    {
        t -= 1f;
        return (end - start) * (t * t * t + 1f) + start;
    }

    /// <summary>Cubic ease-in between start and end at t in [0, 1].</summary>
    public static float easeInCubic(float start, float end, float t)
    {
        return (end - start) * t * t * t + start;
    }

    /// <summary>
    /// Wraps text in the NGUI colour tag of a 0xRRGGBB colour (a colour above 0xFFFFFF is taken
    /// as 0xRRGGBBAA and its alpha dropped).
    /// </summary>
    public static string DecodeUInt32ToString(string str, int color)
    {
        uint c = (uint)color;
        if (c > 0xFFFFFFu)
        {
            c >>= 8;
        }
        return string.Format("[{0:x6}]{1}[-]", c & 0xFFFFFFu, str);
    }
}

/// <summary>
/// A move from one point to another over a duration, eased separately on x and on y (which
/// bends the path); z follows x's easing.
/// </summary>
public class ComplexCurve
{
    public enum iTweenType
    {
        linear,
        easeInCubic,
        easeOutCubic,
    }

    private readonly float m_duration;
    private readonly Vector3 m_from;
    private readonly Vector3 m_to;
    private readonly iTweenType m_xType;
    private readonly iTweenType m_yType;
    private float m_time;

    public ComplexCurve(float duration, Vector3 from, Vector3 to, iTweenType xType, iTweenType yType)
    {
        m_duration = duration;
        m_from = from;
        m_to = to;
        m_xType = xType;
        m_yType = yType;
    }

    private static float Ease(iTweenType type, float start, float end, float t)
    {
        switch (type)
        {
            case iTweenType.easeInCubic: return EasyMath.easeInCubic(start, end, t);
            case iTweenType.easeOutCubic: return EasyMath.easeOutCubic(start, end, t);
            default: return Mathf.Lerp(start, end, t);
        }
    }

    /// <summary>Moves on by deltaTime; answers the new position, or null once the curve has ended.</summary>
    public Vector3? UpdateCurvePosByDeltaTime(float deltaTime)
    {
        if (m_time >= m_duration)
        {
            return null;
        }
        m_time += deltaTime;
        float t = m_duration <= 0f ? 1f : Mathf.Clamp01(m_time / m_duration);
        return new Vector3(Ease(m_xType, m_from.x, m_to.x, t), Ease(m_yType, m_from.y, m_to.y, t), Ease(m_xType, m_from.z, m_to.z, t));
    }
}

/// <summary>Highest refine, star and quality reached, for the wardrobe's unlock conditions.</summary>
public static class DataUtil
{
    /// <summary>The highest refine level among the equipment slots.</summary>
    public static int EquipRefineMaxLevel()
    {
        int max = 0;
        for (int i = 0; i < (int)EquipmentDefine.EquipmentType.Count; ++i)
        {
            max = Math.Max(max, Singleton<EquipRefiningManager>.Instance.GetLevelByType(i));
        }
        return max;
    }

    /// <summary>The highest star level among the equipment slots.</summary>
    public static int EquipStarMaxLevel()
    {
        int max = 0;
        for (int i = 0; i < (int)EquipmentDefine.EquipmentType.Count; ++i)
        {
            max = Math.Max(max, Singleton<EquipUpStarManager>.Instance.GetStarLvByType((byte)i));
        }
        return max;
    }

    /// <summary>How many worn pieces have at least this quality.</summary>
    public static int EquipQuliaty(int quality)
    {
        int count = 0;
        foreach (Goods.GoodsInfoBase goods in Goods.BackpackInfoManager.Instance.GetBaseInfo(Goods.ContainerType.Item_Location_Dress))
        {
            Goods.EquipInfo equip = goods as Goods.EquipInfo;
            if (equip != null && equip.m_quality >= quality)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>How many owned pets have at least this quality.</summary>
    public static int PetQuliaty(int quality)
    {
        int count = 0;
        List<MountAndPet.MAPNode> pets = Singleton<MountAndPet.MAndPManager>.Instance.GetSortPet();
        if (pets != null)
        {
            foreach (MountAndPet.MAPNode pet in pets)
            {
                if (pet != null && pet.IsLight && pet.Quality >= quality)
                {
                    count++;
                }
            }
        }
        return count;
    }
}

/// <summary>Indices of the server's switch values (GameSettingData) the systems read.</summary>
public static class GameDefines
{
    public static class GlobalIntDef
    {
        /// <summary>Switches that turn whole features on or off.</summary>
        public enum GD_BranchSwitch : uint
        {
            Rank = 1673700,
            Gemstone_drawing_activity = 1673701,
            Gemstone_collect_activity = 1673702,
            Recharge_activity = 1673703,
            First_charge_gift = 1673704,
        }
    }
}

/// <summary>Server-indexed switch values read through GameSettingData.</summary>
public enum EnumIndexedServerData : uint
{
    IsAppUpgrade = 1673710,
}

/// <summary>Server-indexed property switches read through GameSettingData.</summary>
public enum EnumIndexedPropInfo
{
    matrixPersonalityStory = 1673711,
}

/// <summary>Local switch indices read through GameSettingData.</summary>
public static class GameSettingLocal
{
    public const uint PersonalityPicFunc = 1673712u;
}

/// <summary>Tags of the player's settings read through GameSettingData.</summary>
public enum GameSettingTagEnum : uint
{
    OpenInfo = 1673713,
}

/// <summary>Server data slots read through GameSettingData.TryGetServerDataFromDict.</summary>
public enum GameSettingType : ushort
{
    GST_LOGIN_DAYS = 25021,
}

/// <summary>Read-only player variables (accumulated recharge and its prize level).</summary>
public enum GameSetting_PlayerVarReadOnly : ushort
{
    Player_AccCharge = 40,
    Player_AccChargePrizeLevel = 41,
}

/// <summary>Kinds of specific (scripted) events.</summary>
public static class GameDefine_Globe
{
    public enum SPECIFIC_EVENT : uint
    {
        USE_TEMP_WEAPON_SKILL = 1,
        USE_TEMP_GODDESS_SKILL = 2,
    }
}

/// <summary>Item kinds of the bag, as the item table's type column numbers them.</summary>
public static class Backpack
{
    public enum Type
    {
        Seed = 60,
        Fertilizer = 61,
    }
}

/// <summary>Equipment kinds of the item system.</summary>
public static class ItemSystem
{
    public enum EEquipType : byte
    {
        EE_Wings = 9,
    }
}
