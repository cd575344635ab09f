using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>
/// Chat part of the team screen.
/// </summary>
public class NewteamChatPanel : MonoBehaviour
{
}
