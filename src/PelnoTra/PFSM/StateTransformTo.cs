/*
 * Parallel state that runs a timed transform sequence for a Player. OnEnter reads an optional bool
 * awaken flag from Param and sets the timer to the length of the "change" clip. For the local
 * player it also starts a screen effect tinted by career and a camera motion. OnUpdate counts the
 * timer down, and each time it drops below zero it advances one step. Prepare shakes the camera
 * and runs ToSubtitude, which may restart the timer with the skill clip length. Transform moves
 * the FSM to Idle, removes the Fix state and restores the HUD. If the state exits before Over,
 * OnExit runs the remaining work at once.
 */
using System.Collections.Generic;
using UniScene;
using HUDSys;

namespace PelnoTra.PFSM
{
    public class StateTransformTo : StateBase
    {
        /// <summary>
        /// Steps run in the order Prepare, Transform, Over. Over has no case in OnUpdate, so once
        /// reached the state idles until it is removed.
        /// </summary>
        enum TransformStateTo
        {
            None = -1,
            ToSubtitude_Prepare,
            ToSubtitude_Transform,
            ToSubtitude_Over,

            End,
        }
        TransformStateTo	m_state = TransformStateTo.None;
         
        Player	                    m_player		= null;
        float			            m_timer			= 0.0f;
        List<UnityEngine.Transform>	m_cachedEquip	= null;
        bool m_inAwaken = false;
        public StateTransformTo( uint id ):
			    base( id )
	    {
            
	    }

        /// <summary>
        /// Writes the awaken flag to the player. It then looks up the career's unique-skill action,
        /// falling back to "skillcast6". If the player has that animation state, it removes the HUD
        /// and sets the timer to the clip length. Without such a state the timer stays below zero,
        /// so the next update moves straight to Over.
        /// </summary>
        void ToSubtitude()
        {
            if (HostPFSM != null && HostPFSM.Host != null)
            {                
                m_player = HostPFSM.Host as Player;
                if(m_player != null)
                {
                    m_player.inAwaken = m_inAwaken;
                }
                string actionName = "skillcast6";
                var uniSkill = Singleton<SkillPanelLogic>.Instance.GetUniqueSkillByCareer(m_player.props.GetBaseProp<int>(RolebaseAttribute.Career));
                if (null != uniSkill)
                {
                    actionName = uniSkill.m_baseData.SkillAction;
                }
                UnityEngine.AnimationState skillState = null;
                if (m_player != null && m_player.animation != null)
                {
                    m_player.skin.CheckAnimation(actionName, UniScene.SkinComponentsType.Count);
                    skillState = m_player.animation.GetAnimationState(actionName);
                }
                if (null != skillState)
                {
                    HUDManager.Delete(m_player);
                    m_timer = skillState.length;
                }
                
            }
        }

        void FSMToIdle()
        {
            if (HostPFSM != null && HostPFSM.Host != null)
            {                
                m_player = HostPFSM.Host as Player;
                if (m_player != null)
                {
                    if (m_player.fsm != null)
                    {
                        m_player.fsm.TransTo((uint)EntityState.Idle, null);
                    }
                    if (m_player.pfsm != null)
                    {
                        m_player.pfsm.DeleteState((uint)PlayerState.Fix);
                    }                                       
                    HUDManager.Add(m_player);
                }
            }
        }

        void ShakeAtSubtitude()
        {
            if(HostPFSM != null && HostPFSM.Host != null && HostPFSM.Host.IsLocalPlayer() && HostPFSM.Host.scene != null)
            {
                var globleSetup = Database.Cfgglobalsetup.Get("trans_shake_id");
                if (globleSetup != null)
                {
                    // int.Parse throws if the configured value is not a whole number.
                    int cameraShakeID = int.Parse(globleSetup.setpara);
                    var cameraShake = Database.Cfgcamera_shake.Get(cameraShakeID);
                    if (cameraShake != null)
                    {
                        HostPFSM.Host.scene.DoCameraShake(cameraShake);
                    }
                }
            }
        }

        protected override bool OnUpdate(float _dt)
        {
            // The comparison is strictly below zero. With no "change" clip the timer starts at 0,
            // and the first update with a positive dt runs the Prepare step.
            m_timer -= _dt;
            if(m_timer < 0.0f)
            {
                switch(m_state)
                {
                    case TransformStateTo.ToSubtitude_Prepare:
                        {
                            m_state = TransformStateTo.ToSubtitude_Transform;

                            ShakeAtSubtitude();
                            ToSubtitude();
                        }
                        break;
                    
                    case TransformStateTo.ToSubtitude_Transform:
                        {
                            m_state = TransformStateTo.ToSubtitude_Over;                        
                            FSMToIdle();
                        }
                        break;
                }
            }

	        return true;
        }
	
