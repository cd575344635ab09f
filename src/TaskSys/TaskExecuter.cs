/*
 * Drives automatic tracking of one quest for the local player by building two chains of
 * bool-returning steps: a root chain that walks to the quest giver, plays stage dialogue and does
 * the task work, and a submit chain that waits for completion, walks to the hand-in NPC and
 * submits. CreateTaskExecuter picks a subclass from the task config, whose Execute calls the base
 * Execute to reset the root chain and plan a cross-map path, then LegalityCheck, which appends the
 * common opening steps through StartTask before the subclass adds its own. Submit builds the
 * submit chain separately, and Update refreshes both chains on every call. The two chains share
 * the movement state in mIsStartMove and mRadiusDis, and the dialogue table built once from the
 * config's story rows.
 */
using Database;
using PelnoTra;
using MapElement;
using Network;
using Network.Messages;
using System.Collections.Generic;
using UnityEngine;
using PlayerBT = PelnoTra.PlayerBT;

namespace TaskSys
{
    /// <summary>
    /// Base for per-subtype quest trackers; its constructor is protected, so instances come from
    /// CreateTaskExecuter or subclasses.
    /// </summary>
    class TaskExecuter
    {
        private bool mIsWorking = false;        // 任务追踪执行器是否正在执行中
        protected bool mHaveReceiveNpc = false; // 是否可以见到接任务Npc
        /// <summary>
        /// Set true only by AddAction_SetExecuterFlyingState and never set back to false in this
        /// class; while true, every LegalityCheck variant returns false.
        /// </summary>
        private bool mIsDoing = false;          // 任务状态，执行中

        protected GotoTargetMapAction mGotoTaregtMap = new GotoTargetMapAction();       // 任务目标所属地图
        protected GotoTargetMapAction mGotoSubmitNpcMap = new GotoTargetMapAction();    // 任务提交Npc所属地图
        
        protected List<DelayAction> mDelayTimeList = new List<DelayAction>();                           // 操作执行延时器
        /// <summary>
        /// Maps a task stage to the NPC id list from its config story row; only element 0 of each
        /// list is used, as the dialogue id passed to NpcDialoguePanel.Open.
        /// </summary>
        private Dictionary<eTaskStage, int[]> mStateStoryHeap = new Dictionary<eTaskStage, int[]>();    // 任务对话数据

        protected eTaskSubType mSubType = eTaskSubType.Max; // 子任务类型
        /// <summary>
        /// Result of BeginTaskExecute from the last Execute; LegalityCheck reads it, and
        /// ClearRunningData resets it to true.
        /// </summary>
        protected bool mBeginTaskExecute = true;            // 是否满足任务执行条件
        private bool mIsStartMove = false;                  // 开始移动
        protected Cfgtask mCfg;             // 任务配表配置
        protected ITask mTaskInterface;     // 任务接口
        
        /// <summary>
        /// Root step chain, rebuilt by Execute and ClearRunningData; subclass and StartTask steps
        /// are appended by assigning NextActuator in the order they should run.
        /// </summary>
        protected Actuator mRootActuator = new Actuator(() => { return true; });    // 执行器
        /// <summary>
        /// Hand-in step chain, rebuilt by Submit and ClearRunningData, refreshed in Update
        /// alongside the root chain.
        /// </summary>
        protected Actuator mSubmitActuator = new Actuator(() => { return true; });  // 提交执行器
        
        /// <summary>
        /// Ground-plane target of the current root-chain move; the Impossible_2DPosition sentinel
        /// means no target, and the arrival step then passes at once.
        /// </summary>
        protected Vector2 mPos = GameUtil.Impossible_2DPosition;                      // 移动点目标
        /// <summary>
        /// Same as mPos but for the submit chain, written only by MoveToTargetSubmit.
        /// </summary>
        protected Vector2 mSubmitNpcPos = GameUtil.Impossible_2DPosition;             // 提交目标点
        /// <summary>
        /// Radius from the latest MoveToTarget or MoveToTargetSubmit call; both arrival steps
        /// accept a distance up to this plus 0.5.
        /// </summary>
        private float mRadiusDis = 0;

        protected TaskExecuter(eTaskSubType subType, ITask taskInterface)
        {
            mSubType = subType;
            mTaskInterface = taskInterface;
            // The config is always read from the task interface, so the cfg argument that
            // subclasses receive is not what the base uses; the dialogue table is built from it
            // right after.
            mCfg = taskInterface.TaskLocalInfo();
            // 根据任务表，添加对话的执行
            AnalyzeTaskDialogue();
        }

        ~TaskExecuter()
        {

        }

