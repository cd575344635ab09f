/*
 * Moves the local player along a scripted flight from a start point to a destination, driven by
 * the command stored as the parent's user data. Each update turns the skin root toward the
 * destination, pitches it by the share of distance left and moves it forward. It also advances a
 * four-step phase machine: take-off slows down until the midpoint, a short pause follows at the
 * top, then a descent speeds back up. Within 15 units of the target a landing effect plays, and
 * half a second later OnArrive puts the player on the destination, hands movement back to the
 * player controller and makes CheckTransImp report Idle.
 */
using UnityEngine;
using Random = UnityEngine.Random;
using PelnoTra;
using UniScene;
using Common.CommonHelper;


namespace PelnoTra
{
    public class FlyTo : EntityFState
    {
        private enum FlyState
        {
            None,
            TakeOff,
            Highest,
            FallOff,
        }

        public FlyTo()
            : base(EntityState.FlyTo)
        {
        }

        protected override bool OnEnter()
        {
            // Reads must follow the writer's order: start, destination, speed, then the mount
            // flag. The speed sets both axes and is kept in rememberSpeed as the cruise value the
            // descent climbs back to.
            m_cmd = m_parent.GetUserData() as CtrCmd;
            DataReader dReader = m_cmd.CreateReader();
            startPos = dReader.Read<Vector3>();
            destinationPos = dReader.Read<Vector3>();
            horizontalSpeed = dReader.Read<float>();
            verticalSpeed = horizontalSpeed;
            transferWithMount = dReader.Read<bool>();
            // Caches the skin root; all movement and rotation below act on it rather than on the
            // entity.
            _localPlayer = m_host.skin.root;
            _localFsm = m_host.fsm;
            outToIdleState = false;
            highestPoint = false;
            highestPointRemainTimer = 0f;
            isArrive = false;
            // Straight-line length of the flight, used in OnUpdate to turn the remaining distance
            // into a share between 0 and 1.
            distance = Vector3.Distance(startPos, destinationPos);
            rememberSpeed = horizontalSpeed;
            return true;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // Releases the landing effect, if one was loaded, when the state is left.
            if (effect != null) { Singleton<VFXManager>.Instance.Unload(effect); effect = null; }
        }

        private Vector3 startPos;
        private Vector3 destinationPos;
        private float verticalSpeed;
        private float horizontalSpeed;
        private float rememberSpeed;
        private bool transferWithMount;
        private float distance;
        private Transform _localPlayer;
        private EntityFSM _localFsm;
        private bool isArrive;
        private int frameCount;
        private bool outToIdleState;
        private FlyState curState = FlyState.None;
        private int flying;
        private bool highestPoint;
        private float highestPointRemainTimer;
        /// <summary>
        /// Seconds spent at the top of the arc before the descent starts.
        /// </summary>
        private float fanGenTouAnimTime = 0.5f;
        private VFXffect effect = null;
        protected override bool OnUpdate(float _dt)
        {
            // After arrival the state does nothing more while it waits for the OnArrive timer.
            if (isArrive)
            {
                return true;
            }
            // The trigger sound is requested on every update while flying.
            EventSound.play("other_trigger_fly");
            _localPlayer.LookAt(destinationPos);
            // Pitch follows the remaining share of the flight: at the start the factor is 45 and
            // is clamped to 35 degrees, halfway it is 22.5, and it reaches 0 at the destination.
            float factor = Mathf.Min(1.0f, Vector3.Distance(_localPlayer.position, destinationPos) / distance) * 45f;
            _localPlayer.rotation = _localPlayer.rotation * Quaternion.Euler(Mathf.Clamp(-factor, -35f, 35f), 0, 0);
            // Scales movement by the frame delta, so speed does not depend on the frame rate.
            tmpV = Vector3.forward * _dt * rememberSpeed;
            // Vector3.forward has zero x and y, so these two lines zero those components; the step
            // is rememberSpeed times _dt along the root's local forward axis, the space Translate
            // uses by default.
            tmpV.y = Vector3.forward.y * Time.fixedDeltaTime * verticalSpeed;
            tmpV.x = Vector3.forward.x * Time.fixedDeltaTime * horizontalSpeed;
            _localPlayer.Translate(tmpV);
            UpdateFlyState();
            DrawGimzosFlyPath();
            return true;
        }
        Vector3 tmpV;
        void DrawGimzosFlyPath()
        {
            // Every third update leaves a quarter-scale empty GameObject with AutoDestory at the
            // player's position.
            frameCount++;
            if (frameCount >= 3f)
            {
                frameCount = 0;
                GameObject go = new GameObject();
                go.transform.position = _localPlayer.position;
                go.transform.localScale = Vector3.one * 0.25f;
                go.AddComponent<AutoDestory>();
            }
        }


