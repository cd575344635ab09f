/*
 * Drives the tutorial guide flow. At Initialize it groups every guide config row by trigger type,
 * then subscribes to game signals (level up, tasks, map changes, deaths, UI open and close,
 * function unlocks, stone pieces, network state). Each signal becomes a trigger type plus an int
 * or string parameter. PushGuideAction matches that parameter against the grouped rows and filters
 * them through GuideMainRule, and ActionPushIn enqueues a GuideAction after its own checks.
 * Refrash, called repeatedly from outside, dequeues one action at a time, pauses some game UI
 * while it runs and restores it when it finishes. Triggers that arrive before the first valid
 * scene entry are cached and replayed in Scene_slot_EnterScene, which also loads the saved
 * progress IDs.
 */
using System;
using System.Collections.Generic;
using Network;
using Game;

using Common;
using PelnoTra;
using PlayerBT = PelnoTra.PlayerBT;

namespace GuideSys
{
    /// <summary>
    /// Singleton reached through two interfaces: GetInstance returns the IGuideManager view used
    /// for pausing and showing, and GetInstanceInner returns the IGuideManagerInner view used to
    /// queue follow-up configs and replace the UI layer.
    /// </summary>
    public class GuideSysManager : Singleton<GuideSysManager>, IGuideManager, IGuideManagerInner
    {
        /// <summary>
        /// Fetched lazily from GuideSysPanel.Instance() in Refrash and GetAppointActions; it is
        /// null after BackToLoginClearData until one of those runs.
        /// </summary>
        private IGuideUILayer mGuideUILayer;

        /// <summary>
        /// The action currently running; while it is null, Refrash may dequeue the next one from
        /// mGuideActionHeap.
        /// </summary>
        private GuideAction mGuideAction;

        private Database.CfgguideAction mLastGuideCfg;

        /// <summary>
        /// Triggers received while mIsEnterMap is false, kept in arrival order and replayed once on
        /// the first valid scene entry.
        /// </summary>
        private List<KeyValuePair<eGuideTriggerType,int>> mPushDataCacheInt = new List<KeyValuePair<eGuideTriggerType,int>>();
        private List<KeyValuePair<eGuideTriggerType, string>> mPushDataCacheString = new List<KeyValuePair<eGuideTriggerType, string>>();

        /// <summary>
        /// Stays 0 until the mAction installed by Scene_slot_EnterScene runs once in Refrash; while
        /// it is 0, scene entry repeats its one-time setup.
        /// </summary>
        private int mEnterSceneCount = 0;

        /// <summary>
        /// One-shot callback run at the start of each Refrash; Scene_slot_EnterScene sets it and it
        /// clears itself.
        /// </summary>
        private Action mAction = null;

        /// <summary>
        /// Nesting depth of IGuideManager.Pause calls; ReStart unpauses only when it falls back to
        /// 0, and it never goes below 0.
        /// </summary>
        private int mPauseCount = 0;

        /// <summary>
        /// Stops Refrash from dequeuing and hides the UI layer; the inner Pasue property also
        /// writes it directly, without touching mPauseCount.
        /// </summary>
        private bool mIsPause = false;
        /// <summary>
        /// False until the first valid scene entry; while false, PushGuideAction caches triggers
        /// instead of matching them.
        /// </summary>
        private bool mIsEnterMap = false;

        /// <summary>
        /// Saved progress ID; GuideMainRule treats rows whose id is at or below it as already done,
        /// and ActionPushIn compares row conditions against it.
        /// </summary>
        private int mCurrentGuideID = 0;
        /// <summary>
        /// Guide in progress, saved under key 35008; ImpossibleGuideID means none.
        /// </summary>
        private int mCurrentDoingGuideID = 0;

        public static int ImpossibleGuideID = -1;

        private UnityEngine.Vector3 mSelfMoveTarget = GameUtil.Impossible_3DPosition;

        /// <summary>
        /// Latest socket status from Networker; any status other than Connected makes Refrash hide
        /// the UI layer on every call.
        /// </summary>
        private SocketClient.Status mNetState = SocketClient.Status.Connected;

        /// <summary>
        /// All config rows grouped by their trigger column, built once by DisposalData. Each list
        /// keeps table order, and that order decides which matching row PushGuideAction picks.
        /// </summary>
        private Dictionary<eGuideTriggerType,List<Database.CfgguideAction>> mDataHeap
            = new Dictionary<eGuideTriggerType,List<Database.CfgguideAction>>();

