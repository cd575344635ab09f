using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>
/// Server data keys of GameSettingData.
/// </summary>
public enum ServerData
{
}
