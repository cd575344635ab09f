using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>
/// Loading screen between maps that share resources.
/// </summary>
public class SameResLoadingPanel : UIScene
{
}