        /// <summary>
        /// FIFO of pending actions; ActionPushIn refuses a config whose id is already queued here.
        /// </summary>
        private Queue<GuideAction> mGuideActionHeap 
            = new Queue<GuideAction>();

        public GuideAction CurGuideAction
        {
            get { return mGuideAction; }
        }

        /// <summary>
        /// The grouping is built before any handler is attached, because every handler reads
        /// mDataHeap through GetAppointActions.
        /// </summary>
        public override void Initialize()
        {
            Database.CfgguideAction[] allGuideData = Database.CfgguideAction.GetAll();

            DisposalData(allGuideData);

            Sig.property.slot_AttributeChange_int += this.OnCurrentGuideID;

            Sig.property.slot_LevelUpTo += this.OnLevelUp;
            Sig.task.slot_AcceptTask += this.OnAcceptMission;
            Sig.task.slot_CompleteTask += this.OnCompletedMission;
            Sig.scene.slot_ChangeMap += this.OnEnterMap;
            Sig.scene.slot_RoleDead += this.OnKillMonster;

            Sig.scene.slot_EnterScene += this.Scene_slot_EnterScene;
            Sig.scene.slot_OpenLoadingPanel += this.Scene_slot_OpenLoadingPanel;

            UIManager.OpenOrCloseUIEvent += this.UI_slot_OpenUI;
            // Both handlers go on the same event; each ignores the half (open or close) it does
            // not handle.
            UIManager.OpenOrCloseUIEvent += this.UI_slot_CloseUI;

            Sig.scene.slot_FunctionOpen += this.Scene_slot_FunctionOpen;

            Singleton<FloatingStoneManager>.Instance.m_PieceUnlock += this.FloatingStoneSliceGot;


            Networker.Instance.onStateChanged += Instance_onStateChanged;
        }

        public override void Uninitialize()
        {

            Sig.property.slot_AttributeChange_int -= this.OnCurrentGuideID;

            Sig.property.slot_LevelUpTo -= this.OnLevelUp;
            Sig.task.slot_AcceptTask -= this.OnAcceptMission;
            Sig.task.slot_CompleteTask -= this.OnCompletedMission;
            Sig.scene.slot_ChangeMap -= this.OnEnterMap;
            Sig.scene.slot_RoleDead -= this.OnKillMonster;

            Sig.scene.slot_EnterScene -= this.Scene_slot_EnterScene;
            Sig.scene.slot_OpenLoadingPanel -= this.Scene_slot_OpenLoadingPanel;

            UIManager.OpenOrCloseUIEvent -= this.UI_slot_OpenUI;
            UIManager.OpenOrCloseUIEvent -= this.UI_slot_CloseUI;

            Sig.scene.slot_FunctionOpen -= this.Scene_slot_FunctionOpen;

            //因为实例会先于此类析构，实例析构时已经清楚了事件，引发空指向
            if(Singleton<FloatingStoneManager>.Instance != null)
                Singleton<FloatingStoneManager>.Instance.m_PieceUnlock -= this.FloatingStoneSliceGot;

            Networker.Instance.onStateChanged -= Instance_onStateChanged;

            // Ends with the same reset used when returning to login, so a running action also gets
            // NpcShowTwoPanel unpaused.
            BackToLoginClearData();
        }

        /// <summary>
        /// Resets per-session state. Setting mEnterSceneCount to 0 and mIsEnterMap to false makes
        /// the next valid scene entry cache, reload progress and replay again. mDataHeap and
        /// mPauseCount are not changed here.
        /// </summary>
        public void BackToLoginClearData()
        {
            if (mGuideAction != null)
            {
                // Undoes PauseGameSomeFunc for the action that is being dropped.
                RestartGameSomeFunc();
            }

            mGuideActionHeap.Clear();

            mIsPause = false;
            mIsEnterMap = false;
            mEnterSceneCount = 0;
            mCurrentDoingGuideID = 0;
            mCurrentGuideID = 0;

            mGuideUILayer = null;
            mGuideAction = null;

            mPushDataCacheInt.Clear();
            mPushDataCacheString.Clear();

            SetViewPanel.OpenCount = 0;
        }

        /// <summary>
        /// Forces the running action to finish when its target check fails; does nothing when no
        /// action is running.
        /// </summary>
        internal void CheckGuideValidity()
        {
            if (mGuideAction != null
                && !mGuideAction.CheckTargetValidity())
            {
                UnityEngine.Debug.LogError("Guide not Validity,ForceFinishCurAction");
                mGuideAction.ForceFinishCurAction();
            }
        }

