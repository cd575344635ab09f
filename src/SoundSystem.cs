using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>
/// Background music and sound effects.
/// </summary>
public class SoundSystem : Singleton<SoundSystem>
{
}
