using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>
/// The weapon material copy; it also formats the count downs the copies show on the main screen.
/// </summary>
public class WeaponMaterialManager : Singleton<WeaponMaterialManager>
{
    /// <summary>Seconds as "mm:ss", or "h:mm:ss" from one hour on.</summary>
    public string TransTimeFormat(uint seconds)
    {
        uint hours = seconds / 3600;
        uint minutes = seconds % 3600 / 60;
        uint secs = seconds % 60;
        if (hours > 0)
            return string.Format("{0}:{1:D2}:{2:D2}", hours, minutes, secs);
        return string.Format("{0:D2}:{1:D2}", minutes, secs);
    }
}