        /// <summary>
        /// Per-call driver. It makes sure the UI layer exists and runs the one-shot mAction. Then
        /// it either starts the next queued action (unless paused) or advances the running one and
        /// releases it once finished. An action started in this call gets DoAction but not Refrash
        /// until the next call. A pause or a non-Connected socket hides the layer last, before the
        /// layer's own Refrash.
        /// </summary>
        public void Refrash()
        {
            if (mGuideUILayer == null)
            {
                mGuideUILayer = GuideSysPanel.Instance();
            }

            if (mAction != null)
            {
                mAction();
            }

            if (mGuideAction == null)
            {
                // While paused nothing is dequeued, so queued actions wait.
                if (!mIsPause)
                {
                    mGuideAction = ActionPullOut();
                }
                else 
                {
                    if (mGuideUILayer != null)
                    {
                        mGuideUILayer.Show(false);
                    }
                }

                if (mGuideAction != null)
                {
                    // Game UI is paused before the action starts; RestartGameSomeFunc restores it
                    // when the action finishes or is dropped.
                    PauseGameSomeFunc();
                    mGuideAction.DoAction();
                }
            }
            else
            {
                mGuideAction.Refrash();
                if (mGuideAction.IsFinished())
                {
                    RestartGameSomeFunc();
                    mGuideAction = null;
                }
            }

            if (mIsPause || mNetState != SocketClient.Status.Connected)
            {
                if (mGuideUILayer != null)
                {
                    mGuideUILayer.Show(false);
                }
            }

            if (mGuideUILayer != null)
            {
                mGuideUILayer.Refrash();
            }
        }

        /// <summary>
        /// Records id as completed unless its row has is_Speacial == 1. The doing ID is then reset
        /// to ImpossibleGuideID, and both IDs are written to server data under keys 35007 and
        /// 35008, which OnCurrentGuide reads back. An id with no row is still saved.
        /// </summary>
        public void SaveCurrentGuideID(int id)
        {
            Database.CfgguideAction cfg = Database.CfgguideAction.Get(id);

            if (cfg != null && cfg.is_Speacial == 1)
            {
                //特殊引导,暂不保存
                return;
            }

            mCurrentDoingGuideID = ImpossibleGuideID;
            mCurrentGuideID = id;

            Singleton<GameSettingData>.Instance.SwitchServerData((ushort)35007, (uint)mCurrentGuideID, true);
            Singleton<GameSettingData>.Instance.SwitchServerData((ushort)35008, (uint)mCurrentDoingGuideID, true);
        }

        /// <summary>
        /// Writes only the in-progress ID; mCurrentGuideID is left unchanged.
        /// </summary>
        public void SaveCurrentDoingID(int id)
        {
            mCurrentDoingGuideID = id;
            Singleton<GameSettingData>.Instance.SwitchServerData((ushort)35008, (uint)mCurrentDoingGuideID, true);
        }

        /// <summary>
        /// Loads both progress IDs from server data. A doing ID read as 0 becomes 1001, and
        /// Scene_slot_EnterScene then pushes that row's trigger.
        /// </summary>
        private void OnCurrentGuide()
        {
            uint curid = 0;
            uint doingid = 0;

            Singleton<GameSettingData>.Instance.TryGetServerDataFromDict(35007, out curid);
            Singleton<GameSettingData>.Instance.TryGetServerDataFromDict(35008, out doingid);

            if (doingid == 0)
            {
                doingid = 1001;
            }

            mCurrentGuideID = (int)curid;
            mCurrentDoingGuideID = (int)doingid;
        }

        private void OnCurrentGuideID(Character character, RolebaseAttribute type, int value, bool relativeValue)
        {
        }

        /// <summary>
        /// Returns the running action's config id, or -1 when idle.
        /// </summary>
        int IGuideManager.IsDoingGuideAction()
        {
            if (mGuideAction == null)
                return -1;

            return mGuideAction.CfgGuideAction.id;
        }

        /// <summary>
        /// Each call raises the nesting count; sender is ignored.
        /// </summary>
        void IGuideManager.Pause(UnityEngine.Object sender)
        {
            mPauseCount++;
            mIsPause = true;
            if (mGuideUILayer != null)
            {
                mGuideUILayer.Show(false);
            }
        }

