using System;
using UnityEngine;

/// <summary>
/// The success effect of a career transfer (the transfer screen's "succeed" object): shown for
/// ShowSeconds when added, then hidden.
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
            gameObject.SetActive(false);
    }
}
