/*
 * Sends the local player from one map point to another once they reach the trigger. With
 * CollisionTrigger, touching the trigger's box is enough. With DoubleTrigger, the player
 * double-clicks a screen button and then walks into or stands inside the box. Start finds the
 * named destination object and works out a landing point on the terrain just past it. When the
 * transfer fires, _DoTriggerIn tells the server to stop and teleport the player, opens a mask
 * panel, and either plays a launch animation before switching the player FSM into Transfer
 * (Trampoline) or places the player at the landing point directly (Move). The static isInJump,
 * currentTrigger and workingTask are shared by every trigger, so only one transfer is tracked at a
 * time; Update ends a Move transfer and hides the button and effect during a jump.
 */
using System;
using System.IO;
using UniScene;
using UnityEngine;
using PelnoTra;
using TaskSys;
using UI;
using Common;
using Network.Messages;
using Network;

namespace MapElement
{
    [ExecuteInEditMode]
    [AddComponentMenu("GameMapEditer/MapObject/TransferTrigger")]
    public class TransferTrigger : SceneObject
    {
        [Header("传送变现形式")]
        [SerializeField]
        public TransferSubType subType;

        [Header("目的地TransferTrigger名字")]
        [SerializeField]
        public string destination;       //--目的地TransferTrigger名字

        [Header("显示特效名字（eg:VFX/other/vfx_xx_xx）--使用默认可不填写")]
        [SerializeField]
        public string vfxName;           //--显示特效名字（可不填写，使用默认特效）

        [Header("独立特效重置状态的距离")]
        [SerializeField]
        public float unLoadDistance;     //--独立特效重置状态的距离

        [SerializeField]
        [HideInInspector]
        public float speed = 10;         //--传送门传送

        [SerializeField]
        [HideInInspector]
        public float remainDistanceLength = 1f;        //--固定长度

        /// <summary>
        /// 特效
        /// </summary>
        VFXffect effect;
        VFXffect hideEffect;
        VFXffect unHideEffect;
        UniScene.EntityFSM _localFsm;
        /// <summary>
        /// Task that was in progress when a transfer began, saved in _DoTriggerIn. Update runs it
        /// and clears it half a second after a Move transfer lands.
        /// </summary>
        public static TaskSys.Task workingTask;


        public VFXffect VfxTran
        {
            get { return effect; }
        }
        private Vector3 terrainPos;
        /// <summary>
        /// 目的地坐标
        /// </summary>
        private Vector3 origianlDestinationPos;
        /// <summary>
        /// 延长线坐标   从传送门坐标沿着传送门到目的地延长一定距离后的坐标
        /// </summary>
        private Vector3 originalExtendPos;
        private Transform destinationTran;
        /// <summary>
        /// Scratch point used to turn the player toward the destination while keeping the player's
        /// own height.
        /// </summary>
        private Vector3 tmpVec;
        /// <summary>
        /// Written by MountUpProcess.IsEnd in _DoTriggerIn; nothing else in this class reads it.
        /// </summary>
        private bool isTerminal;

        [Header("触发类型")]
        [SerializeField]
        public TransferType type;
        public enum TransferType
        {
            CollisionTrigger,
            DoubleTrigger,
        }

        public GameObject TriggerBtn
        {
            get { return ui; }
        }

        /// <summary>
        /// Double-click counter. Each click adds one, a 0.3 s timer resets it to 0, and a value of
        /// 2 means a double click that has not been acted on yet; Update and OnTriggerEnter both
        /// check for it.
        /// </summary>
        private int clickCount;
        private GameObject ui;
        /// <summary>
        /// Lifts the on-screen button 0.3 units above the trigger's position before it is converted
        /// to UI space.
        /// </summary>
        private Vector3 offSet = new Vector3(0, 0.3f, 0);
        private bool hasLoadSingleVFX = false;

        /// <summary>
        /// Ids of pending TimerUtil callbacks, kept so OnDestory can cancel all five.
        /// </summary>
        private int timeID, timeID2, timeID3, timeID4, timeID5;

        [HideInInspector]
        public bool transferWithMount = false;   // 配置表独立出来

        public enum TransferSubType
        {
            Trampoline,   // 跳跳床
            Move,         // 位置平移
            SingleVfx,    // 单纯的加特效
        }
        private void OnEnable()
        {
            if (!Application.isPlaying)
            {
                ObjectSerializer serializer = gameObject.GetComponent<ObjectSerializer>();
                if (serializer == null)
                {
                    serializer = gameObject.AddComponent<ObjectSerializer>();
                }
            }
        }

