using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>
/// Resource exchange page.
/// </summary>
public class ResExchangePanel : MonoBehaviour
{
}
