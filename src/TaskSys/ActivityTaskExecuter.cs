/*
 * Handles activity-type tasks. After the base setup and a legality check, it does one of two
 * things. If there is no receiving NPC, it opens the daily-activity panel on the entry named by
 * the first target value. Otherwise it queues a step that finds the receiving NPC and marks it as
 * selected. In both cases a task-over action is queued last.
 */
namespace TaskSys
{
    using Daily;
    using Database;
    using PelnoTra;
    using System.Collections.Generic;

    internal class ActivityTaskExecuter : TaskExecuter
    {
        public ActivityTaskExecuter(Cfgtask cfg, ITask taskInterface) : base(eTaskSubType.Activity, taskInterface)
        {
        }

        public override void Execute()
        {
            base.Execute();
            if (this.LegalityCheck(2, 0))
            {
                if (!this.mHaveReceiveNpc)
                {
                    // The first target value is cast to DailyType. Limited-time dailies preset the
                    // limited panel's selection and open panel config 1. All others set the list's
                    // guide id and open config 0.
                    bool isLimitActive = DailyManager.Instance.IsLimitActive((DailyType) this.mCfg.target_conf[0]);
                    if (isLimitActive)
                    {
                        LimitDailyPanel.m_SelectDaily = (DailyType) this.mCfg.target_conf[0];
                        NewDailyPanel.OpenByConfId(1);
                    }
                    else
                    {
                        DailyListPanel.Guideid = this.mCfg.target_conf[0];
                        NewDailyPanel.OpenByConfId(0);
                    }
                }
                else
                {
                    // Looks up live NPCs for receive_task_npc and takes the first non-null one
                    // with a nonzero code. Returns false when none is found; otherwise it writes
                    // that NPC to the backboard as the selected object and returns true.
                    this.mRootActuator.NextActuator = new Actuator(delegate {
                        Npc npc = null;
                        List<Npc> nPCsFromWorldState = GameUtil.GetNPCsFromWorldState(this.mCfg.receive_task_npc);
                        if ((nPCsFromWorldState != null) && (nPCsFromWorldState.Count > 0))
                        {
                            npc = nPCsFromWorldState.Find(delegate (Npc item) {
                                return ((item != null) && (item.code != 0));
                            }
                            );
                        }
                        if (npc == null)
                        {
                            return false;
                        }
                        LPersistentData.backboard.Write_ObjectSelected(npc);
                        return true;
                    }
                    );
                }
                this.AddAction_TaskOver(true);
            }
        }

        /// <summary>
        /// Does the same non-null, nonzero-code search as the queued step, but keyed by the first
        /// target parameter. Returns null when the world state has no such NPC.
        /// </summary>
        private Npc GetNPC()
        {
            Npc npc = null;
            List<Npc> nPCsFromWorldState = GameUtil.GetNPCsFromWorldState(this.mCfg.target_conf_params[0]);
            if ((nPCsFromWorldState != null) && (nPCsFromWorldState.Count > 0))
            {
                npc = nPCsFromWorldState.Find(delegate (Npc item) {
                    return ((item != null) && (item.code != 0));
                }
                );
            }
            return npc;
        }
    }
}
