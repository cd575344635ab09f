using Common;
using UnityEngine;

/// <summary>
/// Background of the start and login flow, with one line of progress tips ("connecting",
/// "authenticated", ...). It stays open under the login screens until LoginState is left.
/// </summary>
public class StartBgPanel : UIScene
{
    public const string ResPath = "UI/Panel/StartBgPanel";

    private UILabel m_tips;
    private string m_tipsText = string.Empty;

    /// <summary>
    /// Opens the background, or shows the one already open.
    /// </summary>
    public static StartBgPanel Open()
    {
        StartBgPanel panel = UIManager.Instance.FindUISceneByType<StartBgPanel>(true);
        if (panel == null)
        {
            panel = UIManager.Instance.OpenScene<StartBgPanel>(ResPath);
        }
        else
        {
            panel.gameObject.SetActive(true);
        }
        return panel;
    }

    public static void Close()
    {
        StartBgPanel panel = UIManager.Instance.FindUISceneByType<StartBgPanel>(true);
        if (panel != null)
        {
            UIManager.Instance.CloseScene(panel);
        }
    }

    protected override void OnUIResLoaded()
    {
        m_tips = GetChildComponent<UILabel>("Tips");
        ApplyTips();
    }

    /// <summary>
    /// Shows str as the progress tips line (kept until the view loads).
    /// </summary>
    public void SetShowTips(string str)
    {
        m_tipsText = str ?? string.Empty;
        ApplyTips();
    }

    public string tipsText
    {
        get { return m_tipsText; }
    }

    private void ApplyTips()
    {
        if (m_tips != null)
        {
            m_tips.text = m_tipsText;
            m_tips.gameObject.SetActive(!string.IsNullOrEmpty(m_tipsText));
        }
    }
}
