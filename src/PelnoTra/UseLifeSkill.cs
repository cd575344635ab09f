/*
 * Runs fishing and mining for a player as a timed three-phase animation cycle. OnEnable reads the
 * skill type from the parent's enter command, dismounts a mounted local player, faces the chosen
 * NPC, swaps in the tool model and starts the begin clip. OnUpdate counts m_ticeTime down and
 * steps Begin to Loop to End and back, and a local player asks for a reward each time End returns
 * to Begin. OnDisable re-equips the weapon and, for the local player, closes the panel and
 * refreshes the life-skill button. SetOutState makes CheckTransImp leave, and Cooking and Making
 * do nothing here.
 */
using UnityEngine;
using Common;
using PelnoTra;
using UniScene;
using System.Collections.Generic;
using Locale;

namespace PelnoTra
{
	// 生活技能状态
	public class UseLifeSkill : EntityFState
	{
		/// <summary>
		/// Phase of the cycle: Begin and End last one clip length each, and Loop lasts m_interval.
		/// </summary>
		private enum ActionState : int
		{
			Begin = 0,
			Loop,
			End,
		}
		string m_modelRoot = "Prefab/role/lifeskilltool/";
		private LifeSkillType m_useSkillType;
		private bool m_outState = false;
		/// <summary>
		/// Seconds left in the current phase; OnUpdate moves to the next phase when it reaches zero
		/// or below.
		/// </summary>
		private float m_ticeTime = 0;
		private float m_interval = 10;
		private Player m_player;
		private ulong m_seletNpcCode;
		private ActionState m_actionState;
		private string m_beginActionName = "";
		private string m_loopActionName = "";
		private string m_endActionName = "";

		/// <summary>
		/// 构造
		/// </summary>
		public UseLifeSkill()
			: base(EntityState.UseLifeSkill)
		{
		}

		public void SetOutState()
		{
			m_outState = true;
		}
		protected override bool OnEnable()
		{
			
			// The enter parameter must be a CtrCmd whose first int is the LifeSkillType;
			// m_interval then comes from that skill's cooldown.
			m_cmd = GetParent().GetEnterParam() as CtrCmd;
			DataReader reader = m_cmd.CreateReader();
			m_useSkillType = (LifeSkillType)reader.Read<int>();
			m_interval = LifeSkillManager.Instance.GetSkillCD(m_useSkillType);
			m_player = m_host as Player;
			if(m_player.IsLocalPlayer()&&m_player.mounted)
				(m_player as LocalPlayer).RequestMountDownImediately();
			// The local player takes the NPC from the blackboard, remote players the nearest
			// life-skill NPC; with none, the code is 0 and the player keeps its facing.
			Npc npc = m_player.IsLocalPlayer()? (m_player.actionCmdController as PlayerController).blackboard.lifeSkillNpc:GetRemotePlayerNearestNPC(m_player);
			m_seletNpcCode = npc != null ? npc.code : 0;
			m_outState = false;
			switch (m_useSkillType)
			{
				case LifeSkillType.Fishing:
					m_beginActionName = "fishing_1";
					m_loopActionName = "fishing_2";
					m_endActionName = "fishing_3";
					if (npc != null)
						this.m_player.SetDirection2d(npc.position2d - m_player.position2d, true, false);
					m_player.skin.SetSkinPath(SkinComponentsType.RightHand, m_modelRoot + "w_yugan");
					// The tool takes the right hand and the left-hand model is cleared. The clip
					// is also played on a left-hand animation player when the skin has one,
					// keeping both in step.
					m_player.skin.SetSkinPath(SkinComponentsType.LeftHand, "");
                    m_player.Play(m_beginActionName, WrapMode.Once, true, 0.2f);
					if (m_player.skin.HasAnimationPlayer(SkinComponentsType.LeftHand))
                        m_player.skin.GetAnimationPlayer(SkinComponentsType.LeftHand).Play(m_beginActionName, WrapMode.Once);
					m_ticeTime = m_player.skin.mainAnimationPlayer.GetClipLength(m_beginActionName);
					m_actionState = ActionState.Begin;
					if (m_player.IsLocalPlayer())
					{
						LifeSkillGetPanel.Open(m_useSkillType);
					}
					break;
				case LifeSkillType.Mining:
					m_beginActionName = "dig_1";
					m_loopActionName = "dig_2";
					m_endActionName = "dig_3";
					if (npc != null)
						this.m_player.SetDirection2d(npc.position2d - m_player.position2d, true, false);
					m_player.skin.SetSkinPath(SkinComponentsType.RightHand, m_modelRoot + "w_chutou");
					m_player.skin.SetSkinPath(SkinComponentsType.LeftHand, "");
                    m_player.Play(m_beginActionName, WrapMode.Once, true, 0.2f);
					if (m_player.skin.HasAnimationPlayer(SkinComponentsType.LeftHand))
                        m_player.skin.GetAnimationPlayer(SkinComponentsType.LeftHand).Play(m_beginActionName, WrapMode.Once);
					m_ticeTime = m_player.skin.mainAnimationPlayer.GetClipLength(m_beginActionName);
					m_actionState = ActionState.Begin;
					if (m_player.IsLocalPlayer())
					{
						LifeSkillGetPanel.Open(m_useSkillType);
					}
					break;
				case LifeSkillType.Cooking:
					break;
				case LifeSkillType.Making:
					break;
			}
			return base.OnEnable();
		}

