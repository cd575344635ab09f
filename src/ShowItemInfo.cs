using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>
/// An item to show (id and count).
/// </summary>
public class ShowItemInfo
{
}