        /// <summary>
        /// InitComponent and InitParamaters also run in edit mode, because of ExecuteInEditMode, so
        /// the collider exists and the destination points drawn by OnDrawGizmos are filled in.
        /// Effects, the button and preloading only happen in play mode.
        /// </summary>
        void Start()
        {
            InitComponent();
            InitParamaters();

            if (!Application.isPlaying)
                return;
            //以下需要运行状态下
            InitVFX();
            InitModelAndUI();
            VFXManager.Instance.PreloadPrefab("other/vfx_26_96", true, true);
            VFXManager.Instance.PreloadPrefab("other/vfx_26_97", true, true);
        }
        /// <summary>
        /// Only CollisionTrigger objects get a resident effect; DoubleTrigger shows a button
        /// instead. An empty vfxName falls back to a default per subtype. SingleVfx has no default
        /// and loads its effect later, when the player enters the trigger (see OnTriggerEnter).
        /// </summary>
        void InitVFX() {
            if (effect != null)
                return;
            if (type != TransferType.CollisionTrigger)
                return;
            string _vfx = this.vfxName;
            if (string.IsNullOrEmpty(_vfx)) {
                if (this.subType == TransferSubType.Trampoline) {
                    _vfx = "VFX/other/vfx_26_96";
                } else if (this.subType == TransferSubType.Move) {
                    _vfx = "VFX/scene/vfx_20_3";
                }
            }
            vfxName = _vfx;
            if (subType != TransferSubType.SingleVfx)
            {
                _LoadVFX();
            }
        }

        /// <summary>
        /// Loads vfxName asynchronously. The trigger's localPosition goes in as the extra argument
        /// and comes back as arrObj[0], which sets the effect's position. Any effect already held
        /// is unloaded before the new one replaces it, so repeated loads keep only one. For
        /// SingleVfx this is the only place hasLoadSingleVFX becomes true, so the flag is set only
        /// once the load has finished.
        /// </summary>
        private void _LoadVFX() {
            VFXManager.Instance.LoadVFX<VFXffect>(vfxName, false, (vfx_halo, arrObj) => {
                if (vfx_halo == null)
                    return;
                if (arrObj == null)
                {
                    VFXManager.Instance.Unload(vfx_halo);
                    return;
                }
                if (effect != null)
                {
                    VFXManager.Instance.Unload(effect);
                    effect = null;
                }

                if (subType == TransferSubType.SingleVfx)
                    hasLoadSingleVFX = true;

                this.effect = vfx_halo as VFXffect;

                vfx_halo.transform.localPosition = (Vector3)arrObj[0];

                if (effect == null)
                {
                    effect.transform.localScale = Vector3.one;
                    effect.transform.localPosition = Vector3.zero;
                }
            }, new object[] { this.gameObject.transform.localPosition });
        }

        /// <summary>
        /// Builds the double-click button only when MainPanel exists. If it does not, ui stays null
        /// and Update calls this again on later frames. The button is parented under the panel's
        /// TriggerBtnParent and sends clicks to OnClickTransferTriggerClick.
        /// </summary>
        void InitModelAndUI() {
            MainPanel panel = UIManager.Instance.FindUISceneByType<MainPanel>(false);
            if (panel == null) return;
            if (this.type == TransferType.DoubleTrigger) {
                GameObject ui_prefab = Res.ResManager.Instance.SyncLoadUIAsset<GameObject>("UI/Others/TransferTriggerBtn");
                this.ui = GameObject.Instantiate(ui_prefab) as GameObject;
                this.ui.transform.localRotation = Quaternion.Euler(0, 0, 0);
                this.ui.transform.SetParent(panel.TriggerBtnParent);
                this.ui.transform.localScale = Vector3.one;
                this.ui.layer = LayerUtils.UITop;
                UIEventListener.Get(this.ui).onClick += OnClickTransferTriggerClick;
            }
        }

