using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>
/// Left part of the main screen.
/// </summary>
public class MainLeft : MonoBehaviour
{
}
