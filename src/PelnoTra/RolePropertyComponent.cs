using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Network.Messages;

namespace PelnoTra
{
    /// <summary>
    /// The properties of a character: base attributes (RolebaseAttribute: name, level, hp,
    /// money, ...) and battle properties (AllBattleProp: attack, move speed, ...), plus the
    /// combat bookkeeping kept with them (hatred list, duel, counter attack). Setting an integer
    /// base attribute emits Game.Sig.property.slot_AttributeChange_int; setting a battle property
    /// emits slot_BattleProp.
    /// </summary>
    public class RolePropertyComponent
    {
        readonly Dictionary<RolebaseAttribute, object> m_baseProps = new Dictionary<RolebaseAttribute, object>();
        readonly Dictionary<AllBattleProp, float> m_battleProps = new Dictionary<AllBattleProp, float>();
        readonly List<ulong> m_hateList = new List<ulong>();
        readonly List<ulong> m_counterAttackList = new List<ulong>();

        /// <summary>
        /// The base attributes the game reads as UInt64: ids, the claimed online reward mask,
        /// the player's and pets' power and the VIP cards' end times, among others.
        /// </summary>
        static readonly HashSet<RolebaseAttribute> s_uint64Props = new HashSet<RolebaseAttribute>
        {
            RolebaseAttribute.RoleID, RolebaseAttribute.Code, RolebaseAttribute.GuildID, RolebaseAttribute.TeamID,
            RolebaseAttribute.PriProp_PlayerForce, RolebaseAttribute.PriProp_PetForce,
            RolebaseAttribute.PriProp_MaterialValue, RolebaseAttribute.PriProp_Liveness,
            RolebaseAttribute.PriProp_OnLineReward,
            RolebaseAttribute.PriProp_Vip1, RolebaseAttribute.PriProp_Vip2, RolebaseAttribute.PriProp_Vip3,
        };

        /// <summary>Seconds a character stays "in combat" after its last hatred change.</summary>
        public const float CombatKeepTime = 5f;

        public Character owner;
        public ulong id;
        public PetState petAttackState;
        /// <summary>Seconds after a duel invite before the next one may be sent.</summary>
        public const float RequestDuelInterval = 3f;

        ulong m_duelCode;
        float m_combatTimer;
        float m_requestDuelTimer;

        public RolePropertyComponent(Character owner)
        {
            this.owner = owner;
        }

        public ulong DuelCode { get { return m_duelCode; } }
        /// <summary>Holds for RequestDuelInterval seconds after it is set.</summary>
        public bool IsInRequestDuelInterval
        {
            get { return m_requestDuelTimer > 0; }
            set { m_requestDuelTimer = value ? RequestDuelInterval : 0; }
        }
        public List<ulong> hatelistProp { get { return m_hateList; } }
        public bool IsInGuildPVP { get { return GetBaseProp<int>(RolebaseAttribute.GroupID) != 0 && GetBaseProp<int>(RolebaseAttribute.GuildID) != 0; } }

        // ------------------------------------------------------------------ base attributes

        public bool HasBaseProp(RolebaseAttribute type)
        {
            return m_baseProps.ContainsKey(type);
        }

        /// <summary>The attribute converted to T; default(T) when it was never set.</summary>
        public T GetBaseProp<T>(RolebaseAttribute type)
        {
            object v;
            if (!m_baseProps.TryGetValue(type, out v) || v == null)
            {
                if (typeof(T) == typeof(string))
                    return (T)(object)string.Empty;
                return default(T);
            }
            if (v is T)
                return (T)v;
            try
            {
                Type t = typeof(T);
                if (t.IsEnum)
                    return (T)Enum.ToObject(t, Convert.ToInt64(v));
                return (T)Convert.ChangeType(v, t);
            }
            catch (Exception)
            {
                return default(T);
            }
        }

        public void SetBaseProp<T>(RolebaseAttribute type, T value)
        {
            SetBaseProp(type, value, false);
        }

