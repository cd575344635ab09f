/*
 * Runs the game's current map scene: it sets up camera, music, the PvP flag, cutscenes, turn-based
 * multiplayer, screen effects and scene VFX on create, and drives scripts, entities and caches
 * every frame. Scene-level game messages (scripts, animations, teleports, revive requests) are
 * handled in OnGameMessage, and teleports are sent either as offline scene loads or as network
 * map-change requests. Death messages go into linked-list caches and are acted on only after a
 * delay, in OnHandleDeadCache. Pets are watched for lost hosts, and remote characters get snapped
 * to a reported position after repeated far-distance reports. After the app comes back from the
 * background, the missed time is replayed in slices before the normal frame runs.
 */
using System;
using System.Collections.Generic;
using Network;
using UniLuax;
using UniLuax.LuaTasker;
using UnityEngine;
using Common;
using JxGUI;

namespace PelnoTra {
    public partial class Scene : UniScene.BaseScene {
        public const string CutsceneRootName = "[Cutscene]";

        public const string TurnbasedMultisRootName = "[TurnbasedMultiscene]";

        /// <summary>
        /// LoadVFXController looks up and creates these same paths using string literals that equal
        /// these constants.
        /// </summary>
        public const string SceneRootPath = "SceneRoot";

        public const string SceneVFXRootPath = "SceneRoot/scene_effect";

        public const string SceneVFXRootName = "scene_effect";

        public bool UnitedWing = false;
        public const string ScriptExt = ".lua";

        public const string BinScriptExt = ".luac";

        public const string SceneScriptFileName = "__main__";

        /// <summary>
        /// This is the same value as the age in seconds, 3, after which OnHandleDeadCache acts on a
        /// cached dead message.
        /// </summary>
        private const float MaxDelayDeadTime = 3f;

        /// <summary>
        /// This is the same value as the 60-second interval and entry age used by
        /// OnHandlePetCheckCache.
        /// </summary>
        private const float PetCheckTime = 60f;

        private const float m_petCheckIntervalTime = 60f;

        /// <summary>
        /// This is the same value as the 2-second accumulator threshold at which OnHandleDeadCache
        /// scans the death caches.
        /// </summary>
        private const float m_deadIntervalTime = 2f;

        /// <summary>
        /// This is the same value as the 2-second teleport cooldown used in teleportCD_remainTime.
        /// </summary>
        private const float ms_teleportCD = 2f;

        /// <summary>
        /// This is the same value as the number of same-code reports, 5, that make
        /// HandFarDistanceCode snap a character.
        /// </summary>
        private const uint m_farDisMaxCount = 5u;

        /// <summary>
        /// This is the same value as the 50 seconds after which HandFarDistanceCode drops an
        /// unfinished series of reports.
        /// </summary>
        private const float m_farDisKeepTime = 50;

        private const float _lodRangeSq = 100f;
        /// <summary>
        /// Network message registration that OnDestroy disposes and sets to null.
        /// </summary>
        private Network.NetMessageReg m_msgReg;

        /// <summary>
        /// Starts as 0 and is replaced by the map config's pkflag in LoadSceneFlag when that config
        /// exists.
        /// </summary>
        private TMapPKFlag m_pkFlag = 0;

        /// <summary>
        /// Seconds gathered since the last pet-check pass; it resets to 0 after each pass.
        /// </summary>
        private float m_petCheckCurrentTime;

        /// <summary>
        /// Seconds gathered since the last death-cache pass; it resets to 0 after each pass.
        /// </summary>
        private float m_deadCurrentTime;

        /// <summary>
        /// Set by a revive request on map 506. While it is set, Update adds to m_deadthtime and
        /// quits through the result panel once that time passes m_deadthmaxtime.
        /// </summary>
        private bool m_Isdeadedgoddess = false;

        private float m_deadthtime = 0;

        private float m_deadthmaxtime = 0;

        private UnityEngine.Transform m_curSceneRoot;

        private UnityEngine.Transform m_turnbasedmultiSceneRoot;

        private PelnoTra.SceneVFXRoot m_sceneVFXRoot;

        private TurnBasedMultiplayerController m_turnbasedmultiplayerController;

        /// <summary>
        /// Created in OnCreate, run with a millisecond step in Update and
        /// HandleActiveFromBackground, and closed in OnDestroy.
        /// </summary>
        private UniLuax.LuaTasker.LuaThreadBank m_scriptBank;

        private UniScene.VFX.VFXCameraShaker m_cameraShaker;

        /// <summary>
        /// Cached local player. GetLocalPlayer fetches it again from the base scene while the cache
        /// is null or has code 0.
        /// </summary>
        private LocalPlayer m_localPlayer = null;

        /// <summary>
        /// realtimeSinceStartup at the last teleport that was subject to the cooldown, meaning one
        /// whose signal was 0.
        /// </summary>
        private float m_lastTriggerTeleportTime;

        /// <summary>
        /// Background time handed in by MarkActiveFromBackground; the next Update uses it once and
        /// clears it.
        /// </summary>
        private float m_deltaTimeActiveFromBG;

        /// <summary>
        /// Code of the remote character that is being reported far from where it should be; 0 means
        /// no series is being tracked.
        /// </summary>
        private ulong m_farDisCode = 0ul;

        /// <summary>
        /// Number of reports for m_farDisCode in a row, counted by SetFarDisCode.
        /// </summary>
        private uint m_farDisCount = 0;

        /// <summary>
        /// Seconds since m_farDisCode was last set to a new code, not since the latest report.
        /// </summary>
        private float m_farDisTime = 0f;

        private static System.Collections.Generic.List<Network.Messages.LookInfoNpc> tempNpcList;
        public TMapPKFlag PKFlag => m_pkFlag;

