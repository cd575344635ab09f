using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>
/// Reference item.
/// </summary>
public class ReferenceItem
{
}
