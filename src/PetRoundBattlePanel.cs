using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>
/// Pet round battle screen.
/// </summary>
public class PetRoundBattlePanel : UIScene
{
}
