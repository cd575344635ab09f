/*
 * Holds asset file extension constants and small helpers for loading through Unity's Resources and
 * for building project-relative asset paths.
 */
using System;
using UnityEngine;

public class AssetsUtils
{
    public static readonly string m_extUpg = ".upg";
    public static readonly string m_extPrefab = ".prefab";
    public static readonly string m_extTtf = ".ttf";
    public static readonly string m_extMp3 = ".mp3";
    public static readonly string m_extWma = ".wma";
    public static readonly string m_extOgg = ".ogg";
    public static readonly string m_extAsset = ".asset";
    public static readonly string m_extUnity = ".unity";
    public static readonly string m_extJpg = ".jpg";
    public static readonly string m_extPng = ".png";
    public static readonly string m_extBytes = ".bytes";
    public static readonly string m_extExr = ".exr";
    public static readonly string m_uiAssetsPath = "Assets/Resources/UI/Panel/Panel.prefab";

    public static UnityEngine.Object ResourcesLoad(string resPathWithOutExt, Type type, string extension=null)
    {
        UnityEngine.Object asset = null;

        // Resources.Load takes a path relative to a Resources folder without extension and returns
        // null when nothing of that type matches.
        asset = Resources.Load(resPathWithOutExt, type);

        return asset;
    }

    public static string GetAssetPath(string resPathWithOutExt, string extension)
    {
        // Paths not already rooted at "Assets/" are treated as Resources-relative: "UI/Icon" with
        // ".png" gives "Assets/Resources/UI/Icon.png", while "Assets/Art/a" with ".png" only gets
        // the extension added.
        if (!resPathWithOutExt.StartsWith("Assets/"))
        {
            return "Assets/Resources/" + resPathWithOutExt + extension;
        }
        return resPathWithOutExt + extension;
    }
}
