using UnityEngine;

/// <summary>
/// Reveals the text of the label on its object one character at a time.
/// </summary>
public class TypeWriter : MonoBehaviour
{
    /// <summary>
    /// Characters shown per second.
    /// </summary>
    public float charsPerSecond = 20f;

    private UILabel m_label;
    private string m_fullText = string.Empty;
    private float m_shown;
    private bool m_running;

    public bool isFinished
    {
        get { return !m_running; }
    }

    /// <summary>
    /// Takes the label's current text and starts revealing it from the first character.
    /// </summary>
    public void ResetToBeginning()
    {
        m_label = GetComponent<UILabel>();
        m_fullText = m_label != null ? m_label.text : string.Empty;
        m_shown = 0f;
        m_running = true;
        Apply();
    }

    /// <summary>
    /// Shows the whole text at once.
    /// </summary>
    public void Finish()
    {
        m_shown = m_fullText.Length;
        m_running = false;
        Apply();
    }

    void Update()
    {
        if (!m_running)
        {
            return;
        }
        m_shown += charsPerSecond * Time.deltaTime;
        if (m_shown >= m_fullText.Length)
        {
            Finish();
            return;
        }
        Apply();
    }

    private void Apply()
    {
        if (m_label != null)
        {
            m_label.text = m_fullText.Substring(0, Mathf.Min(m_fullText.Length, (int)m_shown));
        }
    }
}
