using System.Text;
using UnityEngine;

/// <summary>
/// Shows a short text (mostly numbers) as a row of character images, like a bitmap font. Each
/// piece of the content names its characters and the image set they are drawn from (a set is a
/// marker character; '\0' is the default set). The composed text and tint are kept on the
/// component.
/// </summary>
public class UIArrayTexture : MonoBehaviour
{
    /// <summary>
    /// A piece of text and the image set its characters are drawn from.
    /// </summary>
    public struct StrAndChar
    {
        public string str;
        public char set;

        public StrAndChar(string str, char set = '\0')
        {
            this.str = str ?? string.Empty;
            this.set = set;
        }
    }

    private string m_text = string.Empty;
    private Color m_color = Color.white;
    private float m_fontScale = 1f;
    private StrAndChar[] m_content = new StrAndChar[0];

    /// <summary>
    /// The whole text shown.
    /// </summary>
    public string text
    {
        get { return m_text; }
        set { SetStrContent(m_color, new StrAndChar[] { new StrAndChar(value) }); }
    }

    public Color color
    {
        get { return m_color; }
        set { m_color = value; }
    }

    public StrAndChar[] content
    {
        get { return m_content; }
    }

    /// <summary>
    /// Opacity of the characters.
    /// </summary>
    public float alpha
    {
        get { return m_color.a; }
        set { m_color.a = Mathf.Clamp01(value); }
    }

    public float fontScale
    {
        get { return m_fontScale; }
    }

    /// <summary>
    /// Scales the character images (1 is their natural size).
    /// </summary>
    public void SetFontScale(float scale)
    {
        m_fontScale = scale;
        transform.localScale = new Vector3(scale, scale, 1f);
    }

    /// <summary>
    /// Shows the pieces in order, tinted with color.
    /// </summary>
    public void SetStrContent(Color color, StrAndChar[] pieces)
    {
        m_color = color;
        m_content = pieces ?? new StrAndChar[0];
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < m_content.Length; i++)
        {
            sb.Append(m_content[i].str);
        }
        m_text = sb.ToString();
    }

    /// <summary>
    /// Shows str drawn from the image set set.
    /// </summary>
    public void SetStrContent(string str, char set = '\0')
    {
        SetStrContent(m_color, new StrAndChar[] { new StrAndChar(str, set) });
    }

    public void SetStrContent(Color color, string str, char set = '\0')
    {
        SetStrContent(color, new StrAndChar[] { new StrAndChar(str, set) });
    }

    public void SetStrContent(string str, Color color, char set = '\0')
    {
        SetStrContent(color, new StrAndChar[] { new StrAndChar(str, set) });
    }
}
