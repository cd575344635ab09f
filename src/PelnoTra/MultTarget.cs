/*
 * Fires one missile per target code in the skill's target result. Each code is resolved to a
 * Character in the owner's scene, and each launch counts a hit. When a missile finishes, its
 * target gets the hit, the buff trigger, the hit effects and its own cached attack results, and
 * the state is finished. Damage is applied through a lambda queued on the skill that scans the
 * cached results, filtered to one target or taken for all. m_isSpell, set when the previous state
 * is a Spell, moves each target's hit effect to the point where that target's result is handled.
 */
using System.Collections.Generic;
using Database;
using UnityEngine;
using UniScene;
using UniScene.VFX;

namespace PelnoTra
{
	public class MultTarget : MissleState
	{
		float m_duration;

		/// <summary>
		/// Set in GetDurationTime when the previous state is a Spell. Reset in UninitializeReal.
		/// </summary>
		bool m_isSpell;

		public MultTarget(Skill si)
			: base(si)
		{
		}

		public override void Initialize(Skill si)
		{
			base.Initialize(si);
		}

		public override bool Uninitialize()
		{
			return base.Uninitialize();
		}
		protected override bool UninitializeReal()
		{
			bool ret = base.UninitializeReal();
			m_duration = 0.0f;
			m_isSpell = false;
			return ret;
		}

		public override void Initial()
		{
			m_duration = GetDurationTime(this);
			SetPeriod(m_duration);
		}

		public override float GetDurationTime(SkillState skillState)
		{
			float ret = base.GetDurationTime(skillState);
			var statesList = skill.statesList;
			SkillState prevstate = skill.GetPrevState(this);
			if (prevstate is Spell)
			{
				m_isSpell = true;
			}
			return ret;
		}

		public override void OnEnable()
		{
			base.OnEnable();
			float zoomSpeed = skill.PlayAnimationWithCustomSpeedScale(this, skillDef.m_baseData.SkillAction, WrapMode.ClampForever, m_duration - 0.1f);
			skill.ResetAnimationLength(this, m_duration - 0.1f);
			skill.PlayActionSound(zoomSpeed);
			if (skill.prevState is Spell)
			{
				skill.ResetCurrFsmPeriod(period);
				skill.ResetCurrFsmTime();
				skill.SendSkillSecond();
			}
		}

		public override void OnTick(float dt)
		{
			base.OnTick(dt);
		}

		public override void OnDisable()
		{
			skill.MarkToDelete();
			base.OnDisable();
		}

		public override bool IsFinish()
		{
			return base.IsFinish();
		}

		public override void OnBegin()
		{
			if (string.IsNullOrEmpty(skillDef.m_baseData.SkillAttackSfx))
				return;

			if (owner != null)
			{
				if (!owner.IsLocalPlayer())
				{
					if (SkillManager.skillVfxTemperature > SkillManager.skillVfxTemperatureMax)
						return;

					SkillManager.skillVfxTemperature += SkillManager.skillVfxTemperatureDelta;
				}

				Vector3 rotate = owner.GetCurSelectedTargetDirectionXOZ(UniScene.SlotTool.Slot.FRONT);
				VFXHelper.PlayEntitySlotsVFX(owner, skillDef.m_baseData.SkillAttackSfx, 
					skillDef.m_baseData.m_attackSfxSlots, ref skill.m_vfxIds,
					skillDef.m_baseData.AttackSfxBind == SFXBindType.CHAR_BODY,
					rotate, skill.GetAnimationSpeed(skillDef.m_baseData.SkillAction, this), skillDef.m_baseData.AttackSfxScal);
			}
		}

		public override void OnMissile(int index)
		{
			if (skill != null && skill.targetResult != null)
			{
				var targetResult1 = skill.targetResult;
				if(targetResult1 != null && targetResult1._targetCodeList != null && targetResult1._targetCodeList.Count > 0)
				{
					List<ulong> tList = targetResult1._targetCodeList;
					if(tList != null)
					{
						// The list position j becomes the hit index passed to OnHit and
						// PlayHitVFX, so targets are numbered in list order.
						for(int j = 0; j < tList.Count; j++)
						{
							ulong tg = tList[j];
							MissileTarget(j, tg);
						}
					}
				}
			}
		}

