using UnityEngine;

/// <summary>
/// Screen offering to use a newly obtained item at once.
/// Opened through SinglePanelMgr (GlobalUI); its view is "UI/Panel/AutoUseItemPanel".
/// </summary>
public class AutoUseItemPanel : UIScene
{
}