        /// <summary>
        /// Adds a new entry stamped with Time.time. Nothing is deduplicated, so adding the same
        /// code twice gives two entries that are checked separately.
        /// </summary>
        public void InsertPetCheckCaches(ulong petCode) {
            CachePetCheck item = new CachePetCheck {
                m_petCode = petCode,
                m_timestamp = Time.time,
                m_lastNoHostMark = false
            };
            m_petCheckCaches.AddLast(item);
        }

        /// <summary>
        /// Walks the death cache from oldest to newest and returns the first entry not marked
        /// deleted whose message names this actor. lifeIndex is not checked. With skipFake, fake
        /// entries are passed over and the search goes on. Returns null when the cache is empty or
        /// nothing matches.
        /// </summary>
        public CacheDeadMsg GetCacheDeadMsg(ulong code, bool skipFake=false) {
            if (m_deadCaches.Count > 0) {
                System.Collections.Generic.LinkedListNode < CacheDeadMsg > linkedListNode = this.m_deadCaches.First;
                while (linkedListNode != null) {
                    if (!linkedListNode.Value.deleted) {
                        Network.Messages.GS2U_Dead value = linkedListNode.Value.m_msg;
                        if (value != null && value.m_deadActorCode == code) {
                            if (skipFake && linkedListNode.Value.fake) {
                                linkedListNode = linkedListNode.Next;
                                continue;
                            }
                            return linkedListNode.Value;
                        }
                    }

                    linkedListNode = linkedListNode.Next;
                }
            }

            return null;
        }

        /// <summary>
        /// A new code starts a fresh series with count 1 and timer 0, and the same code again adds
        /// 1 to the count. The position is always overwritten with the latest report. For example,
        /// five calls in a row for code A reach count 5, and the next Update snaps A to the last
        /// position. A call for code B in between would restart counting from 1.
        /// </summary>
        public void SetFarDisCode(ulong code, float x, float y) {
            if (this.m_farDisCode != code) {
                this.m_farDisCode = code;
                this.m_farDisCount = 1u;
                this.m_farDisTime = 0;
            } else {
                this.m_farDisCount++;
            }

            this.m_farDisPos.x = x;
            this.m_farDisPos.y = y;
        }

        /// <summary>
        /// Counts the 2-second cooldown on real time, so time scale does not affect it. Example:
        /// last teleport at 10.0 s and now 10.5 s gives 2 - 0.5 = 1.5. The clamp keeps the result
        /// between 0 and 2, and it reaches 0 once 2 s have passed.
        /// </summary>
        public float teleportCD_remainTime => UnityEngine.Mathf.Clamp(2f - (UnityEngine.Time.realtimeSinceStartup - this.m_lastTriggerTeleportTime), 0f, 2f);

        public bool isTeleportCDing => teleportCD_remainTime > 0f;

        public bool markToHackLocalPlayerMove {
            get;
            set;
        }

        public TurnBasedMultiplayerController turnbasedMultiController => this.m_turnbasedmultiplayerController;

        public System.Collections.Generic.LinkedList<CacheDeadlyMsg> deadlyMsgCaches => this.m_deadlyMsgCaches;

        public System.Collections.Generic.LinkedList<CacheDeadMsg> deadCaches => this.m_deadCaches;

        /// <summary>
        /// Does nothing when there is no CameraControl instance; the same applies to
        /// CloseMainCanera.
        /// </summary>
        public void OpenMainCanera() {
            if (CameraControl.Instance != null) {
                CameraControl.Instance.gameObject.SetActive(true);
            }
        }

        public void CloseMainCanera() {
            if (CameraControl.Instance != null) {
                CameraControl.Instance.gameObject.SetActive(false);
            }
        }

        private static float expLastTime = 0f;

        private static int expLastNum = 0;

        /// <summary>
        /// Created once, so each m_defferRemoveCache.Tick call reuses the same delegate instead of
        /// converting the method group again on every frame.
        /// </summary>
        private static System.Action<Scene, Network.Messages.GS2U_BroadcastDisapear> PostHandle_GS2U_BroadcastDisapear_Action = new System.Action<Scene, Network.Messages.GS2U_BroadcastDisapear>(PostHandle_GS2U_BroadcastDisapear);

        /// <summary>
        /// Returns 0 when no local player can be found.
        /// </summary>
        public ulong GetLocalPlayerCode() {
            LocalPlayer lp = this.GetLocalPlayer();
            if (lp == null) {
                return 0uL;
            } else {
                return lp.code;
            }
        }

        public LocalPlayer GetLocalPlayer() {
            if (this.m_localPlayer == null || this.m_localPlayer.code == 0) {
                this.m_localPlayer = (base.GetLocalPlayer() as LocalPlayer);
            }

            return this.m_localPlayer;
        }

        /// <summary>
        /// Calling this with no argument clears the cache, so the next GetLocalPlayer fetches the
        /// player again from the base scene.
        /// </summary>
        public void SetLocalPlayer(LocalPlayer lp = null) {
            m_localPlayer = lp;
        }

        public void PrintMapInfo() {
            Database.Cfgmapsetting cfgmapsetting = Database.Cfgmapsetting.Get(this.mapId);
        }

        /// <summary>
        /// If the map has no config, the earlier flag stays as it was.
        /// </summary>
        protected void LoadSceneFlag() {
            Database.Cfgmapsetting cfgmapsetting = Database.Cfgmapsetting.Get(this.mapId);
            if (cfgmapsetting != null) {
                m_pkFlag = (TMapPKFlag)cfgmapsetting.pkflag;
            }
        }

