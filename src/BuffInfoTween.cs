/*
 * Tweens its object's local position and, if the object has a UIWidget, that widget's alpha from
 * start to end values. Play starts a run, and Update advances it each frame until it calls the end
 * callback once.
 */
using UnityEngine;

/// <summary>
/// Slides and fades a buff announcement label: from fromPos/fromAlp to toPos/toAlp over
/// duringTime seconds, then calls the given function.
/// </summary>
public class BuffInfoTween : MonoBehaviour
{
    public delegate void Fucn();

    public Vector3 fromPos;
    public Vector3 toPos;
    public float fromAlp = 1f;
    public float toAlp = 1f;
    public float duringTime = 0.5f;

    private float m_time;
    private bool m_playing;
    private Fucn m_onEnd;
    private UIWidget m_widget;

    public void Play(Fucn onEnd)
    {
        m_onEnd = onEnd;
        m_time = 0f;
        m_playing = true;
        if (m_widget == null)
        {
            m_widget = GetComponent<UIWidget>();
        }
        Apply(0f);
    }

    private void Apply(float t)
    {
        transform.localPosition = Vector3.Lerp(fromPos, toPos, t);
        if (m_widget != null)
        {
            m_widget.alpha = Mathf.Lerp(fromAlp, toAlp, t);
        }
    }

    private void Update()
    {
        if (!m_playing)
        {
            return;
        }
        m_time += Time.deltaTime;
        // A duringTime of 0 or less finishes at once; otherwise, with duringTime 0.5 and 0.2 s
        // elapsed, t is 0.4.
        float t = duringTime <= 0f ? 1f : Mathf.Clamp01(m_time / duringTime);
        Apply(t);
        if (t >= 1f)
        {
            // Cleared before the callback runs, so the callback may call Play to start again.
            m_playing = false;
            if (m_onEnd != null)
            {
                m_onEnd();
            }
        }
    }
}
