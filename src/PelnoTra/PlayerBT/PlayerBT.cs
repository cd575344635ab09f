/*
 * Decides the local player's behaviour each frame with a static behavior tree that the static
 * constructor builds once. Run evaluates the root priority selector against a shared Blackboard
 * and ticks it when it passes. It then ticks the blackboard and erases values flagged for cleanup.
 * SetBlackboard must be called before Run, since Run reads m_blackboard.owner with no null check.
 * The root holds these branches in listed order: life-skill NPC proximity, drag-end auto-attack
 * cancel, input movement, click target selection, object interaction, immediate skills, stopping
 * movement to fight, auto fight, copy-map path finding, normal fight. Several preconditions also
 * write to the blackboard, so evaluating them has side effects even when they return false.
 */
using UnityEngine;

namespace PelnoTra.PlayerBT
{
    public static class PlayerBT
    {
        /// <summary>
        /// Assigned only in the static constructor, after every branch field it references has been
        /// built.
        /// </summary>
        static BehaviorTree.Node m_root = null;
        /// <summary>
        /// Stays null until SetBlackboard runs; every node reads and writes its per-frame state
        /// through this one instance.
        /// </summary>
        static Blackboard m_blackboard = null;

		static public void SetBlackboard(Blackboard blackboard)
		{
			m_blackboard = blackboard;
			// Resets the debug record so output from an earlier blackboard is not compared with
			// the new one.
			LastFrameRecord = string.Empty;
		}

		static public void Run(float deltaTime)
		{
			// With no owner the frame is skipped entirely: no delta time is stored, no blackboard
			// tick happens and no flagged values are erased.
			if (m_blackboard.owner == null)
				return;

			// Disabled before sampling begins; the record comparison below runs only if enabled is
			// true again by the time the tree has ticked.
			BehaviorTree.BTDebugger.enabled = false;
			BehaviorTree.BTDebugger.BeginSample();

			//用于在树节点中运行中共享
			m_blackboard.DeltaTime = deltaTime;

			//运行树
			if(m_root.Evaluate(m_blackboard))
				m_root.Tick(m_blackboard, m_blackboard);

			//刷新帧需要判断的值
			m_blackboard.Tick(deltaTime);

			if (BehaviorTree.BTDebugger.enabled)
			{
				string records = BehaviorTree.BTDebugger.EndSample();
				// Stores the record only when this frame's sampled text differs from the last
				// stored one.
				if (records != LastFrameRecord)
				{
					LastFrameRecord = records;
				}
			}

			//删除标记为需要清理的值
			m_blackboard.PreFrameErase();
		}
		
		/// <summary>
		/// Branch nodes are kept as static fields so the static constructor can build each one
		/// before composing them under m_root.
		/// </summary>
		static BehaviorTree.Sequence Sequence_Input_Move;
		static BehaviorTree.Sequence Sequence_Input_SelectTarget;
		static BehaviorTree.PrioritySelector PrioritySelector_Handle_Collection;
		static BehaviorTree.PrioritySelector PrioritySelector_Handle_UseableObject;
		static BehaviorTree.PrioritySelector PrioritySelector_Handle_Npc;
        static BehaviorTree.PrioritySelector PrioritySelector_Interactive_WithObject;
        static BehaviorTree.PrioritySelector PrioritySelector_Use_ImmediateSkill;
        static FAction Action_StopMoveIfCanFight;
        static FAction Action_AutoFight;
        static FAction Action_PathFindingInCopy;
		static FPrecondition Precondition_NormalFight;
		static BehaviorTree.PrioritySelector PrioritySelector_NormalFight;
        static FPrecondition CheckNearByNpc;
        static FAction Action_CheckNearByNpc;
        static FAction Action_CheckOtherInfo;

		//!----------------- 输入移动
		static bool Precondition_InputMove(Blackboard o)
		{
			// Movement input is a click on the ground, an ongoing drag, or a drag that ended this
			// frame.
			bool bRet = o.moveTouched || o.isDraging || o.isDragJustEnd;

			if (bRet)
			{
				// Any movement input flags the current skill to be broken off.
				o.Write_BreakSkillFlag(true);

				//对点击方式释放技能，需要清除记录
				if (!o.backtoLockedPos)
				{
					// Combat state is kept only when returning to a locked position, or when both
					// the locked-attack flag and auto attack are set; for example, a click while
					// auto attack is off clears the combat record and all auto-miss flags.
					if (!o.lockedAttackFlag || !o.autoAttack)
					{
						o.IsAutoMiss = false;
						o.EraseCombat();
                        o.Clean_AllAutoMissFlag();
					}
				}
			}

			//move to pos
			return bRet || o.isInMoveTo;
		}

