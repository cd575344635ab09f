using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads the textures and materials screens show at run time (backgrounds, portraits, banners)
/// and unloads them again. Loads go through ResManager (Resources in this build; a missing
/// texture comes back as a placeholder). Every texture handed out is counted until unloaded;
/// Sweep drops what is left when a scene changes.
/// </summary>
public class TextureLoader
{
    /// <summary>
    /// Shader of the materials built for masked textures.
    /// </summary>
    public const string DefaultMaskShader = "Unlit/Transparent Colored";

    private static readonly Dictionary<Texture, int> s_loaded = new Dictionary<Texture, int>();

    private static void Track(UnityEngine.Object obj)
    {
        Texture tex = obj as Texture;
        if (tex == null)
        {
            return;
        }
        int count;
        s_loaded.TryGetValue(tex, out count);
        s_loaded[tex] = count + 1;
    }

    /// <summary>
    /// Loads the texture at path (a resource path such as "Textures/UI/BG_Pet") and calls
    /// callback with it, or with null when it cannot be loaded. flag is the load priority.
    /// </summary>
    public static void AsyncLoadTexture(string path, Action<UnityEngine.Object> callback, int flag = 0)
    {
        Res.ResManager.Instance.LoadAsset(path, delegate (UnityEngine.Object obj, string p, object[] arr)
        {
            Track(obj);
            if (callback != null)
            {
                callback(obj);
            }
        }, (byte)Mathf.Clamp(flag, 0, 255));
    }

    /// <summary>
    /// AsyncLoadTexture with a priority or cache option given as one of the load enums.
    /// </summary>
    public static void AsyncLoadTexture<TFlag>(string path, Action<UnityEngine.Object> callback, TFlag flag) where TFlag : struct, Enum
    {
        AsyncLoadTexture(path, callback, Convert.ToInt32(flag));
    }

    /// <summary>
    /// Loads the texture at path at once; null when it cannot be loaded.
    /// </summary>
    public static Texture2D SyncloadTexture(string path)
    {
        Texture2D tex = Res.ResManager.Instance.SyncLoadAsset(path) as Texture2D;
        Track(tex);
        return tex;
    }

    /// <summary>
    /// Loads folder + name as a texture and hands callback a new material drawing it with the
    /// default masked shader (null when the texture cannot be loaded).
    /// </summary>
    public static void AsyncLoadMaterialWithDefaultMask(string folder, string name, Action<UnityEngine.Object> callback)
    {
        AsyncLoadTexture(folder + name, delegate (UnityEngine.Object obj)
        {
            Texture tex = obj as Texture;
            Material material = null;
            if (tex != null)
            {
                material = new Material(Shader.Find(DefaultMaskShader));
                material.mainTexture = tex;
            }
            if (callback != null)
            {
                callback(material);
            }
        });
    }

    /// <summary>
    /// Sizes the widget to the texture obj (its pixel size).
    /// </summary>
    public static void ResizeUIByObj(UITexture widget, UnityEngine.Object obj)
    {
        Texture tex = obj as Texture;
        if (widget == null || tex == null)
        {
            return;
        }
        widget.width = tex.width;
        widget.height = tex.height;
    }

    /// <summary>
    /// Gives back a texture from this loader; the asset is unloaded once no user is left.
    /// </summary>
    public static void UnloadTexture(Texture tex)
    {
        if (tex == null)
        {
            return;
        }
        int count;
        if (s_loaded.TryGetValue(tex, out count))
        {
            if (count > 1)
            {
                s_loaded[tex] = count - 1;
                return;
            }
            s_loaded.Remove(tex);
        }
        Resources.UnloadAsset(tex);
    }

    /// <summary>
    /// UnloadTexture, then clears the caller's reference.
    /// </summary>
    public static void UnloadTexture<T>(ref T tex) where T : Texture
    {
        UnloadTexture((Texture)tex);
        tex = null;
    }

    /// <summary>
    /// Unloads a material built by AsyncLoadMaterialWithDefaultMask and its texture.
    /// </summary>
    public static void UnloadMaterial(Material material)
    {
        if (material == null)
        {
            return;
        }
        UnloadTexture(material.mainTexture);
        UnityEngine.Object.Destroy(material);
    }

    /// <summary>
    /// Unloads every texture still handed out.
    /// </summary>
    public static void Sweep()
    {
        List<Texture> all = new List<Texture>(s_loaded.Keys);
        s_loaded.Clear();
        for (int i = 0; i < all.Count; i++)
        {
            Resources.UnloadAsset(all[i]);
        }
    }
}

namespace GameData
{
    /// <summary>
    /// TextureLoader under the name GameData.TextureLoader.
    /// </summary>
    public class TextureLoader : global::TextureLoader
    {
    }
}
