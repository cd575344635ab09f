/*
 * A missile skill state fires one projectile at the skill's main target. When it lands, that
 * callback applies hit effects, buffs and damage, then sends a splash projectile from the main
 * target to every other code in the server's target list. Each splash projectile runs a similar
 * landing callback of its own. Initial must run before OnEnable, because it sets m_duration, which
 * OnEnable uses to fit the animation, and it sets m_isSpell as a side effect. Damage is applied
 * through queued actions that walk the cached attack results for this skill instance and advance
 * each message's excuted counter.
 */
using System.Collections.Generic;
using UniScene;
using UniScene.VFX;
using UnityEngine;

namespace PelnoTra
{
    public class SputterMissile : MissleState
    {
        /// <summary>
        /// Length of this state in seconds, taken from GetDurationTime in Initial; OnEnable fits
        /// the animation to it.
        /// </summary>
        private float m_duration;
        /// <summary>
        /// True when the state before this one is a Spell. Hit effects then come per attack result
        /// through PlayOnHitWithResult instead of directly on projectile landing.
        /// </summary>
        private bool m_isSpell = false;//点燃状态

        public SputterMissile(Skill si)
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
            var result = base.UninitializeReal();

            // Both fields are cleared so the next Initial starts from defaults rather than from
            // the previous run's values.
            m_duration = 0f;
            m_isSpell = false;

            return result;
        }

        public override void Initial()
        {
            // Besides returning the base duration, GetDurationTime also sets m_isSpell, so this
            // call must come before any projectile lands.
            m_duration = GetDurationTime(this);
            this.SetPeriod(m_duration);
        }

        public override float GetDurationTime(SkillState skillState)
        {
            var duration = base.GetDurationTime(skillState);

            List<SkillState> statesList = skill.statesList;
            SkillState prevState = skill.GetPrevState(this);
            // m_isSpell is only ever set to true here; UninitializeReal is what clears it.
            if (prevState is Spell) m_isSpell = true;

            return duration;
        }

        public override void OnEnable()
        {
            base.OnEnable();
            // The clip is stretched to end 0.1 s before the period, for example a 1.0 s state gets
            // a 0.9 s clip. ClampForever then holds the last frame for the remainder, and the
            // returned speed scale sets the action sound's speed.
            float animationSpeedScale = skill.PlayAnimationWithCustomSpeedScale(this,
                skillDef.m_baseData.SkillAction, WrapMode.ClampForever, m_duration - 0.1f);

            skill.ResetAnimationLength(this, m_duration - 0.1f);
            skill.PlayActionSound(animationSpeedScale);

            // After a Spell, the skill's FSM period and time are reset to this state's period
            // before SendSkillSecond is called.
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
            // Leaving this state flags the whole skill for deletion.
            skill.MarkToDelete();
            base.OnDisable();
        }

        //子状态自带的IsFinish
        public override bool IsFinish()
        {
            return base.IsFinish();
        }

        public override void OnBegin()
        {
            // Without an attack effect name there is nothing to play, so the throttle below is not
            // charged either.
            if (string.IsNullOrEmpty(skillDef.m_baseData.SkillAttackSfx)) return;

            if (owner != null)
            {
                if (!owner.IsLocalPlayer())
                {
                    // Effects cast by other players are throttled through a shared temperature:
                    // each one played adds the delta, and once the temperature exceeds the maximum
                    // they are skipped. The local player's effects skip this check.
                    if (SkillManager.skillVfxTemperature > SkillManager.skillVfxTemperatureMax) return;
                    SkillManager.skillVfxTemperature += SkillManager.skillVfxTemperatureDelta;
                }

                Vector3 direction = owner.GetCurSelectedTargetDirectionXOZ();

                // The effect faces the current selected target's direction in the XOZ plane, plays
                // at the action animation's speed, and its ids are appended to skill.m_vfxIds.
                VFXHelper.PlayEntitySlotsVFX(owner, skillDef.m_baseData.SkillAttackSfx, skillDef.m_baseData.m_attackSfxSlots, ref skill.m_vfxIds,
                    skillDef.m_baseData.AttackSfxBind == 0, direction, skill.GetAnimationSpeed(skillDef.m_baseData.SkillAction, this), skillDef.m_baseData.AttackSfxScal);
            }
        }

        public override void OnMissile(int index)
        {
            // Counted on every call, even when no projectile is fired. OnHitDamage's linked-action
            // branch lets one more result step through per increment.
            skill.hitCount += 1;

            Skill.TargetResult targetResult = skill.targetResult;
            // A projectile is launched only after the server's target list has at least one code.
            if (targetResult != null && targetResult._targetCodeList != null && targetResult._targetCodeList.Count > 0)
            {
                var missile = PlayMissile(skillDef, this.owner, this.skill.target);
                if (missile != null)
                {
                    // All hit handling waits for the projectile to finish. The order is the base
                    // hit, local effects, the buff trigger, hit VFX, damage, then splash, and
                    // finally OnFinish.
                    missile.onFinish = (VFXBase sfx) =>
                    {
                        base.OnHit(index);
                        if (!m_isSpell) PlayOnHitEffect(skill.target);
                        skill.OnTriggerBuffEffect();
                        skill.PlayHitVFX(skill.target, index);
                        this.OnHitDamage(skill.target);

                        //溅射效果
                        this.OnSuptterMissile();

                        this.OnFinish();

                        // If markUninitialize was set by the time the projectile lands, the state
                        // is uninitialized here, after its last callback work.
                        if (markUninitialize)
                        {
                            Uninitialize();
                        }
                    };
                }
            }
        }

