using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>
/// A visual effect instance.
/// </summary>
public class VFXBase : MonoBehaviour
{
}