        /// <summary>
        /// Makes sure the ripple and dying effect components exist on the camera but are switched
        /// off, for AddRippleEffect and others to switch on later. Also adds the camera shaker.
        /// Nothing happens when there is no camera.
        /// </summary>
        protected void LoadScreenEffects() {
            if (camera != null) {
                RippleGen rippleGen = Common.UnityUtils.RequireComponent<RippleGen>(camera.gameObject);
                rippleGen.enabled = false;
                DyingEffect dyingEffect = Common.UnityUtils.RequireComponent<DyingEffect>(camera.gameObject);
                dyingEffect.enabled = false;
                m_cameraShaker = Common.UnityUtils.RequireComponent<UniScene.VFX.VFXCameraShaker>(camera.gameObject);
            }
        }

        /// <summary>
        /// Sets the ripple direction only when no ripple is running, so a ripple already in
        /// progress keeps its type. The in or out sound plays on every call.
        /// </summary>
        public void AddRippleEffect(bool isIn) {
            var unityCamera = camera;
            RippleGen rippleGen = Common.UnityUtils.RequireComponent<RippleGen>(unityCamera.gameObject);
            if (!rippleGen.enabled) {
                rippleGen.m_type = (isIn ? RippleGen.Type.In : RippleGen.Type.Out);
                rippleGen.enabled = true;
            }

            if (isIn) {
                EventSound.play(EventSound.TEvent.PlanesIn, false);
            } else {
                EventSound.play(EventSound.TEvent.PlanesOut, false);
            }
        }

        /// <summary>
        /// Finds the scene effect object, creating SceneRoot and its scene_effect child when they
        /// are missing. After that first block effectRoot is never null, so the SceneVFXRoot
        /// component is always required, switched on, and given the current sceneVFXLOD.
        /// </summary>
        protected void LoadVFXController() {
            this.m_sceneVFXRoot = null;
            UnityEngine.GameObject effectRoot = UnityEngine.GameObject.Find("SceneRoot/scene_effect");
            if (effectRoot == null) {
                UnityEngine.GameObject sceneRoot = UnityEngine.GameObject.Find("SceneRoot");
                if (sceneRoot == null) {
                    sceneRoot = new UnityEngine.GameObject("SceneRoot");
                }
                effectRoot = new UnityEngine.GameObject("scene_effect");
                effectRoot.transform.parent = sceneRoot.transform;
            }

            if (effectRoot != null) {
                this.m_sceneVFXRoot = Common.UnityUtils.RequireComponent<SceneVFXRoot>(effectRoot);
                if (this.m_sceneVFXRoot != null) {
                    this.m_sceneVFXRoot.gameObject.SetActive(true);
                    this.m_sceneVFXRoot.SetLOD(sceneVFXLOD);
                }
            }
        }

        /// <summary>
        /// A lighter refresh than OnCreate. It reloads music with false instead of true, the PvP
        /// flag and the camera target, but does not register handlers or create a new script bank.
        /// </summary>
        protected override bool OnReCreate() {

            LoadMusicAndAmbient(false);
            LoadSceneFlag();
            SetCameraTarget(GetLocalPlayer());
            return true;
        }

        /// <summary>
        /// City maps, and maps whose Belongto is 0, use their own yaw. Other maps take their yaw
        /// from the parent map given by Belongto but keep their own yawmove. If the parent config
        /// is missing, an error is logged and both values stay 0, and they are also 0 when the map
        /// itself has no config. Example: a non-city map with Belongto 12 uses map 12's cam_yaw.
        /// </summary>
        protected void LoadCameraSettings() {
            Database.Cfgmapsetting cfgmapsetting = Database.Cfgmapsetting.Get(this.mapId);
            float cam_yaw = 0f;
            float cam_yawmove = 0f;
            if (cfgmapsetting != null) {
                if (cfgmapsetting.GetMapType() == Database.TMapType.City || cfgmapsetting.Belongto == 0) {
                    cam_yaw = cfgmapsetting.cam_yaw;
                    cam_yawmove = cfgmapsetting.cam_yawmove;
                } else {
                    Database.Cfgmapsetting parentSetting = Database.Cfgmapsetting.Get(cfgmapsetting.Belongto);
                    if (parentSetting != null) {
                        cam_yaw = parentSetting.cam_yaw;
                        cam_yawmove = cfgmapsetting.cam_yawmove;
                    } else {
                        ULogFile.sharedInstance.LogError("MapSetting config Belongto has Error! MapID = " + cfgmapsetting.id);
                    }
                }
            }

            CameraControl.Instance.InitializeFromConfig(cam_yaw, true, cam_yawmove);
            SetCameraTarget(GetLocalPlayer());
        }

        /// <summary>
        /// Handlers are registered before anything is loaded, and EnterScene is sent to every
        /// entity only after all the loaders have run.
        /// </summary>
        protected override bool OnCreate() {
            this.m_scriptBank = new UniLuax.LuaTasker.LuaThreadBank();
            this.RegisterGameEventHandler();
            this.RegisterNetMessageHandler();
            this.LoadCameraSettings();
            this.LoadMusicAndAmbient(true);
            this.LoadSceneFlag();
            this.LoadCutscene();
            this.LoadTurnBasedMultiplayer();
            this.LoadScreenEffects();
            this.LoadVFXController();
            UniScene.Message msg = new UniScene.Message {
                msgId = UniScene.MessageId.EnterScene
            };
            this.entities.ForEach(delegate (ulong key, UniScene.Entity value) {
                value.HandleGameMessage(msg);
            });
            return true;
        }

        /// <summary>
        /// Releases what OnCreate set up: the script bank, the net message registration, the UI net
        /// messages and the game event handlers. It also clears the cached local player.
        /// </summary>
        protected override void OnDestroy() {
            this.m_localPlayer = null;
            if (this.m_scriptBank != null) {
                this.m_scriptBank.Close();
                this.m_scriptBank = null;
            }

            if (this.m_msgReg != null) {
                m_msgReg.Dispose();
                m_msgReg = null;
            }

            Singleton<PanelLogicManager>.Instance.DisposeUINetMsg();

            this.m_curSceneRoot = null;
            this.UnregisterGameEventHandler();
        }

