/*
 * Defines the time-of-day kinds and TimeSpanType, a half-open range of game seconds carrying the
 * lightmap flags, background sprite name and sun and moon path points from which the day/night
 * manager builds its spans.
 */
using UnityEngine;

namespace DayNightSwitch
{
    public enum TimeType
    {
        Day,
        Night,
        Morning,
    }

    public class TimeSpanType
    {
        public TimeType m_timeType;
        public int m_startTime;
        public int m_endTime;
        /// <summary>
        /// -Vector3.one marks an unset point; SetSunPos and SetMoonPos set the points and the
        /// matching have-flag.
        /// </summary>
        public Vector3 SunStartPos = -Vector3.one;
        public Vector3 SunEndPos = -Vector3.one;
        public Vector3 MoonStartPos = -Vector3.one;
        public Vector3 MoonEndPos = -Vector3.one;
        public bool m_haveSun;
        public bool m_haveMoon;
        public bool m_isDayLightMap;
        public bool m_needChangeDayNight;
        public string m_backSpriteName;

        public TimeSpanType(int startTime, int endTime, TimeType timeType = TimeType.Morning)
        {
            m_startTime = startTime;
            m_endTime = endTime;
            m_timeType = timeType;
        }

        public void SetSunPos(Vector3 startPos, Vector3 endPos)
        {
            m_haveSun = true;
            SunStartPos = startPos;
            SunEndPos = endPos;
        }

        public void SetMoonPos(Vector3 startPos, Vector3 endPos)
        {
            m_haveMoon = true;
            MoonStartPos = startPos;
            MoonEndPos = endPos;
        }

        /// <summary>
        /// 根据当前时间寻找这个
        /// </summary>
        /// <returns>The span by time.</returns>
        /// <param name="time">Time.</param>
        public TimeSpanType FindSpanByTime(int time)
        {
            // The end is excluded, so a span [0, 21600) returns null for 21600, which belongs to
            // the next span.
            if (m_startTime <= time && time < m_endTime)
            {
                return this;
            }
            return null;
        }
    }
}
