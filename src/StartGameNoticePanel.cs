using Common;
using UnityEngine;

/// <summary>
/// The game notice shown before login: a scrolling text with a close button. It opens by itself
/// when a new notice arrives (isAuto) or from the Notice button.
/// </summary>
public class StartGameNoticePanel : UIScene
{
    public const string ResPath = "UI/Panel/StartGameNoticePanel";

    private UILabel m_content;
    private string m_text = string.Empty;
    private bool m_isAuto;

    public static StartGameNoticePanel Open(bool isAuto = false)
    {
        StartGameNoticePanel panel = UIManager.Instance.FindUISceneByType<StartGameNoticePanel>(true);
        if (panel == null)
        {
            panel = UIManager.Instance.OpenScene<StartGameNoticePanel>(ResPath, true, true);
        }
        else
        {
            panel.gameObject.SetActive(true);
        }
        if (panel != null)
        {
            panel.m_isAuto = isAuto;
        }
        return panel;
    }

    public static void Close()
    {
        StartGameNoticePanel panel = UIManager.Instance.FindUISceneByType<StartGameNoticePanel>(true);
        if (panel != null)
        {
            UIManager.Instance.CloseScene(panel);
        }
    }

    /// <summary>
    /// True when the notice opened by itself at login rather than from the button.
    /// </summary>
    public bool isAuto
    {
        get { return m_isAuto; }
    }

    public string content
    {
        get { return m_text; }
    }

    protected override void OnUIResLoaded()
    {
        m_content = GetChildComponent<UILabel>("Anchor/Scroll/Content");
        Transform close = rootTransform.Find("Anchor/BtnClose");
        if (close != null)
        {
            UIEventListener.Get(close.gameObject).onClick = delegate (GameObject go) { Close(); };
        }
        Apply();
    }

    /// <summary>
    /// Shows the notice text (NGUI markup allowed).
    /// </summary>
    public void ShowContent(string text)
    {
        m_text = text ?? string.Empty;
        Apply();
    }

    private void Apply()
    {
        if (m_content != null)
        {
            m_content.text = m_text;
        }
    }
}