        private void OnArrive()
        {
            if (m_host == null) { return; }
            // Clears the shared transfer-trigger state so the player no longer counts as mid-jump.
            MapElement.TransferTrigger.isInJump = false;
            MapElement.TransferTrigger.currentTrigger = null;
            _localPlayer.position = destinationPos;
            // Keeps only the yaw, removing the pitch applied during flight.
            _localPlayer.rotation = Quaternion.Euler(0, _localPlayer.rotation.eulerAngles.y, 0);
            PlayerController playerController = (m_host as LocalPlayer).actionCmdController as PlayerController;
            // A pending continue-move target, when set, replaces the destination so the player
            // keeps walking after landing.
            if (playerController.blackboard.ContinueMoveToTarget != Vector3.zero)
            {
                destinationPos = playerController.blackboard.ContinueMoveToTarget;
            }
            playerController.blackboard.Write_MoveTo(destinationPos);
            playerController.blackboard.TerminateLockedPos();
            (m_host as LocalPlayer).skin.hideTransform = false;
            if (!transferWithMount)
            {
                (m_host as LocalPlayer).UninstallLaunchCarrier();
            }
            outToIdleState = true;
            TransferTriggerMaskPanel.Close();
            // The pending transfer task runs half a second later and is cleared whether or not one
            // existed.
            TimerUtil.SetTimeOut(0.5f, delegate()
            {
                if (m_host == null) return;
                if (MapElement.TransferTrigger.workingTask != null)
                {
                    MapElement.TransferTrigger.workingTask.Execute();
                }
                MapElement.TransferTrigger.workingTask = null;
            });

        }

        protected override uint CheckTransImp(float _dt)
        {
            // OnArrive sets this flag, so the state hands over to Idle on the first check after
            // landing.
            if (outToIdleState)
            {
                return (uint)EntityState.Idle;
            }
            return m_id;
        }


        private void UpdateFlyState()
        {
            switch (curState)
            {
                case FlyState.None:
                    // The first update only starts take-off and the flyup loop; the host
                    // animations are skipped when the transfer keeps the mount.
                    curState = FlyState.TakeOff;
                    if (!transferWithMount)
                    {
                        m_host.Play("flyup", WrapMode.Loop);
                    }
                    break;
                case FlyState.TakeOff:
                    float distanceToStart = Vector3.Distance(_localPlayer.position, startPos);
                    float distanceToEnd = Vector3.Distance(_localPlayer.position, destinationPos);
                    // Both speeds drop while at or above 5: horizontal by 10 and vertical by 20
                    // per second.
                    if (horizontalSpeed >= 5f)
                    {
                        horizontalSpeed -= Time.deltaTime * 10;
                    }
                    if (verticalSpeed >= 5f)
                    {
                        verticalSpeed -= Time.deltaTime * 20f;
                    }

                    // The apex is the point whose distances to start and destination differ by at
                    // most 1 unit, which is close to the midpoint.
                    if (System.Math.Abs(distanceToStart - distanceToEnd) <= 1f)
                    {
                        curState = FlyState.Highest;
                        if (!transferWithMount)
                        {
                            m_host.Play("flyturn", WrapMode.Once);
                        }
                    }
                    break;
                case FlyState.Highest:
                    flying++;
                    highestPointRemainTimer += Time.deltaTime;
                    // With fanGenTouAnimTime at 0.5, the descent starts after 0.5 s at the top;
                    // the body skin plays flydown even when riding the mount.
                    if (highestPointRemainTimer >= fanGenTouAnimTime)
                    {
                        curState = FlyState.FallOff;
                        (m_host.skin as PlayerSkin).Play(SkinComponentsType.Body, "flydown", WrapMode.Loop);
                        if (!transferWithMount)
                        {
                            m_host.Play("flydown", WrapMode.Loop);
                        }
                    }
                    break;
                case FlyState.FallOff:
                    // Speeds climb back toward rememberSpeed during the descent.
                    if (horizontalSpeed <= rememberSpeed)
                    {
                        horizontalSpeed += Time.deltaTime * 10;
                    }
                    if (verticalSpeed <= rememberSpeed)
                    {
                        verticalSpeed += Time.deltaTime * 20f;
                    }
                    float distanceToDestinationPos = Vector3.Distance(_localPlayer.position, destinationPos);
                    // Reached only once, because setting isArrive stops OnUpdate from calling this
                    // method again.
                    if (distanceToDestinationPos <= 15f)
                    {
                        curState = FlyState.None;
                        flying = 0;
                        isArrive = true;
                        EventSound.play("other_trigger_flydown");
                        // The effect is placed at the player's local position, passed as
                        // arrObj[0]. A newer load unloads and replaces the previous effect, and
                        // the player's transform stays hidden until OnArrive shows it again.
                        Singleton<VFXManager>.Instance.LoadVFX<VFXffect>("VFX/other/vfx_26_97", false, delegate(VFXffect vfx_halo, object[] arrObj)
                        {
                            if (vfx_halo == null) return;
                            if (arrObj == null) { Singleton<VFXManager>.Instance.Unload(vfx_halo); return; }
                            if (effect != null) { Singleton<VFXManager>.Instance.Unload(effect); effect = null; }
                            effect = vfx_halo;
                            vfx_halo.transform.localPosition = (Vector3)arrObj[0];
                            vfx_halo.transform.localScale = Vector3.one;
                            (m_host as LocalPlayer).skin.hideTransform = true;
                        }, _localPlayer.transform.localPosition);
                        float playVFXLastTime = 0.5f;
                        TimerUtil.SetTimeOut(playVFXLastTime, delegate()
                        {
                            OnArrive();
                        });

                    }
                    // Within 3 units both speeds are pinned to 5.
                    if (distanceToDestinationPos <= 3)
                    {
                        horizontalSpeed = 5f;
                        verticalSpeed = 5f;
                    }
                    break;
            }
        }
    }
}
