using UnityEngine;

/// <summary>
/// Counts down the scene's running time on its label: SetTime(t) sets the seconds left (t is a
/// duration; a server time in the future is taken as the end time), and every Countdown's label
/// (the main screen's and those a copy's screen adds to its own time label) shows h:mm:ss (mm:ss under
/// an hour, as WeaponMaterialManager.TransTimeFormat) until zero.
/// </summary>
public class Countdown : MonoBehaviour
{
    private static float s_endTime;
    private UILabel m_label;

    public void SetTime(uint time)
    {
        ulong now = GameTime.GetCurServeTime;
        float seconds = time > now && now > 0 ? (float)(time - now) : time;
        s_endTime = Time.time + seconds;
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
        int left = Mathf.Max(0, Mathf.CeilToInt(s_endTime - Time.time));
        m_label.text = Singleton<WeaponMaterialManager>.Instance.TransTimeFormat((uint)left);
    }

    private void Update()
    {
        Show();
    }
}
