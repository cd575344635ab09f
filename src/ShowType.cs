using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>
/// Show effect kinds.
/// </summary>
public enum ShowType
{
}
