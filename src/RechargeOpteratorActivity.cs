using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>
/// Recharge operator activity page.
/// </summary>
public class RechargeOpteratorActivity
{
}
