using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>
/// Goddess transformation (wake) cards of the local player.
/// </summary>
public class TransformManager : Singleton<TransformManager>
{
}
