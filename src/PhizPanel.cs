using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>
/// Emote (phiz) part of the main screen.
/// </summary>
public class PhizPanel : MonoBehaviour
{
}
