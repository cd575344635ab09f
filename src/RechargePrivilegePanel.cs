using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>
/// Recharge privilege page.
/// </summary>
public class RechargePrivilegePanel : MonoBehaviour
{
}