        /// <summary>
        /// Reacts only when the local player's GroupID attribute changes; it then reads the PlaneID
        /// property and changes plane to it.
        /// </summary>
        public void ChangeMapPanleID(Character owner, RolebaseAttribute type, ulong value) {
            if (owner.IsLocalPlayer() && owner.props != null && type == RolebaseAttribute.GroupID) {
                int planeId = owner.props.GetBaseProp<int>(RolebaseAttribute.PlaneID);
                ChangePlane(planeId);
            }
        }

        /// <summary>
        /// planeId 0 means leaving a plane. The map saved in LPersistentData.preMapId becomes the
        /// target and is cleared; if none was saved, the target stays 0. A non-zero planeId entered
        /// from a non-plane map saves the current map as the way back. Example: in map 100 with
        /// planeId 7, preMapId becomes 100 and the target is 7. A later planeId 0 reads 100, clears
        /// it, and targets 100.
        /// </summary>
        protected void ChangePlane(int planeId) {
            if (this.entities != null) {
                LocalPlayer localPlayer = this.entities.localPlayer as LocalPlayer;
                if (localPlayer != null && localPlayer.props != null) {
                    Database.Cfgmapsetting curMap = Database.Cfgmapsetting.Get(this.mapId);
                    int planeID = planeId;
                    if (planeId == 0) {
                        int preMapId = LPersistentData.preMapId;
                        LPersistentData.preMapId = 0;
                        if (preMapId != 0) {
                            planeID = preMapId;
                        }
                    } else if (curMap.GetMapType() != Database.TMapType.Planes) {
                        LPersistentData.preMapId = this.mapId;
                    }
                    Database.Cfgmapsetting cfgmapsetting = Database.Cfgmapsetting.Get(planeID);
                    // Leaving a duel plane restores full HP messages for the local player and, if
                    // found, for the opponent, and cancels the duel code.
                    if (Database.MapUtil.MapIsDuelPlanes(curMap)) {
                        localPlayer.props.EmitHpMesg(int.MaxValue);
                        localPlayer.props.EmitHpPerMesg(200);
                        Character otherCharactor = this.Find<Character>(localPlayer.props.DuelCode);
                        if (otherCharactor != null && otherCharactor.props != null) {
                            otherCharactor.props.EmitHpMesg(int.MaxValue);
                            otherCharactor.props.EmitHpPerMesg(200);
                            localPlayer.props.CanelDuelCode();
                        }
                    }
                    // Nothing happens when the target has no config or is already the current map.
                    // Moves between two non-plane maps go straight to OnChangeMap. Otherwise
                    // OnEnterOrExitPlanes is tried, and OnChangeMap is used when it returns false.
                    if (cfgmapsetting != null && cfgmapsetting.id != this.mapId) {
                        Vector2 position2d_xy = localPlayer.position2d;
                        float x = position2d_xy.x;
                        float z = position2d_xy.y;
                        if (cfgmapsetting.GetMapType() != Database.TMapType.Planes && curMap.GetMapType() != Database.TMapType.Planes) {
                            this.OnChangeMap(curMap, cfgmapsetting, x, z);
                        } else if (!this.OnEnterOrExitPlanes(cfgmapsetting, curMap, x, z)) {
                            this.OnChangeMap(curMap, cfgmapsetting, x, z);
                        }
                        Game.Sig.scene.emit_ChangeMap.Invoke(cfgmapsetting);
                    }
                }
            }
            // Runs even when entities is null. The rift prompt follows the requested planeId, not
            // the resolved target.
            if (planeId != 0) {
                RiftPromptPanel.Open(planeId);
            } else {
                RiftPromptPanel.Close();
            }
        }

