using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>
/// The NPC shop container screen.
/// </summary>
public class NPCShopContainerPanel : UIScene
{
}
