using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>
/// Fires when a value crosses a threshold.
/// </summary>
public class ThresholdValueTrigger
{
}
