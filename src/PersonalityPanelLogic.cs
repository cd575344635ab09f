using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>
/// Personality (portrait) limits.
/// </summary>
public static class PersonalityPanelLogic
{
}