	    protected override bool OnEnter()
        {
            if (HostPFSM != null && HostPFSM.Host != null)
            {                
                m_player = HostPFSM.Host as Player;
                // Param must be a boxed bool when present; any other type makes this cast throw.
                if(Param != null)
                {
                    m_inAwaken = (bool)Param;
                }
                else
                {
                    m_inAwaken = false;
                }

                m_timer = 0.0f;                
                m_state = TransformStateTo.ToSubtitude_Prepare;

                if(m_player.animation != null)
                {
                    var changeState = m_player.animation.GetAnimationState("change");
                    if(changeState != null)
                    {
                        m_timer = changeState.length;
                    }  
                }
               
                if (HostPFSM.Host.IsLocalPlayer())
                {
                    var scene = HostPFSM.Host.scene;
                    if(scene != null)
                    {
                        var career = m_player.GetProp_Career();
                        // Each career group gets its own tint. Careers not listed get no effect,
                        // but the camera motion below still runs for the local player.
                        switch(career)
                        {
                            case Career.Warrior:
                            case Career.Mercenary:
                            case Career.Fighter:
                                scene.gfxController.EnableBloodEffect(true, new UnityEngine.Color(1f, 0.52f, 0.0f), 2.5f, false);
                                break;
                            case Career.Guardian:
                            case Career.Infantry:
                                scene.gfxController.EnableBloodEffect(true, new UnityEngine.Color(1f,0.9f, 0.0f), 2.5f, false);
                                break;
                            case Career.Swordsman:
                                scene.gfxController.EnableBloodEffect(true, new UnityEngine.Color(0.0f, 0.71f, 1.0f), 2.5f, false);
                                break;
                            case Career.Magician:
                            case Career.Warlock:
                            case Career.Wizard:
                                scene.gfxController.EnableBloodEffect(true, new UnityEngine.Color(0.0f, 0.63f, 1.0f), 2.5f, false);
                                break;
                            case Career.Minister:
                            case Career.GodSworn:
                            case Career.Monk:
                                scene.gfxController.EnableBloodEffect(true, new UnityEngine.Color(1.0f, 0.81f, 0.0f), 2.5f, false);
                                break;
                            case Career.Archer:
                                scene.gfxController.EnableBloodEffect(true, new UnityEngine.Color(0.0f, 0.24f, 0.71f), 2.5f, false);
                                break;
                            case Career.Bravo:
                                scene.gfxController.EnableBloodEffect(true, new UnityEngine.Color(0.46f, 0.0f, 1.0f), 2.5f, false);
                                break;
                            case Career.Rogue:
                                scene.gfxController.EnableBloodEffect(true, new UnityEngine.Color(1.0f, 0.47f, 0.92f), 2.5f, false);
                                break;
                            case Career.Traveler:
                                scene.gfxController.EnableBloodEffect(true, new UnityEngine.Color(0.0f, 0.63f, 1.0f), 2.5f, false);
                                break;
                            case Career.Thief:
                                scene.gfxController.EnableBloodEffect(true, new UnityEngine.Color(0.38f, 0.3f, 1.0f), 2.5f, false);
                                break;
                            case Career.Scout:
                                scene.gfxController.EnableBloodEffect(true, new UnityEngine.Color(0.51f, 1.0f, 0.87f), 2.5f, false);
                                break;
                            default:
                                break;
                        }
                    }

                    CameraMotion.DoMotionMove();
                } 
            }
            return true;
        }
	
	    protected override void OnExit()
        {
            if (HostPFSM != null && HostPFSM.Host != null)
            {
                m_player = HostPFSM.Host as Player;

                // The awaken flag is kept from Param while still in Prepare. After ToSubtitude has
                // run, it is taken back from the player, where ToSubtitude wrote it.
                if(m_player == null)
                {
                    m_inAwaken = false;
                }
                else if(m_state != TransformStateTo.ToSubtitude_Prepare)
                {
                    m_inAwaken = m_player.inAwaken;
                }
                
                // Leaving before Over runs the outstanding work immediately. ToSubtitude runs only
                // for a living player, followed by Idle and the HUD being restored.
                if (m_state != TransformStateTo.ToSubtitude_Over)
                {
                    if (!m_player.IsDead())
                    {
                        ToSubtitude();
                    }
                    if(m_player != null && m_player.fsm != null)
                    {
                        m_player.fsm.TransTo((uint)EntityState.Idle, null);
                    }
                    if (m_player != null)
                    {
                        HUDManager.Add(m_player);
                    }
                }
                if (m_player.IsLocalPlayer())
                {
                    Game.Sig.skill.emit_ExchangeSkill.Invoke(true);
                }
            }
        }
    }
}
