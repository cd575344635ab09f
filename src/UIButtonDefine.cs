using System;
using UnityEngine;

/// <summary>
/// Marks a button that plays a click sound: type is the sound event played (EventSound.play);
/// its UI sound row is type + 1.
/// </summary>
public class UIButtonDefine : MonoBehaviour
{
    public int type;
}
