using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>
/// Chat lines of the main screen.
/// </summary>
public class SimpleChatPanel : MonoBehaviour
{
}
