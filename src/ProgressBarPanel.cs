using UnityEngine;

/// <summary>
/// A progress bar screen for timed actions (gathering, using items).
/// Opened through SinglePanelMgr (GlobalUI); its view is "UI/Panel/ProgressBarPanel".
/// </summary>
public class ProgressBarPanel : UIScene
{
}
