using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>
/// Kinds of selected target.
/// </summary>
public enum TargetDefine
{
}
