/*
 * Holds what one host's head-up display shows and moves its floating combat texts. HUDData keeps
 * values in dictionaries keyed by element, queues combat messages, and runs dialogue and emote
 * timers that Update counts down each call. HUDDataCharacter fills those values from a Character
 * through the HUDBase singleton, and refreshes them when property callbacks name its own host
 * code. HUDCombat moves one label along its style's path until its time runs out. HUDCombatUIMgr
 * pools these texts: it reuses idle ones, makes new labels under the HUD panel, ticks all of them
 * in Refrash, and destroys them in Clear.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PelnoTra;
using UniScene;
using HUDSys.NGUIExtern;

namespace HUDSys
{
    /// <summary>
    /// The head-up display of one host (a character or a plant): what it shows by element
    /// (name, title, hp, ...), its dialogue bubble and emote (pliz) with their time left, and
    /// whether it is hidden. HUDManager keeps one per host code and updates it every frame.
    /// </summary>
    public class HUDData
    {
        /// <summary>
        /// The getters read a missing key as null or 0, so an element that was never set shows
        /// nothing instead of throwing.
        /// </summary>
        protected readonly Dictionary<eHUDElement, string> m_strings = new Dictionary<eHUDElement, string>();
        protected readonly Dictionary<eHUDElement, Color> m_colors = new Dictionary<eHUDElement, Color>();
        protected readonly Dictionary<eHUDElement, int> m_ints = new Dictionary<eHUDElement, int>();
        protected readonly Dictionary<eHUDElement, string> m_sprites = new Dictionary<eHUDElement, string>();
        /// <summary>
        /// Messages stay in arrival order, oldest first; SetString keeps at most 16.
        /// </summary>
        protected readonly List<KeyValuePair<string, eHUDCombatMsgType>> m_combatMsgs = new List<KeyValuePair<string, eHUDCombatMsgType>>();
        protected bool m_hide;
        protected string m_dialogue;
        /// <summary>
        /// Seconds left for the dialogue, counted down in Update. Once this is zero or less the
        /// dialogue getter returns null, although m_dialogue still holds the text.
        /// </summary>
        protected float m_dialogueTime;
        protected int m_pliz;
        protected float m_plizTime;
        /// <summary>
        /// The latest target code passed to Player_slot_PlayerTargetChanged; 0 means no target.
        /// </summary>
        protected ulong m_targetCode;

        public ulong HostCode;
        public object Host;
        public HUDObjectScheme Scheme;

        public bool isHide { get { return m_hide; } }
        public string dialogue { get { return m_dialogueTime > 0 ? m_dialogue : null; } }
        public int pliz { get { return m_plizTime > 0 ? m_pliz : 0; } }
        /// <summary>
        /// The 0 check stops a host with code 0 from counting as targeted when nothing is targeted.
        /// </summary>
        public bool isTargeted { get { return m_targetCode != 0 && m_targetCode == HostCode; } }
        public List<KeyValuePair<string, eHUDCombatMsgType>> combatMsgs { get { return m_combatMsgs; } }

        public string GetString(eHUDElement e) { string s; return m_strings.TryGetValue(e, out s) ? s : null; }
        public int GetInt(eHUDElement e) { int v; return m_ints.TryGetValue(e, out v) ? v : 0; }
        public string GetSprite(eHUDElement e) { string s; return m_sprites.TryGetValue(e, out s) ? s : null; }

        public virtual void SetString(string value, eHUDElement element)
        {
            m_strings[element] = value;
        }

        public virtual void SetString(string value, Color color, eHUDElement element)
        {
            m_strings[element] = value;
            m_colors[element] = color;
        }

        /// <summary>A floating combat text (damage, heal...).</summary>
        public virtual void SetString(string value, Color color, eHUDCombatMsgType msgType)
        {
            // The colour is not queued, only the text and its type. When a 17th message arrives,
            // index 0 is removed, so the newest 16 remain.
            m_combatMsgs.Add(new KeyValuePair<string, eHUDCombatMsgType>(value, msgType));
            if (m_combatMsgs.Count > 16)
                m_combatMsgs.RemoveAt(0);
        }

        public virtual void SetInt(int value, eHUDElement element) { m_ints[element] = value; }
        public virtual void SetSprite(string value, eHUDElement element) { m_sprites[element] = value; }

        /// <summary>
        /// Time is in seconds, on the same clock as Update's Time.deltaTime. A time of 0 or less
        /// hides the dialogue at once.
        /// </summary>
        public virtual void SetDialogue(string context, float time)
        {
            m_dialogue = context;
            m_dialogueTime = time;
        }

        public virtual void SetPliz(int plizId, float time)
        {
            m_pliz = plizId;
            m_plizTime = time;
        }

        public virtual void ForceHide(bool hide) { m_hide = hide; }

        /// <summary>Reads the shown values again from the host.</summary>
        public virtual void Refrash() { }

        public virtual void RefrashHost(Character character) { }

        /// <summary>
        /// Every HUD receives the same target code; each compares it with its own HostCode in
        /// isTargeted.
        /// </summary>
        public virtual void Player_slot_PlayerTargetChanged(ulong targetCode) { m_targetCode = targetCode; }
        public virtual void Property_slot_AttributeChange_int(Character owner, RolebaseAttribute type, int value, bool relative) { }
        public virtual void Property_slot_AttributeChange_float(Character owner, RolebaseAttribute type, float value) { }
        public virtual void Property_slot_AttributeChange_str(Character owner, RolebaseAttribute type, string value) { }

        public virtual void Update()
        {
            // Timers go down only while they are positive, so they stop a little below zero. The
            // getters treat any value that is not positive as expired.
            float dt = Time.deltaTime;
            if (m_dialogueTime > 0) m_dialogueTime -= dt;
            if (m_plizTime > 0) m_plizTime -= dt;
        }

        /// <summary>
        /// Clears the element values and the combat queue and drops Host. HostCode, colours,
        /// dialogue, emote and their timers keep their values.
        /// </summary>
        public virtual void Release()
        {
            m_strings.Clear();
            m_ints.Clear();
            m_sprites.Clear();
            m_combatMsgs.Clear();
            Host = null;
        }
    }

    /// <summary>The HUD of a character: name, hp percent, level and title follow its properties.</summary>
    public class HUDDataCharacter : HUDData
    {
        Character m_character;

        public HUDDataCharacter(Character character)
        {
            // The constructor and later rebinding share one path through RefrashHost.
            RefrashHost(character);
        }

        public Character character { get { return m_character; } }

        public override void RefrashHost(Character character)
        {
            m_character = character;
            Host = character;
            // A null character gives HostCode 0 and a scheme of the default data type. Refrash
            // then returns early, so no values are written.
            HostCode = character != null ? character.code : 0;
            Scheme = new HUDObjectScheme(character != null ? Singleton<HUDBase>.Instance.GetHUDDataType(character) : default(eHUDDataType));
            Refrash();
        }

        public override void Refrash()
        {
            // Nothing updates until the character and its props both exist.
            if (m_character == null || m_character.props == null) return;
            SetString(Singleton<HUDBase>.Instance.GetNameStr(m_character), Singleton<HUDBase>.Instance.GetNameColor(m_character), eHUDElement.Name);
            SetInt(m_character.props.GetBaseProp<int>(RolebaseAttribute.HpPerecnt), eHUDElement.HP);
            // The hide flag is read from the current HUD scheme only here, so a scheme change
            // shows on the next Refrash.
            ForceHide(Scheme.Hide);
        }

        public override void Property_slot_AttributeChange_int(Character owner, RolebaseAttribute type, int value, bool relative)
        {
            // Property callbacks can carry other characters; only changes to this host are
            // handled.
            if (owner == null || owner.code != HostCode) return;
            // The HP percent comes straight from the value, and the relative flag is ignored.
            if (type == RolebaseAttribute.HpPerecnt)
                SetInt(value, eHUDElement.HP);
            else if (type == RolebaseAttribute.Level || type == RolebaseAttribute.Camp || type == RolebaseAttribute.GuildID)
                Refrash();
        }

        public override void Property_slot_AttributeChange_str(Character owner, RolebaseAttribute type, string value)
        {
            if (owner == null || owner.code != HostCode) return;
            if (type == RolebaseAttribute.Name || type == RolebaseAttribute.GuildName)
                Refrash();
        }
    }

    /// <summary>The HUD of a homestead plant (its name and growth).</summary>
    public class HUDDataPlantTrans : HUDData
    {
        public PlantTrans PlantTrans;

        public HUDDataPlantTrans(PlantTrans plant)
        {
            PlantTrans = plant;
            Host = plant;
            // No values are set for a plant; its scheme uses the default data type.
            Scheme = new HUDObjectScheme(default(eHUDDataType));
        }
    }

    /// <summary>One floating combat text on screen: its label, look and state.</summary>
    public class HUDCombat
    {
        public UILabel ArrayTexture;
        public HUDStreamerStyle StreamerStyle;
        /// <summary>
        /// BorrowCombatUI reuses any entry whose status is not InThePlay.
        /// </summary>
        public eHUDCombatStatus Status = eHUDCombatStatus.Idle;
        float m_time;
        Vector3 m_start;
        /// <summary>
        /// Lifetime in seconds; Tick stops the text once the elapsed time reaches this.
        /// </summary>
        public float duration = 1.2f;

        public HUDCombat(UILabel label)
        {
            ArrayTexture = label;
        }

        public void Play(string content, Color color, Vector3 location, eHUDCombatMsgType msgType)
        {
            // Each Play takes a style from the library, and Stop hands it back through
            // RecycleStreamerStyle.
            StreamerStyle = HUDStreamerStyleLib.Instance.GetStreamerStyle(msgType);
            if (ArrayTexture != null)
            {
                ArrayTexture.text = content;
                ArrayTexture.color = color;
                ArrayTexture.transform.localPosition = location;
                ArrayTexture.gameObject.SetActive(true);
            }
            // Move always works from this start point plus the elapsed time, so the position does
            // not build up error from frame to frame.
            m_start = location;
            m_time = 0f;
            Status = eHUDCombatStatus.InThePlay;
        }

        /// <summary>Moves the text; it stops when its time is over.</summary>
        public void Tick(float dt)
        {
            if (Status != eHUDCombatStatus.InThePlay) return;
            m_time += dt;
            if (ArrayTexture != null && StreamerStyle != null)
                ArrayTexture.transform.localPosition = StreamerStyle.Move(m_start, m_time);
            // Example: with duration 1.2 and frames of 0.5 s, elapsed goes 0.5, 1.0, 1.5. The
            // third tick moves the text to its t=1.5 position, then stops it.
            if (m_time >= duration)
                Stop();
        }

        public void Stop()
        {
            Status = eHUDCombatStatus.Idle;
            if (ArrayTexture != null)
                ArrayTexture.gameObject.SetActive(false);
            if (StreamerStyle != null)
                HUDStreamerStyleLib.Instance.RecycleStreamerStyle(StreamerStyle);
            StreamerStyle = null;
        }
    }

    /// <summary>The pool of floating combat texts, under the HUD panel's removable layer.</summary>
    public class HUDCombatUIMgr : Singleton<HUDCombatUIMgr>
    {
        /// <summary>Makes the instance (HUD panel start).</summary>
        public static void Create()
        {
            // Reading Instance is enough to create the singleton.
            HUDCombatUIMgr m = Instance;
        }

        readonly List<HUDCombat> m_all = new List<HUDCombat>();

        public HUDCombat BorrowCombatUI()
        {
            // Returns the first entry that is not playing. It stays Idle until the caller plays
            // it, so two borrows before a Play return the same object.
            for (int i = 0; i < m_all.Count; ++i)
            {
                if (m_all[i].Status != eHUDCombatStatus.InThePlay)
                    return m_all[i];
            }
            GameObject go = new GameObject("HUDCombat");
            IHUDUIModule ui = HUDPanel.Instance();
            // If there is no HUD panel or removable node, the label stays at the scene root.
            if (ui != null && ui.UINodeRemovableShow != null)
                go.transform.parent = ui.UINodeRemovableShow;
            UILabel label = go.AddComponent<UILabel>();
            // New labels start inactive, and Play turns them on.
            go.SetActive(false);
            HUDCombat c = new HUDCombat(label);
            m_all.Add(c);
            return c;
        }

        /// <summary>Moves the texts on screen.</summary>
        public void Refrash()
        {
            float dt = Time.deltaTime;
            for (int i = 0; i < m_all.Count; ++i)
                m_all[i].Tick(dt);
        }

        public void Clear()
        {
            // Stop runs first so styles go back to the library, then the labels are destroyed.
            // Clearing the list makes later borrows create fresh labels.
            for (int i = 0; i < m_all.Count; ++i)
            {
                m_all[i].Stop();
                if (m_all[i].ArrayTexture != null)
                    UnityEngine.Object.Destroy(m_all[i].ArrayTexture.gameObject);
            }
            m_all.Clear();
        }
    }
}