        /// <summary>
        /// 生成任务追踪器
        /// </summary>
        public static TaskExecuter CreateTaskExecuter(ITask taskInterface)
        {
            // Returns null for a null interface and also for any sub type missing from the switch,
            // so callers must handle null.
            if (taskInterface == null)
                return null;

            Cfgtask cfg = taskInterface.TaskLocalInfo(); //设定追踪的任务表配置
            eTaskType tType = (eTaskType)cfg.type;

            // The main type is tested first: a SpecialTask gets the special UI executer whatever
            // its sub_type says.
            if (tType == eTaskType.SpecialTask)
            {
                return new SpecialUITaskExecuter(cfg, taskInterface);//特殊类型任务的追踪
            }
            else
            {
                eTaskSubType eSubType = (eTaskSubType)cfg.sub_type;//获取任务配置表中的子任务类型


                switch (eSubType)
                {
                    case eTaskSubType.KillMonster:           //击杀怪物任务
                        return new KillMonsterTaskExecuter(cfg, taskInterface);
                    case eTaskSubType.Collect:              //采集任务
                        return new CollectTaskExecuter(cfg, taskInterface);
                    case eTaskSubType.Dialogue:             //对话任务
                        return new DialogueTaskExecuter(cfg, taskInterface);
                    case eTaskSubType.GameLevel:            //副本类任务
                        return new GameLevelTaskExecuter(cfg, taskInterface);
                    case eTaskSubType.Gather:               //聚集任务
                        return new GatherTaskExecuter(cfg, taskInterface);
                    case eTaskSubType.RealTimeFight:        //实时战斗任务
                        return new RealTimeFightTaskExecuter(cfg, taskInterface);
                    case eTaskSubType.UseItem:              //使用物品任务
                        return new UseItemTaskExecuter(cfg, taskInterface);
                    case eTaskSubType.DoSth:                //做某件事任务
                        return new DoSthTaskExecuter(cfg, taskInterface);
                    case eTaskSubType.Transfer:             //护送任务
                        return new TransferTaskExecuter(cfg, taskInterface);
                    case eTaskSubType.Protection:           // 守护任务
                        return new ProtectionTaskExecuter(cfg, taskInterface);
                    case eTaskSubType.Activity:             // 活动任务
                        return new ActivityTaskExecuter(cfg, taskInterface);
                    case eTaskSubType.SystemFunc:           // 打开系统功能
                        return new SystemFuncTaskExecuter(cfg, taskInterface);
                    case eTaskSubType.HandIn:               // 交出指定道具
                        return new HandInTaskExecuter(cfg, taskInterface);
                }
            }

            return null;
        }

        /// <summary>
        /// 追踪执行中
        /// </summary>
        public virtual void Execute()
        {
            // The gate is stored so later LegalityCheck calls also fail when this returns false.
            mBeginTaskExecute = BeginTaskExecute();
            if (!mBeginTaskExecute)
                return;

            ClearAllState();
            mRootActuator = new Actuator(() => { return true; });

            mRootActuator.Reset();
            // The root chain is replaced by a fresh one whose first step calls ClearAllState and
            // returns true, discarding any steps from a previous run.
            mRootActuator = new Actuator(() =>
            {
                ClearAllState();
                return true;
            });

            // 判断是否增加跳转地图操作
            // 若有跳转地图操作，则目标任务的接任务Npc为内置npc;反之依然。
            SetSpanMapInfo();
        }

        /// <summary>
        /// 任务提交
        /// </summary>
        public virtual void Submit()
        {
            // Marks the executer busy before the submit chain exists, so IsWorking is true during
            // the whole hand-in.
            mIsWorking = true;
            
            mSubmitActuator = new Actuator(() => { return true; });
            mSubmitActuator.Reset();

            // A submit_task_npc of 0 means no hand-in NPC: no map path is planned and the chain
            // only waits for completion and then submits.
            if (mCfg.submit_task_npc != 0) // 如果存在提交npcid
            {
                // 获取npc地图
                string szMapName = TaskUtil.Instance.GetMapName(mCfg.submit_task_npc, eTaskItemType.Npc);
                if (!string.IsNullOrEmpty(szMapName))
                {
                    // Path of map-trigger points from the current scene to the NPC's map;
                    // mGotoSubmitNpcMap then drives the StartMove and Arrival steps queued in
                    // AddAction_TaskOverSubmit.
                    List<Vector3> mapPath = TaskUtil.Instance.GetMapTriggerPathToTargetMap(WorldState.activeScene.name, szMapName);
                    mGotoSubmitNpcMap.SetPath(mapPath, mCfg);
                }
            }

            // Must run after the path is set, because AddAction_TaskOverSubmit checks HavePathData
            // when deciding whether to queue the map-change steps.
            AddAction_TaskOverSubmit();
        }

        /// <summary>
        /// 循环刷新
        /// </summary>
        public virtual void Update()
        {
            // Both chains are refreshed every call, so root-chain and submit-chain steps advance
            // side by side.
            this.mRootActuator.Refrash();
            this.mSubmitActuator.Refrash();
        }

        /// <summary>
        /// 追踪执行器的开启条件
        /// 如果实现不成功，不进行该任务追踪
        /// </summary>
        protected virtual bool BeginTaskExecute()
        {
            // Default allows every task; subclasses override it to veto tracking, which makes
            // Execute stop right after the gate.
            return true;
        }

