using System;
using System.Collections.Generic;
using UnityEngine;
using Network.Messages;

namespace PelnoTra
{
    /// <summary>
    /// The local player's skills: which skills it has (by id, with level), the skill slots
    /// (active, passive, transform) and which are open, cooldowns (per skill and global),
    /// combos and the uses left of limited skills. Ticked by the local player.
    /// </summary>
    public class SkillComponent : MonoBehaviour
    {
        /// <summary>The skill ids in cooldown.</summary>
        public class SkillCDTable
        {
            readonly Dictionary<uint, float> m_left = new Dictionary<uint, float>();

            public bool Contains(uint id) { return m_left.ContainsKey(id); }
            public bool Contains(int id) { return id >= 0 && m_left.ContainsKey((uint)id); }
            public int Count { get { return m_left.Count; } }

            internal float Get(uint id) { float v; return m_left.TryGetValue(id, out v) ? v : 0f; }
            internal void Set(uint id, float ms) { if (ms > 0) m_left[id] = ms; else m_left.Remove(id); }
            internal void Clear() { m_left.Clear(); }

            internal void Tick(float dt)
            {
                if (m_left.Count == 0) return;
                List<uint> keys = new List<uint>(m_left.Keys);
                for (int i = 0; i < keys.Count; ++i)
                    Set(keys[i], m_left[keys[i]] - dt);
            }
        }

        /// <summary>The role whose default (auto) skills are set at creation or selection.</summary>
        public static ulong autoDefaultSkillRoleId;

        /// <summary>Seconds between two skills.</summary>
        public const float GlobalCD = 0.5f;

        Character m_owner;
        readonly Dictionary<uint, int> m_skills = new Dictionary<uint, int>();
        readonly Dictionary<uint, int> m_saveNumbers = new Dictionary<uint, int>();
        readonly List<byte> m_activeOpen = new List<byte>();
        readonly List<byte> m_passiveOpen = new List<byte>();
        readonly List<byte> m_transformOpen = new List<byte>();
        float m_globalCD;
        uint m_comboSkill;
        float m_comboTime;

        public SkillCDTable skillCD = new SkillCDTable();
        public DataTable initiative;
        public DataTable passive;
        public DataTable tranformSkill;
        public List<byte> hangUpSkillSlot = new List<byte>();
        /// <summary>The normal attack.</summary>
        public SkillInfo generalSkill = new SkillInfo();
        public bool getShowSkillIcon = true;

        public Character owner { get { return m_owner; } }

        public void SetOwner(Character owner)
        {
            m_owner = owner;
        }

        public void Initialize()
        {
            m_globalCD = 0f;
        }

        public void Uninitialize()
        {
            skillCD.Clear();
            m_owner = null;
        }

        public void Tick(float dt)
        {
            skillCD.Tick(dt * 1000f);
            if (m_globalCD > 0) m_globalCD -= dt;
            if (m_comboTime > 0)
            {
                m_comboTime -= dt;
                if (m_comboTime <= 0) m_comboSkill = 0;
            }
        }

        // ------------------------------------------------------------------ skills

        public bool Contains(uint skillId) { return m_skills.ContainsKey(skillId); }

        public int GetSkillLevel(uint skillId)
        {
            int lv;
            return m_skills.TryGetValue(skillId, out lv) ? lv : 0;
        }

        /// <summary>Learns or updates skill `skillId` at `level` (0 keeps the level it has, or 1).</summary>
        public void SetSkillInfo(uint skillId, bool isNew, int level)
        {
            int cur;
            if (level <= 0)
                level = m_skills.TryGetValue(skillId, out cur) ? cur : 1;
            m_skills[skillId] = level;
            Database.Cfgskill cfg = Database.Cfgskill.Get((int)skillId);
            if (cfg != null && cfg.SkillType == 1)
                generalSkill.m_id = skillId;
            SkillProtoClient proto = Singleton<SkillManager>.Instance.GetSkillProto(skillId);
            if (proto != null)
                proto.m_level = level;
        }

