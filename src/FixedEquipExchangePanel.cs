using UnityEngine;

/// <summary>
/// Screen exchanging materials for fixed equipment.
/// Opened through SinglePanelMgr (GlobalUI); its view is "UI/Panel/FixedEquipExchangePanel".
/// </summary>
public class FixedEquipExchangePanel : UIScene
{
}
