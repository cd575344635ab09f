using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>
/// A skill prototype of the client.
/// </summary>
public class SkillProtoClient
{
}
