using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>
/// Role constants and wealth helpers.
/// </summary>
public static class RoleDefine
{
}
