using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>
/// Word wrapping for labels.
/// </summary>
public static class WordwrapUtil
{
}
