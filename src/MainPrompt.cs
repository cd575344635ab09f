using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>
/// Main screen prompts of menu functions.
/// </summary>
public static class MainPrompt
{
}