        /// <summary>
        /// Maps a world point to a point in the UI camera's world space at screen depth 0. A point
        /// behind Camera.main (screen z below 0) returns (0, 100000, 0) without the offset. With no
        /// Camera.main, the same far point is returned with the offset added.
        /// </summary>
        public Vector3 GetWorldToScreenPos(Vector3 worldPos, Vector3? offSet = null)
        {
            if (offSet == null)
                offSet = Vector3.zero;

            //先将场景摄影机取出，避免多摄影机，重复工作
            Camera cameraGlobe = null;
            Vector3 pos = new Vector3(0, 100000, 0);
            if (cameraGlobe == null && WorldState.activeScene != null)
            {
                cameraGlobe = WorldState.activeScene.camera;
            }

            if (UnityEngine.Camera.main != null)
            {
                Vector3 screanPos = UnityEngine.Camera.main.WorldToScreenPoint(worldPos);
                if (screanPos.z < 0.0f)
                {
                    return pos;
                }
                screanPos.z = 0.0f;
                Vector3 resultPos = UICamera.currentCamera.ScreenToWorldPoint(screanPos);
                pos = resultPos;
            }
            return pos + (Vector3)offSet;
        }

        /// <summary>
        /// Counts clicks, ignoring them while the player is dead or dancing. On the second click
        /// within 0.3 s, a player within half the box's x size of the trigger centre (2 units with
        /// no box) transfers at once. A player farther away is sent walking to the trigger instead.
        /// Example: box size x = 6 gives a reach of 3, so a player 2.5 units away transfers
        /// immediately.
        /// </summary>
        private void OnClickTransferTriggerClick(GameObject go)
        {
            var _localPlayer = m_scene.entities.localPlayer;
            if ((_localPlayer as Character).IsDead())
                return;
            if (_localPlayer.fsm.GetCurrentState() is Dance)
                return;
            // A stale 2 left over from an earlier double click starts a new count rather than
            // reaching 3.
            if (clickCount >= 2) clickCount = 0;
            this.clickCount++;

            timeID = TimerUtil.SetTimeOut(0.3f, () => {
                if (this != null)
                    clickCount = 0;
            });

            if (clickCount == 2)
            {
                Vector3 playerPos = m_scene.entities.localPlayer.skin.root.position;
                float collider = 0f;
                BoxCollider boxcollider = this.gameObject.transform.GetComponent<BoxCollider>();
                if (boxcollider != null)
                {
                    collider = boxcollider.size.x / 2;
                }
                else
                {
                    collider = 2f;
                }
                if (Vector3.Distance(playerPos, this.gameObject.transform.position) <= collider) 
                {
                    this.clickCount = 0;
                    if (m_scene.GetLocalPlayer() != null)
                    {
                        uint curStateId = _localPlayer.fsm.GetCurrentState().GetId();
                        if (curStateId == (uint) EntityState.Death ||
                            curStateId == (uint)EntityState.Dance ||
                            curStateId == (uint)EntityState.Jump)
                            return;
                        this._DoTriggerIn();
                    }
                }
                else
                {
                    // Resets from the 0.3 s timers of these clicks all fire before this 0.5 s
                    // timer, which then puts clickCount back to 2. That keeps the double click
                    // pending while the player walks over, so Update or OnTriggerEnter can fire
                    // the transfer on arrival.
                    timeID2 = TimerUtil.SetTimeOut(0.5f, () => {
                        if (this != null)
                            clickCount = 2;
                    });
                    _DoubleClickMoveToTransferTrigger();
                }
            }
        }
        /// <summary>
        /// Makes sure the object has at least one trigger BoxCollider, on the Trigger layer, so
        /// OnTriggerEnter and OnTriggerStay receive the player's body.
        /// </summary>
        private void InitComponent()
        {
            gameObject.layer = LayerUtils.Trigger;
            BoxCollider[] _colliders = base.GetComponents<BoxCollider>();
            BoxCollider _box = Array.Find(_colliders, c => c.isTrigger);
            if (_box == null)
            {
                _box = gameObject.AddComponent<BoxCollider>();
                _box.isTrigger = true;
            }
        }

        /// <summary>
        /// Looks up the destination by GameObject name. If it is not found, the destination,
        /// extended and terrain points keep their zero defaults. Example: trigger at (0,0,0),
        /// destination at (10,0,0), remainDistanceLength 1 gives an extended point of (11,0,0), and
        /// terrainPos is the terrain point at x 11, z 0.
        /// </summary>
        void InitParamaters()
        {
            m_name = "temp";
            if (subType == TransferSubType.SingleVfx)
                return;

            GameObject _destinationGO = GameObject.Find(destination);
            if (_destinationGO != null)
            {
                destinationTran = _destinationGO.transform;
                origianlDestinationPos = destinationTran == null ? Vector3.zero : destinationTran.position;
                originalExtendPos = this.FixedLengthPosInExtendLine(transform.position, origianlDestinationPos, remainDistanceLength);
                terrainPos = BaseScene.GetTerrainPosition(originalExtendPos.x, originalExtendPos.z);
            }
        }

