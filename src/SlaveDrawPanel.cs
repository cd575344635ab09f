using UnityEngine;

/// <summary>
/// Screen of the servant draw.
/// Opened through SinglePanelMgr (GlobalUI); its view is "UI/Panel/SlaveDrawPanel".
/// </summary>
public class SlaveDrawPanel : UIScene
{
}
