using System;
using UnityEngine;

namespace Common.CommonHelper
{
    /// <summary>
    /// An alarm clock over a duration in seconds, running from its creation. SetAlarm restarts it
    /// and calls onStart. TimesUp advances it by a frame's time: when the duration is reached it
    /// calls onEnd and returns true, then stops if the clock is once, or starts the next round.
    /// OverTime and Interval read the game time since the last start; OverTime too rings a round
    /// once, for the callers that poll it in place of TimesUp.
    /// </summary>
    public class Clocks
    {
        private readonly float m_duration;
        private readonly bool m_once;
        private readonly Action m_onStart;
        private readonly Action m_onEnd;
        private float m_startTime;
        private float m_ticked;
        private bool m_running;

        public Clocks(float duration, bool once = false, Action onStart = null, Action onEnd = null)
        {
            m_duration = duration;
            m_once = once;
            m_onStart = onStart;
            m_onEnd = onEnd;
            m_startTime = Time.time;
            m_running = true;
        }

        public float duration
        {
            get { return m_duration; }
        }

        /// <summary>
        /// False once a once-clock has rung in TimesUp, any clock in OverTime, or after StopAlarm.
        /// </summary>
        public bool isRunning
        {
            get { return m_running; }
        }

        public void SetAlarm()
        {
            m_running = true;
            m_startTime = Time.time;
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
        /// Adds deltaTime. Returns true on the call that reaches the end of a round (after onEnd
        /// has run).
        /// </summary>
        public bool TimesUp(float deltaTime)
        {
            if (!m_running)
            {
                return false;
            }
            m_ticked += deltaTime;
            if (m_ticked < m_duration)
            {
                return false;
            }
            if (m_once)
            {
                m_running = false;
            }
            else
            {
                m_ticked = m_duration > 0f ? m_ticked - m_duration : 0f;
                m_startTime = Time.time;
            }
            if (m_onEnd != null)
            {
                m_onEnd();
            }
            return true;
        }

        /// <summary>
        /// Seconds since the clock was started (SetAlarm or creation).
        /// </summary>
        public float Interval
        {
            get { return Mathf.Max(Time.time - m_startTime, m_ticked); }
        }

        /// <summary>
        /// True when the duration has passed since the clock was started. The first such call of a
        /// round rings it: the clock stops and onEnd runs (SetAlarm starts the next round).
        /// </summary>
        public bool OverTime()
        {
            if (Interval < m_duration)
            {
                return false;
            }
            if (m_running)
            {
                m_running = false;
                if (m_onEnd != null)
                {
                    m_onEnd();
                }
            }
            return true;
        }
    }
}
