using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>
/// VIP screen.
/// </summary>
public class VipPanel : UIScene
{
}