        //!------------- 交互：交互分类
            static bool Precondition_InteractiveWithObject(Blackboard o)
            {
                // Clears the handling flag once no auto-miss target or selected target exists and
                // no answer is awaited, so the next selection can be handled.
                if (o.GetAutoMissTarget() == null && o.owner.GetCurSelectedTarget() == null
                    && !o.IsWaitForAnswer)
                {
                    o.IsHandlingMissObj = false;
                }

                if (o.owner != null && o.owner.model != null)
                {
                    if (o.owner.GetCurSelectedTarget() != null || o.GetAutoMissTarget() != null)
                    {
                        // Passes only while a target exists, the selected object has not been
                        // marked handled (value 1), and no miss object is being handled.
                        return o.hasSelectObjectHandled!=1 && !o.IsHandlingMissObj;
                    }
                }

                return false;
            }
//!------------- 自动战斗（选敌人打）【是在点击敌人打】------------相较于副本追踪中的寻路战
        static bool Precondition_AutoFight(Blackboard o)
        {
			// An auto-attack target that appears during copy path finding stops the player
			// controller and ends path finding, so fighting takes over.
			if (o.attackTarget != null && o.autoAttack && o.copyPathFinding)
			{
				var pc = o.owner.actionCmdController as PlayerController;
				if (pc != null)
				{
					pc.StopAction();
					pc.Clear();
				}
				o.Write_CopyPathFinding(false);
			}

			// While auto attack waits for its hang-over time, any skill that was not hand-clicked
			// is dropped and this branch stays inactive.
			if (o.autoAttack && !o.IsWaitTimeHangOver && !o.copyPathFinding)
            {
                if (o.skillProto != null && !o.skillProto.m_isHandClick)
                {
                    o.Erase_UseSkillProto();
                }
                return false;
            }

			// Fires only when a skill can be used, there is an attack target, and either no skill
			// is chosen or it has no main target yet.
			return CombatUtil.CanUseSkill(o.owner, o) 
				&& o.attackTarget != null && (o.skillProto == null || o.skillMainlyTarget == null);
        }

        static void Action_AutoFight_ChooseSkill_And_Target(Blackboard o)
        {
            // Does nothing while transformed, so the existing combat state is left untouched.
            if (o.owner.skin.isTransform)
            {
                return;
            }

            Character target = o.attackTarget;
		    // With auto attack on, a skill is matched to the target; otherwise the combo follow-up
		    // of the general skill is checked, and zero means no skill.
		    uint skillMatched = o.autoAttack ? CombatUtil.MatchSkillID(o.owner, target) : o.owner.skills.CheckComboSkill(o.owner.skills.generalSkill.m_id, false, null);
			bool bNeedClearCombat = true;
            if (skillMatched != 0)
            {
                o.Write_UseSkillProto(skillMatched);
                o.Erase_SkillTargets();

				//辅助技能，只处理范围内自身或者同阵营
				if (Singleton<SkillManager>.Instance.IsAssistSkill(o.skillID))
					target = CombatUtil.GetAttackableTarget(o.owner, o.skillID, float.MaxValue);

                // Targets are written only when the main target is valid and at least one receiver
                // matches; the 0.8 combat radius is set in the same step.
                if (CombatUtil.IsMainTargetValid(o.owner, o.skillID, target))
                {
                    var receivers = CombatUtil.MatchSkillTarget(o.owner, o.skillID, target);
                    if (receivers != null && receivers.Count > 0)
                    {
                        o.Write_SkillTargets(receivers, true);
                        o.Write_AttackTarget(target, true);
                        o.Write_RadiusCombatDistance(0.8f);
						bNeedClearCombat = false;
                    }
                }
            }

			// Any failure above, including no matched skill, erases the current combat so the next
			// frame starts fresh.
			if (bNeedClearCombat)
				o.EraseCurrCombat();

			//添加攻击后取消副本寻路
			if (o.copyPathFinding)
				o.Write_CopyPathFinding(false);
        }