        /// <summary>
        /// Destroys the button and unloads all three effects this trigger may hold, then nulls the
        /// references so later checks see them as gone.
        /// </summary>
        protected override void OnUninitialize() {
            if (ui != null) {
                GameObject.DestroyImmediate(ui);
            }
            if (effect != null)
            {
                VFXManager.Instance.Unload(effect);
                effect = null;
            }

            if (hideEffect != null) {
                VFXManager.Instance.Unload(hideEffect);
                hideEffect = null;
            }
            if (unHideEffect != null) {
                VFXManager.Instance.Unload(unHideEffect);
                unHideEffect = null;
            }
        }

        /// <summary>
        /// SingleVfx only loads its effect here and never transfers. DoubleTrigger fires only when
        /// a double click is still pending; a lone pending click is dropped instead.
        /// CollisionTrigger fires on contact. Both firing paths skip players in Death, Dance or
        /// Jump state and react only when the collider is the local player's body.
        /// </summary>
        void OnTriggerEnter(Collider collider)
        {
            if (subType == TransferSubType.SingleVfx) {
                if (!hasLoadSingleVFX) {
                    _LoadVFX();
                }
                return;
            }
            LocalPlayer _localPlayer = null;
            if (this.type == TransferType.DoubleTrigger)
            {
                if (clickCount == 2)
                {
                    clickCount = 0;
                    if (m_scene != null && m_scene.GetLocalPlayer() != null)
                    {
                        _localPlayer = m_scene.GetLocalPlayer() as LocalPlayer;
                        uint curStateId = _localPlayer.fsm.GetCurrentState().GetId();
                        if (curStateId == (uint)EntityState.Death ||
                            curStateId == (uint)EntityState.Dance||
                            curStateId == (uint)EntityState.Jump)
                            return;
                        if (m_scene.entities.localPlayer.body == collider)
                        {
                            this._DoTriggerIn();
                        }
                    }
                }
                else if(clickCount != 2 && clickCount >0)
                {
                    clickCount = 0;
                }
            }
            if (type == TransferType.CollisionTrigger)
            {
                if (m_scene != null && m_scene.GetLocalPlayer() != null)
                {
                    _localPlayer = m_scene.GetLocalPlayer() as LocalPlayer;
                    uint curStateId = _localPlayer.fsm.GetCurrentState().GetId();
                    if (curStateId == (uint)EntityState.Death ||
                        curStateId == (uint)EntityState.Dance ||
                        curStateId == (uint)EntityState.Jump) 
                        return;
                    if (m_scene.entities.localPlayer.body == collider)
                    {
                        this._DoTriggerIn();
                    }
                }
            }
        }
        /// <summary>
        /// Runs the enter logic on every physics step the player stays inside, so a double click or
        /// state change that happens inside the box still fires. isInJump is shared by all
        /// triggers, so while any transfer is running no trigger re-fires from staying.
        /// </summary>
        void OnTriggerStay(Collider collider)
        {
            if (isInJump)
            {
                return;
            }
            this.OnTriggerEnter(collider);
        }

