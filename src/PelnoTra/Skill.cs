using System;
using System.Collections.Generic;
using UnityEngine;
using UniScene;
using Network;
using Network.Messages;

namespace PelnoTra
{
    /// <summary>
    /// One use of a skill by a character: the skill's definition (skillDef), its user and
    /// target, and its phases (statesList: SkillState) played in order by Tick. The instance id
    /// (instId, the serial) ties the server's results (GS2U_AttackResultEx, kept in the owner's
    /// SkillCache) to the instance.
    /// </summary>
    public class Skill
    {
        /// <summary>The targets the server reported for the skill, and the ground point.</summary>
        public class TargetResult
        {
            public List<ulong> _targetCodeList = new List<ulong>();
            public Vector3 pos;
        }

        static uint s_nextInstId = 1;

        readonly SkillProtoClient m_def;
        readonly List<SkillState> m_states = new List<SkillState>();
        readonly List<Func<bool>> m_actions = new List<Func<bool>>();
        int m_currIndex = -1;
        bool m_markToDelete;
        bool m_created;

        public uint skillId;
        public uint instId;
        public int level;
        public Character owner;
        public Character target;
        public TargetResult targetResult = new TargetResult();
        public List<uint> m_vfxIds = new List<uint>();
        public int hitCount;
        public bool linkToAction;
        public bool m_isSkillUseSucc = true;
        /// <summary>Set once the skill hit its target (buffs timed on the hit show at once).</summary>
        public bool isAlreadyOnHit;
        /// <summary>Where a moving skill (sprint) takes the user, when it does.</summary>
        public Vector2? m_toPosition;

        public Skill(SkillProtoClient def, uint serial)
        {
            m_def = def;
            skillId = def != null ? (uint)def.m_baseData.SkillID : 0;
            instId = serial != 0 ? serial : s_nextInstId++;
        }

        public SkillProtoClient skillDef { get { return m_def; } }
        public List<SkillState> statesList { get { return m_states; } }
        public SkillState currState { get { return (m_currIndex >= 0 && m_currIndex < m_states.Count) ? m_states[m_currIndex] : null; } }
        public SkillState prevState { get { return GetPrevState(currState); } }
        public bool isDeleted { get { return m_markToDelete; } }

        public SkillState GetPrevState(SkillState state)
        {
            int i = m_states.IndexOf(state);
            return i > 0 ? m_states[i - 1] : null;
        }

        public void AddState(SkillState state)
        {
            if (state != null)
                m_states.Add(state);
        }

        /// <summary>A skill with a cast (spell) phase first is a spell.</summary>
        public bool IsSpell()
        {
            return m_states.Count > 0 && m_states[0] is Spell;
        }

        public bool IsSpellState()
        {
            return currState is Spell;
        }

        /// <summary>Sets who uses the skill on whom; `link` ties the skill to the user's action state.</summary>
        public void BindObject(Character user, Character target, bool link)
        {
            owner = user;
            this.target = target;
            if (target != null && !targetResult._targetCodeList.Contains(target.code))
                targetResult._targetCodeList.Add(target.code);
            linkToAction = link;
        }

        /// <summary>Prepares the phases; the first starts on the next Tick.</summary>
        public void OnCreate()
        {
            m_created = true;
            m_currIndex = -1;
            for (int i = 0; i < m_states.Count; ++i)
                m_states[i].Initial();
        }

        /// <summary>
        /// Starts the skill for the local user. The protocol the client defines has no skill-use
        /// request, so the skill plays locally and waits for the server's results
        /// (GS2U_UseSkillToObject / attack results) to show hits.
        /// </summary>
        public void SendRequest()
        {
            if (owner == null || !owner.IsLocal())
                return;
            m_isSkillUseSucc = true;
            linkToAction = true;
        }

        /// <summary>The second request of a spell, sent when the cast ends.</summary>
        public void SendSkillSecond()
        {
            SendRequest();
        }

        /// <summary>Plays the phases; returns false once every phase has finished.</summary>
        public bool Tick(float dt)
        {
            for (int i = 0; i < m_actions.Count; )
            {
                if (m_actions[i]())
                    m_actions.RemoveAt(i);
                else
                    ++i;
            }
            if (!m_created || m_markToDelete)
                return false;
            SkillState cur = currState;
            if (cur == null || cur.IsFinish())
            {
                if (cur != null)
                    cur.OnDisable();
                ++m_currIndex;
                cur = currState;
                if (cur == null)
                    return false;
                cur.OnEnable();
                cur.OnBegin();
            }
            cur.OnTick(dt);
            return true;
        }

        /// <summary>Runs `action` at each Tick until it returns true (done).</summary>
        public void QueueAction(Func<bool> action)
        {
            if (action != null)
                m_actions.Add(action);
        }

        public void MarkToDelete()
        {
            m_markToDelete = true;
        }

        public void ResetCurrFsmPeriod(float period)
        {
            SkillState cur = currState;
            if (cur != null)
                cur.runtime = Math.Max(0f, cur.runtime - (period - cur.period));
        }

