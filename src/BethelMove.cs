using System;
using UnityEngine;

/// <summary>
/// Moves an object along a cubic Bezier curve (start, two control points, end) over a time,
/// optionally after a delay, then calls the end action.
/// </summary>
public class BethelMove : MonoBehaviour
{
    public delegate void MoveEndAction();

    private GameObject m_target;
    private Vector3 m_p0, m_p1, m_p2, m_p3;
    private float m_duration = 1f;
    private float m_delay;
    private float m_time;
    private bool m_playing;
    private bool m_hideAtEnd;
    private MoveEndAction m_onEnd;

    /// <summary>
    /// Sets the move: target moves from start through the control points to end in duration
    /// seconds after delay seconds; onEnd runs at the end, and hideAtEnd hides the target then.
    /// </summary>
    public void InitBethelMove(GameObject target, Vector3 start, Vector3 control1, Vector3 control2, Vector3 end,
        float duration, MoveEndAction onEnd = null, float delay = 0f, bool hideAtEnd = false)
    {
        m_target = target != null ? target : gameObject;
        m_p0 = start;
        m_p1 = control1;
        m_p2 = control2;
        m_p3 = end;
        m_duration = Mathf.Max(0.01f, duration);
        m_onEnd = onEnd;
        m_delay = Mathf.Max(0f, delay);
        m_hideAtEnd = hideAtEnd;
        m_time = 0f;
        m_playing = true;
        m_target.transform.position = start;
        m_target.SetActive(true);
    }

    /// <summary>Starts the move again from its start.</summary>
    public void PlayAgain()
    {
        m_time = 0f;
        m_playing = m_target != null;
        if (m_target != null)
        {
            m_target.transform.position = m_p0;
            m_target.SetActive(true);
        }
    }

    private static Vector3 Bezier(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
    {
        float u = 1f - t;
        return u * u * u * p0 + 3f * u * u * t * p1 + 3f * u * t * t * p2 + t * t * t * p3;
    }

    private void Update()
    {
        if (!m_playing || m_target == null)
        {
            return;
        }
        m_time += Time.deltaTime;
        float t = (m_time - m_delay) / m_duration;
        if (t < 0f)
        {
            return;
        }
        if (t >= 1f)
        {
            m_target.transform.position = m_p3;
            m_playing = false;
            if (m_hideAtEnd)
            {
                m_target.SetActive(false);
            }
            if (m_onEnd != null)
            {
                m_onEnd();
            }
            return;
        }
        m_target.transform.position = Bezier(m_p0, m_p1, m_p2, m_p3, t);
    }
}
