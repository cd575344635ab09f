using System;
using UnityEngine;

/// <summary>
/// Marks a button that plays a click sound: type is the sound (EventSound.SoundEvents; the UI
/// sound row is type + 1).
/// </summary>
public class UIButtonDefine : MonoBehaviour
{
    public EventSound.SoundEvents type = EventSound.SoundEvents.Click_Effect;
}