        /// <summary>
        /// Starts a transfer. It interrupts an unfinished mount-up, sets isInJump, turns the player
        /// toward the destination and snaps the player's XZ onto the trigger. If the mask panel is
        /// already open, it stops at that point. Otherwise it saves the working task, records this
        /// as currentTrigger, sends a stop at the trigger's XZ and opens the mask panel before
        /// running the subtype-specific part.
        /// </summary>
        void _DoTriggerIn()
        {
            MountUpProcess _mountUpProcess = UIManager.Instance.FindUISceneByType<MountUpProcess>(false);
            if (_mountUpProcess != null && !MountUpProcess.IsEnd(out isTerminal)) 
            {
                MountUpProcess.Close(true);
            }
            isInJump = true;
            LocalPlayer _localPlayer = GameUtil.GetLocalPlayer();
            if (destinationTran != null)
            {
                tmpVec = new Vector3(destinationTran.position.x, _localPlayer.transform.position.y, destinationTran.position.z);
                _localPlayer.transform.LookAt(tmpVec);
            }
            _localPlayer.transform.position = new Vector3(this.transform.position.x, _localPlayer.transform.position.y, this.transform.position.z);
            TransferTriggerMaskPanel _transferTriggerMaskPanel = Common.UIManager.Instance.FindUISceneByType<TransferTriggerMaskPanel>(false);
            if (_transferTriggerMaskPanel)
                return;
            workingTask = TaskManager.GetInstance().GetWorkingTask();
            currentTrigger = this;
            U2GS_StopMove _stopPack = NetCmd.CreateMessage_StopMove(GameUtil.GetLocalPlayer().code,new Vector2(this.transform.position.x, this.transform.position.z));
            Networker.Instance.SendMessage(_stopPack);
            TransferTriggerMaskPanel.Open();
            if (this.subType == TransferSubType.Trampoline)
            {
                if (ui != null)
                    ui.SetActive(false);
                _localFsm = m_scene.entities.localPlayer.fsm;
                // Pooled command read by the Transfer state: ground point under the trigger,
                // landing terrainPos, speed and the mount flag, written in that order. The same
                // command goes to the current state's parent and to TryTransTo.
                var cmd = SimplePool<CtrCmd>.sharedInstance.Allocate();
                var writer = cmd.CreateWriter();
                writer.Write(BaseScene.GetTerrainPosition(this.transform.position.x, this.transform.position.z));
                writer.Write(this.terrainPos);
                writer.Write(speed);
                writer.Write(this.transferWithMount);
                _localFsm.GetCurrentState().GetParent().SetUserData(cmd);
                if (m_scene != null && m_scene.GetLocalPlayer() != null)
                {
                    Player _player = m_scene.GetLocalPlayer() as Player;
                    if (_player == null)
                        return;
                    if (!this.transferWithMount)   /// 非坐骑传送才加特效
                    {
                        // Without a mount, the chain runs in this order. The first effect appears
                        // at the player and is unloaded. The launch carrier is installed and the
                        // teleport to the extended point's XZ is sent. A second effect is loaded
                        // into unHideEffect, which releases launchAfterLoad below.
                        VFXManager.Instance.LoadVFX<VFXffect>("VFX/other/vfx_26_97", false, (vfx_halo, arrObj) =>
                        {
                            if (this == null)   /// 需要判断，可能异步加载地图报错
                                return;
                            if (vfx_halo == null)
                                return;
                            if (arrObj == null)
                            {
                                VFXManager.Instance.Unload(vfx_halo);
                                return;
                            }

                            this.hideEffect = vfx_halo as VFXffect;
                            vfx_halo.transform.position = (Vector3)arrObj[0];
                            vfx_halo.transform.localScale = Vector3.one;


                            VFXManager.Instance.Unload(hideEffect);
                            _player.InstallLaunchCarrier();
                            U2GS_Telesport _msg = new U2GS_Telesport();
                            _msg = new U2GS_Telesport();
                            // The message carries a ground-plane position, so m_y takes the z
                            // coordinate of the extended point.
                            _msg.m_x = this.originalExtendPos.x;
                            _msg.m_y = this.originalExtendPos.z;
                            Networker.Instance.SendMessage(_msg);
                            VFXManager.Instance.LoadVFX<VFXffect>("VFX/other/vfx_26_97", false, (_vfx_halo, _arrObj) =>
                            {
                                if (this == null)   /// 需要判断，可能异步加载地图报错
                                    return;
                                if (_vfx_halo == null)
                                    return;
                                if (_arrObj == null)
                                {
                                    VFXManager.Instance.Unload(_vfx_halo);
                                    return;
                                }

                                this.unHideEffect = _vfx_halo as VFXffect;
                                _vfx_halo.transform.position = (Vector3)_arrObj[0];
                                _vfx_halo.transform.localScale = Vector3.one;

                            }, new object[] { _player.transform.localPosition });
                        }, new object[] { _player.transform.localPosition });

                        // Runs on the next timer tick. Until the second effect has loaded it waits
                        // another tick, so the launch animation plays once the effect is there.
                        Action launchAfterLoad = null;
                        launchAfterLoad = () => {   /// 特效延迟0秒显示
                            if (this == null)
                                return;
                            if (unHideEffect == null)
                            {
                                timeID3 = TimerUtil.SetTimeOut(0f, () => launchAfterLoad());
                                return;
                            }

                            if (_player == null)
                                return;

                            VFXManager.Instance.Unload(unHideEffect);

                            _player.skin.Play("launch", WrapMode.Once, true, 0.2f);
                            (_player.skin as PlayerSkin).Play(SkinComponentsType.Body, "launch", WrapMode.Once, true);

                            EventSound.play("other_trigger_launch");
                            float _time = _player.skin.GetClipLength("launch", SkinComponentsType.Body);

                            // Waits for the launch clip's length before showing the landing
                            // effect. It then removes the carrier, clears isLaunching, shows the
                            // button again and switches the FSM to Transfer with the command built
                            // above.
                            timeID4 = TimerUtil.SetTimeOut(_time, () => {
                                if (this == null)   /// 需要判断，可能异步加载地图报错
                                    return;
                                VFXManager.Instance.LoadVFX<VFXffect>("VFX/other/vfx_26_97", false, (_vfx_halo, _arrObj) =>
                                {
                                    if (_vfx_halo == null)
                                        return;
                                    if (_arrObj == null)
                                    {
                                        VFXManager.Instance.Unload(_vfx_halo);
                                        return;
                                    }

                                    this.unHideEffect = _vfx_halo as VFXffect;
                                    _vfx_halo.transform.position = (Vector3)_arrObj[0];
                                    _vfx_halo.transform.localScale = Vector3.one;


                                    _player.UninstallLaunchCarrier();
                                    _player.isLaunching = false;
                                    if (ui != null)
                                        ui.SetActive(true);

                                    _localFsm.TryTransTo((uint)EntityState.Transfer, cmd);
                                    // Update(0) makes the FSM act on the new state right away
                                    // instead of waiting for its next regular update.
                                    _localFsm.Update(0);
                                }, new object[] { _player.transform.localPosition });
                            });
                        };
                        timeID3 = TimerUtil.SetTimeOut(0f, () => launchAfterLoad());
                        return;
                    }
                    // With a mount, there are no effects or launch animation; the FSM goes
                    // straight into Transfer.
                    _localFsm.TryTransTo((uint)EntityState.Transfer, cmd);
                    _localFsm.Update(0);
                }
            }
            else if (subType  == TransferSubType.Move)
            {
                // Move has no animation. The camera is flagged as transforming, the teleport is
                // sent and the player is placed on terrainPos. Update notices the player at that
                // exact point and finishes the transfer.
                CameraControl _camera = PelnoTra.Scene.GetCameraControl();
                if (_camera != null)
                    _camera.IsTransform = true;
                U2GS_Telesport _msg = new U2GS_Telesport();
                _msg = new U2GS_Telesport();
                _msg.m_x = this.originalExtendPos.x;
                _msg.m_y = this.originalExtendPos.z;
                Networker.Instance.SendMessage(_msg);
                _localPlayer.transform.position = terrainPos;
            }
        }
        /// <summary>
        /// Sends the local player walking to the ground point under the trigger. Used when the
        /// double click happens too far away.
        /// </summary>
        void _DoubleClickMoveToTransferTrigger()
        {
            PlayerController _playerController = m_scene.entities.localPlayer.actionCmdController as PlayerController;
            _playerController.blackboard.Write_MoveTo(BaseScene.GetTerrainPosition(transform.position.x, transform.position.z));
            _playerController.blackboard.TerminateLockedPos(false);
        }

