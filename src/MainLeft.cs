using System;
using UnityEngine;

/// <summary>
/// The left part of the main screen (its "Left" object: task and team tracking); Destroy tidies
/// it when the main screen goes away.
/// </summary>
public class MainLeft : MonoBehaviour
{
    private bool m_destroyed;

    public bool destroyed { get { return m_destroyed; } }

    /// <summary>Called by the main screen before it is destroyed.</summary>
    public void Destroy()
    {
        m_destroyed = true;
        gameObject.SetActive(false);
    }
}