        //副本内自动寻路
        static bool Precondition_PathFindInCopy(Blackboard o)
        {
			//!!!! 自动战斗优先级比副本寻路高
			bool bRet = CombatUtil.CanUseSkill(o.owner, o) && CombatUtil.CheckUseSkillFsm(o.owner) &&
				(o.autoAttack || o.copyMapAutoMove) && o.attackTarget == null && (o.skillProto == null || o.skillMainlyTarget == null);

			// Reset to false so path finding happens only in a copy or planes map that has a
			// process panel with an unfinished process.
			if (bRet)
			{
				bRet = false;
                var scene = o.owner.scene;
				if (scene != null)
				{
					var mapId = o.owner.scene.mapId;
					if (CombatUtil.CheckCopyMapType(mapId) || CombatUtil.CheckPlanesMapType(mapId))
					{
						var copyProcessPanel = Common.UIManager.Instance.FindUISceneByType<CopyProcessPanel>();
						if (copyProcessPanel != null && copyProcessPanel.process != null)
						{
							// The process counts as finished only when the current schedule equals
							// the total and every sub-schedule is complete; for example, schedule
							// 3 of 3 with subs done stops path finding, while 2 of 3 continues it.
							if (copyProcessPanel.process.m_curSchedule == copyProcessPanel.process.m_allSchedule 
                                && CopyProcessPanel.IsSubScheduleComplete(copyProcessPanel.process.m_scheduleList))
							{
								bRet = false;
							}
							else
							{
								bRet = true;
							}
						}
					}
				}
			}

			return bRet;
        }

        static void Action_PathFindInCopy(Blackboard o)
        {
            var scene = o.owner.scene;
            if (scene != null)
            {
                var mapId = o.owner.scene.mapId;
                Database.Cfgmapsetting cfgMapSet = Database.Cfgmapsetting.Get(mapId);
                var copyProcessPanel = Common.UIManager.Instance.FindUISceneByType<CopyProcessPanel>();
                if (copyProcessPanel != null)
                {
                    var process = copyProcessPanel.process;
                    if (process != null)
                    {
						//---------------- 分子任务
                        var copySubCondition = cfgMapSet.m_lstCopySubCondition;
                        // m_curSchedule is used one-based: schedule 2 reads index 1 and needs at
                        // least two sub-conditions.
                        if (copySubCondition != null && copySubCondition.Count > process.m_curSchedule - 1)
                        {
                            var sub = copySubCondition[process.m_curSchedule - 1];
							var subId = sub.Key;
							//子任务的初始化数据（优先寻采集物）
							var scheduleInit = Database.CfgcopymapScheduleInit.Get(subId);
							if (scheduleInit != null)
							{
								var path = scheduleInit.pathfinding;
                                bool bPathFinding = false;

                                // Collectables listed for the schedule take precedence; the first
                                // one whose id matches the first element of an addcollect entry in
                                // the scene is selected instead of walking a path.
                                if (scheduleInit.addcollect.Length > 0)
                                {
                                    for (int i = 0; i < scheduleInit.addcollect.Length; i++)
                                    {
                                        var list = o.owner.scene.entities.listCollection;
                                        var collectable = list.Find(x => { return x.id == scheduleInit.addcollect[i][0]; });
                                        if (collectable != null)
                                        {
                                            o.Write_ObjectSelected(collectable);
											o.Write_ObjectSelected(collectable);
											bPathFinding = true;
											break;
                                        }
                                    }
                                }

								// Falls back to the configured path: its first two values become X
								// and Z truncated to int, with Y at 0, and the copy path-finding
								// flag is set so later frames know the move came from here.
								if (!bPathFinding && path.Length > 1)
								{
									var posX = (int)path[0];
									var posZ = (int)path[1];
									o.Write_MoveTo(new Vector3(posX, 0, posZ));
									o.Write_CopyPathFinding(true);
								}                          
							}
                        }
                    }
                }
            }
        }

//!------------- 生活技能

