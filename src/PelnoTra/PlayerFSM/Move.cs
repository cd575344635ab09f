/*
 * Player version of the move state. It times how long movement commands last to choose the exit
 * state. While mounted, it drives the rider and mount animations at one shared speed.
 */
using UnityEngine;
using UniScene;
using PelnoTra.PlayerBT;

namespace PelnoTra.PlayerFSM
{
    public class Move : PelnoTra.Move
    {
        const float MaxStepTime = 2f;

        float m_moveTime;
		Player m_host;
		
		protected override bool OnEnable()
		{
			m_host = character as Player;
            m_moveTime = 0f;

			return base.OnEnable();
		}
	
		protected override void OnDisable()
		{
			base.OnDisable();
		}

        protected override uint CheckTransImp(float dt)
        {
            // The move time grows only while the current command is Move or MoveTo. On any other
            // command the state exits to Stagger after more than 2 s of movement on foot,
            // otherwise to Idle. For example, 2.5 s unmounted gives Stagger, and 1.5 s gives Idle.
            ActionCmdId id = (ActionCmdId)m_cmd.id;

            if (id != ActionCmdId.Move && id != ActionCmdId.MoveTo)
            {
                if (m_moveTime > MaxStepTime && !m_host.mounted)
                    return (uint)EntityState.Stagger;

                return (uint)EntityState.Idle;
            }
            else
            {
                m_moveTime += dt;
            }
            // Returning this state's own id keeps the character moving.
            return m_id;
        }

        const float KMountAnimtionSpeed = 7f;

        protected override void OnSyncMoveSpeedAnim()
        {
            //是否坐骑
            if (m_host != null)
            {
                if (!m_host.mounted)
                {
                    base.OnSyncMoveSpeedAnim();
                    return;
                }

                m_runSpeed = m_host.props.GetBattleProp(AllBattleProp.PriProp_MoveSpeed);
                float speed = m_runSpeed;
                AnimationPlayer player = m_host.animation;
                AnimationPlayer mp = m_host.mountAnim;
                if (player != null && mp != null)
                {
                    float animMoveSpeedScale = 1f;

                    //如果有宠物,用宠物跑步速度
                    var pet = m_host.FindSystemPet();
                    if (pet != null)
                        animMoveSpeedScale = pet.moveSpeedScale;
                    else
                        animMoveSpeedScale = m_host.GetCurrentMoveAnimSpeedScale();

                    // The move speed is divided by 7 and scaled by the pet's factor if a system
                    // pet exists, otherwise by the current move-animation factor. For example,
                    // speed 10.5 with factor 1.2 gives 1.5 × 1.2 = 1.8 for both animations.
                    float curSpeedScale = speed / KMountAnimtionSpeed;
                    float playAnimSpeed = curSpeedScale * animMoveSpeedScale;
                    mp.SetCurrentSpeed(playAnimSpeed);  //骑乘动作

                    // 主角动作
                    player.SetCurrentSpeed(playAnimSpeed);
                }
            }
        }
    }
}
