using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>
/// Special item show screen.
/// </summary>
public class SpicalShowPanel : UIScene
{
}