        //击中特效，根据技能定义中的受击特效播放
        private void OnHitEffect(Character target)
        {
            // Effects are skipped when a known caster and the target are both remote; with a null
            // owner they still play.
            if (target != null)
            {
                if (owner != null && !owner.IsLocalPlayer() && !target.IsLocalPlayer())
                    return;

                uint vfxId = 0;
                //根据受击特效播放
                VFXHelper.PlayEntitySlotVFX(target, skillDef.m_baseData.SkillBeAtkSfx, skillDef.m_baseData.SkillBeAtkSlots, out vfxId, true, null, 1f, skillDef.m_baseData.BeAtkSfxScal);
                // The id joins skill.m_vfxIds along with the other effects of this skill.
                skill.m_vfxIds.Add(vfxId);
                skill.PlayBeAtkSound(1f);
            }
        }

        //溅射效果
        private void OnSuptterMissile()
        {
            Skill.TargetResult targetResult = skill.targetResult;
            if (targetResult != null && targetResult._targetCodeList != null && targetResult._targetCodeList.Count > 0)
            {
                // For list [A, B, C] with main target A, projectiles fly A→B and A→C. A code that
                // appears twice gets two projectiles, and codes equal to the main target are
                // skipped.
                List<ulong> targetCodeList = targetResult._targetCodeList;
                ulong mainTargetCode = targetCodeList[0];

                // Splash needs the main target as the starting point, so nothing is sent without
                // it.
                if (skill.target != null)
                {
                    for (int i = 0; i < targetCodeList.Count; i++)
                    {
                        if (targetCodeList[i] != skill.target.code)
                        {
                            OnSuptterEffect(skill.target.code, targetCodeList[i]);
                        }
                    }
                }
            }
        }


        //溅射塔冲击效果
        private void OnSuptterEffect(ulong fromTargetCode, ulong toTargetCode)
        {
            if (owner != null && owner.scene != null)
            {
                // Either lookup may return null; both values are passed to PlayMissile as they
                // are, and toTarget is null-checked only before the buff trigger.
                Character fromTarget = owner.scene.Find<Character>(fromTargetCode);
                Character toTarget = owner.scene.Find<Character>(toTargetCode);

                var missileSptterShock =
                    PlayMissile(skillDef, fromTarget, toTarget);

                if (missileSptterShock != null)
                {
                    missileSptterShock.onFinish = (VFXBase sfx) =>
                    {
                        base.OnHit();

                        // As with the main hit, direct effects play only outside the Spell case.
                        if (!m_isSpell) PlayOnHitEffect(toTarget);

                        this.OnHitDamage(toTarget);
                        skill.PlayHitVFX(toTarget, 0);

                        if (toTarget != null)
                        {
                            if (toTarget.buffCache != null)
                            {
                                // Buffs that show on skill hit are triggered on the splash target
                                // for this skill id.
                                toTarget.buffCache.TriggerBuff(BuffShowTime.OnSkillHit, skill.skillId);
                            }
                        }

                        // Each splash landing also calls OnFinish and checks markUninitialize, so
                        // with several splash targets these run once per arrival.
                        this.OnFinish();
                        if (markUninitialize)
                        {
                            Uninitialize();
                        }
                    };
                }
            }
        }

        /// <summary>
        /// Plays the hit effect, the dying effect and the offset effect together for one target.
        /// </summary>
        private void PlayOnHitEffect(Character target)
        {
            OnHitEffect(target);
            PlayDyingEffect(target);
            DisplayOffsetEffect();
        }

        /// <summary>
        /// A null target handles results for all targets; otherwise only results whose target code
        /// matches are handled.
        /// </summary>
        private void OnHitDamage(Character target = null)
        {
            skill.QueueAction(delegate
            {
                // With no owner or skill cache, the action still returns true without doing
                // anything.
                if (owner == null || owner.skillCache == null) return true;

                var results = owner.skillCache.GetAttackResultExCache(skill.instId);
                if (results != null)
                    for (int i = 0; i < results.Count; i++)
                    {
                        GS2U_AttackResultEx msg = results[i];
                        if (msg != null && msg.result != null && owner != null && owner.scene != null)
                        {
                            if (target == null || target.code == msg.result.m_targetCode)
                            {
                                // Without action linking, only the last damage entry is handled,
                                // once. For example, with 3 entries lastIndex is 2: excuted is set
                                // to 2, that step is handled, and excuted becomes 3, so later
                                // calls skip the result. With 0 or 1 entries lastIndex is 0.
                                if (!this.skill.linkToAction && msg.result.m_damageHp != null)
                                {
                                    int lastIndex = msg.result.m_damageHp.Count > 1 ? msg.result.m_damageHp.Count - 1 : 0;
                                    if (msg.excuted > lastIndex) continue;
                                    msg.excuted = lastIndex;
                                    PlayOnHitWithResult(msg.result);
                                    owner.OnHandleAttackResult(msg, msg.excuted);
                                    msg.excuted++;
                                }
                                else if (msg.excuted < skill.hitCount)
                                {
                                    PlayOnHitWithResult(msg.result);
                                    owner.OnHandleAttackResult(msg, msg.excuted);
                                    msg.excuted++;
                                }
                            }
                        }
                    }
                return true;
            });
        }

        private void PlayOnHitWithResult(GS2U_AttackResultHandled ar)
        {
            // This is the Spell-case counterpart of the !m_isSpell checks: effects follow each
            // handled result and are looked up by its target code.
            if (ar != null && this.m_isSpell && owner != null && owner.scene != null)
            {
                var target = owner.scene.Find<Character>(ar.m_targetCode);
                PlayOnHitEffect(target);
            }
        }

        public override void OnNumericalResultRecv(int index)
        {
            // When not linked to the action, damage for all targets is applied as soon as
            // numerical results arrive, without waiting for a projectile.
            if (!skill.linkToAction)
            {
                OnHitDamage();
            }
        }

    }
}
