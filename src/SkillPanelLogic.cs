using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>
/// Skill descriptions and the skills shown per career.
/// </summary>
public class SkillPanelLogic : Singleton<SkillPanelLogic>
{
}
