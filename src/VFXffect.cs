using System;
using UnityEngine;

/// <summary>
/// A plain visual effect (a prefab of particles and animations) played through VFXManager.
/// </summary>
public class VFXffect : VFXBase
{
}
