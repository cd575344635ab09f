using UnityEngine;

/// <summary>
/// Screen of the camera settings (view distance and angle).
/// Opened through SinglePanelMgr (GlobalUI); its view is "UI/Panel/CameraSetting".
/// </summary>
public class CameraSetting : UIScene
{
}
