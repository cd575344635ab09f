using UnityEngine;

/// <summary>
/// The publisher logo shown at start.
/// Opened through SinglePanelMgr (GlobalUI); its view is "UI/Panel/LogoTexAnimation".
/// </summary>
public class LogoTexAnimation : UIScene
{
}
