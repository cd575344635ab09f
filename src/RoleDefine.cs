using System;
using System.Collections.Generic;
using UnityEngine;
using Common;
using Database;
using Locale;
using PelnoTra;

/// <summary>
/// Role constants and the helpers that tie a wealth (money) kind to the role property that holds
/// it and to its name. Config costs name a wealth by its "use type", the WealthType value.
/// </summary>
public static class RoleDefine
{
    /// <summary>Length limits of a role name (StringUtils.ByteLength).</summary>
    public const int nameMinNum = 4;
    public const int nameMaxNum = 14;
    /// <summary>Free memory (MB) below which taking a photo warns the player first.</summary>
    public const int CameraMemeryCheck = 200;

    /// <summary>The wealth kind a config cost names.</summary>
    public static WealthType GetWealthTypeOfUseType(int useType)
    {
        return (WealthType)useType;
    }

    /// <summary>The role property that holds a wealth.</summary>
    public static RolebaseAttribute GetRoleBaseAtrByWealthy(WealthType type)
    {
        switch (type)
        {
            case WealthType.Gold: return RolebaseAttribute.Gold;
            case WealthType.BindGold: return RolebaseAttribute.BindGold;
            case WealthType.Diamond: return RolebaseAttribute.Diamond;
            case WealthType.BindDiamond: return RolebaseAttribute.BindDiamond;
            case WealthType.MagicCrystal: return RolebaseAttribute.MagicCrystal;
            case WealthType.Prestige: return RolebaseAttribute.Prestige;
            case WealthType.Honor: return RolebaseAttribute.Honor;
            case WealthType.PurpleEssence: return RolebaseAttribute.PurpleEssence;
            case WealthType.GoldenEssence: return RolebaseAttribute.GoldenEssence;
            case WealthType.Exploit: return RolebaseAttribute.PripProp_PlayerExploit;
            case WealthType.Integral: return RolebaseAttribute.Integral;
            case WealthType.GroupBuyFreezeDiamond: return RolebaseAttribute.GroupBuyFreezeDiamond;
            default: return RolebaseAttribute.Gold;
        }
    }

    /// <summary>How much of a wealth (by config use type) the local player owns.</summary>
    public static int GetCoinNumByWealthyUseType(int useType)
    {
        RolePropertyComponent props = LPersistentData.props;
        if (props == null)
            return 0;
        return props.GetBaseProp<int>(GetRoleBaseAtrByWealthy(GetWealthTypeOfUseType(useType)));
    }

    /// <summary>The name of a wealth kind.</summary>
    public static string GetNameOfWealthyType(int wealthType)
    {
        switch ((WealthType)wealthType)
        {
            case WealthType.Gold: return TextManager.GetText_S(TextDef.role_gold);
            case WealthType.BindGold: return TextManager.GetText_S(TextDef.role_BindGold);
            case WealthType.Diamond:
            case WealthType.BindDiamond: return TextManager.GetText_S(TextDef.role_diamond);
            default: return ((WealthType)wealthType).ToString();
        }
    }

    /// <summary>The name of a wealth named by a config cost.</summary>
    public static string GetNameOfWealthyUseType(int useType)
    {
        return GetNameOfWealthyType((int)GetWealthTypeOfUseType(useType));
    }

    /// <summary>What kind of object the scene entity with this code is.</summary>
    public static RoleType GetRoleTypeByCode(ulong code)
    {
        if (WorldState.activeScene == null)
            return RoleType.None;
        object entity = WorldState.activeScene.entities.Find(code);
        if (entity is PelnoTra.Player)
            return RoleType.Player;
        if (entity is PelnoTra.Npc)
            return RoleType.Npc;
        if (entity is PelnoTra.Monster)
            return RoleType.Monster;
        if (entity is PelnoTra.Pet)
            return RoleType.Pet;
        if (entity is PelnoTra.Collection)
            return RoleType.Collection;
        if (entity is PelnoTra.MissionObject)
            return RoleType.Carrier;
        return RoleType.None;
    }
}
