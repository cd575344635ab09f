using Common;
using UnityEngine;

/// <summary>
/// Covers the screen while resources are checked and updated; shows the client and resource
/// versions ("CV x", "GV y") at the bottom when asked.
/// </summary>
public class UpdatingPanel : UIScene
{
    private bool m_showVersion = true;

    public bool versionShown
    {
        get { return m_showVersion; }
    }

    public override UISceneType sceneType
    {
        get { return UISceneType.Top; }
    }

    protected override void OnUIResLoaded()
    {
        Refresh();
    }

    public void ShowVersionInfo(bool show)
    {
        m_showVersion = show;
        Refresh();
    }

    private void Refresh()
    {
        if (!hasLoaded)
        {
            return;
        }
        UILabel version = GetChildComponent<UILabel>("Anchor/Version");
        if (version != null)
        {
            version.gameObject.SetActive(m_showVersion);
            version.text = "CV " + Singleton<LocalVersion>.Instance.appVersion + "  GV " + Singleton<LocalVersion>.Instance.resVersion;
        }
    }
}