        public void ResetCurrFsmTime()
        {
            SkillState cur = currState;
            if (cur != null)
                cur.runtime = 0f;
        }

        /// <summary>The result of hit `index` from the owner's cache, or null.</summary>
        public GS2U_AttackResultEx GetNResult(int index)
        {
            if (owner == null || owner.skillCache == null) return null;
            List<GS2U_AttackResultEx> list = owner.skillCache.GetAttackResultExCache(instId);
            return (list != null && index >= 0 && index < list.Count) ? list[index] : null;
        }

        /// <summary>The buffs the skill gives are shown when it hits.</summary>
        public void OnTriggerBuffEffect()
        {
            isAlreadyOnHit = true;
            if (owner != null && owner.buffCache != null)
                owner.buffCache.TriggerBuff(BuffShowTime.OnSkillHit, skillId);
            if (target != null && target.buffCache != null)
                target.buffCache.TriggerBuff(BuffShowTime.OnSkillHit, skillId);
        }

        // ------------------------------------------------------------------ animation and effects

        public float GetAnimationTime(SkillState state)
        {
            if (owner == null || owner.skin == null || m_def == null || m_def.m_baseData == null) return 0f;
            return owner.skin.GetClipLength(m_def.m_baseData.SkillAction);
        }

        /// <summary>Playback speed that fits `action` into the phase's period (1 without a clip).</summary>
        public float GetAnimationSpeed(string action, SkillState state)
        {
            if (owner == null || owner.skin == null || state == null || state.period <= 0) return 1f;
            float len = owner.skin.GetClipLength(action);
            return len > 0 ? len / state.period : 1f;
        }

        /// <summary>Plays `action` at the speed that fits the phase; returns that speed.</summary>
        public float PlayAnimation(SkillState state, string action, WrapMode mode)
        {
            float speed = GetAnimationSpeed(action, state);
            if (owner != null && !string.IsNullOrEmpty(action))
                owner.Play(action, mode, true, 0.1f, speed);
            return speed;
        }

        /// <summary>Plays `action` stretched to last `length` seconds; returns the speed used.</summary>
        public float PlayAnimationWithCustomSpeedScale(SkillState state, string action, WrapMode mode, float length)
        {
            float speed = 1f;
            if (owner != null && owner.skin != null && length > 0)
            {
                float clip = owner.skin.GetClipLength(action);
                if (clip > 0) speed = clip / length;
            }
            if (owner != null && !string.IsNullOrEmpty(action))
                owner.Play(action, mode, true, 0.1f, speed);
            return speed;
        }

        public void ResetAnimationLength(SkillState state, float length)
        {
            if (owner != null && owner.animation != null && length > 0 && m_def != null && m_def.m_baseData != null)
            {
                float clip = owner.skin.GetClipLength(m_def.m_baseData.SkillAction);
                if (clip > 0)
                    owner.animation.SetCurrentSpeed(clip / length);
            }
        }

        /// <summary>Hit effect of hit `index` on `target`.</summary>
        public void PlayHitVFX(Character hitTarget, int index)
        {
            if (hitTarget == null || m_def == null || m_def.m_baseData == null) return;
            if (string.IsNullOrEmpty(m_def.m_baseData.SkillBeAtkSfx)) return;
            uint id;
            if (UniScene.VFX.VFXHelper.PlayEntitySlotVFX(hitTarget, m_def.m_baseData.SkillBeAtkSfx, m_def.m_baseData.SkillBeAtkSlots, out id, false, null, 1f, m_def.m_baseData.BeAtkSfxScal))
                m_vfxIds.Add(id);
        }

        void PlaySound(string sound, float speed = 1f)
        {
            if (!string.IsNullOrEmpty(sound) && owner != null && owner.transform != null)
                SoundSystem.Instance.Play(sound);
        }

        public void PlayActionSound(float speed = 1f) { if (m_def != null) PlaySound(m_def.m_baseData.ActionSound, speed); }
        public void PlayerAttackSound() { if (m_def != null) PlaySound(m_def.m_baseData.AttackSound); }
        public void PlayChargeSound(float speed = 1f) { if (m_def != null) PlaySound(m_def.m_baseData.ChargeSound, speed); }
        public void PlayMissileSound(float speed = 1f) { if (m_def != null) PlaySound(m_def.m_baseData.MissileSound, speed); }
        public void PlayAbsorbSound(float speed = 1f) { if (m_def != null) PlaySound(m_def.m_baseData.AbsorbSound, speed); }
        public void PlayBeAtkSound(float speed = 1f) { if (m_def != null) PlaySound(m_def.m_baseData.BeAtkSound, speed); }

        /// <summary>Ends the skill: every phase is released and its effects unloaded.</summary>
        public void Uninitialize()
        {
            SkillState cur = currState;
            if (cur != null)
                cur.OnDisable();
            for (int i = 0; i < m_states.Count; ++i)
                m_states[i].Uninitialize();
            for (int i = 0; i < m_vfxIds.Count; ++i)
                VFXManager.Instance.Unload(m_vfxIds[i]);
            m_vfxIds.Clear();
            m_currIndex = m_states.Count;
            m_markToDelete = true;
        }
    }
}
