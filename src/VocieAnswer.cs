using System;

/// <summary>
/// A voice answer of the all-people answer activity: the audio key, its length in seconds and
/// whether the local player has played it.
/// </summary>
public class VocieAnswer
{
    public string audio;
    public float duration;
    public bool isRead;
}
