using UnityEngine;

/// <summary>
/// A list of choice buttons shown next to a clicked object.
/// Opened through SinglePanelMgr (GlobalUI); its view is "UI/Panel/SelectBtnPanel".
/// </summary>
public class SelectBtnPanel : UIScene
{
}
