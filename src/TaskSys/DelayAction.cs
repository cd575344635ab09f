/*
 * Timer that reports true once a given number of real-time seconds has passed since IsOver was
 * first called.
 */
using UnityEngine;
namespace TaskSys
{
    class DelayAction
    {
        /// <summary>
        /// 秒
        /// </summary>
        /// <param name="time"></param>
        public DelayAction(float time) { mDelayTime = time; }

        public bool? IsOver() 
        { 
            // Timing starts at the first call: with a 2 s delay first checked at 10.0, IsOver
            // returns true from 12.0 on.
            if (mStartTime == 0 ) { mStartTime = Time.realtimeSinceStartup; }
            if (Time.realtimeSinceStartup - mStartTime >= mDelayTime)
            {
                return true;
            }
            return false;
        }

        public float DelayTime { get { return mDelayTime; } }

        float mStartTime;float mDelayTime;
    }
} 
