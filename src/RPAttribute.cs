using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>
/// Rank page attribute.
/// </summary>
public class RPAttribute
{
}