		public void MissileTarget(int index, ulong tagertCode)
		{	
			if (owner == null || owner.scene == null)
			{
				return;
			}
			// Codes that no longer resolve to a character are skipped without counting a hit or
			// launching a missile.
			Character tagert = owner.scene.Find<Character>(tagertCode);
			if (tagert == null)
				return;

			// hitCount rises once per launched missile. With three resolved targets it reaches 3,
			// which caps how many hits the linked-to-action path in OnHitDamage applies per
			// result.
			skill.hitCount++;
			VFXMissile missile = PlayMissile(this.skillDef, owner, tagert);
			
			if (missile != null)
			{
				missile.onFinish = (VFXBase sfx) =>
				{
					base.OnHit(index);
					if (!m_isSpell)
					{
						PlayOnHitEffect(tagert);
					}
					
					skill.OnTriggerBuffEffect();
					skill.PlayHitVFX(tagert, index);
					OnHitDamage(tagert);

					OnFinish();
					if (markUninitialize)
					{
						Uninitialize();
					}
				};
			}
		}

		void PlayOnHitEffect(Character target)
		{
			OnHitEffect(target);
			PlayDyingEffect(target);
			DisplayOffsetEffect();
		}

		void OnHitEffect(Character target)
		{
			if (target != null)
			{
				if (owner != null && !owner.IsLocalPlayer() && !target.IsLocalPlayer())
					return;

				uint id = 0;
				VFXHelper.PlayEntitySlotVFX(target, skillDef.m_baseData.SkillBeAtkSfx, skillDef.m_baseData.SkillBeAtkSlots, out id, true, null, 1.0f, skillDef.m_baseData.BeAtkSfxScal);
				skill.m_vfxIds.Add(id);
				skill.PlayBeAtkSound();
			}
		}

		void OnHitDamage(Character target, bool isAll = false)
		{		
			// A null target is accepted only with isAll, which means the results of every target
			// are applied.
			if (target == null && !isAll)
				return;

			// The scan runs as an action queued on the skill, not immediately. The lambda returns
			// true on every path.
			skill.QueueAction(() =>
			{
				if (owner == null || owner.skillCache == null)
					return true;

				List<GS2U_AttackResultEx> list = owner.skillCache.GetAttackResultExCache(skill.instId);
				if (list != null)
				{
					for (int i = 0; i < list.Count; i++)
					{
						GS2U_AttackResultEx ret = list[i];
						if (ret == null || ret.result == null || owner == null || owner.scene == null)
							continue;

						// A null target matches every result; otherwise only the result whose
						// target code equals the given character's code is applied.
						if (target == null || target.code == ret.result.m_targetCode)
						{
							// Without link to action, a result's whole damage is applied at once
							// as its last index. For 4 damage entries, excuted becomes 3, is
							// handled, then 4, which makes the first check skip it on later
							// passes.
							if(!skill.linkToAction && ret.result.m_damageHp != null)
							{
								if (ret.excuted > (ret.result.m_damageHp.Count > 1 ? (ret.result.m_damageHp.Count - 1) : 0))
									continue;
								ret.excuted = ret.result.m_damageHp.Count > 1 ? (ret.result.m_damageHp.Count - 1) : 0;
								PlayOnHitWithResult(ret.result);
								owner.OnHandleAttackResult(ret, ret.excuted);
								ret.excuted++;
							}
							else if (ret.excuted < skill.hitCount)
							{
								PlayOnHitWithResult(ret.result);
								owner.OnHandleAttackResult(ret, ret.excuted);
								ret.excuted++;
							}
						}
					}
				}
				return true;
			});
		}

		void PlayOnHitWithResult(GS2U_AttackResultHandled ar)
		{
			// The target is looked up from the result's own code, so each target gets its hit
			// effect as its result is handled. OnHitEffect does nothing for a code that no longer
			// resolves.
			if (ar != null && m_isSpell && owner != null && owner.scene != null)
			{
				Character target = owner.scene.Find<Character>(ar.m_targetCode);			
				PlayOnHitEffect(target);
			}
		}

		public override void OnNumericalResultRecv(int index)
		{
			if (!skill.linkToAction)
				OnHitDamage(null, true);
		}
	}
}
