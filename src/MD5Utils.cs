using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>
/// MD5 helpers.
/// </summary>
public static class MD5Utils
{
}
