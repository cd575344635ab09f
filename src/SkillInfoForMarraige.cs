using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>
/// A couple skill.
/// </summary>
public class SkillInfoForMarraige
{
}
