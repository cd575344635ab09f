using System;
using System.Collections.Generic;
using UnityEngine;
using Network.Messages;

namespace PelnoTra
{
    /// <summary>
    /// The skills a character is playing, by instance id, with the attack results the server
    /// sent for each. Tick plays them and drops finished ones.
    /// </summary>
    public class SkillCache
    {
        Character m_owner;
        readonly List<Skill> m_skills = new List<Skill>();
        readonly Dictionary<uint, List<GS2U_AttackResultEx>> m_results = new Dictionary<uint, List<GS2U_AttackResultEx>>();
        bool m_markToClear;

        public Character owner { get { return m_owner; } }
        public List<Skill> skills { get { return m_skills; } }

        public void SetOwner(Character owner)
        {
            m_owner = owner;
            for (int i = 0; i < m_skills.Count; ++i)
                m_skills[i].owner = owner;
        }

        /// <summary>
        /// Adds a skill with its target codes; `extra` is the use time or the ground point
        /// (a Vector3). Returns 0 when the skill is refused (null, or already cached).
        /// </summary>
        public int EnCache(Skill skill, List<ulong> targetCodes, object extra)
        {
            if (skill == null || m_skills.Contains(skill))
                return 0;
            if (targetCodes != null)
            {
                for (int i = 0; i < targetCodes.Count; ++i)
                {
                    if (!skill.targetResult._targetCodeList.Contains(targetCodes[i]))
                        skill.targetResult._targetCodeList.Add(targetCodes[i]);
                }
            }
            if (extra is Vector3)
            {
                Vector3 p = (Vector3)extra;
                skill.m_toPosition = new Vector2(p.x, p.z);
                skill.targetResult.pos = p;
            }
            skill.owner = m_owner;
            m_skills.Add(skill);
            return m_skills.Count;
        }

        public Skill FindSkillBySerial(uint serial)
        {
            return m_skills.FindLast(s => s.instId == serial);
        }

        public bool IsSkillPlay(uint skillId)
        {
            return m_skills.Exists(s => s.skillId == skillId && !s.isDeleted);
        }

        public void AddAttackResultEx(uint instId, GS2U_AttackResultEx result)
        {
            List<GS2U_AttackResultEx> list;
            if (!m_results.TryGetValue(instId, out list))
                m_results[instId] = list = new List<GS2U_AttackResultEx>();
            list.Add(result);
        }

        public List<GS2U_AttackResultEx> GetAttackResultExCache(uint instId)
        {
            List<GS2U_AttackResultEx> list;
            return m_results.TryGetValue(instId, out list) ? list : null;
        }

        /// <summary>The cache is cleared at the next Tick.</summary>
        public void MarkToClear()
        {
            m_markToClear = true;
        }

        public void Tick(float dt)
        {
            if (m_markToClear)
            {
                Clear();
                return;
            }
            for (int i = m_skills.Count - 1; i >= 0; --i)
            {
                Skill s = m_skills[i];
                if (!s.Tick(dt))
                {
                    s.Uninitialize();
                    m_skills.RemoveAt(i);
                    m_results.Remove(s.instId);
                }
            }
        }

        public void Clear()
        {
            for (int i = 0; i < m_skills.Count; ++i)
                m_skills[i].Uninitialize();
            m_skills.Clear();
            m_results.Clear();
            m_markToClear = false;
        }
    }

    /// <summary>
    /// Network messages for a character held back one frame (to be applied after the moves of
    /// the frame); each message is tagged with the character's life index, so messages of a
    /// former life are dropped.
    /// </summary>
    public class NetMsgCache
    {
        struct Item
        {
            public Network.Messages.BaseMessage msg;
            public int lifeIndex;
        }

        readonly List<Item> m_items = new List<Item>();

        public int Count { get { return m_items.Count; } }

        public void PreFrameCache(Network.Messages.BaseMessage msg, int lifeIndex)
        {
            if (msg != null)
                m_items.Add(new Item { msg = msg, lifeIndex = lifeIndex });
        }

        /// <summary>Takes the messages of life `lifeIndex` in arrival order; the cache is emptied.</summary>
        public List<Network.Messages.BaseMessage> Flush(int lifeIndex)
        {
            List<Network.Messages.BaseMessage> ret = new List<Network.Messages.BaseMessage>();
            for (int i = 0; i < m_items.Count; ++i)
            {
                if (m_items[i].lifeIndex == lifeIndex)
                    ret.Add(m_items[i].msg);
            }
            m_items.Clear();
            return ret;
        }

        public void ClearAll()
        {
            m_items.Clear();
        }
    }
}
