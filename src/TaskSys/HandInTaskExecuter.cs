/*
 * Drives hand-in tasks, where items or equipment are given to an NPC. If the NPC from the first
 * target parameter counts as a target, a step walks to its map stub within 5 units, followed by
 * arrival and story actions. The target config, read as id/count pairs, then feeds a step that
 * checks the bag. The first short entry opens a donation or item-source panel instead of handing
 * in. If every entry is covered, the hand-in panel opens with the NPC's scene code. A task-over
 * action is queued last.
 */
namespace TaskSys
{
    using Database;
    using Goods;
    using PelnoTra;
    using MapElement;
    using System.Collections.Generic;

    internal class HandInTaskExecuter : TaskExecuter
    {
        public HandInTaskExecuter(Cfgtask cfg, ITask taskInterface) : base(eTaskSubType.HandIn, taskInterface)
        {
        }

        public override void Execute()
        {
            base.Execute();
            if (this.LegalityCheckPure())
            {
                int npcid = this.mCfg.target_conf_params[0];
                int[] target_conf = this.mCfg.target_conf;
                // JudgeHaveTarget gates only the walk-and-arrive sequence; without a target, just
                // the bag check and task-over are set up.
                if (base.JudgeHaveTarget(eTaskItemType.Npc, npcid))
                {
                    this.mRootActuator.NextActuator = new Actuator(delegate {
                        MapInfoData.MapBody briefMapInfo = TaskUtil.Instance.GetBriefMapInfo(npcid, eTaskItemType.Npc);
                        if (briefMapInfo != null)
                        {
                            NpcStubData data = briefMapInfo.mapNpcStubs.Find(delegate (NpcStubData item) {
                                return item.m_id == npcid;
                            }
                            );
                            if (data != null)
                            {
                                base.MoveToTarget(data.m_pos, 5f);
                            }
                        }
                        return true;
                    }
                    );
                    this.AddAction_SetArriveTargetAction(true);
                    base.AddAction_SetTaskStory(eTaskStage.ArravalTarget, null);
                }
                // Pairs are built only when the array is non-empty and of even length, e.g. {101,
                // 3, 40001, 1} becomes 101→3 and 40001→1. An odd length skips the bag step
                // entirely. A repeated id makes Dictionary.Add throw.
                if ((target_conf.Length > 0) && ((target_conf.Length % 2) == 0))
                {
                    Dictionary<int, int> itemsDic = new Dictionary<int, int>();
                    for (int i = 0; i < target_conf.Length; i += 2)
                    {
                        itemsDic.Add(target_conf[i], target_conf[i + 1]);
                    }
                    this.mRootActuator.NextActuator = new Actuator(delegate {
                        // sceneID stays 0 when no live NPC has the configured id, and is passed to
                        // the hand-in panel as is.
                        ulong sceneID = 0UL;
                        List<Npc> entitiesFromWorldState = GameUtil.GetEntitiesFromWorldState<Npc>();
                        if (entitiesFromWorldState != null)
                        {
                            Npc npc = entitiesFromWorldState.Find(item => item.id == npcid);
                            if (npc != null)
                            {
                                sceneID = npc.code;
                            }
                        }
                        foreach (KeyValuePair<int, int> pair in itemsDic)
                        {
                            // Ids up to 0x7530 are counted and looked up as items, higher ones as
                            // equipment. In the example above, 101 is an item and 40001 is
                            // equipment.
                            bool isItem = pair.Key <= 0x7530;
                            int countInBag = isItem ? BackpackInfoManager.Instance.GetItemCountInBag(pair.Key) : BackpackInfoManager.Instance.GetEquipCountInBag(pair.Key);
                            Cfgitem cfgitem = null;
                            Cfgequipment equipment = null;
                            if (isItem)
                            {
                                cfgitem = Cfgitem.Get(pair.Key);
                            }
                            else
                            {
                                equipment = Cfgequipment.Get(pair.Key);
                            }
                            // Stops at the first shortfall. If the guild loop task can be taken,
                            // the donate panel opens for that id and count. Otherwise the item's
                            // or equipment's ItemJump is followed when its config exists. The step
                            // returns true either way.
                            if (countInBag < pair.Value)
                            {
                                if (Guild.GuildManager.Instance.CanLoopTaskGet(this.mCfg))
                                {
                                    GuildDonateMsgPanel.Open(this.mCfg, pair.Key, pair.Value);
                                }
                                else if (isItem)
                                {
                                    if (cfgitem != null)
                                    {
                                        ItemJumpPanel.JumpFunc(cfgitem.ItemJump);
                                    }
                                }
                                else if (equipment != null)
                                {
                                    ItemJumpPanel.JumpFunc(equipment.ItemJump);
                                }
                                return true;
                            }
                        }
                        TaskUIModule.Instance().OpenHandinPanel(itemsDic, (ushort) this.mCfg.id, sceneID);
                        return true;
                    }
                    );
                }
                this.AddAction_TaskOver(true);
            }
        }
    }
}