        /// <summary>
        /// Stores the attribute. With relativeValue the value is added to the current one.
        /// Integer-like values are announced through slot_AttributeChange_int.
        /// </summary>
        public void SetBaseProp<T>(RolebaseAttribute type, T value, bool relativeValue)
        {
            object stored = value;
            if (relativeValue && IsNumber(value))
            {
                double sum = Convert.ToDouble(GetBaseProp<double>(type)) + Convert.ToDouble(value);
                stored = Convert.ChangeType(sum, value.GetType());
            }
            m_baseProps[type] = stored;
            if (type == RolebaseAttribute.Hp)
                m_combatTimer = m_combatTimer > 0 ? m_combatTimer : 0;

            if (IsNumber(stored))
            {
                int iv;
                try { iv = Convert.ToInt32(stored); }
                catch (OverflowException) { iv = int.MaxValue; }
                Game.Sig.property.emit_AttributeChange_int(owner, type, relativeValue ? Convert.ToInt32(value) : iv, relativeValue);
                // 64-bit and fractional values are also announced whole, for their own listeners.
                if (stored is ulong || stored is long)
                    Game.Sig.property.emit_AttributeChange_UInt64(owner, type, stored is long ? (ulong)Math.Max(0L, (long)stored) : (ulong)stored);
                else if (stored is float || stored is double)
                    Game.Sig.property.emit_AttributeChange_float(owner, type, Convert.ToSingle(stored));
            }
            else if (stored is string)
            {
                Game.Sig.property.emit_AttributeChange_str(owner, type, (string)stored);
            }
        }

        static bool IsNumber(object v)
        {
            return v is int || v is uint || v is long || v is ulong || v is short || v is ushort
                || v is byte || v is sbyte || v is float || v is double;
        }

        // ------------------------------------------------------------------ battle properties

        public float GetBattleProp(AllBattleProp type)
        {
            float v;
            return m_battleProps.TryGetValue(type, out v) ? v : 0f;
        }

        public void SetBattleProp(AllBattleProp type, float value)
        {
            m_battleProps[type] = value;
            Game.Sig.property.emit_BattleProp(owner, type, value);
        }

        /// <summary>
        /// Applies a list of battle properties from the server. Each element carries a property
        /// id and a value (fields m_type/m_id/m_key and m_value).
        /// </summary>
        public void SetAllBattleProp(IEnumerable list)
        {
            if (list == null) return;
            foreach (object item in list)
            {
                int key; object val;
                if (ReadPair(item, out key, out val))
                    SetBattleProp((AllBattleProp)key, (float)Convert.ToDouble(val));
            }
            // the whole set has arrived: the panels that show the character read it afresh
            Game.Sig.property.emit_AllBattlePropInit(owner);
        }

        /// <summary>
        /// Applies a property sync from the server: every list in the message holds pairs of a
        /// base attribute id and its value.
        /// </summary>
        public void PropSync(object msg)
        {
            if (msg == null) return;
            foreach (FieldInfo f in msg.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                IEnumerable list = f.GetValue(msg) as IEnumerable;
                if (list == null || list is string) continue;
                foreach (object item in list)
                {
                    int key; object raw;
                    if (ReadPair(item, out key, out raw))
                    {
                        RolebaseAttribute type = (RolebaseAttribute)key;
                        // The game reads these as UInt64 (a mask's bits, a power, a card's end
                        // time): they are kept whole as ulong, so their listeners hear them too.
                        if (s_uint64Props.Contains(type))
                        {
                            SetBaseProp(type, unchecked((ulong)Convert.ToInt64(raw)));
                            continue;
                        }
                        // The others are kept as int, or as long where they do not fit one.
                        double val = Convert.ToDouble(raw);
                        if (val >= int.MinValue && val <= int.MaxValue)
                            SetBaseProp(type, (int)val);
                        else
                            SetBaseProp(type, (long)val);
                    }
                }
            }
        }

        static bool ReadPair(object item, out int key, out object val)
        {
            key = 0; val = null;
            if (item == null) return false;
            Type t = item.GetType();
            FieldInfo k = t.GetField("m_type") ?? t.GetField("m_id") ?? t.GetField("m_key") ?? t.GetField("m_propId");
            FieldInfo v = t.GetField("m_value") ?? t.GetField("m_val");
            if (k == null || v == null) return false;
            key = Convert.ToInt32(k.GetValue(item));
            val = v.GetValue(item);
            return true;
        }

