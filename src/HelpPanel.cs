using Common;
using UnityEngine;

/// <summary>
/// The help window of a screen (its "Help" button): it names the screen whose help is shown and
/// closes on its close button. Opened through HelpManager.
/// </summary>
public class HelpPanel : UIScene
{
    private string m_panelName = string.Empty;

    /// <summary>
    /// Type name of the screen whose help is shown.
    /// </summary>
    public string panelName
    {
        get { return m_panelName; }
    }

    public override UISceneType sceneType
    {
        get { return UISceneType.Popup; }
    }

    public void Show(string panel)
    {
        m_panelName = panel ?? string.Empty;
        Refresh();
    }

    protected override void OnUIResLoaded()
    {
        Transform close = rootTransform.Find("Anchor/BtnClose");
        if (close != null)
        {
            UIEventListener.Get(close.gameObject).onClick = delegate (GameObject go) { UIManager.Instance.CloseScene(this); };
        }
        Refresh();
    }

    private void Refresh()
    {
        UILabel title = GetChildComponent<UILabel>("Anchor/Title");
        if (title != null)
        {
            title.text = m_panelName;
        }
    }
}
