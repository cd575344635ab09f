using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>
/// A voice answer.
/// </summary>
public class VocieAnswer
{
}