        /// <summary>
        /// 对话剧情解析
        /// </summary>
        private void AnalyzeTaskDialogue()
        {
            // Each story row is laid out as [stage, id1, id2, ...]; rows shorter than two entries
            // are skipped.
            int[][] diarlogueInfo = mCfg.story;
            if (diarlogueInfo == null)
                return;

            if (diarlogueInfo.Length == 0)
                return;

            foreach (var node in diarlogueInfo)
            {
                if (node.Length >= 2)
                {
                    List<int> targetNpcIDs = new List<int>();
                    for (int i = 1; i < node.Length; i++)
                    {
                        targetNpcIDs.Add(node[i]);
                    }

                    // Example: rows {2, 101, 102} and {2, 300} give stage 2 the array [101, 102];
                    // the second row is ignored because the first row for a stage wins.
                    eTaskStage eStage = (eTaskStage)node[0];
                    if (mStateStoryHeap.ContainsKey(eStage))
                        continue;

                    mStateStoryHeap.Add(eStage, targetNpcIDs.ToArray());
                }
            }
        }

        /// <summary>
        /// 执行前置判断
        /// </summary>
        protected bool LegalityCheck(uint firstParamCount, uint secendParamCount)
        {
            // A root chain that reports flying blocks a restart; IsFlying returns a nullable
            // value, so it is null-checked before the cast.
            if(null != mRootActuator.IsFlying() && (bool)mRootActuator.IsFlying())
            {
                return false;
            }

            // target_conf and target_conf_params must both be present and have exactly the lengths
            // the subclass expects, e.g. 2 and 2 for monster kills.
            int[] target = mCfg.target_conf;
            int[] targetParams = mCfg.target_conf_params;
            if (target == null)
                return false;

            if (target.Length != firstParamCount)
                return false;

            if (targetParams == null)
                return false;

            if (targetParams.Length != secendParamCount)
                return false;

            if (this.mIsDoing) // 如果正在进行开启流程 ，则返回
                return false;

            if (!this.mBeginTaskExecute)
                return false;

            // Only after every check passes are the opening steps appended; a false return leaves
            // the root chain with just its reset step.
            this.StartTask();

            return true;
        }

        /// <summary>
        /// Same checks as LegalityCheck, but it appends no steps, so the caller must build the
        /// opening itself.
        /// </summary>
        protected bool LegalityCheckPure(uint firstParamCount, uint secendParamCount)
        {
            if (null != mRootActuator.IsFlying() && (bool)mRootActuator.IsFlying())
            {
                return false;
            }

            int[] target = mCfg.target_conf;
            int[] targetParams = mCfg.target_conf_params;
            if (target == null)
                return false;

            if (target.Length != firstParamCount)
                return false;

            if (targetParams == null)
                return false;

            if (targetParams.Length != secendParamCount)
                return false;

            if (this.mIsDoing) // 如果正在进行开启流程 ，则返回
                return false;

            if (!this.mBeginTaskExecute)
                return false;

            return true;
        }

        /// <summary>
        /// Same as LegalityCheck without the length checks: only non-null target arrays are
        /// required before StartTask appends the opening steps.
        /// </summary>
        protected bool LegalityCheckPure()
        {
            if (null != mRootActuator.IsFlying() && (bool)mRootActuator.IsFlying())
            {
                return false;
            }

            int[] target = mCfg.target_conf;
            int[] targetParams = mCfg.target_conf_params;
            if (target == null)
                return false;

            if (targetParams == null)
                return false;

            if (this.mIsDoing) // 如果正在进行开启流程 ，则返回
                return false;

            if (!this.mBeginTaskExecute)
                return false;

            this.StartTask();

            return true;
        }

        /// <summary>
        /// 设置跨地图信息
        /// </summary>
        /// <returns> 是否可以调整不同场景 </returns>
        protected bool SetSpanMapInfo()
        {
            // 判断地图
            if (WorldState.activeScene == null)
                return false;

            // = true 表示不需要跳转地图
            if (mCfg.maps == WorldState.activeScene.name)
                return false;

            // Path of map-trigger points from the current scene to the task map. When the player
            // is already on that map, mGotoTaregtMap keeps whatever path it held before, unless
            // ClearRunningData cleared it.
            List<Vector3> mapPath = TaskUtil.Instance.GetMapTriggerPathToTargetMap(WorldState.activeScene.name, mCfg.maps);

            mGotoTaregtMap.SetPath(mapPath, this.mCfg);

            return true;
        }

