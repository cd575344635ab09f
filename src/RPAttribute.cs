using System;
using UnityEngine;

/// <summary>
/// The attribute page of a ranked player in the rank screen (its third-level panel is named
/// after this type).
/// </summary>
public class RPAttribute : MonoBehaviour
{
}
