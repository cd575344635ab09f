using System;
using UnityEngine;

namespace Common.CommonHelper
{
    /// <summary>
    /// An alarm clock over a duration in seconds. SetAlarm (re)starts it and calls onStart;
    /// TimesUp advances it by a frame's time and calls onEnd once when the duration is reached;
    /// OverTime and Interval read the time since SetAlarm from the game clock (the real-time
    /// clock with useRealTime).
    /// </summary>
    public class Clocks
    {
        private readonly float m_duration;
        private readonly bool m_useRealTime;
        private readonly Action m_onStart;
        private readonly Action m_onEnd;
        private float m_startTime;
        private float m_ticked;
        private bool m_set;
        private bool m_running;

        public Clocks(float duration, bool useRealTime = false, Action onStart = null, Action onEnd = null)
        {
            m_duration = duration;
            m_useRealTime = useRealTime;
            m_onStart = onStart;
            m_onEnd = onEnd;
        }

        private float Now
        {
            get { return m_useRealTime ? Time.realtimeSinceStartup : Time.time; }
        }

        public float duration
        {
            get { return m_duration; }
        }

        /// <summary>
        /// True between SetAlarm and the end of the duration reached through TimesUp.
        /// </summary>
        public bool isRunning
        {
            get { return m_running; }
        }

        public void SetAlarm()
        {
            m_set = true;
            m_running = true;
            m_startTime = Now;
            m_ticked = 0f;
            if (m_onStart != null)
            {
                m_onStart();
            }
        }

        /// <summary>
        /// Stops the clock without calling onEnd.
        /// </summary>
        public void StopAlarm()
        {
            m_running = false;
        }

        /// <summary>
        /// Adds deltaTime; when the duration is reached the clock stops and onEnd runs.
        /// </summary>
        public void TimesUp(float deltaTime)
        {
            if (!m_running)
            {
                return;
            }
            m_ticked += deltaTime;
            if (m_ticked >= m_duration)
            {
                m_running = false;
                if (m_onEnd != null)
                {
                    m_onEnd();
                }
            }
        }

        /// <summary>
        /// Seconds since SetAlarm.
        /// </summary>
        public float Interval
        {
            get { return m_set ? Mathf.Max(Now - m_startTime, m_ticked) : 0f; }
        }

        /// <summary>
        /// True when the duration has passed since SetAlarm, or the alarm was never set.
        /// </summary>
        public bool OverTime()
        {
            return !m_set || Interval >= m_duration;
        }
    }
}