        /// <summary>
        /// 判断该地图是否存在目标对象
        /// </summary>
        /// <returns> true 表示可移动至目标位置; false则需要判断是否需要切换至寻路地图</returns>
        protected bool JudgeHaveTarget(eTaskItemType itemType, int id)
        {
            // Brief map info is looked up by the target's id and type; the target then has to
            // appear in the matching stub list of that map.
            MapInfoData.MapBody mapInfo = TaskUtil.Instance.GetBriefMapInfo(id, itemType);
            // 查看是否存在该目标
            if (mapInfo != null)
            {
                object findData = null;
                // Only Npc, Monster, Collection and UseableObj are searched; any other item type
                // leaves findData null and returns false.
                if(itemType == eTaskItemType.Npc)
                    findData = mapInfo.mapNpcStubs.Find(item => item.m_id == id);
                else if (itemType == eTaskItemType.Monster)
                    findData = mapInfo.mapMonsterStubs.Find(item => item.m_id == id);
                else if (itemType == eTaskItemType.Collection)
                    findData = mapInfo.mapCollections.Find(item => item.m_id == id);
                else if (itemType == eTaskItemType.UseableObj)
                    findData = mapInfo.mapUseableObjs.Find(item => item.m_id == id);

                if (findData != null)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// 是否已经开始移动
        /// </summary>
        protected bool IsStartMove()
        {
            return mIsStartMove;
        }

        /// <summary>
        /// 开始处理任务
        /// </summary>
        protected void StartTask()
        {
            // mHaveReceiveNpc becomes true only when the quest-giver NPC is found in map info; if
            // the map lookup fails, the flag keeps its old value.
            MapInfoData.MapBody targetMap = TaskUtil.Instance.GetBriefMapInfo(mCfg.receive_task_npc, eTaskItemType.Npc);
            if (targetMap != null)
            {
                NpcStubData targetNpcInfo = targetMap.mapNpcStubs.Find(item => item.m_id == mCfg.receive_task_npc);
                mHaveReceiveNpc = (targetNpcInfo != null);
            }
            // Working is flagged before any step runs, so IsWorking turns true as soon as the
            // opening is queued.
            mIsWorking = true;
     
            // 如果存在跳转地图，则增加跳转地图操作
            AddAction_NotAutoAttack();
            // The map-change steps are queued only when Execute's SetSpanMapInfo (or an earlier
            // run) left path data.
            if (mGotoTaregtMap.HavePathData())
            {
                mRootActuator.NextActuator = new Actuator(mGotoTaregtMap.StartMove);
                mRootActuator.NextActuator = new Actuator(mGotoTaregtMap.Arrival);
            }

            // The move to the quest giver is resolved when the step runs, not when it is queued,
            // so it uses the map info at that moment; the step returns true even when the NPC is
            // not found.
            mRootActuator.NextActuator = new Actuator(() =>
            {
                MapInfoData.MapBody targetMapInfo = TaskUtil.Instance.GetBriefMapInfo(this.mCfg.receive_task_npc, eTaskItemType.Npc);
                if (targetMapInfo != null)
                {
                    NpcStubData tempTargetNpcInfo = targetMapInfo.mapNpcStubs.Find(item => item.m_id == this.mCfg.receive_task_npc);
                    if (tempTargetNpcInfo != null)
                    {
                        mHaveReceiveNpc = true;
                        this.MoveToTarget(tempTargetNpcInfo.m_pos,5f);
                    }
                }

                return true;
            });

            // The arrival wait is added only if the giver is present in map info when the chain is
            // built.
            if (JudgeHaveTarget(eTaskItemType.Npc, mCfg.receive_task_npc))
            {
                AddAction_SetArriveTargetAction(true);
            }

            // 添加开场剧情
            this.AddAction_SetTaskStory(eTaskStage.Start);

            // Resets the move target so that later arrival steps pass immediately unless a new
            // MoveToTarget sets mPos again.
            mRootActuator.NextActuator = new Actuator(() => { mPos = GameUtil.Impossible_2DPosition; return true; });
        }
        
        /// <summary>
        /// Only the local player's own path can trigger mounting; other characters' codes are
        /// ignored.
        /// </summary>
        private void CheckRequsetMountUp(ulong code, List<Vector2> ptlist)
        {
            
            if (code == PelnoTra.LPersistentData.playerCode)
            {

                if (ptlist != null && ptlist.Count > 0)
                {
                    float distantc = 0;
                    float distantcSqrt = 0;
                    // Sums the segment lengths of the path polyline; e.g. points (0,0), (3,4),
                    // (3,10) give 5 + 6 = 11, which is then compared with the minimum mount
                    // distance.
                    for (int i = 0; i < ptlist.Count - 1; i++)
                    {
                        distantcSqrt = (ptlist[i + 1] - ptlist[i]).sqrMagnitude;
                        if (distantcSqrt > 0)
                        {
                            float disSquare = Mathf.Sqrt(distantcSqrt);
                            distantc += disSquare;
                        }
                    }

                    if (distantc >= MountDatas.datas.GetMinDistanceForMountUp())
                    {
                        var scene = PelnoTra.WorldState.activeScene;
                        if (scene != null)
                        {
                            PelnoTra.LocalPlayer pPlayer = scene.Find<PelnoTra.Character>(code) as PelnoTra.LocalPlayer;
                            if (pPlayer != null)
                            {
                                pPlayer.RequsetMountUpEquiped();
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// 执行人物移动指令
        /// </summary>
        protected void MoveToTarget(UnityEngine.Vector3 pos, float radiusDis = 5f)
        {
            LocalPlayer localPlayer = GameUtil.GetLocalPlayer();

            if (localPlayer != null)
            {
                this.ClearMoveTarget();
                mIsStartMove = false;

                // The callback receives the planned path: it records the last point as the target,
                // sends the path to the server, marks movement started and may request a mount.
                bool moveTo = localPlayer.Action_MoveTo(pos, radiusDis, onMoveActionCallBack: (code, ptlist) =>
                {
                    if (ptlist.Count == 0)
                        return;

                    mPos = ptlist[ptlist.Count - 1];
                    PelnoTra.NetCmd.SendMessage_MoveTo(code, ptlist);

                    mIsStartMove = true;

                    CheckRequsetMountUp(code, ptlist);
                });

                // On a true return, the target becomes the requested point's x and z, replacing
                // anything the callback wrote first; on false, the callback's value (or the old
                // one) stays.
                mPos = moveTo ? new Vector2(pos.x, pos.z) : mPos;
                // Set true even when Action_MoveTo returns false, so the IsStartMove wait step
                // passes once any move was attempted with a local player present.
                mIsStartMove = true;
                mRadiusDis = radiusDis;
            }
        }

        /// <summary>
        /// Mirror of MoveToTarget for the hand-in chain: it writes mSubmitNpcPos instead of mPos
        /// but shares mIsStartMove and mRadiusDis with the root chain.
        /// </summary>
        protected void MoveToTargetSubmit(UnityEngine.Vector3 pos, float radiusDis = 5f)
        {
            LocalPlayer localPlayer = GameUtil.GetLocalPlayer();

            if (localPlayer != null)
            {
                this.ClearMoveTarget();
                mIsStartMove = false;

                bool moveTo = localPlayer.Action_MoveTo(pos, radiusDis, onMoveActionCallBack: (code, ptlist) =>
                {
                    if (ptlist.Count == 0)
                        return;

                    mSubmitNpcPos = ptlist[ptlist.Count - 1];
                    PelnoTra.NetCmd.SendMessage_MoveTo(code, ptlist);

                    mIsStartMove = true;

                    CheckRequsetMountUp(code, ptlist);
                });

                mSubmitNpcPos = moveTo ? new Vector2(pos.x, pos.z) : mSubmitNpcPos;
                mIsStartMove = true;
                mRadiusDis = radiusDis;
            }
        }
        
        /// <summary>
        /// Does nothing without an active scene, with a dead or missing local player, or without a
        /// PlayerController that has a blackboard.
        /// </summary>
        protected bool SwitchToAutoAttack(bool autoAttack)
        {
            if (WorldState.activeScene != null)
            {
                LocalPlayer pPlayer = WorldState.activeScene.GetLocalPlayer();
                if (pPlayer != null && !pPlayer.IsDead())
                {
                    if (pPlayer.actionCmdController != null)
                    {
                        PlayerController pCtrl = pPlayer.actionCmdController as PlayerController;

                        if (pCtrl != null && pCtrl.blackboard != null)
                        {
                            PlayerBT.Blackboard backboard = pCtrl.blackboard;

                            // Current actions are stopped and the locked position is set to where
                            // the player stands before the auto-attack flag is changed.
                            pCtrl.StopAction();
                            pCtrl.Clear();
                            backboard.lockedPostion = pPlayer.position;

                            // Auto attack is switched on only while the HangUp menu is active;
                            // otherwise the flag is left untouched.
                            if (autoAttack)
                            {
                                // 可以自动战斗
                                if (MainMenuPanel.IsMenuActive(TMenuType.HangUp))
                                {
                                    backboard.Write_AutoAttack();
                                }
                            }
                            else
                            {
                                backboard.Erase_AutoAttack();
                            }


                        }
                    }
                }
            }

            // Always true, so as a chain step it never holds the chain.
            return true;
        }
        
        protected bool JudgeIsRun()
        {
            LocalPlayer localPlayer = GameUtil.GetLocalPlayer();
            return localPlayer != null && localPlayer.animation.IsPlaying("run");
        }

        /// <summary>
        /// 清理运行数据
        /// </summary>
        public virtual void ClearRunningData()
        {
            // Drops both planned map paths and both step chains; mIsDoing, mPos, mSubmitNpcPos and
            // mIsStartMove keep their values.
            mGotoTaregtMap.Clear();
            mGotoSubmitNpcMap.Clear();
            this.mRootActuator = new Actuator(() => { return true; });
            this.mSubmitActuator = new Actuator(() => { return true; });
            mBeginTaskExecute = true;
            mIsWorking = false;
        }

        protected void TriggerTaskBuff()
        {
            // Asks the server to apply this task's buff, identified by the config id; it is queued
            // as a step at the ArravalTarget stage.
            U2GS_TriggerTaskBuff take = new U2GS_TriggerTaskBuff();
            take.m_taskID = this.mCfg.id;
            Networker.Instance.SendMessage(take);
        }

        /// <summary>
        /// 初始化状态机数据
        /// </summary>
        protected void ClearAllState()
        {
            
        }

        /// <summary>
        /// 清除原有目标，重设人物位置为当前点
        /// </summary>
        protected void ClearMoveTarget()
        {
            // Works on the persistent blackboard; with no blackboard nothing is cleared.
            PlayerBT.Blackboard backboard = LPersistentData.backboard;
            if (backboard != null)
            {
                backboard.EraseAll();

                // 清除所选目标
                GameUtil.GetLocalPlayer().ClearCurrentSelection();

                // 清除移动信息
                backboard.Erase_ContinueMoveToTarget();
                backboard.Erase_MoveTo();
                backboard.controller.StopAction();
            }
        }

        /// <summary>
        /// 添加操作，执行前自动攻击停止
        /// </summary>
        protected virtual void AddAction_NotAutoAttack(Actuator actuator = null)
        {
            if (actuator == null)
                actuator = mRootActuator;
            // Appended to the given chain, or to the root chain when none is given.
            actuator.NextActuator = new Actuator(() => { return SwitchToAutoAttack(false); });
        }

        /// <summary>
        /// 添加操作，执行完毕后开启自动战斗
        /// </summary>
        protected void AddAction_AutoAttack()
        {
            // Always appended to the root chain; it has no effect unless the HangUp menu is active
            // when the step runs.
            mRootActuator.NextActuator = new Actuator(() => { return SwitchToAutoAttack(true); });
        }

        /// <summary>
        /// 根据任务显示状态和子子类型，增加对话剧情的执行
        /// </summary>
        protected bool AddAction_SetTaskStory(eTaskStage stage, Actuator actuator = null)
        {
            if (actuator == null)
                actuator = mRootActuator;

            // Clears the delay list; a delay step already queued keeps its own DelayAction through
            // its lambda.
            this.mDelayTimeList.Clear();
            this.AddAction_NotAutoAttack(actuator);

            // Doing returns false after only the stop-auto-attack step, and ArravalTarget also
            // queues the buff trigger before any dialogue.
            if (stage == eTaskStage.Doing)
            {
                return false;
            }
            else if (stage == eTaskStage.ArravalTarget)
            {
                actuator.NextActuator = new Actuator(() => 
                {
                    TriggerTaskBuff();
                    return true;
                });
            }

            // Without a story row for the stage, no dialogue is queued and false is returned.
            if (mStateStoryHeap.ContainsKey(stage) == false)
                return false;

            // 任务终止，存在提交Npc时由提交流程处理
            if ((this.mCfg.submit_task_npc != 0) && (stage == eTaskStage.Over) && (actuator == mRootActuator))
            {
                // On the root chain, the Over dialogue for a task that has a hand-in NPC is left
                // to the submit chain, which calls this method with mSubmitActuator.
                return true;
            }

            int[] data = mStateStoryHeap[stage];
            actuator.NextActuator = new Actuator(() => 
            {
                // The overload that takes the task interface is used on the submit chain, and for
                // Over when there is no hand-in NPC; every other case opens the dialogue by id
                // only.
                if (actuator == this.mSubmitActuator)
                {
                    NpcDialoguePanel.Open(data[0], null, this.mTaskInterface);
                }
                else
                {
                    if (stage == eTaskStage.Over && mCfg.submit_task_npc == 0)
                    {
                        NpcDialoguePanel.Open(data[0], null, this.mTaskInterface);
                    }
                    else
                    {
                        NpcDialoguePanel.Open(data[0]);
                    }
                }   

                return true; 
            });

            // Holds further steps until the dialogue panel reports it is over.
            actuator.NextActuator = new Actuator(() => { return NpcDialoguePanel.IsOver(); });

            return true;
        }

        /// <summary>
        /// 添加剧情，这个函数不添加任务奖励施放
        /// </summary>
        protected bool AddAction_SetTaskStory_NoBuff(eTaskStage stage, Actuator actuator = null)
        {
            // Same as AddAction_SetTaskStory except that the ArravalTarget stage does not queue
            // TriggerTaskBuff.
            if (actuator == null)
                actuator = mRootActuator;

            this.mDelayTimeList.Clear();
            this.AddAction_NotAutoAttack(actuator);

            if (stage == eTaskStage.Doing)
            {
                return false;
            }

            if (mStateStoryHeap.ContainsKey(stage) == false)
                return false;

            // 任务终止，存在提交Npc时由提交流程处理
            if ((this.mCfg.submit_task_npc != 0) && (stage == eTaskStage.Over) && (actuator == mRootActuator))
            {
                return true;
            }

            int[] data = mStateStoryHeap[stage];
            actuator.NextActuator = new Actuator(() =>
            {
                if (actuator == this.mSubmitActuator)
                {
                    NpcDialoguePanel.Open(data[0], null, this.mTaskInterface);
                }
                else
                {
                    if (stage == eTaskStage.Over && mCfg.submit_task_npc == 0)
                    {
                        NpcDialoguePanel.Open(data[0], null, this.mTaskInterface);
                    }
                    else
                    {
                        NpcDialoguePanel.Open(data[0]);
                    }
                }

                return true;
            });

            actuator.NextActuator = new Actuator(() => { return NpcDialoguePanel.IsOver(); });

            return true;
        }

        /// <summary>
        /// Returns whether a Doing story row exists; it queues no steps.
        /// </summary>
        protected virtual bool AddAction_SetTaskDoingStory()
        {
            if (mStateStoryHeap.ContainsKey(eTaskStage.Doing) == false)
                return false;

            int[] data = mStateStoryHeap[eTaskStage.Doing];
            return true;
        }

        /// <summary>
        /// 添加人物目的地剧情是否开始状态
        /// </summary>
        protected void AddAction_SetArriveTargetAction(bool isTalk = true)
        {
            if (isTalk)
            {
                // With isTalk, a step first waits for IsStartMove, i.e. for a MoveToTarget call to
                // have run.
                mRootActuator.NextActuator = new Actuator(() => { return IsStartMove(); });
            }

            mRootActuator.NextActuator = new Actuator(() => 
            {
                LocalPlayer localPlayer = GameUtil.GetLocalPlayer();
                if (localPlayer == null)
                    return false;

                // Example: with radius 5, a distance of 5.3 counts as arrived (5.3 ≤ 5.5) unless
                // the run animation is still playing, in which case the step returns false.
                if (mPos != GameUtil.Impossible_2DPosition)
                {
                    float dis = (localPlayer.position2d - mPos).magnitude;

                    bool arrival = dis <= mRadiusDis + 0.5f;
                    if (arrival)
                    {
                        if (localPlayer.animation.IsPlaying("run"))
                        {
                            arrival = false;
                        }
                        else
                        {
                            arrival = true;
                        }
                    }
                    return arrival;
                }
                else
                {
                    return true;
                }
            });
        }

        /// <summary>
        /// Submit-chain counterpart of the arrival steps, checking distance against mSubmitNpcPos.
        /// </summary>
        protected void AddAction_SetArriveTargetAction_Submit()
        {
            // Runs at queue time, not as a step, so the current move and selection are dropped
            // while the submit chain is being built.
            this.ClearMoveTarget();

            mSubmitActuator.NextActuator = new Actuator(() => { return IsStartMove(); });
            mSubmitActuator.NextActuator = new Actuator(() =>
            {
                if (GameUtil.GetLocalPlayer() == null)
                    return false;

                if (mSubmitNpcPos != GameUtil.Impossible_2DPosition)
                {
                    float dis = (GameUtil.GetLocalPlayer().position2d - mSubmitNpcPos).magnitude;

                    bool arrival = dis <= mRadiusDis + 0.5f;
                    if (arrival)
                    {
                        if (GameUtil.GetLocalPlayer().animation.IsPlaying("run"))
                        {
                            arrival = false;
                        }
                        else
                        {
                            arrival = true;
                        }
                    }
                    return arrival;
                }
                else
                {
                    return true;
                }
            });
        }

        /// <summary>
        /// 添加任务追踪器执行完毕后的状态
        /// </summary>
        protected void AddAction_SetExecuterFlyingState()
        {
            // Sets the flag immediately instead of queueing a step, which blocks any later
            // LegalityCheck.
            mIsDoing = true;
        }

        /// <summary>
        /// Queues a wait until the task state is Completed, then the optional Over dialogue, then a
        /// network info refresh, on the root chain.
        /// </summary>
        protected void AddAction_TaskOver(bool needTalk = true)
        {
            // 任务完成判断
            mRootActuator.NextActuator = new Actuator(() => { return mTaskInterface.TaskState() == eTaskState.Completed; });

            // 任务终止时剧情添加
            if (needTalk)
                this.AddAction_SetTaskStory(eTaskStage.Over);

            mRootActuator.NextActuator = new Actuator(() => 
            {
                mTaskInterface.RefrashNetInfo();
                return true;
            });
        }

        /// <summary>
        /// Chain order: wait for Completed, optional map change, move to the hand-in NPC with
        /// radius 3, optional arrival wait and Over dialogue, then SubmitTask.
        /// </summary>
        protected void AddAction_TaskOverSubmit()
        {
            // 添加提交任务执行内容
            mSubmitActuator.NextActuator = new Actuator(() =>
            {
                // 任务完成判断
                return (mTaskInterface.TaskState() == eTaskState.Completed);
            });

            // Map-change steps exist only if Submit found a map for the hand-in NPC and planned a
            // path.
            if (mGotoSubmitNpcMap.HavePathData())
            {
                mSubmitActuator.NextActuator = new Actuator(mGotoSubmitNpcMap.StartMove);
                mSubmitActuator.NextActuator = new Actuator(mGotoSubmitNpcMap.Arrival);
            }

            // 添加接口人地图跳转操作
            mSubmitActuator.NextActuator = new Actuator(() => 
            {
                // The NPC position is looked up when the step runs, after any map change, and the
                // move is skipped if the NPC is not found.
                if (mCfg.submit_task_npc == 0)
                    return true;

                MapInfoData.MapBody targetMapInfo = TaskUtil.Instance.GetBriefMapInfo(mCfg.submit_task_npc, eTaskItemType.Npc);
                if (targetMapInfo != null)
                {
                    NpcStubData targetNpcInfo = targetMapInfo.mapNpcStubs.Find(item => item.m_id == mCfg.submit_task_npc);
                    if (targetNpcInfo != null)
                        MoveToTargetSubmit(targetNpcInfo.m_pos, 3f);
                }

                return true;
            });

            // The arrival wait is queued only when the NPC is in map info at build time, but the
            // Over dialogue is queued whenever a hand-in NPC is configured.
            if (mCfg.submit_task_npc != 0)
            {
                MapInfoData.MapBody targetMapInfo = TaskUtil.Instance.GetBriefMapInfo(mCfg.submit_task_npc, eTaskItemType.Npc);
                if (targetMapInfo != null)
                {
                    NpcStubData targetNpcInfo = targetMapInfo.mapNpcStubs.Find(item => item.m_id == mCfg.submit_task_npc);
                    if (targetNpcInfo != null)
                    {
                        AddAction_SetArriveTargetAction_Submit();
                    }
                }

                AddAction_SetTaskStory(eTaskStage.Over, mSubmitActuator);
            }

            // 添加任务交付
            mSubmitActuator.NextActuator = new Actuator(() => 
            {
                // The last step; it runs after the dialogue panel closes when a dialogue was
                // queued.
                mTaskInterface.SubmitTask();
                return true; 
            });
        }

        /// <summary>
        /// 添加延时操作
        /// </summary>
        /// <param name="time"> 延时长度 </param>
        protected void AddAction_DelayTime(float time)
        {
            DelayAction da = new DelayAction(time);
            mDelayTimeList.Add(da);

            // Holds the chain until this DelayAction reports it is over.
            mRootActuator.NextActuator = new Actuator(() => { return da != null ? da.IsOver() : true; });
        }

        /// <summary>
        /// 任务执行器当前是否正在执行中
        /// 表示该执行器进入等待打怪、对话、提交任务或对当前控制权有争夺时使用。
        /// </summary>
        public bool IsWorking
        {
            // True after StartTask or Submit and false after ClearRunningData.
            get { return mIsWorking; }
        }
    }

    /// <summary>
    /// 任务子类型  1) 击杀怪物
    /// </summary>
    class KillMonsterTaskExecuter : TaskExecuter
    {
        /// <summary>
        /// The cfg argument is not used; the base reads the config from taskInterface.
        /// </summary>
        public KillMonsterTaskExecuter(Cfgtask cfg, ITask taskInterface)
            : base(eTaskSubType.KillMonster, taskInterface)
        {

        }

        /// <summary>
        /// Root chain after this runs: the reset step, the StartTask opening, a move to the
        /// monster, arrival, the ArravalTarget dialogue with buff, a 1-second delay, auto attack,
        /// and the task-over steps.
        /// </summary>
        public override void Execute()
        {
            // The base Execute must run first, since it rebuilds the root chain and plans the map
            // path that LegalityCheck then queues.
            base.Execute();

            // 执行预先判断
            if (!LegalityCheck(2, 2))
                return;

            // 寻路操作
            mRootActuator.NextActuator = new Actuator(() =>
            {
                // target_conf[0] is the monster id; the step returns false when the monster is
                // missing from map info, and otherwise moves with radius 3, so arrival accepts up
                // to 3.5.
                MapInfoData.MapBody targetMapInfo = TaskUtil.Instance.GetBriefMapInfo(mCfg.target_conf[0], eTaskItemType.Monster);
                if (targetMapInfo != null)
                {
                    MonsterStubData targetMonsterInfo = targetMapInfo.mapMonsterStubs.Find(item => item.m_id == mCfg.target_conf[0]);

                    if (targetMonsterInfo != null)
                    {
                        this.MoveToTarget(targetMonsterInfo.m_pos, 3f);
                        return true;
                    }
                }
                return false;
            });

            //　到达指定目标点
            this.AddAction_SetArriveTargetAction();

            //　剧情提示
            this.AddAction_SetTaskStory(eTaskStage.ArravalTarget);

            // 延时
            this.AddAction_DelayTime(1f);

            // 自动战斗
            this.AddAction_AutoAttack();

            // Waits for completion, plays the Over dialogue unless a hand-in NPC exists, then
            // refreshes network info.
            this.AddAction_TaskOver();
        }
    }
}
