/*
 * Idle state for entities: on entry it picks a looping animation based on the state the machine
 * came from. While active it keeps a fallback idle animation going and returns a battle-ready pose
 * to idle after ten seconds. It also switches players in the Sit state to the sit loop and calls
 * DoRest on players, pets and NPCs every thirty seconds. Animation culling follows renderers while
 * idle and returns to always animate on exit, and CheckTransImp never leaves this state itself.
 */
using UnityEngine;
using PelnoTra;
using UniScene;
using Common;

namespace PelnoTra
{
    public class Idle : EntityFState
    {
        public Idle()
            : base(EntityState._Begin)
        {
        }

        /// <summary>
        /// Returns null when there is no previous state, an empty string after AnimPlay so the
        /// playing clip is kept, battleready after combat states, and idle otherwise.
        /// </summary>
        protected virtual string ChooseAnimation()
        {
            EntityState lastState;
            FSMState<uint> lastEntityState = m_parent.GetLastState();
            if (lastEntityState != null)
            {
                lastState = (EntityState)lastEntityState.GetId();
            }
            else
            {
                lastState = EntityState.Undefined;
            }
            string animation = null;
            switch (lastState)
            {
                case EntityState.BeAttacked:
                case EntityState.UseSkill:
                case EntityState.ComboCheck:
                    animation = AnimName_BattleReady;
                    break;
                case EntityState.Undefined:
                    break;
                case EntityState.Move:
                    animation = AnimName_Idle;
                    break;
                case EntityState.AnimPlay:
                    animation = string.Empty;
                    break;

                default:
                    animation = AnimName_Idle;
                    break;
            }
            return animation;
        }

        protected const string AnimName_BattleReady = "battleready";
        protected const string AnimName_Idle = "idle";
        protected const string AnimName_Sit = "sit";
        private float m_animCheckTime;
        private float restCountDown;
        protected override bool OnEnable()
        {
            // Both timers restart on every entry; float.MaxValue in m_animCheckTime means the
            // check is switched off.
            restCountDown = 30f;
            m_animCheckTime = 0.1f;
            m_battleIdleTime = 0;
            if (m_host != null && m_host.animation != null)
            {
                m_host.animation.cullingType = AnimationCullingType.BasedOnRenderers;
                string anim = ChooseAnimation();
                if (!string.IsNullOrEmpty(anim))
                {
                    string currentAnim = m_host.animation.GetCurrentPlayingAnimation();
                    // battleready also starts the ten-second timer that OnUpdate uses to switch
                    // back to idle.
                    if (anim == AnimName_BattleReady)
                    {
                        m_battleIdleTime = BattleIdleTime;
                    }
                    // If the chosen clip is already playing, nothing restarts and the 0.1 s check
                    // stays armed.
                    if (anim != currentAnim)
                    {
                        if (m_host.Play(anim, WrapMode.Loop, true, 0.2f))
                        {
                            m_animCheckTime = float.MaxValue;
                            return true;
                        }
                    }
                    else
                    {
                        return true;
                    }
                }
                // Reached when no clip was chosen or playing it failed. A null choice or a failed
                // battleready falls back to idle, with the third argument false only for null. A
                // failed idle or an empty choice is not retried here and is left to the 0.1 s
                // check in OnUpdate.
                if (anim == null || anim != AnimName_Idle && anim != (string.Empty))
                {
                    if (m_host.Play(AnimName_Idle, WrapMode.Loop, (anim != null), 0.2f))
                    {
                        m_animCheckTime = float.MaxValue;
                    }
                }
            }

            return true;
        }

        protected override void OnDisable()
        {
            if (m_host != null && m_host.animation != null)
            {
                m_host.animation.cullingType = AnimationCullingType.AlwaysAnimate;
            }
        }

        protected override bool OnInit(object param)
        {
            bool bSucc = false;
            bSucc = base.OnInit(param);

            return bSucc;
        }

        protected override void OnDestroy()
        {

        }

        private const float BattleIdleTime = 10f;
        private float m_battleIdleTime;
        protected override bool OnUpdate(float _dt)
        {
            // This branch returns early, so while a player sits none of the timers below advance.
            if (m_host is Player && m_host != null && m_host.animation != null && m_host.pfsm != null &&
                m_host.pfsm.IsExistState((uint)EntityState.Sit) && !(m_host as Player).mounted && !m_host.skin.mainAnimationPlayer.IsPlaying(AnimName_Sit))
            {
                m_host.Play(AnimName_Sit, WrapMode.Loop, true, 0.2f);
                return true;
            }
            if (m_animCheckTime != float.MaxValue)
            {
                // Once the 0.1 s delay has run out, idle starts only if nothing is playing;
                // otherwise the check stays on and repeats on every update.
                if (m_animCheckTime <= 0)
                {
                    if (m_host != null && m_host.animation != null && !m_host.animation.IsPlaying())
                    {
                        m_host.Play(AnimName_Idle, WrapMode.Loop, true, 0.2f);
                        m_animCheckTime = float.MaxValue;
                    }
                }
                else if (m_animCheckTime > 0)
                {
                    m_animCheckTime -= _dt;
                }
            }
            if (m_battleIdleTime > 0)
            {
                m_battleIdleTime = m_battleIdleTime - _dt;
                if (m_battleIdleTime <= 0.0f)
                {
                    m_battleIdleTime = 0;
                    if (m_host != null)
                    {
                        m_host.Play(AnimName_Idle, WrapMode.Loop, true, 0.2f);;
                    }
                }
 
            }
            if (restCountDown >0 )
            {
                restCountDown -= _dt;
                if (restCountDown <= 0)
                {
                    // Resets to 30, so rest is requested every 30 seconds spent in this state.
                    restCountDown = 30f;
                    if (m_host is Player)
                    {
                        (m_host as Player).DoRest();
                    }
                    if (m_host is Pet)
                    {
                        (m_host as Pet).DoRest();
                    }
                    if (m_host is Npc)
                    {
                        (m_host as Npc).DoRest();
                    }

                }
            }
            return true;
        }

        protected override uint CheckTransImp(float _dt)
        {
            return m_id;

        }
    }
}