        /// <summary>
        /// The Read calls take values from the message in sequence, so in every case their order
        /// and types must match what the sender wrote.
        /// </summary>
        protected override bool OnGameMessage(UniScene.Message msg) {
            switch (msg.msgId) {
                case UniScene.MessageId.LaunchScript: {
                        string filename = msg.Read<string>();
                        this.RunScript(filename);
                        break;
                    }

                case UniScene.MessageId.PlayAnimation: {
                        string a = msg.Read<string>();
                        string playName = msg.Read<string>();
                        this.Trigger_PlayAnimation(a, playName);
                        break;
                    }

                case UniScene.MessageId.Teleport: {
                        // && binds more tightly than ||, so this is City maps OR (Planes maps of
                        // the TestPlanes subtype). On other maps the teleport is dropped without
                        // reading its arguments.
                        if (Database.Cfgmapsetting.Get(mapId).type == (int)Database.TMapType.City || Database.Cfgmapsetting.Get(mapId).type == (int)Database.TMapType.Planes && Database.Cfgmapsetting.Get(mapId).subtype == (int)Database.TPlanesSubType.TestPlanes) {
                            string sceneName = msg.Read<string>();
                            string wayPointName = msg.Read<string>();
                            int dstMapId = msg.Read<int>();
                            int signal = msg.Read<int>();
                            // Only signal 0 is subject to the cooldown. It is refused while the
                            // cooldown runs and otherwise stamps a new start time. Any other
                            // signal skips the cooldown and leaves the timestamp as it was.
                            if (signal == 0) {
                                if (isTeleportCDing) {
                                    return false;
                                }

                                this.m_lastTriggerTeleportTime = UnityEngine.Time.realtimeSinceStartup;
                            }

                            {
                                Database.Cfgmapsetting mapInfo = null;
                                // With dstMapId 0 the target is looked up by scene name, otherwise
                                // by id. A target equal to the current scene name or map id leaves
                                // mapInfo null.
                                if (dstMapId == 0) {
                                    if (name != sceneName) {
                                        mapInfo = Database.Cfgmapsetting.Get(sceneName);
                                    }
                                } else if (mapId != dstMapId) {
                                    mapInfo = Database.Cfgmapsetting.Get(dstMapId);
                                }

                                if (mapInfo != null) {
                                    // The request goes ahead only when the target scene's asset
                                    // file passes the check.
                                    if (ResourcePatch.CheckSceneAssetFile(mapInfo.id, mapInfo.GetLevelName()) == true) {
                                        if (Global.OffLineMode == true) {
                                            LoadingArgs args = new LoadingArgs() {
                                                mapSetting = mapInfo,
                                                wayPointName = wayPointName,
                                            };

                                            bool bResult = false;
                                            // Compares res1 of the current and target map configs.
                                            // Equal values choose SceneLoading and different
                                            // values choose SameResSceneLoading.
                                            bool bDynamicLoad = (Database.Cfgmapsetting.Get(mapId).res1 == mapInfo.res1);
                                            if (bDynamicLoad == true) {
                                                bResult = GameSceneManager.sharedInstance.GetCurrentTickScene().ChangeToState(GameStateId.SceneLoading, args, Common.GameManager.ReservedAction.NonReplaceScene);
                                            } else {
                                                bResult = GameSceneManager.sharedInstance.GetCurrentTickScene().ChangeToState(GameStateId.SameResSceneLoading, args, Common.GameManager.ReservedAction.NonReplaceScene);
                                            }

                                            // Network handlers are closed only when the state
                                            // change was accepted.
                                            if (bResult == true) {
                                                CloseAllNetMessageHandlers();
                                            }
                                        } else {
                                            // In RELEASE load mode the change-map request is sent
                                            // at once. Other modes first check that the scene's
                                            // .upg resource exists and send the request from the
                                            // callback.
                                            if (Common.Global.LoadMode == AresResources.GAMELOADMODE.RELEASE) {
                                                NetChangeMap(mapInfo, wayPointName);
                                            } else {
                                                string sceneUpg = Common.FileUtils.GetAssetRoot() + "/ab/scenes/output/" + mapInfo.GetLevelName() + ".upg";
                                                Selrifen.Code.Logic.UpdateSystem.Instance.CheckSceneResExist(mapInfo.id,
                                                   sceneUpg,
                                                   delegate () {
                                                       NetChangeMap(mapInfo, wayPointName);
                                                   });
                                            }
                                        }
                                    }
                                } else {
                                    Common.ULogFile.sharedInstance.LogError("mapInfo not found-> mapid{0}, mapname:{1} ", this.mapId, sceneName);
                                }
                            }
                        }
                        break;
                    }

                case UniScene.MessageId.RequestRevive: {
                        Database.Cfgmapsetting source = Database.Cfgmapsetting.Get(this.mapId);
                        if (source != null) {
                            // Map 506 starts the m_Isdeadedgoddess timer with the map's
                            // finish_time and opens the result panel. Other maps open the revival
                            // panel only if revive data exists with a non-zero type. The panel
                            // flag is true on guild PvP or experience copy maps.
                            if (source.id == 506) {
                                m_deadthtime = 0;
                                m_deadthmaxtime = source.finish_time;
                                m_Isdeadedgoddess = true;
                                GoddessCopyResultPanel.Open();
                            } else {
                                GameSettingData.PlayerDeadAndReviveData playerReviveData = Singleton<GameSettingData>.Instance.playerReviveData;
                                if (playerReviveData != null && playerReviveData.m_revivaType != 0) {
                                    RevivalPanel.Open(Database.MapUtil.MapIsGuildPVP(source) || Singleton<Daily.DailyManager>.Instance.IsexperienceCopyMap(source));
                                }
                            }
                        }

                        // These reads run whether or not the map config was found. The second
                        // value is read and thrown away only to move past it, and the chat line
                        // shows the localized host name and the current time as HH:mm.
                        string hostName = Database.Cfgserverstrings.Localize(msg.Read<string>());
                        msg.Read<uint>();
                        Singleton<ChatManager>.Instance.SystemMsg(string.Format(Locale.TextManager.GetText_S(Locale.TextDef.role_dead), hostName, GameTime.GetCurDateTime.ToString("HH:mm")));
                        break;
                    }

                default:
                    return base.OnGameMessage(msg);
            }

            // The cases handled here all return false.
            return false;
        }

        /// <summary>
        /// The request is sent only when the map config exists, its asset check passes and the id
        /// is non-zero. The id is cast to ushort, so values above 65535 keep only their low 16
        /// bits.
        /// </summary>
        protected void EnterCopyMapPrompt(int mapId) {
            Database.Cfgmapsetting cfgmapsetting = Database.Cfgmapsetting.Get(mapId);
            if (cfgmapsetting != null && ResourcePatch.CheckSceneAssetFile(cfgmapsetting.id, cfgmapsetting.GetLevelName()) == true && mapId != 0) {
                Network.Messages.U2GS_EnterCopyMap u2GS_EnterCopyMap = new Network.Messages.U2GS_EnterCopyMap();
                u2GS_EnterCopyMap.m_copyMapID = (ushort)mapId;
                Network.Networker.Instance.SendMessage(u2GS_EnterCopyMap);
            }
        }