        // ------------------------------------------------------------------ hp

        /// <summary>Announces an hp change of `delta` (int.MaxValue: refresh the whole bar).</summary>
        public void EmitHpMesg(int delta)
        {
            SetBaseProp(RolebaseAttribute.Hp, GetBaseProp<int>(RolebaseAttribute.Hp));
        }

        /// <summary>
        /// Announces an hp percentage change of `delta` (200 or more: refresh). The percent shown
        /// (PerformanceHpPer, which the target head reads) moves by delta, or takes the stored one.
        /// </summary>
        public void EmitHpPerMesg(int delta)
        {
            SetBaseProp(RolebaseAttribute.HpPerecnt, GetBaseProp<int>(RolebaseAttribute.HpPerecnt));
            if (delta >= 200)
                SetBaseProp(RolebaseAttribute.PerformanceHpPer, GetBaseProp<int>(RolebaseAttribute.HpPerecnt));
            else
                SetBaseProp(RolebaseAttribute.PerformanceHpPer, delta, true);
        }

        /// <summary>
        /// Splits a server hp change into the value shown (performance) and the hp to store,
        /// which is never below 0 nor above the maximum hp.
        /// </summary>
        public void ReCorrectHpChange(int change, out int performance, out int hp)
        {
            int cur = GetBaseProp<int>(RolebaseAttribute.Hp);
            int max = (int)GetBattleProp(AllBattleProp.PriProp_HP);
            hp = cur + change;
            if (hp < 0) hp = 0;
            if (max > 0 && hp > max) hp = max;
            performance = change;
        }

        // ------------------------------------------------------------------ combat

        public bool IsInCombatState()
        {
            return m_hateList.Count > 0 || m_combatTimer > 0;
        }

        /// <summary>op 0 adds the code to the hatred list, 1 removes it, 2 clears the list.</summary>
        public void OperatorHatredList(ulong code, int op)
        {
            switch (op)
            {
                case 0:
                    if (!m_hateList.Contains(code)) m_hateList.Add(code);
                    break;
                case 1:
                    m_hateList.Remove(code);
                    break;
                default:
                    m_hateList.Clear();
                    break;
            }
            m_combatTimer = CombatKeepTime;
        }

        public ulong GetTopHatredObject()
        {
            return m_hateList.Count > 0 ? m_hateList[0] : 0;
        }

        public void ClearTopHatredObject()
        {
            if (m_hateList.Count > 0)
                m_hateList.RemoveAt(0);
        }

        public void SetDuelCode(ulong code)
        {
            m_duelCode = code;
            IsInRequestDuelInterval = false;
        }

        public void CanelDuelCode()
        {
            m_duelCode = 0;
        }

        public bool IsInDuel
        {
            get { return m_duelCode != 0; }
        }

        public bool IsInDuelPanles()
        {
            return m_duelCode != 0 || IsInRequestDuelInterval;
        }

        public void HandleAddCounterAttack(ulong code)
        {
            if (!m_counterAttackList.Contains(code))
                m_counterAttackList.Add(code);
        }

        public void RemoveCounterAttackList(IList<ulong> codes)
        {
            if (codes == null) return;
            for (int i = 0; i < codes.Count; ++i)
                m_counterAttackList.Remove(codes[i]);
        }

        /// <summary>Whether `target` attacked this character first (killing it is self defence).</summary>
        public bool IsInCounterAttack(Character target)
        {
            return target != null && m_counterAttackList.Contains(target.code);
        }

        public void Tick(float deltaTime)
        {
            if (m_combatTimer > 0)
                m_combatTimer -= deltaTime;
            if (m_requestDuelTimer > 0)
                m_requestDuelTimer -= deltaTime;
        }

        public string Dump()
        {
            var sb = new System.Text.StringBuilder();
            foreach (var kv in m_baseProps)
                sb.Append(kv.Key).Append('=').Append(kv.Value).Append('\n');
            foreach (var kv in m_battleProps)
                sb.Append(kv.Key).Append('=').Append(kv.Value).Append('\n');
            return sb.ToString();
        }
    }
}