        /// <summary>
        /// Shared by every TransferTrigger: true from _DoTriggerIn until a transfer is finished.
        /// Update clears it for Move transfers.
        /// </summary>
        public static bool isInJump = false;
        /// <summary>
        /// The trigger whose transfer is in progress. Update compares against it to hide only that
        /// trigger's button and effect, and to finish only its own Move transfer.
        /// </summary>
        public static TransferTrigger currentTrigger = null;

        /// <summary>
        /// 长度固定的点
        /// </summary>
        /// <param name="self"></param>
        /// <param name="destination"></param>
        /// <param name="length">固定的长度值</param>
        /// <returns></returns>
        private Vector3 FixedLengthPosInExtendLine(Vector3 self, Vector3 destination, float length)
        {
            Vector3 _line = destination - self;
            Vector3 lineN = _line.normalized;
            return destination + lineN * length;
        }

        void Update()
        {
            // Button, effect and double-click handling run only for Trampoline triggers in play
            // mode.
            if (Application.isPlaying && subType == TransferSubType.Trampoline)
            {
                if (ui == null && this.type == TransferType.DoubleTrigger)
                {
                    InitModelAndUI();
                }
                Entity _localPlayer = m_scene == null ? null : m_scene.GetLocalPlayer();
                PelnoTra.Player player = _localPlayer == null ? null : _localPlayer as PelnoTra.Player;
                if (player == null)
                    return;
                if (ui != null && this.transform != null)
                {
                    this.ui.transform.position = GetWorldToScreenPos(this.transform.position, this.offSet);

                    // InitModelAndUI creates the button on UITop; from the first frame it is
                    // positioned, it is switched to the UI layer.
                    if (this.ui.layer != LayerUtils.UI)
                    {
                        this.ui.layer = LayerUtils.UI;
                    }

                    // The button is hidden for the trigger that is transferring and whenever the
                    // player is 30 units away or more; otherwise it is shown.
                    if (isInJump && currentTrigger != null && currentTrigger.TriggerBtn == this.ui)
                    {
                        this.ui.SetActive(false);
                    }
                    else if (Vector3.Distance(this.transform.position, player.skin.root.transform.position) >= 30)
                    {
                        this.ui.SetActive(false);
                    }
                    else
                    {
                        this.ui.SetActive(true);
                    }
                }

                // The resident effect is shrunk to zero only during this trigger's own transfer.
                // Any zero scale is restored to one once that ends.
                if (isInJump && effect != null && currentTrigger != null && currentTrigger.VfxTran == effect)
                {
                    effect.transform.localScale = Vector3.zero;
                }
                else if (effect != null && effect.transform.localScale == Vector3.zero)
                {
                    effect.transform.localScale = Vector3.one;
                }

                // Fires a pending double click once the player is within the full box x size (4
                // units with no box). That is twice the reach used by the click handler, so a
                // player who walked over after clicking far away transfers on arrival.
                if (clickCount == 2)
                {
                    float collider = 0f;
                    BoxCollider boxcollider = this.gameObject.transform.GetComponent<BoxCollider>();
                    if (boxcollider != null)
                    {
                        collider = boxcollider.size.x;
                    }
                    else
                    {
                        collider = 4f;
                    }
                    if (Vector3.Distance(player.skin.root.position, this.gameObject.transform.position) <= collider)
                    {
                        this.clickCount = 0;
                        if (m_scene.GetLocalPlayer() != null)
                        {
                            LocalPlayer _localLocalPlayer = m_scene.GetLocalPlayer() as LocalPlayer;
                            uint curStateId = _localLocalPlayer.fsm.GetCurrentState().GetId();
                            if (curStateId == (uint)EntityState.Death ||
                                curStateId == (uint)EntityState.Dance||
                                curStateId == (uint)EntityState.Jump)
                                return;
                            this._DoTriggerIn();
                        }
                    }
                }
            }

            if (subType == TransferSubType.Move && currentTrigger == this)
            {
                LocalPlayer _localPlayer = GameUtil.GetLocalPlayer();
                // The transfer counts as landed only when the position equals terrainPos exactly,
                // which _DoTriggerIn sets directly for Move.
                if (_localPlayer != null && _localPlayer.transform.position == terrainPos)
                {
                    isInJump = false;
                    currentTrigger = null;
                    _localPlayer.transform.position = terrainPos;
                    PlayerController _playerController = _localPlayer.actionCmdController as PlayerController;
                    // Telling the controller to move to the point it already occupies stops any
                    // earlier path it was following.
                    _playerController.blackboard.Write_MoveTo(terrainPos);
                    _playerController.blackboard.TerminateLockedPos(false);
                    TransferTriggerMaskPanel.Close();
                    // Half a second after landing, the saved task resumes and the camera leaves
                    // transform mode.
                    timeID5 = TimerUtil.SetTimeOut(0.5f, () => {
                        if (this == null)
                            return;
                        if (workingTask != null)
                        {
                            workingTask.Execute();
                        }
                        workingTask = null;
                        CameraControl _camera = PelnoTra.Scene.GetCameraControl();
                        if (_camera != null)
                            _camera.IsTransform = false;
                    });

                }
            }

            // A loaded SingleVfx effect is unloaded once the player is farther than
            // unLoadDistance, or when there is no local player. hasLoadSingleVFX is cleared too,
            // so the next OnTriggerEnter loads it again.
            if (subType == TransferSubType.SingleVfx && hasLoadSingleVFX)
            {

                LocalPlayer _player = LPersistentData.localPlayer;
                if (_player != null)
                {
                    float dis = (effect.transform.position - _player.position).magnitude;
                    if (dis > unLoadDistance) {
                        VFXManager.Instance.Unload(effect);
                        effect = null;
                        hasLoadSingleVFX = false;
                    }
                }
                else
                {
                    if (effect != null)
                    {
                        VFXManager.Instance.Unload(effect);
                    }
                    effect = null;
                    hasLoadSingleVFX = false;
                }
            }
        }

