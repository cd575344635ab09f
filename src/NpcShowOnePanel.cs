using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>
/// Shows one NPC talking.
/// </summary>
public class NpcShowOnePanel : UIScene
{
}
