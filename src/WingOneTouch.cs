using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>
/// Wing one-touch level-up screen.
/// </summary>
public class WingOneTouch : UIScene
{
}
