using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>
/// The weapon material copy.
/// </summary>
public class WeaponMaterialManager : Singleton<WeaponMaterialManager>
{
}