        /// <summary>
        /// Replays time missed in the background. Scripts first run the whole gap as one step in
        /// milliseconds. Then every entity's action controller is updated with 0 and its queued
        /// actions are sorted. Movement, facing and dash commands return false and are not
        /// finished, while every other command is finished and returns true. After that, the
        /// network, the base scene, the dead cache and deferred removals advance in slices of at
        /// most 0.25 s.
        /// </summary>
        private void HandleActiveFromBackground(float readDeltaTime) {
            float deltaTime = readDeltaTime;
            if (m_scriptBank != null) {
                var time = (int)(deltaTime * 1000f);
                this.m_scriptBank.RunScript(time);
            }

            float dt = deltaTime;
            float execTime = 0f;

            base.Update(0f);

            this.entities.ForEach(delegate (ulong code, UniScene.Entity e) {
                UniScene.ActionCmdController actionCmdController = e.actionCmdController;
                if (actionCmdController != null) {
                    actionCmdController.Update(0f);
                    if (actionCmdController.GetActionNum() > 0) {
                        actionCmdController.Discard(delegate (UniScene.ActionCmdInstance act) {
                            switch (act.m_cmd.GetId()) {
                                case UniScene.ActionCmdId.MoveTo:// No break.
                                case UniScene.ActionCmdId.Move:// No break.
                                case UniScene.ActionCmdId.MoveNavTo:// No break.
                                case UniScene.ActionCmdId.MoveStop:// No break.
                                case UniScene.ActionCmdId.ChangeDirection:// No break.
                                case UniScene.ActionCmdId.FaceTo:// No break.
                                case UniScene.ActionCmdId.Dash:
                                    return false;
                            }
                            act.Finish();
                            return true;
                        });
                    }
                }
            });

            // Example: a 0.6 s gap runs slices of 0.25, 0.25 and 0.1. Pet checks, turn-based
            // ticks, LOD and dead-zone checks are not part of this replay.
            while (dt > 0f) {
                if (dt > 0.25f) {
                    dt -= 0.25f;
                    execTime = 0.25f;
                } else {
                    execTime = dt;
                    dt = 0f;
                }

                Network.Networker.sharedInstance.Update(execTime);
                base.Update(execTime);
                this.OnHandleDeadCache(execTime);
                this.m_defferRemoveCache.Tick(execTime, PostHandle_GS2U_BroadcastDisapear_Action);
            }
        }

        /// <summary>
        /// Only stores the time, and the next Update does the replay. Calling it twice before an
        /// Update keeps only the last value.
        /// </summary>
        public void MarkActiveFromBackground(float dt) {
            this.m_deltaTimeActiveFromBG = dt;
        }

        /// <summary>
        /// Background catch-up runs before the normal frame, so this frame's dt is applied after
        /// the missed time. Scripts get dt cast to whole milliseconds, so 0.0167 s becomes 16.
        /// </summary>
        public override void Update(float dt) {
            #region testgoddess
            // This timer moves with UnityEngine.Time.deltaTime, not with the dt argument. The
            // check runs before the add, so the quit happens on the first frame that sees the
            // total above the limit.
            if (m_Isdeadedgoddess == true) {
                if (m_deadthtime > m_deadthmaxtime) {
                    Common.UIManager.Instance.FindUISceneByType<GoddessCopyResultPanel>(false).QuitGoddessCFCopy(new UnityEngine.GameObject());
                    m_Isdeadedgoddess = false;
                }
                this.m_deadthtime += UnityEngine.Time.deltaTime;  
            }
            #endregion
            if (this.m_deltaTimeActiveFromBG > 0f) {
                float activeTime = this.m_deltaTimeActiveFromBG;
                this.m_deltaTimeActiveFromBG = 0f;
                if (activeTime > 0f) {
                    this.HandleActiveFromBackground(activeTime);
                }
            }

            if (m_scriptBank != null) {
                var time = (int)(dt * 1000f);
                this.m_scriptBank.RunScript(time);
            }

            base.Update(dt);

            this.OnHandleDeadCache(dt);
            this.OnHandlePetCheckCache(dt);

            // The turn-based controller is ticked only after it reports that it is initialized.
            if (this.m_turnbasedmultiplayerController != null && this.m_turnbasedmultiplayerController.initialized) {
                this.m_turnbasedmultiplayerController.Tick(dt);
            }

            this.ReflushSelfLODLevel(false);
            ReflushVFXLODLevel();
            DeadZoneCheck();
            m_defferRemoveCache.Tick(dt, PostHandle_GS2U_BroadcastDisapear_Action);
            this.HandFarDistanceCode(dt);
        }

        /// <summary>
        /// After 5 reports for the same code, the character is snapped to the ground at the last
        /// reported position if it is found, is not local and is somewhere else, and the series is
        /// cleared. A series that stays under 5 reports is dropped after 50 s from when its code
        /// was set. Example: 3 reports over 50 s are cleared, and counting starts again.
        /// </summary>
        private void HandFarDistanceCode(float dt) {
            if (this.m_farDisCode != 0) {
                if (this.m_farDisCount >= 5u) {
                    Character other = this.Find<Character>(this.m_farDisCode);
                    if (other != null && !other.IsLocal() && other.position2d != this.m_farDisPos) {
                        other.RayCastToGroundXOZ(this.m_farDisPos);
                    }
                    this.ClearFarDisData();
                }
                if (this.m_farDisTime >= 50f) {
                    this.ClearFarDisData();
                }
                this.m_farDisTime += dt;
            }
        }

        /// <summary>
        /// Setting the code back to 0 turns off HandFarDistanceCode until SetFarDisCode is called
        /// again.
        /// </summary>
        private void ClearFarDisData() {
            this.m_farDisPos = UnityEngine.Vector2.zero;
            this.m_farDisCode = 0uL;
            this.m_farDisCount = 0u;
            this.m_farDisTime = 0f;
        }

