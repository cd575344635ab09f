/*
 * Runs the death state of an entity's state machine: on entry it reads an optional dead-effect
 * flag from the command, deselects the host and plays the death animation. For characters, it also
 * passes the stored death details to a revive request and a RoleDead signal. While the state stays
 * active, CheckTransImp counts down a delay and then posts a DeleteObject message, sent at most
 * once, for any host that is not a Player; OnDisable posts the same message if it has not gone out
 * yet. A static flag set through DeadAtEnd makes the next character entering this state jump to
 * the end of its death animation.
 */
using Database;
using PelnoTra;
using PelnoTra.FSM;
using UniScene;
using UnityEngine;

namespace PelnoTra
{
    public class Dead : EntityFState
    {
        private const float DeleteObjectDelay = 4f;
        private const string AnimationName = "dead";

        private float m_lastAnimTime;
        /// <summary>
        /// Seconds left before deletion is posted, reset to DeleteObjectDelay on each entry; with
        /// 0.5 s frames it reaches 0 after eight checks and the ninth check posts the deletion.
        /// </summary>
        private float m_deleteDelay = DeleteObjectDelay;
        /// <summary>
        /// Guards PostDelete so the DeleteObject message goes out at most once per entry, whether
        /// the countdown or OnDisable triggers it.
        /// </summary>
        private bool m_emitDelete = false;
        /// <summary>
        /// Static, so every Dead instance shares it: the first Character to enter this state after
        /// DeadAtEnd uses it, and it is cleared on that entry or on any exit.
        /// </summary>
        private static bool m_isPlayToEnd = false;

        public Dead() : base(EntityState.Dead)
        {

        }

        public static void DeadAtEnd()
        {
            m_isPlayToEnd = true;
        }



        protected override bool OnEnable()
        {
            bool isPlayDeadEffect = false;
            // The command is optional; without it no dead effect is played for owner pets.
            if (m_cmd != null)
            {
                using (DataReader dReader = m_cmd.CreateReader())
                {
                    isPlayDeadEffect = dReader.Read<bool>();
                }
            }

            m_deleteDelay = DeleteObjectDelay;
            m_emitDelete = false;
            if (m_host != null)
            {
                // Deselection and clearing the lock-attack flag happen before the validity check
                // below, so they run even when entry then fails.
                m_host.Deselect();
                CombatUtil.ClearLPLockAttackFlag(m_host as Character);
            }

            // Returning false reports a failed entry when the host lacks the animation, scene or
            // scene messenger that the later steps use.
            if (m_host == null || m_host.animation == null || m_host.scene == null || m_host.scene.msger == null)
            {
                return false;
            }

            m_lastAnimTime = 0;
            m_lastAnimTime = m_host.skin.GetClipLength(AnimationName);
            m_host.FreezeAnimation(false);
            // Only owner pets play here, and only when the skin has a dead clip; the dead effect
            // replays that clip on the skin and holds its last frame.
            if (m_lastAnimTime > 0)
            {
                if (m_host is Pet && (m_host as Pet).petType == PetType.OwnerPet)
                {
                    m_host.Play(AnimationName, WrapMode.Once, true);
                    if (isPlayDeadEffect)
                    {
                        m_host.skin.Play(AnimationName, WrapMode.ClampForever, true, 0.1f, 1.0f, 1.0f);
                    }

                }
            }
            if (m_host is Character)
            {
                Character realHost = m_host as Character;
                m_host.Play(AnimationName, WrapMode.Once, true, 0.2f, 1.0f, 0);
                // With speed 10000 and ClampForever the clip finishes almost at once and holds its
                // last frame; the flag is then cleared so it affects only this death.
                if (m_isPlayToEnd)
                {
                    m_host.skin.Play(AnimationName, WrapMode.ClampForever, false, 0.1f, 10000f, 1.0f);
                    m_host.animation.SampleAnimation(1);
                    m_isPlayToEnd = false;
                }

                if (realHost.deadDetail != null)
                {
                    // The killer name is filled in before the revive request and the RoleDead
                    // signal below, both of which read it.
                    realHost.deadDetail.m_killerName = DarkLandLogic.GetKillerCampName(realHost);
                }

                //英雄死亡的时候，需要播放的灰度参数
                if (m_host is LocalPlayer)
                {
                    m_host.scene.gfxController.EnableGrayScreen(true);
                    Scene currentScene = WorldState.activeScene;
                    if (currentScene != null)
                    {
                        // No revive request is posted in the arena; elsewhere the message carries
                        // the killer name and then the killer code, an order its reader must
                        // match.
                        if (!Singleton<ArenaPanelManager>.Instance.isArena)
                        {
                            if (realHost.deadDetail != null)
                            {
                                Message requestReviveMsg = currentScene.msger.PostMessage(MessageId.RequestRevive, 3f);
                                if (requestReviveMsg != null)
                                {
                                    GameSettingData.Instance.deadInfo = realHost.deadDetail;
                                    requestReviveMsg.Write<string>(realHost.deadDetail.m_killerName);
                                    requestReviveMsg.Write<ulong>(realHost.deadDetail.m_killerCode);
                                }
                            }
                        }
                    }
                }
                if (realHost.deadDetail != null)
                {
                    // deadDetail is cleared after the signal so the same death details are not
                    // reported again.
                    Game.Sig.scene.emit_RoleDead.Invoke(realHost, realHost.deadDetail);
                    realHost.deadDetail = null;
                }
            }

            return true;
        }

        protected override void OnDisable()
        {
            PostDelete();
            m_isPlayToEnd = false;
        }

        protected override bool OnInit(object param)
        {
            bool bSucc = false;
            bSucc = base.OnInit(param);
            return bSucc;
        }

        /// <summary>
        /// Always returns this state's own id, so leaving Dead is decided elsewhere; this method
        /// only drives the deletion countdown.
        /// </summary>
        protected override uint CheckTransImp(float _dt)
        {
            if (m_deleteDelay <= 0)
            {
                PostDelete();
            }
            else
            {
                m_deleteDelay -= _dt;
            }
            return this.m_id;
        }

        protected void PostDelete()
        {
            if (!m_emitDelete)
            {
                m_emitDelete = true;
                // Player hosts are never deleted by this state; for other hosts, a null message
                // from PostMessage is logged with the host code instead.
                if (!(m_host is Player))
                {
                    Message delMsg = m_host.scene.msger.PostMessage(MessageId.DeleteObject, 0);
                    if (delMsg != null)
                    {
                        delMsg.Write<ulong>(m_host.code);
                    }
                    else
                    {
                        ULogFile.sharedInstance.LogErrorEx("RunningLog", "Dead in Dead state, code: {0}", m_host.code);
                    }
                }
            }       
        }
    }
}
