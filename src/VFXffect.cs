using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>
/// A plain visual effect.
/// </summary>
public class VFXffect : VFXBase
{
}
