using System;
using UnityEngine;

/// <summary>
/// The success effect of a career transfer (the transfer screen's "succeed" object, which holds
/// its close button): shown for ShowSeconds when added, then the transfer screen closes.
/// </summary>
public class TransferSucceedPanel : MonoBehaviour
{
    public const float ShowSeconds = 3f;

    private float m_hideAt;

    void OnEnable()
    {
        m_hideAt = Time.time + ShowSeconds;
    }

    void Update()
    {
        if (Time.time >= m_hideAt)
            TransferPanel.Close();
    }
}
