using UnityEngine;

/// <summary>
/// Counts down on its label: SetTime(t) sets the seconds left (t is a duration; a server time in
/// the future is taken as the end time) and the label shows mm:ss until zero.
/// </summary>
public class Countdown : MonoBehaviour
{
    private UILabel m_label;
    private float m_endTime;

    public void SetTime(uint time)
    {
        ulong now = GameTime.GetCurServeTime;
        float seconds = time > now && now > 0 ? (float)(time - now) : time;
        m_endTime = Time.time + seconds;
        Show();
    }

    private void Show()
    {
        if (m_label == null)
        {
            m_label = GetComponent<UILabel>();
        }
        if (m_label == null)
        {
            return;
        }
        int left = Mathf.Max(0, Mathf.CeilToInt(m_endTime - Time.time));
        m_label.text = string.Format("{0:D2}:{1:D2}", left / 60, left - left / 60 * 60);
    }

    private void Update()
    {
        Show();
    }
}
