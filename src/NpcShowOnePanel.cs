using System;
using UnityEngine;
using Common;

/// <summary>
/// The single-NPC talk show of copies (UI/Panel/NpcShowOnePanel, through GlobalUI); the copy
/// progress screen hides itself while it is open.
/// </summary>
public class NpcShowOnePanel : UIScene
{
}
