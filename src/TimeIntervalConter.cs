/*
 * 间隔计时器
 */
public class TimeIntervalConter {

    /// <summary>
    /// Next due time in GameTime.GetCurTime seconds; GameTime.Tick emits a signal when it is
    /// reached and adds m_intervalSeconds.
    /// </summary>
    public ulong m_beginTime;
    public ulong m_intervalSeconds;

    public TimeIntervalConter(ulong beginTime,ulong intervalSeconds)
    {
        this.m_beginTime = beginTime;
        this.m_intervalSeconds = intervalSeconds;
    }

}