        /// <summary>
        /// Undoes one Pause, and unpauses and shows the layer only once the count reaches 0. Extra
        /// calls are clamped: after one Pause and two ReStarts the count is 0 and guides are
        /// unpaused.
        /// </summary>
        void IGuideManager.ReStart(UnityEngine.Object sender)
        {
            mPauseCount--;
            if (mPauseCount < 0)
            {
                mPauseCount = 0;
            }

            if (mPauseCount > 0)
            {
                return;
            }

            mIsPause = false;
            if (mGuideUILayer != null)
            {
                mGuideUILayer.Show(true);
            }
        }

        bool IGuideManager.IsPaused()
        {
            return mIsPause;
        }

        void IGuideManager.Show(bool isShow)
        {
            if (mGuideUILayer != null)
            {
                mGuideUILayer.Show(isShow);
            }
        }

        void IGuideManager.RefrashUI()
        {
            if (mGuideUILayer != null)
            {
                mGuideUILayer.Refrash();
            }
        }

        /// <summary>
        /// Writes the flag without changing mPauseCount, so the flag and the count can disagree
        /// until a ReStart brings the count to 0.
        /// </summary>
        bool IGuideManagerInner.Pasue
        {
            set { mIsPause = value; }
            get { return mIsPause; }
        }

        /// <summary>
        /// Queues a follow-up row through ActionPushIn without GuideMainRule; the duplicate,
        /// function-open and condition checks still apply.
        /// </summary>
        void IGuideManagerInner.PushInNext(Database.CfgguideAction cfg)
        {
            if (cfg == null)
                return;

            this.ActionPushIn(cfg);
        }

        void IGuideManagerInner.SetGuideUILayer(IGuideUILayer iguideUiLayer)
        {
            mGuideUILayer = iguideUiLayer;
        }

        /// <summary>
        /// True when the row's module has no main-menu entry; otherwise the answer comes from
        /// FunctionIsOpen.
        /// </summary>
        bool IGuideManagerInner.FunctionOpen(Database.CfgguideAction cfg)
        {
            Database.CfgmainMenu data = Database.CfgmainMenu.Get(cfg.module);
            if (data == null)
            {
                return true;
            }

            return FunctionIsOpen(data.id);
        }

        #region 各种事件的响应函数

        private void OnLevelUp(int level)
        {
            PushGuideAction(eGuideTriggerType.LevelUp, level);
        }

        private void OnAcceptMission(int taskID)
        {
            PushGuideAction(eGuideTriggerType.GotMission, taskID);
        }

        private void OnCompletedMission(int taskID)
        {
            PushGuideAction(eGuideTriggerType.CompletedMission, taskID);
        }

        /// <summary>
        /// Pushes EnterLevel on every map change. If a FirstIntoMap row names this map (first match
        /// only), it is pushed once per role. The role ID, a fixed tag and the map id form a
        /// PlayerPrefs key that is set and saved before the push, so the mark holds even if the
        /// push is cached or filtered.
        /// </summary>
        private void OnEnterMap(Database.Cfgmapsetting mapInfo)
        {
            PushGuideAction(eGuideTriggerType.EnterLevel, mapInfo.id);

            List<Database.CfgguideAction> actions = GetAppointActions(eGuideTriggerType.FirstIntoMap);
            if (actions == null || actions.Count <= 0)
                return;

            Database.CfgguideAction cfg = 
                actions.Find((Database.CfgguideAction item) => { return item.triggerParam == mapInfo.id; });
            if (cfg == null)
                return;

            string key = GameUtil.GetLocalPlayer().GetProp_RoleID() +"_GuideType_FirstIntoMap_"+ cfg.triggerParam;
            if (!UnityEngine.PlayerPrefs.HasKey(key))
            {
                UnityEngine.PlayerPrefs.SetInt(key, 1);
                UnityEngine.PlayerPrefs.Save();

                this.PushGuideAction(eGuideTriggerType.FirstIntoMap, cfg.triggerParam);
            }
        }

        /// <summary>
        /// Only monster deaths count, and the monster's id is the trigger value.
        /// </summary>
        private void OnKillMonster(Character character, Character.DeadInfo deadInfo)
        {
            Monster monster = character as Monster;
            if (monster == null)
                return;

            PushGuideAction(eGuideTriggerType.KillMonster, monster.id);
        }

        /// <summary>
        /// Reacts only to the local player's HpPerecnt attribute and pushes the percentage as the
        /// trigger value.
        /// </summary>
        private void OnHPPercent(Character character, RolebaseAttribute type, int value, bool relativeValue)
        {
            if (type != RolebaseAttribute.HpPerecnt)
                return;

            if (!character.IsLocalPlayer())
                return;

            PushGuideAction(eGuideTriggerType.HPPercent, value);
        }