        /// <summary>
        /// Marks every live entry for this code as deleted, whatever its lifeIndex. It returns the
        /// last marked entry whose lifeIndex matches, or null. Marked entries stay in the list
        /// until the next OnHandleDeadCache pass removes them.
        /// </summary>
        public CacheDeadMsg DeleteDeadCache(ulong code, int lifeIndex) {

            LinkedList<CacheDeadMsg> deadCachelist = deadCaches;
            LinkedListNode<CacheDeadMsg> node = deadCachelist.First;
            CacheDeadMsg ret_cache = null;
            while (node != null) {
                LinkedListNode<CacheDeadMsg> nextnode = node.Next;
                if (node.Value.m_msg.m_deadActorCode == code && !node.Value.deleted) {
                    node.Value.deleted = true;
                    if (node.Value.m_lifeIndex == lifeIndex) {
                        ret_cache = node.Value;
                    }
                }
                node = nextnode;
            }
            return ret_cache;
        }

        /// <summary>
        /// Runs once at least 2 s have gathered. A live entry with a message that is older than 3 s
        /// by Time.time is acted on and then removed, even if its character is no longer in the
        /// scene. Deleted entries are removed. Example: an entry stamped at 10 s is kept by a pass
        /// at 12 s and handled by a pass at 14 s.
        /// </summary>
        private void OnHandleDeadCache(float dt) {
            this.m_deadCurrentTime += dt;
            if (this.m_deadCurrentTime >= 2f) {
                LinkedList<CacheDeadMsg> cacheDeadMsgs = this.m_deadCaches;
                {
                    LinkedListNode<CacheDeadMsg> linkedListNode = this.m_deadCaches.First;
                    while (linkedListNode != null) {
                        LinkedListNode<CacheDeadMsg> next = linkedListNode.Next;
                        if (linkedListNode.Value.deleted == false) {
                            if (linkedListNode.Value.m_timestamp + 3f < Time.time && linkedListNode.Value.m_msg != null) {
                                Character character = entities.Find(linkedListNode.Value.m_msg.m_deadActorCode) as Character;
                                if (character != null) {
                                    try {
                                        // A message whose lifeIndex differs from the character's
                                        // current life is only logged. Exceptions are caught for
                                        // each entry, so one failure does not stop the rest of the
                                        // list.
                                        if (linkedListNode.Value.m_lifeIndex == character.lifeIndex) {
                                            character.OnDeadResponse();
                                        } else {
                                            ULogFile.sharedInstance.Log("dead message is out of date, msg.life = {0}, role.life = {1}", linkedListNode.Value.m_lifeIndex, character.lifeIndex);
                                        }
                                    } catch (Exception e) {
                                        ULogFile.sharedInstance.LogException(e);
                                    }
                                }

                                cacheDeadMsgs.Remove(linkedListNode);
                            }
                        } else {
                            cacheDeadMsgs.Remove(linkedListNode);
                        }
                        linkedListNode = next;
                    }
                }

                // Deadly messages have no age check: every entry not marked deleted is processed on
                // each pass, and the finally clause empties the list even if the loop throws.
                try {
                    var next = deadlyMsgCaches.First;
                    while (next != null) {
                        // Entries whose character is not in the scene are skipped without a
                        // response, and the Clear below drops them anyway.
                        Character character = entities.Find(next.Value.m_deadCode) as Character;
                        if (character != null && !next.Value.deleted) {
                            try {
                                if (next.Value.m_lifeIndex == character.lifeIndex) {
                                    character.OnDeadResponse();
                                } else {
                                    ULogFile.sharedInstance.Log("dead message is out of date, msg.life = {0}, role.life = {1}", next.Value.m_lifeIndex, character.lifeIndex);
                                }
                            } catch (Exception e) {
                                ULogFile.sharedInstance.LogException(e);
                            }
                        }

                        next = next.Next;
                    }
                } finally {
                    deadlyMsgCaches.Clear();
                }

                // The accumulator is set to 0 rather than reduced by 2, so time beyond the
                // threshold is lost. For example, 2.3 s becomes 0.
                this.m_deadCurrentTime = 0f;
            }
        }

        /// <summary>
        /// Every 60 s, entries older than 60 s are checked. A pet with a host has its marks
        /// cleared. A hostless pet is marked on the first pass, with its position remembered if its
        /// skin is loaded. On the second pass it is reported if it has not moved; otherwise
        /// m_cacheMsgOnce is set and it is reported on the third pass. Pets no longer found lose
        /// their entry.
        /// </summary>
        public void OnHandlePetCheckCache(float dt) {
            this.m_petCheckCurrentTime += dt;
            if (this.m_petCheckCurrentTime >= 60f) {
                LinkedList<CachePetCheck> linkedList = this.m_petCheckCaches;
                {
                    LinkedListNode<CachePetCheck> linkedListNode = linkedList.First;
                    while (linkedListNode != null) {
                        LinkedListNode<CachePetCheck> next = linkedListNode.Next;
                        if (linkedListNode.Value.m_timestamp + 60f < Time.time) {
                            Pet pet = Find<Pet>(linkedListNode.Value.m_petCode);
                            if (pet != null) {
                                if (pet.hostEntity != null) {
                                    linkedListNode.Value.m_lastNoHostMark = false;
                                    linkedListNode.Value.m_cacheMsgOnce = false;
                                } else {
                                    if (linkedListNode.Value.m_lastNoHostMark) {
                                        if ((pet.skin != null && pet.skin.root != null && pet.position == linkedListNode.Value.m_lasetPostion) || linkedListNode.Value.m_cacheMsgOnce) {
                                            // After the disappear report the marks are cleared but
                                            // the entry stays, so a pet still without a host
                                            // starts the cycle again.
                                            Network.Messages.U2GS_PetDisapear u2GS_PetDisapear = new Network.Messages.U2GS_PetDisapear();
                                            u2GS_PetDisapear.m_code = pet.code;
                                            Network.Networker.Instance.SendMessage(u2GS_PetDisapear);
                                            linkedListNode.Value.m_lastNoHostMark = false;
                                            linkedListNode.Value.m_cacheMsgOnce = false;
                                        } else {
                                            linkedListNode.Value.m_cacheMsgOnce = true;
                                        }
                                    } else {
                                        linkedListNode.Value.m_lastNoHostMark = true;
                                        if (pet.skin != null && pet.skin.root != null) {
                                            linkedListNode.Value.m_lasetPostion = pet.position;
                                        }
                                        linkedListNode.Value.m_cacheMsgOnce = false;
                                    }
                                }
                            } else {
                                linkedList.Remove(linkedListNode);
                            }

                            // The timestamp is refreshed for every entry checked, including one
                            // just removed from the list.
                            linkedListNode.Value.m_timestamp = Time.time;
                        }

                        linkedListNode = next;
                    }
                }

                this.m_petCheckCurrentTime = 0;
            }
        }