        private void UpdateTransferState()
        {
            
        }

        /// <summary>
        /// Draws the path the transfer uses: trigger to destination in yellow, destination to
        /// extended point in red, and extended point down to the terrain landing point in black.
        /// </summary>
        void OnDrawGizmos()
        {
            if (!m_debugDraw)
                return;
            Gizmos.color = Color.red;
            Gizmos.DrawSphere(transform.position, 0.1f);
            Gizmos.color = Color.yellow;
            Gizmos.DrawLine(transform.position, origianlDestinationPos);
            Gizmos.color = Color.red;
            Gizmos.DrawLine(origianlDestinationPos, originalExtendPos);
            Gizmos.color = Color.black;
            Gizmos.DrawLine(originalExtendPos, terrainPos);
            Gizmos.DrawSphere(terrainPos, 0.1f);
        }

        public override void Serialize(BinaryWriter w)
        {
            base.Serialize(w);
        }

        /// <summary>
        /// Draws a circle of the given radius in circleCenter's local XZ plane, stepping m_Theta
        /// radians per segment (at least 0.0001). For example, a step of π/2 gives about four
        /// points joined in a loop. Gizmos.matrix and color are restored afterwards.
        /// </summary>
        void OnDrawGizmosCircle(float m_Theta ,Transform circleCenter , float radius,Color m_Color)
        {
            if (circleCenter == null)
                return;

            if (m_Theta < 0.0001f)
                m_Theta = 0.0001f;
            Matrix4x4 defaultMatrix = Gizmos.matrix;
            //使用当前物体的Transform进行Matrix替换来匹配位置 旋转 和缩放的变化
            Gizmos.matrix = circleCenter.localToWorldMatrix;
            //储存当前颜色并设定为新颜色
            Color defaultColor = Gizmos.color;
            Gizmos.color = m_Color;

            Vector3 beginPoint = Vector3.zero;
            Vector3 firstPoint = Vector3.zero;

            for (float i = 0;i< 2* Mathf.PI ; i += m_Theta)
            {
                //根据参数获取X轴坐标
                float x = radius * Mathf.Cos(i);
                //根据参数获取Z轴坐标
                float z = radius * Mathf.Sin(i);
                //设置当前参数的圆心向量
                Vector3 endPoint = new Vector3(x, 0, z);
                //第一次循环的话 设定起始点（后面以此类推）
                if (i == 0)
                {
                    firstPoint = endPoint;
                }
                else
                {
                    //绘制方法 就在Scene视图中可直接看到
                    Gizmos.DrawLine(beginPoint, endPoint);
                }
                //设置连续画线 查看坐标之间的连接
                beginPoint = endPoint;
            }
            //设置平滑 
            Gizmos.DrawLine(firstPoint, beginPoint);
            //将颜色重新还原 和矩阵一样
            Gizmos.color = defaultColor;
            Gizmos.matrix = defaultMatrix;
        }

        protected override void OnDestroy()
        {
            OnDestory();
            base.OnDestroy();
        }

        /// <summary>
        /// Destroys the button and cancels every timer this trigger started, so none of them calls
        /// back after destruction.
        /// </summary>
        void OnDestory()
        {
            if (ui != null) {
                GameObject.DestroyImmediate(ui);
            }
            TimerUtil.RemoveTimeOut(timeID);
            TimerUtil.RemoveTimeOut(timeID2);
            TimerUtil.RemoveTimeOut(timeID3);
            TimerUtil.RemoveTimeOut(timeID4);
            TimerUtil.RemoveTimeOut(timeID5);
        }
    }
}
