using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>
/// Weapon up page.
/// </summary>
public class WeaponUpPanel
{
}
