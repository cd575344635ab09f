/*
 * Runs protection tasks that walk to an NPC and, when the first target value names a copy map,
 * enter that map and fight until the task completes. For a nonzero map id, the pure legality check
 * runs. Nothing is queued if the player is already on that map or no scene is loaded; otherwise
 * StartTask is called before any steps are queued. With a zero map id, reaching the NPC is
 * followed by a step that sets the task's current count to 1.
 */
namespace TaskSys
{
    using Database;
    using PelnoTra;
    using MapElement;
    using Network.Messages;

    internal class ProtectionTaskExecuter : TaskExecuter
    {
        public ProtectionTaskExecuter(Cfgtask cfg, ITask taskInterface) : base(eTaskSubType.Protection, taskInterface)
        {
        }

        public override void Execute()
        {
            base.Execute();
            if (this.mCfg.target_conf[0] != 0)
            {
                if (!this.LegalityCheckPure(4, 2))
                {
                    return;
                }
                if (this.JudgeIsInTheMap())
                {
                    return;
                }
                this.StartTask();
            }
            else if (!this.LegalityCheck(4, 2))
            {
                return;
            }
            // Walks to within 1 unit of the NPC stub named by the first target parameter. When the
            // map or stub is not found, it still returns true without moving.
            this.mRootActuator.NextActuator = new Actuator(delegate {
                MapInfoData.MapBody briefMapInfo = TaskUtil.Instance.GetBriefMapInfo(this.mCfg.target_conf_params[0], eTaskItemType.Npc);
                if (briefMapInfo != null)
                {
                    NpcStubData data = briefMapInfo.mapNpcStubs.Find(delegate (NpcStubData item) {
                        return item.m_id == this.mCfg.target_conf_params[0];
                    }
                    );
                    if (data != null)
                    {
                        base.MoveToTarget(data.m_pos, 1f);
                    }
                }
                return true;
            }
            );
            if (base.JudgeHaveTarget(eTaskItemType.Npc, this.mCfg.target_conf_params[0]))
            {
                this.AddAction_SetArriveTargetAction(true);
                base.AddAction_SetTaskStory(eTaskStage.ArravalTarget, null);
            }
            if (this.mCfg.target_conf[0] != 0)
            {
                this.mRootActuator.NextActuator = new Actuator(delegate {
                    return this.EnterPlanes((ushort)this.mCfg.target_conf[0]);
                }
                );
                this.AddAction_DelayTime(1f);
                this.AddAction_AutoAttack();
                // Returns false while no scene is loaded. Otherwise it returns true only when the
                // task state is Completed and the active map is no longer the copy map.
                this.mRootActuator.NextActuator = new Actuator(delegate {
                    if (WorldState.activeScene == null)
                    {
                        return false;
                    }
                    bool inTaskMap = WorldState.activeScene.mapId == this.mCfg.target_conf[0];
                    bool leftTaskMap = !inTaskMap;
                    return new bool?((base.mTaskInterface.TaskState() == eTaskState.Completed) && leftTaskMap);
                }
                );
            }
            else
            {
                this.mRootActuator.NextActuator = new Actuator(delegate {
                    // Takes the task's network info, sets its current count to 1 and passes it
                    // back through RefrashNetInfo.
                    taskInfo info = base.mTaskInterface.TaskNetInfo();
                    info.m_curNumber = 1;
                    base.mTaskInterface.RefrashNetInfo(info);
                    return true;
                }
                );
            }
            this.AddAction_TaskOver(true);
        }

        /// <summary>
        /// Sends an enter-copy-map request with the given id and returns true immediately, without
        /// waiting for any reply.
        /// </summary>
        private bool? EnterPlanes(ushort id)
        {
            U2GS_EnterCopyMap pkg = new U2GS_EnterCopyMap();
            pkg.m_copyMapID = id;
            Network.Networker.Instance.SendMessage(pkg);
            return true;
        }

        /// <summary>
        /// Treats a missing scene the same as already being on the target map, so Execute returns
        /// before queuing anything in either case.
        /// </summary>
        private bool JudgeIsInTheMap()
        {
            if (WorldState.activeScene == null)
            {
                return true;
            }
            if (WorldState.activeScene.mapId == this.mCfg.target_conf[0])
            {
                return true;
            }
            return false;
        }
    }
}
