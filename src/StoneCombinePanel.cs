using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>
/// Floating stone combine screen.
/// </summary>
public class StoneCombinePanel : UIScene
{
}
