using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>
/// Marks a button that plays a click sound.
/// </summary>
public class UIButtonDefine : MonoBehaviour
{
}
