using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>
/// ID card tag selection screen.
/// </summary>
public class TabSelectPanel : UIScene
{
}
