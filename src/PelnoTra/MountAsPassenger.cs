/*
 * Passenger state for a player or NPC riding another character's mount. On entry it remembers the
 * skin root's parent and flags the character as a passenger. While active it plays the passenger
 * animation configured for the mount and keeps the skin root at its parent's origin.
 * SetOutCondition, called from outside, detaches the driver, restores the parent and makes
 * CheckTransImp return Idle; OnDisable then rescales the skin root and, for the local player,
 * retargets the camera, resets layers and refreshes the main panel's mount display.
 */
using UnityEngine;
using UniScene;
using Network.Messages;
using Common;
using Network;
using Database;
using PelnoTra;

namespace PelnoTra
{
    public class MountAsPassenger : EntityFState
    {
        Character m_hostCharacter;
        private string m_mountAnimation = string.Empty;
        public MountAsPassenger()
            : base(EntityState.MountAsPassenger)
        {
        }

        bool outToMoutState = false;
        Transform m_oldParent;
        /// <summary>
        /// Restores the saved parent that OnDisable rescales against, and sets the flag that makes
        /// CheckTransImp return Idle.
        /// </summary>
        public void SetOutCondition()
        {
            outToMoutState = true;
            if (m_driver != null)
            {
                if (m_driver is Player)
                {
                    // Only a Player driver is told to drop all its passengers; the reference is
                    // cleared either way.
                    m_driver.RemoveAllPassenger();
                }
                m_driver = null;
            }
            if (m_hostCharacter != null)
            {
                m_hostCharacter.skin.root.parent = m_oldParent;
                m_hostCharacter.ResetDirection();
                m_hostCharacter.m_mountAsPassenger = false;
            }
            if (m_hostCharacter != null && m_hostCharacter.IsLocalPlayer())
            {
                MainPanel mainpanel = UIManager.Instance.FindUISceneByType<MainPanel>(false);
                if (mainpanel != null)
                {
                    mainpanel.m_rolePet.OnMountedChange();
                }
            }
        }


        Character m_driver = null;

        public Character driver
        {
            get {
                return m_driver;
            }
        }

        public void SetDriver(Character driver)
    	{
    		m_driver = driver;
    	}
        protected override bool OnEnable()
        {
            // Hosts that are neither Player nor Npc fail entry.
            if (m_host is Player)
            {
                m_hostCharacter = m_host as Player;
            }
            else if (m_host is Npc)
            {
                m_hostCharacter = m_host as Npc;
            }
            if (m_hostCharacter != null)
            {
                outToMoutState = false;
                // Saved so SetOutCondition can put the skin root back under its original parent.
                m_oldParent = m_hostCharacter.skin.root.parent;

                // 设置成坐骑乘客之后要记载下来
                m_hostCharacter.m_mountAsPassenger = true;

                if (m_hostCharacter.IsLocalPlayer())
                {
                    MainPanel mainpanel = UIManager.Instance.FindUISceneByType<MainPanel>(false);
                    if (mainpanel != null)
                    {
                        mainpanel.m_rolePet.OnMountedChange();
                    }
                }

                return true;
            }
            return false;
        }

        protected override void OnDisable()
        {
            if (m_hostCharacter != null)
            {
                Vector3 parentLossyscale = m_hostCharacter.skin.root.lossyScale;
                parentLossyscale = m_hostCharacter.skin.root.parent.lossyScale;
                float logicScale = m_hostCharacter.logicScale;
                // Sets the root's world scale to logicScale under its current parent: logicScale 1
                // under a parent of world scale 2 gives local scale 0.5.
                m_hostCharacter.skin.root.localScale = new Vector3(logicScale / parentLossyscale.x, logicScale / parentLossyscale.y, logicScale / parentLossyscale.z);

                // 设置成坐骑乘客之后要记载下来,这里要记得置空
                m_hostCharacter.m_mountAsPassenger = false;
                m_mountAnimation = string.Empty;

                if (m_hostCharacter.IsLocalPlayer())
                {
                    CameraControl camCtrl = Scene.GetCameraControl();
                    camCtrl.targetTransform = m_hostCharacter.skin.root;
                    UnityUtils.SetLayerRecursively(m_hostCharacter.transform, LayerUtils.LocalPlayer, true);

                    MainPanel mainpanel = UIManager.Instance.FindUISceneByType<MainPanel>(false);
                    if (mainpanel != null)
                    {
                        mainpanel.m_rolePet.OnMountedChange();
                    }
                }
                else
                {
                    UnityUtils.SetLayerRecursively(m_hostCharacter.transform, LayerUtils.RemotePlayer, true);
                }
            }
        }

        protected override bool OnUpdate(float _dt)
        {
            // The animation name comes lazily from the mount skin config for the character's
            // MountModelID; until one is found nothing plays and the lookup repeats each update.
            if (string.IsNullOrEmpty(m_mountAnimation) && m_hostCharacter != null)
            {
                CfgMountSkin cfgMountSkin = CfgMountSkin.Get(m_hostCharacter.props.GetBaseProp<int>(RolebaseAttribute.MountModelID));
                if (cfgMountSkin != null)
                {
                    m_mountAnimation = cfgMountSkin.passengerMountAnim;
                }
            }
            else
            {
                // Restarts the passenger loop whenever it is not playing.
                if (m_hostCharacter != null && m_hostCharacter.skin != null && m_hostCharacter.skin.mainAnimationPlayer != null &&
                    !m_hostCharacter.skin.mainAnimationPlayer.IsPlaying(m_mountAnimation))
                {
                    m_hostCharacter.skin.mainAnimationPlayer.Play(m_mountAnimation, WrapMode.Loop, true, 0.2f, 1);
                }
            }
            //wordld角色动作跟随是不需要角色高度计算的
            if (m_hostCharacter != null && m_hostCharacter.skin != null)
            {
                // Zeroing the local position on every update pins the root to its parent's origin.
                m_hostCharacter.skin.root.localPosition = Vector3.zero;
            }
            return base.OnUpdate(_dt);
        }

        protected override uint CheckTransImp(float _dt)
        {
            if (outToMoutState)
            {
                return (uint)EntityState.Idle;
            }
            return m_id;
        }

    }
}
