using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>
/// Chat voice messages: received audio parts and playing them.
/// </summary>
public class VoiceManager : Singleton<VoiceManager>
{
}
