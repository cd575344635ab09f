/*
 * Plays the hit clip once when the host's animation has it, and holds the state for the skin's
 * clip length of that name.
 */
using UnityEngine;
using UniScene;

namespace PelnoTra
{
	// 被攻击动作
	public class SimpleBeAttacked : TransitionState
	{
		string m_animName = "hit";

		/// <summary>
		/// 构造
		/// </summary>
		public SimpleBeAttacked()
			: base(EntityState.SimpleBeAttacked, EntityState._Begin)
		{
		}

		protected override float GetTransitionTime()
		{
			return m_host.skin.GetClipLength(m_animName);
		}

		protected override void OnDisable()
		{
			
		}

		protected override bool OnEnable()
		{

			if (m_host.animation.HasClip(m_animName))
			{
				m_host.Play(m_animName, WrapMode.Once, true, 0.2f);
			}
			return true;
		}
	}
}
