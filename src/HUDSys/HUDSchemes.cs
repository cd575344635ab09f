using System;
using System.Collections.Generic;
using UnityEngine;
using PelnoTra;
using UniScene;

namespace HUDSys
{
    public enum eHUDCombatStatus
    {
        Idle,
        InThePlay,
    }

    /// <summary>A named set of hidden HUD kinds (for example, hide other players' HUDs in a cutscene).</summary>
    public class HUDScheme
    {
        public readonly string name;
        readonly HashSet<eHUDDataType> m_hidden = new HashSet<eHUDDataType>();

        public HUDScheme(string name)
        {
            this.name = name;
        }

        public void HideHUDType(eHUDDataType type) { m_hidden.Add(type); }
        public void CancelHideHUDType(eHUDDataType type) { m_hidden.Remove(type); }
        public void ClearAllHideHUDType() { m_hidden.Clear(); }

        /// <summary>Whether HUDs of `type` are hidden (a hidden flag matching any bit of `type`).</summary>
        public bool IsHide(eHUDDataType type)
        {
            foreach (eHUDDataType h in m_hidden)
            {
                if (h == type || ((int)h & (int)type) != 0)
                    return true;
            }
            return false;
        }
    }

    /// <summary>The HUD schemes by name; the last added is the current one.</summary>
    public class HUDSchemeManager : Singleton<HUDSchemeManager>
    {
        /// <summary>Makes the instance (HUD panel start).</summary>
        public static void Create()
        {
            HUDSchemeManager m = Instance;
        }

        public const string DefaultName = "default";
        readonly Dictionary<string, HUDScheme> m_schemes = new Dictionary<string, HUDScheme>();
        HUDScheme m_current;

        public HUDScheme CurrentScheme
        {
            get { return m_current ?? (m_current = AddHUDScheme(DefaultName)); }
        }

        public HUDScheme AddHUDScheme(string name)
        {
            HUDScheme s;
            if (!m_schemes.TryGetValue(name, out s))
                m_schemes[name] = s = new HUDScheme(name);
            m_current = s;
            return s;
        }

        public HUDScheme GetHUDScheme(string name)
        {
            HUDScheme s;
            return m_schemes.TryGetValue(name, out s) ? s : null;
        }
    }

    /// <summary>How one HUD part shows: its kind, colour and the HUD kind it belongs to. OnChangeAction runs when it changes.</summary>
    public class HUDUnitScheme
    {
        public eHUDUnit UnityType;
        public eHUDUnitColor UnityColor;
        public eHUDDataType HUDDataType;
        /// <summary>Lets the scheme be replaced on the units that use it.</summary>
        public Action<HUDUnitScheme> SetUnitSchemeAction;
        public Action OnChangeAction;

        public HUDUnitScheme(eHUDUnit type, eHUDUnitColor color, eHUDDataType dataType)
        {
            UnityType = type;
            UnityColor = color;
            HUDDataType = dataType;
        }

        public void SetColor(eHUDUnitColor color)
        {
            if (UnityColor == color) return;
            UnityColor = color;
            if (OnChangeAction != null) OnChangeAction();
        }

        /// <summary>Puts `other` in place of this scheme on its units.</summary>
        public void Replace(HUDUnitScheme other)
        {
            if (SetUnitSchemeAction != null) SetUnitSchemeAction(other);
        }
    }

    /// <summary>A HUD part's prefab: its kind and the elements it can show.</summary>
    public class HUDTemplate : MonoBehaviour
    {
        public eHUDUnit hudUnitType;
        public List<eHUDElement> hudElements = new List<eHUDElement>();

        public bool HaveElement(eHUDElement element)
        {
            return hudElements.Contains(element);
        }
    }

    /// <summary>A streamer (floating combat text) look: side, size, colour.</summary>
    public class HUDStreamerStyle
    {
        public eHUDCombatMsgType MsgType;
        public bool IsLeft;
        public float Scale;
        public Color NormalColor = Color.white;

        public HUDStreamerStyle(bool isLeft, float scale, eHUDCombatMsgType msgType)
        {
            IsLeft = isLeft;
            Scale = scale;
            MsgType = msgType;
        }

        public void SetNormalColor(Color c) { NormalColor = c; }

        public void Clear()
        {
            NormalColor = Color.white;
        }

        /// <summary>Where the text is after `t` seconds, from where it started.</summary>
        public virtual Vector3 Move(Vector3 start, float t)
        {
            return start + new Vector3((IsLeft ? -40f : 40f) * t, 60f * t, 0);
        }
    }

    /// <summary>Texts about the local player or its friends: they rise on the left.</summary>
    public class HUDStreamerStyle_SelfOrFriend : HUDStreamerStyle
    {
        public HUDStreamerStyle_SelfOrFriend(bool isLeft, float scale, eHUDCombatMsgType msgType) : base(isLeft, scale, msgType) { }
    }

    /// <summary>Texts about enemies: they bounce out to the side.</summary>
    public class HUDStreamerStyle_Enemy : HUDStreamerStyle
    {
        public HUDStreamerStyle_Enemy(bool isLeft, float scale, eHUDCombatMsgType msgType) : base(isLeft, scale, msgType) { }

        public override Vector3 Move(Vector3 start, float t)
        {
            return start + new Vector3((IsLeft ? -80f : 80f) * t, 80f * t - 60f * t * t, 0);
        }
    }

    /// <summary>Buff texts: they rise straight up.</summary>
    public class HUDStreamerStyle_BuffEffect : HUDStreamerStyle
    {
        public HUDStreamerStyle_BuffEffect(bool isLeft, eHUDCombatMsgType msgType) : base(isLeft, 1f, msgType) { }

        public override Vector3 Move(Vector3 start, float t)
        {
            return start + new Vector3(0, 50f * t, 0);
        }
    }
}

namespace HUDSys.NGUIExtern
{
    /// <summary>The parts of one HUD (name, hp bar, title...) in display order, and whether its kind is hidden now.</summary>
    public class HUDObjectScheme
    {
        public eHUDDataType HUDDataType;
        public List<HUDUnitScheme> UnitScheme = new List<HUDUnitScheme>();

        public HUDObjectScheme(eHUDDataType type)
        {
            HUDDataType = type;
        }

        public bool Hide { get { return Singleton<HUDSchemeManager>.Instance.CurrentScheme.IsHide(HUDDataType); } }

        public HUDUnitScheme Find(eHUDUnit unit)
        {
            return UnitScheme.Find(s => s.UnityType == unit);
        }
    }
}
