using UnityEngine;

/// <summary>
/// Screen of the lucky coin draw.
/// Opened through SinglePanelMgr (GlobalUI); its view is "UI/Panel/LuckyCoinPanel".
/// </summary>
public class LuckyCoinPanel : UIScene
{
}
