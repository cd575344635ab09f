using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>
/// Shows one model.
/// </summary>
public class ShowOneModel : MonoBehaviour
{
}
