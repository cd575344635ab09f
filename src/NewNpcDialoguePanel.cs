using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>
/// NPC dialogue screen.
/// </summary>
public class NewNpcDialoguePanel : UIScene
{
}
