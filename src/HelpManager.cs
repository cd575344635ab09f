using Common;

/// <summary>
/// Opens the help window of a screen.
/// </summary>
public static class HelpManager
{
    /// <summary>
    /// Shows the help of the screen named panelName; onTop puts the window over every other
    /// screen instead of applying the exclusion rules.
    /// </summary>
    public static HelpPanel OpenHelpPanel(bool onTop, string panelName)
    {
        HelpPanel panel = UIManager.Instance.FindUISceneByType<HelpPanel>(true);
        if (panel == null)
        {
            panel = UIManager.Instance.OpenScene<HelpPanel>(Game.GlobalUI.GetPath(typeof(HelpPanel)), true, onTop);
        }
        else
        {
            panel.gameObject.SetActive(true);
        }
        if (panel != null)
        {
            panel.Show(panelName);
        }
        return panel;
    }
}
