/*
 * Transition state after movement stops. It plays the "stop" clip once if the skin has it and
 * clears the continue-move flag on the blackboard once the character is within 0.5 of its move
 * target. Its length comes from GetTransitionTime.
 */
using UnityEngine;
using UniScene;
using PelnoTra.PlayerBT;

namespace PelnoTra.PlayerFSM
{
    public class MoveStop : TransitionState
    {
		const string AnimationName = "stop";
        Character m_character;

        public MoveStop() : base(UniScene.EntityState.MoveStop, UniScene.EntityState._Begin) { }

		protected override bool OnEnable()
		{
			m_character = m_host as Character;
			
			if (m_host.skin.CheckAnimation(AnimationName, SkinComponentsType.Count))
			{
				m_host.Play(AnimationName, WrapMode.Once, true, 0.2f);
			}

            var pc = m_character.actionCmdController as PelnoTra.PlayerController;
            Blackboard bb = pc != null ? pc.blackboard : null;
		    if (bb != null)
		    {
		        Vector3 targetPosition = bb.moveTarget;
		        // A zero target counts as unset and is never cleared here.
		        if (targetPosition != Vector3.zero)
		        {
		            Vector3 worldPos = m_character.position;
		            float magnitude = (targetPosition - worldPos).magnitude;
		            if (magnitude < 0.5f)
		            {
                        bb.Erase_ContinueMoveToTarget();
		            }
                }
            }
            return true;
		}

		protected override float GetTransitionTime()
		{
            if (m_host.animation == null)
            {
                return 1f;
            }

            // Larger bodies play slower, so a bodyScale of 2 doubles the transition time. With no
            // animation player the transition uses 1 second.
            float timeScale = m_host.animation.baseSpeed;
            if (m_character != null)
            {
                timeScale *= m_character.bodyScale;
            }
			// The time is the clip length less 0.1 s, multiplied by the animation base speed and
			// the body scale. For example, a 1.1 s clip with base speed 1 and body scale 1.5 lasts
			// 1.5 s.
			return (m_host.skin.GetClipLength(AnimationName) - 0.1f) * timeScale;
		}
		
		protected override bool OnInit(object param)
		{
			return base.OnInit(param);
		}
    }
}
