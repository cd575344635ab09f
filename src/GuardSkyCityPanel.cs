using UnityEngine;

/// <summary>
/// Screen of the sky city guard activity.
/// Opened through SinglePanelMgr (GlobalUI); its view is "UI/Panel/GuardSkyCityPanel".
/// </summary>
public class GuardSkyCityPanel : UIScene
{
}