        private void OnGodItem()
        {
        }

        private void UseAccessoire()
        {

        }

        /// <summary>
        /// Does nothing until server settings data exists. Each valid entry resets the pause count
        /// and calls ReStart, which clears the pause set by Scene_slot_OpenLoadingPanel. Only an
        /// entry while mEnterSceneCount is 0 does the setup: it enables matching, loads progress,
        /// replays cached triggers in order, re-pushes the in-progress guide's trigger and installs
        /// mAction.
        /// </summary>
        private void Scene_slot_EnterScene(int mapid)
        {
            if (Singleton<GameSettingData>.Instance.gameSettingData == null)
            {
                //没有服务器数据
                return;
            }

            //初始化的时候没有数据，会报空指向
            if (Singleton<GameSettingData>.Instance.gameSettingData.Count == 0)
            {
                return;
            }

            mIsPause = false;
            mPauseCount = 0;

            IGuideManager impt = GuideSysManager.GetInstance();
            // The count is already 0 here, so this ReStart clamps at 0 and shows the layer.
            impt.ReStart(null);

            if (mEnterSceneCount > 0)
            {
                //1.只有第一次是本地进入这里开始检查有效的引导使命
                return;
            }

            // Must come before the replay below; otherwise each replayed PushGuideAction would
            // only cache its entry again.
            mIsEnterMap = true;
            this.OnCurrentGuide();

            //现在是在进入场景的时候读取的服务器数据，但此时引导系统已初始化，所以需要这儿接收一次消息
            if (mPushDataCacheInt.Count > 0)
            {
                for (int i = 0; i < mPushDataCacheInt.Count; i++)
                {
                    PushGuideAction(mPushDataCacheInt[i].Key,mPushDataCacheInt[i].Value);
                }
                mPushDataCacheInt.Clear();
            }

            if (mPushDataCacheString.Count > 0)
            {
                for (int i = 0; i < mPushDataCacheString.Count; i++)
                {
                    PushGuideAction(mPushDataCacheString[i].Key, mPushDataCacheString[i].Value);
                }
                mPushDataCacheString.Clear();
            }

            // May move the doing ID along a GodItem chain or to ImpossibleGuideID before its row's
            // trigger is pushed; an id with no row pushes nothing.
            mCurrentDoingGuideID = AnalyzeDoingGuideID(mCurrentDoingGuideID);
            Database.CfgguideAction cfg = Database.CfgguideAction.Get(mCurrentDoingGuideID);
            if (cfg != null)
                this.PushGuideAction((eGuideTriggerType)cfg.trigger, cfg.triggerParam);

            // The first Refrash after this only raises mEnterSceneCount to 1; the next one
            // refreshes the running action's UI and clears mAction.
            mAction = () =>
                {
                    if (mEnterSceneCount < 1)
                    {
                        mEnterSceneCount++;

                        return;
                    }

                    if (mGuideAction != null)
                    {
                        mGuideAction.RefrashUI();
                    }

                    mAction = null;
                };
        }

        private void Scene_slot_ExitScene(int mapid)
        {

        }

        /// <summary>
        /// Pauses guides while loading; the matching unpause comes from Scene_slot_EnterScene.
        /// </summary>
        private void Scene_slot_OpenLoadingPanel()
        {
            IGuideManager impt = GuideSysManager.GetInstance();
            impt.Pause(null);
        }

        /// <summary>
        /// Handles closes only. Each CloseUI row for this UI that passes GuideMainRule triggers a
        /// push by name with ignoreSpeacialRule set. That push queues the first row for the name
        /// whose id is above mCurrentGuideID. A repeat of an id still in the queue is dropped by
        /// ActionPushIn.
        /// </summary>
        private void UI_slot_CloseUI(string uiscene, bool isOpen)
        {
            if (string.IsNullOrEmpty(uiscene))
                return;

            if (isOpen)
                return;

            List<Database.CfgguideAction> actions = GetAppointActions(eGuideTriggerType.CloseUI);
            if (actions == null || actions.Count <= 0)
                return;

            List<Database.CfgguideAction> cfgs = 
                actions.FindAll((Database.CfgguideAction cfg) => { return cfg.triggerParam_UI == uiscene; });
            if (cfgs == null)
                return;

            foreach (Database.CfgguideAction cfg in cfgs)
            {
                if (!GuideMainRule(cfg))
                {
                    this.PushGuideAction(eGuideTriggerType.CloseUI, cfg.triggerParam_UI, true);
                }
            }
        }