        static bool Precondition_CheckNearByNpc(Blackboard o)
        {
            if (o.lifeSkillNpc == null)
                return false;

            Npc npc = o.lifeSkillNpc;
            bool show = false;

            Vector2 dis = o.owner.position2d - npc.position2d;
            // Uses a 2D distance threshold of the NPC body radius plus 2; for example, with radius
            // 1, distance 2.9 enables the life-skill button and 3.1 disables it, and a distance of
            // exactly 3 changes nothing.
            if ((dis.magnitude < npc.skin.body.radius + 2) && o.canUseLifeSkill == false)
            {
                show = true;
                o.canUseLifeSkill = true;
            }
            else if ((o.owner.position2d - npc.position2d).magnitude > (npc.skin.body.radius + 2) && o.canUseLifeSkill)
            {
                show = true;
                o.canUseLifeSkill = false;
                o.Erase_LifeSkillNpc();
            }

			// show is set only on a transition, so the main panel button is updated once per
			// change rather than every frame.
			if (show)
            {
				var mainPanel = Common.UIManager.Instance.FindUISceneByType<MainPanel>();
				if (mainPanel != null)
				{
					mainPanel.ShowLifeSkillBtn(o.canUseLifeSkill, o.canUseLifeSkill ? o.lifeSkillNpc : null);
				}
            }

            // Ending a drag while in the LifeSkill state shows a prompt and discards the joystick
            // command, so the drag does not interrupt the skill.
            if (o.isDragJustEnd)
            {
                if(o.controller.host.fsm.GetCurrentState().GetId() == (uint)UniScene.EntityState.LifeSkill)
                {
                    Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.lifeskill_ing));
                    o.Erase_JoystickCmdEnd();
                }
            }

