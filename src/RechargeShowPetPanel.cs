using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>
/// Shows a recharge reward pet.
/// </summary>
public class RechargeShowPetPanel : UIScene
{
}