        /// <summary>
        /// 界面打开这个回调才会执行
        /// </summary>
        private void UI_slot_OpenUI(string uiscene, bool isOpen)
        {
            // Handles opens only. The first FirstOpenUI row for this UI is pushed once per role,
            // tracked by a PlayerPrefs key built from the role ID.
            if (string.IsNullOrEmpty(uiscene))
                return;

            if (!isOpen)
                return;

            List<Database.CfgguideAction> actions = GetAppointActions(eGuideTriggerType.FirstOpenUI);
            if (actions == null || actions.Count <= 0)
                return;

            Action checkAction = null;
            Database.CfgguideAction guideAction = actions.Find((Database.CfgguideAction cfg) => { return cfg.triggerParam_UI == uiscene; });
            if (guideAction != null)
            {
                checkAction = () =>
                    {
                        string key = GameUtil.GetLocalPlayer().GetProp_RoleID() + "_GuideType_FirstOpenUI_" + guideAction.triggerParam_UI;
                        if (!UnityEngine.PlayerPrefs.HasKey(key))
                        {
                            UnityEngine.PlayerPrefs.SetInt(key, 1);
                            this.PushGuideAction(eGuideTriggerType.FirstOpenUI, guideAction.triggerParam_UI, false);
                        }
                    };
            }

            if (checkAction == null)
                return;

            //等到玩家对象创建才执行,NGUI会打开得很早
            if (GameUtil.GetLocalPlayer() != null)
            {
                checkAction();
            }
            else
            {
                // Deferred until GetLocalPlayer returns a player, because the key needs the role
                // ID.
                TimerUtil.AddSpecialAction(checkAction, () => { return (GameUtil.GetLocalPlayer() != null); });
            }
        }

        private void Scene_slot_FunctionOpen(int functionid)
        {
            this.PushGuideAction(eGuideTriggerType.FunctionOpen, functionid);
        }

        private void FloatingStoneSliceGot(int piece)
        {
            this.PushGuideAction(eGuideTriggerType.GotFloatingStoneSlice, piece);
        }

        private void Instance_onStateChanged(SocketClient.Status status)
        {
            // Stored for Refrash, which hides the guide layer while the status is not Connected.
            mNetState = status;
        }


        #endregion

        #region 各种UI功能

        /// <summary>
        /// Groups rows by trigger into mDataHeap by appending, so table order is kept; a null row,
        /// a null array or an empty array adds nothing.
        /// </summary>
        private void DisposalData(Database.CfgguideAction[] allGuideData)
        {
            if (allGuideData == null)
                return;

            if (allGuideData.Length == 0)
                return;

            for (int i = 0; i < allGuideData.Length; ++i)
            {
                Database.CfgguideAction cfg = allGuideData[i];
                if (cfg != null)
                {
                    eGuideTriggerType t = (eGuideTriggerType)cfg.trigger;
                    if (mDataHeap.ContainsKey((eGuideTriggerType)cfg.trigger))
                    {
                        mDataHeap[t].Add(cfg);
                    }
                    else
                    {
                        List<Database.CfgguideAction> actions = new List<Database.CfgguideAction>();
                        actions.Add(cfg);

                        mDataHeap.Add(t, actions);
                    }
                }
            }
        }

        /// <summary>
        /// Queues a ready-made action with none of ActionPushIn's checks, and makes sure the guide
        /// panel exists.
        /// </summary>
        public void GuideActionPushIn(GuideAction guideAction)
        {
            if (guideAction == null)
                return;

            mGuideActionHeap.Enqueue(guideAction);
            GuideSysPanel.Instance();//确定引导UI已经打开
        }

