/*
 * Buff that queues damage results through AddCycleData and, once begun, hands them to the owner in
 * one batch per tick. OnEnd flushes whatever is left before the base end runs.
 */
using System.Collections.Generic;
using Common;
using Network;
using Network.Messages;
using UniScene;
using UniScene.VFX;

namespace PelnoTra
{
    public class BuffCycle : Buff
    {
		public BuffCycle(BuffInfo aBuff)
			: base(aBuff)
		{
		}

		public void AddCycleData(BuffHurtData aInfo)
		{ 
            m_hurtDataCache.Add(aInfo);
        }

		public override void OnEnd(bool isNormalOver)
		{
			// 结束前处理剩余的伤害数据
			OnTick(0);
			base.OnEnd(isNormalOver);
		}

        /// <summary>
        /// Replaces the base tick, so remaining time and periodic announcements are not updated for
        /// this type.
        /// </summary>
        public override void OnTick(float dt)
		{
			if (this.m_isBegined)
			{
				for (int i = 0; i < m_hurtDataCache.Count; i++)
				{
					BuffHurtData info = m_hurtDataCache[i];
					this.Owner.OnHandleBuffResult(info);
				}

				m_hurtDataCache.Clear();
			}
		}

        List<BuffHurtData> m_hurtDataCache = new List<BuffHurtData>();

    }
}
