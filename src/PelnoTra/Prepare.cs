/*
 * Runs the preparation step of a skill cast as a transition state. OnEnable takes the skill id,
 * level, ground position and targets from the command, or for a local host the targets from the
 * controller or pet blackboard. It then faces the main target, builds the skill and queues it in
 * the character's skill cache, which sends the request. CheckTransImp waits until the skill is
 * linked to an action, picks Spell or UseSkill, and on UseSkill passes the skill and command to
 * the parent through SKillCmdData. A skill that cannot be created or cached ends the transition at
 * once.
 */
using System.Collections.Generic;
using UnityEngine;
using UniScene;
using GCGame;
using Database;
namespace PelnoTra
{
	// 技能准备动作
	public class Prepare : TransitionState
	{
		private const int BossMonsterType = 1;

		private FSMPrepareType m_type;
		private Skill m_skill;
		private Character m_character;

		public FSMPrepareType type { get { return m_type; } }

		/// <summary>
		/// Casts the host to Character once and caches it; stays null if the host is not a
		/// Character.
		/// </summary>
		PelnoTra.Character character
		{
			get
			{
				if (m_character == null)
				{
					m_character = m_host as Character;
				}
				return m_character;
			}
		}
		public uint skillInstanceId
		{
			get
			{
				if (m_skill != null)
				{
					return m_skill.instId;
				}
				return 0;
			}
		}

		public SkillProtoClient skillProto
		{
			get
			{
				if (m_skill != null)
				{
					return m_skill.skillDef;
				}
				return null;
			}
		}

		/// <summary>
		/// 构造
		/// </summary>
		public Prepare()
			: base(EntityState.Prepare, EntityState.UseSkill)
		{
			m_type = FSMPrepareType.USESKILL;
		}

		protected override bool OnEnable()
		{
			uint skillId = 0;
			uint skillLv = 0;
			ulong targetCode = 0;
			uint groundPos = 0;
			List<ulong> targetCodes = new List<ulong>();
			Character targetChar = null;
			if (this.m_host == null || this.m_host.transform == null || this.m_host.scene == null)
			{
				return false;
			}
			if (m_cmd != null)
			{
				using (var _dataReader = m_cmd.CreateReader())
				{
					if (_dataReader != null)
					{
						// Command layout: skill id, level, ground position, target count, then
						// that many ulong entity codes; the first code names the main target.
						skillId= _dataReader.Read<uint>();
						skillLv = _dataReader.Read<uint>();
						groundPos = _dataReader.Read<uint>();
						int targetNum = _dataReader.Read<int>();
						for (int i = 0; i < targetNum; ++i)
						{
							targetCode = _dataReader.Read<ulong>();
							targetCodes.Add(targetCode);
						}
						if(targetCodes.Count > 0)
						{
							targetChar = this.m_host.scene.FindEntity(targetCodes[0]) as Character;
						}
					}
					else
					{
						return false;
					}
				}
			}
			if (this.m_host.IsLocal())
			{
				// A local host drops the command's targets and uses the targets chosen on its
				// blackboard instead, while skill id and level still come from the command.
				targetCodes.Clear();
				PlayerController localController = character.actionCmdController as PlayerController;
				if (localController != null)
				{
					targetChar = localController.blackboard.skillMainlyTarget;
					List<Character> pTargetChars = localController.blackboard.skillTargets;
					for (int i = 0; i < pTargetChars.Count; ++i)
					{
						targetCodes.Add(pTargetChars[i].code);
					}
				}
				else
				{
					Pet remotePlayerPet = m_host as Pet;
					if (remotePlayerPet != null)
					{
						targetChar = remotePlayerPet.blackboard.skillMainlyTarget;
						List<Character> pTargetChars = remotePlayerPet.blackboard.skillTargets;
						for (int i = 0; i < pTargetChars.Count; ++i)
						{
							targetCodes.Add(pTargetChars[i].code);
						}
					}
				}

				
			}
			if (targetChar != null && targetChar.position2d != m_host.position2d)
			{
				
				this.m_host.SetDirection2d(targetChar.position2d - m_host.position2d, false, false);
			}
			m_skill = SkillFactory.Create(skillId, skillLv);
			if (m_skill != null)
			{
				// A zero result from EnCache means the cache refused the skill, so it is dropped
				// and the transition finishes below.
				if (character.skillCache.EnCache(m_skill, targetCodes, groundPos) != 0)
				{
					m_skill.BindObject(this.character, targetChar, true);
					m_skill.OnCreate();
					m_skill.SendRequest();
				}
				else
				{
					m_skill = null;
				}
			}
			if (m_skill == null)
			{
				FinishTransition();
				return false;
			}	
			return true;	
		}

		protected override void OnDisable()
		{
			if (m_skill != null)
			{
				m_skill = null;
			}
		}

		protected override float GetTransitionTime()
		{
			// A spell never times out here (float.MaxValue), so leaving it depends on
			// CheckTransImp; a non-spell skill gets zero.
			if (m_skill.IsSpell())
			{
				return float.MaxValue;
			}
			else
			{
				return 0;
			}
		}

		protected override uint CheckTransImp(float dt)
		{
			uint retVal = (uint)EntityState._Begin;
			if (m_skill == null || !m_skill.linkToAction)
			{
				return retVal;
			}
			if (m_skill.IsSpell() == false)
			{
				retVal = (uint)EntityState.UseSkill;
			}
			else if (m_skill.currState == null || m_skill.IsSpellState())
			{
				retVal = (uint)EntityState.Spell;
			}
			else
			{
				retVal = (uint)EntityState.UseSkill;
			}
			// Clearing m_cmd hands the command to the UseSkill state along with the skill, so this
			// state no longer holds it.
			if (retVal == (uint)EntityState.UseSkill)
			{
				SKillCmdData data = new SKillCmdData();
				data.m_skill = m_skill;
				data.m_cmd = m_cmd;
				m_cmd = null;
				GetParent().SetUserData(data);
			}
			return retVal;
		}

		protected override bool OnInit(object param)
		{
			return base.OnInit(param);
		}

		protected override void OnDestroy()
		{
			m_skill = null;
		}
	}
}
