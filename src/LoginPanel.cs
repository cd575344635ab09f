using UnityEngine;

/// <summary>
/// The account login screen of the platform sign-in.
/// Opened through SinglePanelMgr (GlobalUI); its view is "UI/Panel/LoginPanel".
/// </summary>
public class LoginPanel : UIScene
{
}
