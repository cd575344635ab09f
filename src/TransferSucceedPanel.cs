using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>
/// Transfer success effect.
/// </summary>
public class TransferSucceedPanel : MonoBehaviour
{
}
