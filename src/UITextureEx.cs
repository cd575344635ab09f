using UnityEngine;

/// <summary>
/// A texture widget that can be drawn grey, blurred (dimmed) or normal, and a helper copying a
/// render texture into a readable texture.
/// </summary>
public class UITextureEx : UITexture
{
    public static readonly Color GrayColor = new Color(0.5f, 0.5f, 0.5f, 1f);
    public static readonly Color BlurColor = new Color(1f, 1f, 1f, 0.5f);

    public enum Look
    {
        Normal,
        Gray,
        Blur,
    }

    private Look m_look = Look.Normal;

    public Look look
    {
        get { return m_look; }
    }

    public void SetGray()
    {
        m_look = Look.Gray;
        color = GrayColor;
    }

    public void SetBlur()
    {
        m_look = Look.Blur;
        color = BlurColor;
    }

    public void SetNormal()
    {
        m_look = Look.Normal;
        color = Color.white;
    }

    /// <summary>
    /// Copies the render texture's pixels into target.
    /// </summary>
    public static void CopyRT2Tex2D(RenderTexture source, Texture2D target)
    {
        if (source == null || target == null)
        {
            return;
        }
        RenderTexture previous = RenderTexture.active;
        RenderTexture.active = source;
        target.ReadPixels(new Rect(0, 0, Mathf.Min(source.width, target.width), Mathf.Min(source.height, target.height)), 0, 0);
        target.Apply();
        RenderTexture.active = previous;
    }
}
