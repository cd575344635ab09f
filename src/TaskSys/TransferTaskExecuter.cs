/*
 * Handles career-transfer tasks. The local player's base career selects which of the first three
 * target parameters is the NPC. A step walks to that NPC's map stub within 1 unit, and arrival and
 * story actions are added when the NPC counts as a target. A final step opens the transfer panel
 * before the task-over action.
 */
namespace TaskSys
{
    using Database;
    using MapElement;

    internal class TransferTaskExecuter : TaskExecuter
    {
        public TransferTaskExecuter(Cfgtask cfg, ITask taskInterface) : base(eTaskSubType.Transfer, taskInterface)
        {
        }

        public override void Execute()
        {
            base.Execute();
            if (this.LegalityCheck(1, 3))
            {
                // The base career picks the slot: Magician uses 1, Bravo uses 2, and any other
                // career uses 0.
                Career career = (Career) Cfgplayer_desc.GetBaseCareer((int) GameUtil.GetLocalPlayer().GetProp_Career());
                // Target is the career-specific slot, used for the arrival check below before the
                // closure runs.
                int npcid = this.mCfg.target_conf_params[(career == Career.Magician) ? 1 : ((career == Career.Bravo) ? 2 : 0)];
                this.mRootActuator.NextActuator = new Actuator(delegate {
                    MapInfoData.MapBody briefMapInfo;
                    // Re-reads the slot inside the closure for Warrior, Magician and Bravo. Any
                    // other career keeps the value already held in the shared npcid variable.
                    switch (career)
                    {
                        case Career.Warrior:
                            npcid = this.mCfg.target_conf_params[0];
                            break;

                        case Career.Magician:
                            npcid = this.mCfg.target_conf_params[1];
                            break;

                        case Career.Bravo:
                            npcid = this.mCfg.target_conf_params[2];
                            break;
                    }
                    briefMapInfo = TaskUtil.Instance.GetBriefMapInfo(npcid, eTaskItemType.Npc);
                    if (briefMapInfo != null)
                    {
                        NpcStubData data = briefMapInfo.mapNpcStubs.Find(delegate (NpcStubData npcitem) {
                            return npcitem.m_id == npcid;
                        }
                        );
                        if (data != null)
                        {
                            base.MoveToTarget(data.m_pos, 1f);
                        }
                    }
                    // Returns true whether or not the map or stub was found.
                    return true;
                }
                );
                // The arrival check uses the career's slot, chosen before the closure was built.
                if (base.JudgeHaveTarget(eTaskItemType.Npc, npcid))
                {
                    this.AddAction_SetArriveTargetAction(true);
                    base.AddAction_SetTaskStory(eTaskStage.ArravalTarget, null);
                }
                this.mRootActuator.NextActuator = new Actuator(delegate {
                    TransferPanel.Open();
                    return true;
                }
                );
                this.AddAction_TaskOver(true);
            }
        }
    }
}