        /// <summary>
        /// Gatekeeper for config rows. It rejects an id already queued and rows whose module
        /// function is closed. If an action is running and has not started, or the new row has a
        /// condition, that action is force-finished first, even when the new row is then not
        /// queued. The row is queued only when its condition is 0 or equals mCurrentGuideID;
        /// condition 1005 queues only while mCurrentGuideID is exactly 1005.
        /// </summary>
        private void ActionPushIn(Database.CfgguideAction guideData)
        {
            if (guideData == null)
                return;

            GuideAction[] actions = mGuideActionHeap.ToArray();
            if (actions != null)
            {
                foreach (var item in actions)
                {
                    if (item.CfgGuideAction.id == guideData.id)
                        return;
                }
            }

            //如果那一项功能未开启的时候，引导命令无法执行
            Database.CfgmainMenu data = Database.CfgmainMenu.Get(guideData.module);
            if (data != null && FunctionIsOpen(data.id) == false)
            {
                return;
            }

            //判断像前一个生成引导UI
            if (mGuideAction != null)
            {
                //发现在强游塔进入时，如果觉醒完成，那么战斗计算引导就会卡死
                //一般的添加就不用结束引导（如果有其他情况，自己再处理）
                if (!mGuideAction.IsStarted)
                {
                    mGuideAction.ForceFinishCurAction();
                }
                //如果是添加转职的条件的引导数据，那么一定要关闭前一个引导(用于多条转职引导时，只播放一条)
                else if (guideData.condition != 0)
                {
                    mGuideAction.ForceFinishCurAction();
                }
            }

            //是否到了生成下一条引导的客户端检查条件
            if (guideData.condition == 0 
                || guideData.condition == mCurrentGuideID)
            {
                var ga = new GuideAction(guideData);
                mGuideActionHeap.Enqueue(ga);
            }

            GuideSysPanel.Instance();//确定引导UI已经打开
        }

        /// <summary>
        /// FIFO order; returns null when the queue is empty.
        /// </summary>
        private GuideAction ActionPullOut()
        {
            if (mGuideActionHeap.Count == 0)
                return null;

            return mGuideActionHeap.Dequeue();
        }

        /// <summary>
        /// Returns the shared list from mDataHeap, or null when the trigger is missing or has no
        /// rows. As a side effect it creates the guide panel if no layer is set.
        /// </summary>
        private List<Database.CfgguideAction> GetAppointActions(eGuideTriggerType trigger)
        {
            if (!mDataHeap.ContainsKey(trigger))
                return null;

            List<Database.CfgguideAction> actions = mDataHeap[trigger];
            if (actions == null)
                return null;

            if (actions.Count == 0)
                return null;

            if (mGuideUILayer == null)
                mGuideUILayer = GuideSysPanel.Instance();//确定引导UI已经打开

            return actions;
        }

        /// <summary>
        /// Only the transfer function is gated, by a boolean server flag; any other id counts as
        /// open.
        /// </summary>
        private bool FunctionIsOpen(int functionID)
        {
            switch (functionID)
            {
                case (int)FunctionOpenType.FunctionOpenType_Transerfer://转职
                    {
                        return Singleton<GameSettingData>.Instance.TryGetEnumIndexedServerDataFromDict_Bool(1673645u);
                    }
                default:
                    break;
            }
            return true;
        }

        #endregion

        /// <summary>
        /// 把数据远程添加到引导数据队列
        /// </summary>
        private void PushGuideAction(eGuideTriggerType tiggerType, int triggerValue)
        {
            // Before the first valid scene entry the pair is cached for replay. Afterwards, rows
            // whose triggerParam equals the value are scanned in table order, and the first one
            // GuideMainRule does not block goes to ActionPushIn; later matches are ignored even if
            // ActionPushIn rejects it. Example: non-special rows 1001 and 1002 both on LevelUp 5
            // with mCurrentGuideID 1001: 1001 is blocked as done, so 1002 is pushed.
            if (tiggerType == eGuideTriggerType.Null)
                return;

            if (!mIsEnterMap)
            {
                mPushDataCacheInt.Add(new KeyValuePair<eGuideTriggerType, int>(tiggerType,triggerValue));
                return;
            }


            List<Database.CfgguideAction> actions = GetAppointActions(tiggerType);
            if (actions == null)
                return;

            List<Database.CfgguideAction> cfgs = 
                actions.FindAll((item)=>{ if(item.triggerParam == triggerValue){ return true; } return false; });
            foreach (Database.CfgguideAction cfg in cfgs)
            {
                if (cfg != null && !GuideMainRule(cfg))
                {
                    this.ActionPushIn(cfg);

                    return;
                }
            }
        }

        private void PushGuideAction(eGuideTriggerType tiggerType, string triggerValue, bool ignoreSpeacialRule = false)
        {
            // Same flow as the int overload, but matching triggerParam_UI. With ignoreSpeacialRule
            // set, special rows at or below mCurrentGuideID also count as done.
            if (tiggerType == eGuideTriggerType.Null)
                return;

            if (!mIsEnterMap)
            {
                mPushDataCacheString.Add(new KeyValuePair<eGuideTriggerType, string>(tiggerType, triggerValue));
                return;
            }

            List<Database.CfgguideAction> actions = GetAppointActions(tiggerType);
            if (actions == null)
                return;

            List<Database.CfgguideAction> cfgs = 
                actions.FindAll((item)=>{ if(item.triggerParam_UI == triggerValue){ return true; } return false; });
            foreach (Database.CfgguideAction cfg in cfgs)
            {
                if (cfg != null && !GuideMainRule(cfg,ignoreSpeacialRule))
                {
                    this.ActionPushIn(cfg);

                    return;
                }
            }
        }