        public void SetSkillInfo(int skillId, bool isNew, int level) { SetSkillInfo((uint)skillId, isNew, level); }

        /// <summary>
        /// Uses skill `skillId` from a button (a learned skill or an event's temporary one): it becomes the
        /// blackboard's skill to use, aimed at the attack target or the selected one, else the nearest foe.
        /// </summary>
        public bool UseSkill(uint skillId)
        {
            if (IsSkillInCD((int)skillId) || !IsNotInGlobalCD())
                return false;
            PlayerController ctr = m_owner != null ? m_owner.actionCmdController as PlayerController : null;
            if (ctr == null)
                return false;
            ctr.blackboard.Write_UseSkillProto(Singleton<SkillManager>.Instance.GetSkillProto(skillId));
            ctr.blackboard.Erase_SkillTargets();
            ctr.blackboard.Write_SkillTargets(CombatUtil.MatchSkillTarget(m_owner, skillId, ctr.blackboard.attackTarget ?? m_owner.GetCurSelectedTarget() as Character), true);
            ctr.blackboard.InsertInput(PlayerBT.Blackboard.InputPriorityType.UseSkill);
            return true;
        }

        // ------------------------------------------------------------------ slots

        public bool IsActiveSlotOpen(byte slot) { return m_activeOpen.Contains(slot); }
        public void AddActiveOpenSlot(byte slot) { if (!m_activeOpen.Contains(slot)) m_activeOpen.Add(slot); }
        public void AddPassiveOpenSlot(byte slot) { if (!m_passiveOpen.Contains(slot)) m_passiveOpen.Add(slot); }
        public void AddTransformOpenSlot(byte slot) { if (!m_transformOpen.Contains(slot)) m_transformOpen.Add(slot); }
        public void AddActiveOpenSlot(int slot) { AddActiveOpenSlot((byte)slot); }
        public void AddPassiveOpenSlot(int slot) { AddPassiveOpenSlot((byte)slot); }
        public void AddTransformOpenSlot(int slot) { AddTransformOpenSlot((byte)slot); }

        /// <summary>The slot lists as the server sent them (active, passive, transform).</summary>
        public object initiativeInfos, passiveInfos, transformInfos;
        /// <summary>The last slot change: change type, new skill, old index, skill type.</summary>
        public object[] lastSlotChange;

        /// <summary>The active slots as the server sent them, in slot order (slot 1 first): the skill bar reloads.</summary>
        public void SetInitiativeInfos(List<SkillSlotInfo> slotList)
        {
            initiativeInfos = slotList;
            initiative = new DataTable();
            for (int i = 0; slotList != null && i < slotList.Count; ++i)
                initiative.Set(i + 1, slotList[i]);
            if (m_owner != null)
                Game.Sig.skill.emit_InitInitiativeSkillSlotInfo(m_owner.code);
        }
        public void SetPassiveInfos(object slotList) { passiveInfos = slotList; }
        public void SetTransformSkillInfo(object slotList) { transformInfos = slotList; }

        public void SetSkillSlot(object changeType, object newSkillInfo, object oldIndex, object skillType)
        {
            lastSlotChange = new object[] { changeType, newSkillInfo, oldIndex, skillType };
        }

        // ------------------------------------------------------------------ cooldowns

        public bool IsNotInGlobalCD() { return m_globalCD <= 0; }

        public bool IsSkillInCD(int skillId) { return skillCD.Contains(skillId); }

        /// <summary>Milliseconds left of skill `skillId`'s cooldown.</summary>
        public double GetSkillCD(int skillId) { return skillId < 0 ? 0 : skillCD.Get((uint)skillId); }
        public double GetSkillCD(uint skillId) { return skillCD.Get(skillId); }

