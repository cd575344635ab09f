using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>
/// NPC shop data.
/// </summary>
public class NPCShop : Singleton<NPCShop>
{
}
