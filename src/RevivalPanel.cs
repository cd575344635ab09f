using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>
/// Revive screen.
/// </summary>
public class RevivalPanel : UIScene
{
}
