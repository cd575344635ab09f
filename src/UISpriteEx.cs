using UnityEngine;

/// <summary>
/// A sprite that can be drawn grey (locked), tinted, or normal, and helpers that copy a sprite
/// into a render texture (to make a head picture from the head atlas).
/// </summary>
public class UISpriteEx : UISprite
{
    public static readonly Color GrayColor = new Color(0.5f, 0.5f, 0.5f, 1f);

    private Color m_normalColor = Color.white;
    private bool m_changed;

    /// <summary>
    /// True while drawn grey or tinted.
    /// </summary>
    public bool isChanged
    {
        get { return m_changed; }
    }

    private void Remember()
    {
        if (!m_changed)
        {
            m_normalColor = color;
            m_changed = true;
        }
    }

    public void SetGray()
    {
        Remember();
        color = GrayColor;
    }

    public void TintColor(Color tint)
    {
        Remember();
        color = tint;
    }

    public void SetNormal()
    {
        if (m_changed)
        {
            color = m_normalColor;
            m_changed = false;
        }
    }

    /// <summary>
    /// A sprite on a new hidden object, to draw into a texture and then destroy.
    /// </summary>
    public static UISprite CreateTemUISprite()
    {
        GameObject go = new GameObject("TemUISprite");
        go.SetActive(false);
        return go.AddComponent<UISprite>();
    }

    /// <summary>
    /// A render texture the size of the sprite.
    /// </summary>
    public static RenderTexture CreateRTfromSpriteSize(UISprite sprite)
    {
        int w = sprite != null && sprite.width > 0 ? sprite.width : 100;
        int h = sprite != null && sprite.height > 0 ? sprite.height : 100;
        return new RenderTexture(w, h, 0);
    }

    /// <summary>
    /// Draws the sprite into the render texture (the active render target while drawing).
    /// </summary>
    public static void Convert2Texture(UISprite sprite, RenderTexture target)
    {
        if (sprite == null || target == null)
        {
            return;
        }
        RenderTexture previous = RenderTexture.active;
        RenderTexture.active = target;
        sprite.MarkAsChanged();
        RenderTexture.active = previous;
    }
}
