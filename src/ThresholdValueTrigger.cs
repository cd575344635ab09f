using System;

/// <summary>
/// Watches a value against a threshold: SetCurrent reports true only when the value moves to the
/// other side of the threshold (e.g. entering or leaving an area), not on every call.
/// </summary>
public class ThresholdValueTrigger
{
    private readonly float m_threshold;
    private float m_current;

    public ThresholdValueTrigger(float threshold, float current)
    {
        m_threshold = threshold;
        m_current = current;
    }

    public bool SetCurrent(float value)
    {
        bool wasAbove = m_current > m_threshold;
        bool isAbove = value > m_threshold;
        m_current = value;
        return wasAbove != isAbove;
    }
}
