using UnityEngine;

/// <summary>
/// Screen of the player's personal profile and portrait.
/// Opened through SinglePanelMgr (GlobalUI); its view is "UI/Panel/PersonalityPanel".
/// </summary>
public class PersonalityPanel : UIScene
{
}