        /// <summary>Starts skill `skillId`'s cooldown (its definition's m_cd, milliseconds) and the global cooldown.</summary>
        public void SetSkillCD(int skillId)
        {
            SkillProtoClient proto = Singleton<SkillManager>.Instance.GetSkillProto(skillId);
            if (proto != null)
                skillCD.Set((uint)skillId, proto.m_cd);
            m_globalCD = GlobalCD;
            if (m_owner != null)
                Game.Sig.skill.emit_SetCD(m_owner.code, skillId);
        }

        /// <summary>The server sets skill `skillId`'s remaining cooldown (milliseconds).</summary>
        public void SetSkillNowCD(uint skillId, uint cdMs)
        {
            skillCD.Set(skillId, cdMs);
            if (m_owner != null)
                Game.Sig.skill.emit_SetCD(m_owner.code, (int)skillId);
        }

        public void SetSkillNowCD(int skillId, int cdMs) { SetSkillNowCD((uint)skillId, (uint)Math.Max(0, cdMs)); }

        /// <summary>Clears the cooldowns (entering an arena: every skill starts ready).</summary>
        public void ReInitSkillCD(bool clear)
        {
            if (clear)
                skillCD.Clear();
            m_globalCD = 0f;
        }

        // ------------------------------------------------------------------ combos and uses

        /// <summary>Remembers the skill just used: it may chain into its combo for a short time.</summary>
        public void SetComboSkill(uint skillId)
        {
            m_comboSkill = skillId;
            m_comboTime = 1.5f;
        }

        /// <summary>The skill to use after `skillId`: the combo of the last skill while it lasts, else `skillId`.</summary>
        public uint CheckComboSkill(uint skillId, bool consume = false, object arg = null)
        {
            if (m_comboSkill != 0 && m_comboSkill == skillId && Contains(skillId + 1))
            {
                if (consume) m_comboSkill = 0;
                return skillId + 1;
            }
            return skillId;
        }

        public uint CheckComboSkill(int skillId, bool consume = false, object arg = null)
        {
            return CheckComboSkill((uint)Math.Max(0, skillId), consume, arg);
        }

        /// <summary>Counts one use of a limited skill.</summary>
        public void SetSkillSave(uint skillId)
        {
            int n;
            if (m_saveNumbers.TryGetValue(skillId, out n) && n > 0)
                m_saveNumbers[skillId] = n - 1;
        }

        public void SetSkillSaveNumber(uint skillId, int number) { m_saveNumbers[skillId] = number; }

        public int GetSkillSaveNumber(uint skillId)
        {
            int n;
            return m_saveNumbers.TryGetValue(skillId, out n) ? n : 0;
        }

        public int GetSkillSaveNumber(int skillId) { return GetSkillSaveNumber((uint)skillId); }

        public bool IsSkillHaveUsabelNumber(uint skillId)
        {
            return !Singleton<SkillManager>.Instance.IsSkillNumberLimit(skillId) || GetSkillSaveNumber(skillId) > 0;
        }

        /// <summary>The first learned skill out of cooldown that can be used on `target` (the normal attack when none).</summary>
        public uint GetUsableSkillFromAutoList(Character target)
        {
            foreach (KeyValuePair<uint, int> kv in m_skills)
            {
                if (skillCD.Contains(kv.Key) || !IsSkillHaveUsabelNumber(kv.Key)) continue;
                if (Singleton<SkillManager>.Instance.IsAssistSkill(kv.Key)) continue;
                return kv.Key;
            }
            return (uint)Math.Max(0, generalSkill.m_id);
        }

        /// <summary>A target left the scene: the auto-fight forgets it.</summary>
        public void TargetDisapper(ulong code)
        {
            PlayerController ctr = m_owner != null ? m_owner.actionCmdController as PlayerController : null;
            if (ctr == null) return;
            if (ctr.blackboard.attackTarget != null && ctr.blackboard.attackTarget.code == code)
                ctr.blackboard.EraseCombat();
        }
    }
}