            // Always returns false, so the action wrapping this precondition is never chosen; its
            // work happens during evaluation.
            return false;
        }

		static bool Precondition_CheckOtherInfo(Blackboard bd)
		{
			if (bd.isDragJustEnd)
			{
				var ch = bd.controller.host;
				if (ch.IsLocalPlayer() && bd.autoAttack && bd.attackTarget != null)
				{
					// On drag end, a local player who has auto-attacked beyond atuoFightOverRadius
					// of the target loses auto attack, and the branch then passes ahead of every
					// branch listed after it in the root.
					var dis = Vector3.Distance(ch.position, bd.attackTarget.position);
					if (dis > CombatUtil.atuoFightOverRadius)
					{
						bd.Erase_AutoAttack();
						return true;
					}
				}
			}

			return false;
		}

        /// <summary>
        /// Holds the last debug sample text so Run stores a new one only when it changes.
        /// </summary>
        static string LastFrameRecord = string.Empty;

        //-------------------------------------
		static PlayerBT()
		{
			// Deselects first, then moves by destination (a click or an ongoing move-to, with the
			// Move action enabled) or by direction (a drag, with a transition to Move allowed);
			// neither runs while a can-not-move state exists.
			Sequence_Input_Move = new BehaviorTree.Sequence(
				new FPrecondition(o => Precondition_InputMove(o), "FPrecondition_InputMove"),
				"move player",
				new Action_DeselectTarget(null, "Action_DeselectTarget"),
				new BehaviorTree.PrioritySelector(
					null,
					"move type select",
					new Action_MoveTo(new FPrecondition(o => 
					{
						if (o.moveTouched || o.isInMoveTo)
						{
							if (o.owner != null && o.owner.pfsm != null && !o.owner.pfsm.IsExistCanNotMoveState())
							{
                                return o.owner.IsActionEnable(UniScene.ActionCmdId.Move);
							}
						}
						return false;
					},
						"FPrecondition Action_MoveTo"), "Action_MoveTo"),
                    new Action_MoveDir(new FPrecondition(o =>
                    {
                        if (o.isDraging || o.isDragJustEnd)
                        {
                            if (o.owner != null && o.owner.pfsm != null && !o.owner.pfsm.IsExistCanNotMoveState())
                            {
                                return o.owner.IsTransAble(UniScene.EntityState.Move);
                            }
                        }
                        return false;
                    },
                        "FPrecondition Action_MoveDir"), "Action_MoveDir")
				)
			);

            // Handles a click when no miss object is being handled: clears the selection and
            // handler flags, then selects an NPC, a character, or an object, in that order;
            // objects need at least two selections when DoubleSelect is on.
            Sequence_Input_SelectTarget = new BehaviorTree.Sequence(
				new FPrecondition(o => {
					return o.curClicked != null && !o.IsHandlingMissObj;
				}, "FPrecondition InputSelectTarget"),
                "select target from current selected object",
                new BehaviorTree.Sequence(
					null,
					null,
					new Action_DeselectTarget(null, "Action_DeselectTarget"),
					new FAction(null, "Clear select handler flag", o => {
						o.Erase_SelectObjectHandleFlag();
                        o.Clean_AllAutoMissFlag();
                        o.IsAutoMiss = false;
						}),
                new BehaviorTree.PrioritySelector(
					null,
					"Choose target type",
                    new Action_SelectTarget(new FPrecondition(o => o.curClicked is Npc, "FPrecondition Action_SelectTarget npc"), "Action_SelectTarget"),
                    new Action_SelectTarget(new FPrecondition(o => o.IsSelectCharacter(), "FPrecondition, Action_SelectTarget character"), "Action_SelectTarget"),
					//交互对象（双次点击）
                    new Action_SelectTarget(new FPrecondition(o => o.curClicked is UniScene.Object && ((o.selectionCount >= 2 && Common.Global.DoubleSelect) || !Common.Global.DoubleSelect), "FPrecondition, Action_SelectTarget Object"), "Action_SelectTarget")
                )));

			// The auto-miss target is checked before the selected target; once the interaction
			// radius is set to 2.8, collecting is tried first and moving toward the object
			// otherwise.
			PrioritySelector_Handle_Collection = new BehaviorTree.PrioritySelector(
				new FPrecondition(o => {
					var target = o.GetAutoMissTarget() as Collection;
					if(target == null)
						target = o.owner.GetCurSelectedTarget() as Collection;
					return target != null;
				}, "FPrecondition Collection"), "Handle Collection",
				new BehaviorTree.Sequence(
				    null,
				    null,
				    new FAction(null, "Set target's radius", o => o.Write_RadiusDistance(2.8f)),
				    new BehaviorTree.PrioritySelector(
					   null,
					   "MoveTo Collect",
					   new Action_Collect(null, "Action_Collect"),
					   new Action_MoveToObject(null, "Action_MoveToObject")
				    )
                )
			);

            // Same order as collections: auto-miss target first, radius 2.8, use the object if
            // possible, otherwise move to it.
            PrioritySelector_Handle_UseableObject = new BehaviorTree.PrioritySelector(
				new FPrecondition(o => {
					var target = o.GetAutoMissTarget() as UseableObject;
					if(target == null)
						target = o.owner.GetCurSelectedTarget() as UseableObject;
					return target != null;
				}, "FPrecondition Handle_UseableObject"), "Handle UseableObject",
				new BehaviorTree.Sequence(
				    null,
				    null,
				    new FAction(null, "Set target's radius", o => o.Write_RadiusDistance(2.8f)),
				    new BehaviorTree.PrioritySelector(
					   null,
					   "MoveTo use object",
					   new Action_UseableObj(null, "Action_UseableObj"),
					   new Action_MoveToObject(null, "Action_MoveToObject")
				    )
                )
			);

			PrioritySelector_Handle_Npc = new BehaviorTree.PrioritySelector(
				new FPrecondition(o => {
					var target = o.GetAutoMissTarget() as Npc;
					if(target == null)
						target = o.owner.GetCurSelectedTarget() as Npc;
					return target != null;
				}, "FPrecondition Handle_Npc"), "handle npc",
				new BehaviorTree.Sequence(
				    null,
				    null,
				    new FAction(null, "Set target's radius", o => 
				    {
						// The radius starts at 7, is 1 larger when riding as a passenger, and
						// grows to at least the NPC's logic body radius plus 1.8; for example, a
						// body radius of 6 gives 7.8.
						var radius = 7f;	//7f for Action_MoveToNpc
						if(o.owner.m_mountAsPassenger)
							radius += 1f;

						var target = o.GetAutoMissTarget() as Npc;
						if(target == null)
							target = o.owner.GetCurSelectedTarget() as Npc;
						if(target != null)
						{
							radius = Mathf.Max(radius, target.logicBodyRadius + 1.8f);
						}

						o.Write_RadiusDistance(radius);

						}),
				    new BehaviorTree.PrioritySelector(
					   null,
					   "MoveTo talk with npc",
					   new Action_TalkToNpc(null, "Action_TalkToNpc"),
					   new Action_MoveToNpc(null, "Action_MoveToNpc")
				    )
                )
			);

			// The interaction types are tried in listed order: collection, then useable object,
			// then NPC.
			PrioritySelector_Interactive_WithObject = new BehaviorTree.PrioritySelector(
				new FPrecondition(o=> Precondition_InteractiveWithObject(o), "Precondition_InteractiveWithObject"),
				"Interactive with object",
				new BehaviorTree.PrioritySelector(
					null,
					"select type",
					PrioritySelector_Handle_Collection,
                    PrioritySelector_Handle_UseableObject,
                    PrioritySelector_Handle_Npc
				)
			);

            PrioritySelector_Use_ImmediateSkill = new BehaviorTree.PrioritySelector(
				new FPrecondition(o => {
                    bool bRet = false;
                    // Needs an immediate skill and no global cooldown; trigger skills pass without
                    // their targets being rewritten.
                    var IsImmediateSkill = o.skillProto != null && Singleton<SkillManager>.Instance.IsImmediateSkill(o.skillProto);
                    if(IsImmediateSkill && o.owner.skills.IsNotInGlobalCD())
                    {
                        if (!Singleton<SkillManager>.Instance.IsTriggerSkill(o.skillProto))
                        {
                            o.Write_SkillTargets(CombatUtil.MatchSkillTarget(o.owner, o.skillID, o.attackTarget), true);
                        }
                        bRet = true;
                    }
                    else
                    {
                        bRet = false;
                    }
                    return bRet;
				}, 
				"FPrecondition Use_ImmediateSkill"), "Use immediate skill",
				    new Action_UseImmediateSkill(null, "Action_UseImmediateSkill")
			);

            Action_StopMoveIfCanFight = 
                new FAction(new FPrecondition(o => {
                    // Runs once per skill: the flag written after stopping keeps it from firing
                    // again while the skill target stays valid.
                    return !o.prevSkillMovedFlag && o.IsSkillTargetValid() && o.skillProto != null && o.owner.IsXState(UniScene.EntityState.Move);
                }, "FPrecondition StopMoveIfCanFight"), "StopMoveIfCanFight", o => {
				    o.controller.Clear();
				    o.controller.StopAction();   //这样移动停下来(走到其他目标处释放技能，取消移动)
                    o.Write_PrevSkillMovedFlag();
			    });

            Action_AutoFight =
                new FAction(new FPrecondition(o => Precondition_AutoFight(o), "Precondition AutoFight"),
                    "AutoFight",
                    o => Action_AutoFight_ChooseSkill_And_Target(o));

            Action_PathFindingInCopy =
                new FAction(new FPrecondition(o => Precondition_PathFindInCopy(o), "Precondition PathFindInCopy"), "PathFind in copy map", o => Action_PathFindInCopy(o));

            //--NormalFight
            Precondition_NormalFight = new FPrecondition(o => {
				            var b = CombatUtil.CanUseSkill(o.owner, o) 
                                && o.skillProto != null && !Singleton<SkillManager>.Instance.IsImmediateSkill(o.skillProto)
				                && (o.IsSkillTargetValid() || !Singleton<SkillManager>.Instance.IsLockSkill(o.skillID));
				            return b;
			            }, "FPrecondition NormalFight");

            // Uses the skill when possible; otherwise chases the target.
            PrioritySelector_NormalFight = new BehaviorTree.PrioritySelector(
				Precondition_NormalFight, 
			    "NormalFight",
			    new Action_UseSkill(null, "Action_UseSkill"),
			    new Action_MoveForChase(null, "Action_MoveForChase")
			);

        //!------ 生活技能检查没有和npc对话只是简单的检查
            CheckNearByNpc = new FPrecondition(o => { return o.lifeSkillNpc != null; }, "CheckNearByNpc");
            // Built with no name and no action, so it exists only for the precondition's side
            // effects.
            Action_CheckNearByNpc = new FAction(new FPrecondition(o => Precondition_CheckNearByNpc(o), "Precondition CheckNearByNpc"), null, null);

            //直接处理的逻辑
            Action_CheckOtherInfo = new FAction(new FPrecondition(o => Precondition_CheckOtherInfo(o), "Precondition CheckOtherInfo"), null, null);

			// Branch order sets priority: the checks with side effects come first, then input
			// handling, then interaction, skills and automatic behaviour.
			m_root = new BehaviorTree.PrioritySelector(
                null,
                "Root",
                Action_CheckNearByNpc,
				Action_CheckOtherInfo,
                Sequence_Input_Move,
                Sequence_Input_SelectTarget,
                PrioritySelector_Interactive_WithObject,
                PrioritySelector_Use_ImmediateSkill,
                Action_StopMoveIfCanFight,
                Action_AutoFight,
                Action_PathFindingInCopy,
                PrioritySelector_NormalFight
            );
		}
    }
}
