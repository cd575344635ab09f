namespace Guide
{
    /// <summary>
    /// The panel that introduces a newly opened game system. SinglePanelMgr fetches it from the
    /// global UI group and strips its collider so it never blocks clicks; its prefab is art,
    /// so without one it is a blank panel.
    /// </summary>
    public class NewSystemGuidePanel : UIScene
    {
    }
}
