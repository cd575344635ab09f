using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>
/// Treasure house reward screen.
/// </summary>
public class TreasurehouseRewardPanel : UIScene
{
}
