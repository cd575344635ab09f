using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>
/// Marriage proposal screen.
/// </summary>
public class ProposePanel : UIScene
{
}