		protected Npc GetRemotePlayerNearestNPC(Player player)
		{
			Npc ret=null;
			Scene curScene = WorldState.activeScene;
			List<Npc> npcList = curScene.entities.listNpc;
			// Scans the active scene's NPCs one by one and keeps the closest life-skill NPC. The
			// strict comparison keeps the first of equal distances, and null comes back when none
			// qualify.
			float range = float.MaxValue;
			Vector2 playerPos = player.position2d;
			for (int i = 0; i < npcList.Count; ++i)
			{
				if (npcList[i].IsLifeSkillNpc())
				{
					if (range > Vector2.Distance(npcList[i].position2d, playerPos))
					{
						range = Vector2.Distance(npcList[i].position2d, playerPos);
						ret = npcList[i];
					}
				}
			}
			return ret;
		}

		protected override void OnDisable()
		{
			switch (m_useSkillType)
			{
				case LifeSkillType.Fishing:
				case LifeSkillType.Mining:
				// OnEnable put the tool in the right hand, so the weapon id read from
				// RolebaseAttribute.__EquipmentIDBegin is equipped again.
				int weaponId = m_player.props.GetBaseProp<int>(RolebaseAttribute.__EquipmentIDBegin);
					m_player.Equip(EquipmentDefine.EquipmentType.Weapon, weaponId);
					if (m_player.IsLocalPlayer())
					{
						LifeSkillGetPanel.Close();
						MainPanel panel = UIManager.Instance.FindUISceneByType<MainPanel>();
						if (panel != null)
						{
							var backboard = LPersistentData.backboard;
							// The button shows only while the persistent blackboard still holds a
							// life-skill NPC.
							if (backboard != null && backboard.lifeSkillNpc != null)
							{
								panel.ShowLifeSkillBtn(true, backboard.lifeSkillNpc);
							}
							else
							{
								panel.ShowLifeSkillBtn(false, null);
							}

						}
					}
					break;
				case LifeSkillType.Cooking:
					break;
				case LifeSkillType.Making:
					break;
			}

			base.OnDisable();
		}
		protected override bool OnUpdate(float _dt)
		{
			m_ticeTime -= _dt;
			if (m_ticeTime <= 0)
			{
				switch (m_useSkillType)
				{
					case LifeSkillType.Fishing:
					case LifeSkillType.Mining:
						// Example: with a 1.5 s begin clip, a 10 s interval and a 2 s end clip,
						// the first reward request comes after about 13.5 s, and each later cycle
						// takes the same time.
						if (m_actionState == ActionState.Begin)
						{

							m_player.Play(m_loopActionName, WrapMode.Loop, true, 0.2f);
							if (m_player.skin.HasAnimationPlayer(SkinComponentsType.LeftHand))
                                m_player.skin.GetAnimationPlayer(SkinComponentsType.LeftHand).Play(m_loopActionName, WrapMode.Loop);
							m_ticeTime = m_interval;
							m_actionState = ActionState.Loop;
						}
						else if (m_actionState == ActionState.Loop)
						{
							m_player.Play(m_endActionName, WrapMode.Once, true, 0.2f);
							if (m_player.skin.HasAnimationPlayer(SkinComponentsType.LeftHand))
                                m_player.skin.GetAnimationPlayer(SkinComponentsType.LeftHand).Play(m_endActionName, WrapMode.Once);
							m_ticeTime = m_player.skin.mainAnimationPlayer.GetClipLength(m_endActionName);
							m_actionState = ActionState.End;
						}
						else if (m_actionState == ActionState.End)
						{
							m_player.Play(m_beginActionName, WrapMode.Once, true, 0.2f);
							if (m_player.skin.HasAnimationPlayer(SkinComponentsType.LeftHand))
                                m_player.skin.GetAnimationPlayer(SkinComponentsType.LeftHand).Play(m_beginActionName, WrapMode.Once);
							m_ticeTime = m_player.skin.mainAnimationPlayer.GetClipLength(m_beginActionName);
							m_actionState = ActionState.Begin;
							if (m_player.IsLocalPlayer())
							{
								// Only the local player requests the reward, passing the NPC code
								// chosen in OnEnable, which is 0 when none was found.
								LifeSkillManager.Instance.GiveReward(m_useSkillType, m_seletNpcCode, 0);
							}
						}
						break;
					case LifeSkillType.Cooking:
						break;
					case LifeSkillType.Making:
						break;
				}
			}
			return base.OnUpdate(_dt);
		}
		protected override uint CheckTransImp(float _dt)
		{
			if (m_outState)
			{
				return (uint)(EntityState._Begin);
			}
			return m_id;
		}
	}
}
