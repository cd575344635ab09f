using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>
/// A title shown on a role.
/// </summary>
public class Title : MonoBehaviour
{
}
