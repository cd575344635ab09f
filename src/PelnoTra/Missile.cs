/*
 * Runs the single-missile phase of a skill. Initial sizes the phase from the base duration, and
 * OnEnable plays the skill action so it ends just before that time. OnBegin plays the owner's
 * attack effect. OnMissile counts a hit and launches a missile at skill.target; the missile's
 * finish callback applies hit effects, buff triggers and cached attack results, then finishes the
 * state. m_isSpell, set when the previous state is a Spell, moves the target hit effect from
 * missile arrival to the moment a matching attack result is handled. Results that arrive later are
 * applied by OnNumericalResultRecv when the skill is not linked to action.
 */
using System;
using System.Collections.Generic;
using Database;
using UnityEngine;
using UniScene;
using UniScene.VFX;

namespace PelnoTra
{
	public class Missile : MissleState
	{
		float m_duration;

		/// <summary>
		/// True when the skill's state before this one is a Spell. It decides whether hit effects
		/// play on missile arrival or per matching attack result.
		/// </summary>
		bool m_isSpell;

		bool m_finishState;

		public Missile(Skill si)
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
			// GetDurationTime also sets m_isSpell as a side effect, so Initial has to run before
			// OnEnable or OnMissile read that flag.
			m_duration = GetDurationTime(this);
			SetPeriod(m_duration);
		}

		public override float GetDurationTime(SkillState skillstate)
		{
			float ret = base.GetDurationTime(skillstate);
			SkillState prevstate = skill.GetPrevState(skillstate);

			if (prevstate is Spell)
			{
				m_isSpell = true;
			}

			return ret;
		}

		public override void OnEnable()
		{
			m_finishState = false;
			base.OnEnable();
			// The action is scaled to end 0.1 s before the period; a 1.0 s duration plays it over
			// 0.9 s. The returned speed scale also paces the action sound.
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
			bool ret = base.IsFinish();
			if (!m_finishState)
				return ret;
			return true;
		}

		public override void OnBegin()
		{
			if (skill == null || skillDef == null || owner == null)
				return;

			if (string.IsNullOrEmpty(skillDef.m_baseData.SkillAttackSfx))
				return;

			if (!owner.IsLocalPlayer())
			{
				// Effects of non-local owners share a throttle counter: each play raises it by the
				// delta, and nothing plays once it is above the max.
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

		public override void OnMissile(int index)
		{
			skill.hitCount++;
			VFXMissile missile = PlayMissile(skillDef, owner, skill.target);
			skill.PlayMissileSound();
			if (missile != null)
			{
				missile.onFinish = (VFXBase sfx) =>
				{
					// Keeps the callback from applying a hit after the state has already finished.
					if (missleFinished)
						return;

					base.OnHit(index);

					if (!m_isSpell)
					{
						PlayOnHitEffect(skill.target);
					}
					skill.PlayHitVFX(skill.target, index);
					skill.OnTriggerBuffEffect();
					OnHitDamage();

					OnFinish();
					if (markUninitialize)
					{
						Uninitialize();
					}
				};
			}

			// In single-target skills a missing or dead target ends the skill at launch: the state
			// disables itself, the current UseSkill finishes its transition, and the first
			// recorded effect is unloaded.
			if (skill.skillDef.m_isAoe == AOEType.Single)
			{
				if (skill.target == null || (skill.target != null && skill.target.IsDead()))
				{
					if (owner.fsm.GetCurrentState() is UseSkill)
					{
						UseSkill useSkill = owner.fsm.GetCurrentState() as UseSkill;
						OnDisable();
						useSkill.FinishTransition();
						if (skill.m_vfxIds.Count > 0)
						{
							VFXManager.Instance.Unload(skill.m_vfxIds[0]);
						}
					}
				}
			}
		}

		void PlayOnHitEffect(Character target)
		{		
			OnHitEffect();
			PlayDyingEffect(target);
			DisplayOffsetEffect();
		}

		void OnHitEffect()
		{
			if (skill.target != null)
			{
				if (owner != null && !owner.IsLocalPlayer() && !skill.target.IsLocalPlayer())
					return;
				
				uint id = 0;
				VFXHelper.PlayEntitySlotVFX(skill.target, skillDef.m_baseData.SkillBeAtkSfx, skillDef.m_baseData.SkillBeAtkSlots, out id, true, null, 1.0f, skillDef.m_baseData.BeAtkSfxScal);
				skill.m_vfxIds.Add(id);
				skill.PlayBeAtkSound();
			}
		}

		void OnHitDamage()
		{
			if (owner == null || owner.skillCache == null || skill == null)
				return;

			// Each cached result counts its applied hits in excuted. Without link to action, all
			// damage is applied at once as the last index: with 3 damage entries, excuted is set
			// to 2, handled, then becomes 3, so the result is skipped afterwards. When linked to
			// action, one hit is applied per call while excuted is below hitCount.
			List<GS2U_AttackResultEx> list = owner.skillCache.GetAttackResultExCache(skill.instId);
			for (int i = 0; list != null && i < list.Count; i++)
			{
				GS2U_AttackResultEx ret = list[i];
				if (ret == null ||owner == null || ret.result == null)
					continue;
				var result = ret.result;

				if(!skill.linkToAction && result.m_damageHp != null)
				{	
					if (ret.excuted > (result.m_damageHp.Count > 1 ? (result.m_damageHp.Count - 1) : 0))
						continue;
					ret.excuted = result.m_damageHp.Count > 1 ? (result.m_damageHp.Count - 1) : 0;
					PlayOnHitWithResult(result);
					owner.OnHandleAttackResult(ret, ret.excuted);
					ret.excuted++;
				}else if (ret.excuted < skill.hitCount)
				{
					PlayOnHitWithResult(result);
					owner.OnHandleAttackResult(ret, ret.excuted);
					ret.excuted++;
				}
			}
		}

		void PlayOnHitWithResult(GS2U_AttackResultHandled ar)
		{
			// With a spell lead-in, the hit effect plays only for the result whose target code
			// matches skill.target.
			if (ar != null && m_isSpell && skill.target != null && skill.target.code == ar.m_targetCode)
			{
				PlayOnHitEffect(skill.target);
			}
		}

		public override void OnNumericalResultRecv(int index)
		{
			if(!skill.linkToAction)
				OnHitDamage();
		}
	}
}
