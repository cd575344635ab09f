/*
 * Re-fires the base trigger's in-message repeatedly while a collider stays inside. The first stay
 * callback fires at once, then one fire follows each m_intervalTime seconds, up to
 * m_totalTriggerCount fires when that is positive.
 */
using UnityEngine;

namespace MapElement
{
    public class ContinuousTrigger : Trigger
    {
        #region 触发逻辑

        public float m_intervalTime = 1.0f;
        private int m_currentContinuousTriggerCount = 0;
        private float m_curIntervalTime = 0f;

        public override void DoTriggerOut()
        {
            m_currentTriggerCount = m_currentContinuousTriggerCount;
            m_curIntervalTime = 0f;
            // Offsets the increment in base.DoTriggerOut, so the shared count ends equal to the
            // continuous fire count.
            m_currentTriggerCount--;
            base.DoTriggerOut();
        }

        void OnTriggerStay( Collider collider )
        {
            if( m_totalTriggerCount <= 0 || m_currentContinuousTriggerCount < m_totalTriggerCount )
            {
                if( m_curIntervalTime <= 0f )
                {
                    m_curIntervalTime = m_intervalTime;
                    base.DoTriggerIn();
                    m_currentContinuousTriggerCount++;
                }

                else
                {
                    m_curIntervalTime -= Time.deltaTime;
                }
            }
            
        }
        #endregion
    }
}
