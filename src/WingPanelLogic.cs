using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>
/// The wing of the local player.
/// </summary>
public class WingPanelLogic : Singleton<WingPanelLogic>
{
}