        /// <summary>
        /// Returns null straight away for code 0. Otherwise it marks the first live dead-cache
        /// entry for the code and returns its message. It also marks the first live deadly-cache
        /// entry for the code. Neither search checks lifeIndex. The result is null when no dead
        /// entry matches, even if a deadly entry was marked.
        /// </summary>
        public Network.Messages.GS2U_Dead GetKillerAndMarkDeadCacheInvalid(ulong code) {
            Network.Messages.GS2U_Dead result = null;
            if (code == 0Lu) {
                return result;
            }
            LinkedList<CacheDeadMsg> deadCachelist = deadCaches;
            if (deadCachelist != null) {
                LinkedListNode<CacheDeadMsg> node;
                for (node = deadCachelist.First; node != null; node = node.Next) {
                    if (!node.Value.deleted && node.Value != null && node.Value.m_msg.m_deadActorCode == code) {
                        result = node.Value.m_msg;
                        node.Value.MakeDelete();
                        break;
                    }
                }
            }
            if (deadlyMsgCaches != null) {
                LinkedListNode<CacheDeadlyMsg> node;
                for (node = deadlyMsgCaches.First; node != null; node = node.Next) {
                    if (!node.Value.deleted && node.Value != null && node.Value.m_deadCode == code) {
                        node.Value.MakeDelete();
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Matches on actor code and lifeIndex, and entries marked deleted do not count.
        /// </summary>
        public bool IsCachedDeadMsg(ulong deadCode, int lifeIndex) {
            if (this.deadCaches.Count == 0) {
                return false;
            }
            LinkedList<CacheDeadMsg> deadCachelist = deadCaches;
            LinkedListNode<CacheDeadMsg> node = deadCachelist.First;
            LinkedListNode<CacheDeadMsg> preNode = null;
            while (node != null) {
                if (node.Value.m_msg.m_deadActorCode == deadCode && !node.Value.deleted && node.Value.m_lifeIndex == lifeIndex) {
                    return true;
                } else {
                    preNode = node.Next;
                    node = preNode;
                    preNode = null;
                }
            }

            return false;
        }

        /// <summary>
        /// Matches on actor code and lifeIndex only. The deleted flag is not checked here, so a
        /// marked entry still counts until OnHandleDeadCache clears the list.
        /// </summary>
        public bool IsCachedDeadlyMsg(ulong deadActorCode, int lifeIndex) {
            if (m_deadlyMsgCaches.Count == 0) {
                return false;
            }

            var preNode = m_deadlyMsgCaches.First;
            LinkedListNode<CacheDeadlyMsg> node = null;
            while (preNode != null) {
                if (preNode.Value.m_deadCode == deadActorCode && preNode.Value.m_lifeIndex == lifeIndex) {
                    return true;
                }

                node = preNode.Next;
                preNode = node;
                node = null;
            }

            return false;
        }

        #region u3d new optimize new lod

        private const float MinVFXLODDownTriggerFPS = 15.0f;
        private const float MaxVFXLODUpTriggerFPS = 25.0f;
        private const float MaxVFXLODFadeTime = 4.0f;
        private const float MinVFXLODFadeInterval = 5.0f;
        private int m_curNRPRoleCount;
        private int m_curRPRoleCount;
        private bool m_roleLODUpdateColddownInfoDirty;
        /// <summary>
        /// These buffers are static, so every Scene instance shares them. 50 is only their starting
        /// capacity.
        /// </summary>
        private static List<UniScene.Entity> _sortingBuffer_rp = new List<UniScene.Entity>(50);
        private static List<UniScene.Entity> _sortingBuffer_nrp = new List<UniScene.Entity>(50);
        private static int _maxRPLODUpdateCount = 2;
        private static float _lastCheckTime = 0;

        private static int _maxNoneRemotePlayerNum = 20;
        private static int _maxRemotePlayerNum = 30;
        private static int _sceneVFXLOD = 2;

        private float m_curVFXLODFadeTime = 0.0f, m_curVFXLODFadeTotalTime = 0.0f;
        private float m_lastVFXLODFadeTime = 0.0f;
        private float m_lastDeadZoneCheckTime = 0;
        private float m_deadZoneCheckTimer = 0;
        /// <summary>
        /// Static, so this flag is shared by all Scene instances and is not reset when a new scene
        /// is created.
        /// </summary>
        private static bool m_deadZoneCheckTriggered = false;
        private const float DeadZoneCheckTimeOut = 3;
        private const float DeadZoneCheckDeltaTime = 1;

        /// <summary>
        /// Public and static, so one value applies to every scene and any code can change it.
        /// </summary>
        public static float cameraShakeGlobalPowerScale = 1.0f;
        #endregion
    }
}