        /// <summary>
        /// Applied when an action starts: pauses NpcShowTwoPanel and closes the notice panel and
        /// chat. RestartGameSomeFunc only unpauses NpcShowTwoPanel, so the closed panels stay
        /// closed.
        /// </summary>
        private void PauseGameSomeFunc()
        {
            NpcShowTwoPanel.Paused = true;

            PlayerBT.Blackboard backboard = LPersistentData.backboard;
            if (backboard != null)
            {
                TimerUtil.AddSpecialAction(
                () =>
                {
                    GameUtil.GetLocalPlayer().animation.IsPlaying("run");
                }
                , () => { return (GameUtil.GetLocalPlayer() != null); }
                );
            }

            //关闭公告栏
            NoticePanel np = UIManager.Instance.FindUISceneByType<NoticePanel>(false);
            if (np != null)
            {
                UIManager.Instance.CloseScene(np, true);
            }
            ChatPanel.Close();
        }

        private void RestartGameSomeFunc()
        {
            NpcShowTwoPanel.Paused = false;
        }

        /// <summary>
        /// Follows the next-guide chain from id (see ADGRecursion). With no row or an empty chain,
        /// id is returned unchanged. If any chain row has mainStep 1, the result is
        /// ImpossibleGuideID. Otherwise it returns the last row's id and lowers mCurrentGuideID by
        /// one. Example: 1001 is a GodItem row whose next row, 1002, has another trigger: chain
        /// [1002], result 1002.
        /// </summary>
        private int AnalyzeDoingGuideID(int id)
        {
            //去当前ID的数据，不存在则返回
            Database.CfgguideAction curCfg = Database.CfgguideAction.Get(id);
            if (curCfg == null)
                return id;

            List<Database.CfgguideAction> ids = new List<Database.CfgguideAction>();
            ADGRecursion(id, ids);

            if (ids.Count == 0)
                return id;

            Database.CfgguideAction cfg = ids.Find((item) => { if (item != null && item.mainStep == 1) { return true; } return false; });
            if (cfg != null)
            {
                return ImpossibleGuideID;
            }

            Database.CfgguideAction da = ids[ids.Count - 1];
            if (da != null)
            {
                mCurrentGuideID--;
            }

            return (da != null ? da.id : ImpossibleGuideID);
        }

        /// <summary>
        /// Appends the next guide while the current row's trigger is GodItem. It stops at a missing
        /// row, a non-GodItem trigger or no next guide, so the first non-GodItem successor is still
        /// the last element.
        /// </summary>
        private void ADGRecursion(int id, List<Database.CfgguideAction> idList)
        {
            Database.CfgguideAction curCfg = Database.CfgguideAction.Get(id);
            if (curCfg == null)
                return;

            if (curCfg.trigger != ((int)eGuideTriggerType.GodItem))
                return;

            Database.CfgguideAction nxtData = Database.CfgguideAction.GetNextGuide(id);
            if (nxtData == null)
                return;

            idList.Add(nxtData);
            ADGRecursion(nxtData.id, idList);
        }

        /// <summary>
        /// True means cfg counts as done and must not be pushed. That needs an id at or below
        /// mCurrentGuideID and, by default, a non-special row, so special rows stay pushable out of
        /// order. Example: mCurrentGuideID 1005 and special row 1003: false by default, true when
        /// ignoreSpeacialRule is set.
        /// </summary>
        private bool GuideMainRule(Database.CfgguideAction cfg,bool ignoreSpeacialRule = false)
        {
            //特殊引导不按次序解锁
            if (!ignoreSpeacialRule)
            {
                return (mCurrentGuideID >= cfg.id && cfg.is_Speacial == 0);
            }

            return (mCurrentGuideID >= cfg.id);
        }


        public static IGuideManager GetInstance()
        {
            return Singleton<GuideSysManager>.Instance;
        }

        public static IGuideManagerInner GetInstanceInner()
        {
            return Singleton<GuideSysManager>.Instance;
        }
    }
}
