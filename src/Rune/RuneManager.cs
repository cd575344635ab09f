using System;
using System.Collections.Generic;
using UnityEngine;
using Common;
using Database;
using Goods;
using Locale;
using Network;
using Network.Messages;
using PelnoTra;

namespace Rune
{
    /// <summary>
    /// The runes of the local player and of its pets. Every rune is one RuneInfo: m_pos is the
    /// target that wears it (1 for the player, the pet id for a pet) or 0 while it lies in the
    /// bag; the slot it takes on its target is its Cfgrune.Subtype, and Cfgrune.Type says whether
    /// it is a player rune (0) or a pet rune (1). The server sends the rune list, the bag sizes and
    /// the results of embedding, recasting and melting; RunePanel is refreshed and the rune badges
    /// are marked on every change.
    /// </summary>
    public class RuneManager : Singleton<RuneManager>
    {
        /// <summary>Target id of the player in m_pos, EmbedOn and GetRuneInfo.</summary>
        public const uint PlayerTarget = 1;
        /// <summary>Cfgrune.Type of player runes and of pet runes.</summary>
        public const int PlayerRuneType = 0;
        public const int PetRuneType = 1;
        /// <summary>Rune slots per target.</summary>
        public const int SlotCount = 5;

        /// <summary>Every rune the local player has, worn or in the bag.</summary>
        public List<RuneInfo> listRuneInfo = new List<RuneInfo>();

        /// <summary>Open and largest bag size of the player rune bag and of the pet rune bag.</summary>
        public int playerGridCurr;
        public int playerGridMax;
        public int petGridCurr;
        public int petGridMax;

        /// <summary>The object tapped for a rune asked for by uid (BaseTips): the answer's tips open there.</summary>
        public GameObject goForTips;

        private NetMessageReg m_msgReg;

        public override void Initialize()
        {
            base.Initialize();
            if (m_msgReg == null)
            {
                m_msgReg = new NetMessageReg(new[]
                {
                    NetMessageReg.Bind<GS2U_RuneInfoList>(OnNetMessage),
                    NetMessageReg.Bind<GS2U_RuneGrid>(OnNetMessage),
                    NetMessageReg.Bind<GS2U_RuneEmbedOnAck>(OnNetMessage),
                    NetMessageReg.Bind<GS2U_RuneEmbedOffAck>(OnNetMessage),
                    NetMessageReg.Bind<GS2U_RuneCastAck>(OnNetMessage),
                    NetMessageReg.Bind<GS2U_RuneMeltAck>(OnNetMessage),
                    NetMessageReg.Bind<GS2U_QueryRuneTipsAck>(OnNetMessage),
                });
            }
        }

        public override void Uninitialize()
        {
            base.Uninitialize();
            if (m_msgReg != null)
            {
                m_msgReg.Dispose();
                m_msgReg = null;
            }
            listRuneInfo.Clear();
        }

        /// <summary>Back to login: the role's runes and rune bags are dropped.</summary>
        public void BackToLoginClearData()
        {
            listRuneInfo.Clear();
            playerGridCurr = playerGridMax = petGridCurr = petGridMax = 0;
        }

        #region queries

        public RuneInfo GetRuneInfo(ulong runeUID)
        {
            if (runeUID == 0)
                return null;
            return listRuneInfo.Find(r => r.m_runeUID == runeUID);
        }

        /// <summary>The rune the target wears in the slot (Cfgrune.Subtype), or null.</summary>
        public RuneInfo GetRuneInfo(uint target, int slot)
        {
            for (int i = 0; i < listRuneInfo.Count; i++)
            {
                RuneInfo ri = listRuneInfo[i];
                if (ri.m_pos != target)
                    continue;
                Cfgrune cfg = Cfgrune.Get((int)ri.m_runeID);
                if (cfg != null && cfg.Subtype == slot)
                    return ri;
            }
            return null;
        }

        /// <summary>
        /// The runes of a bag tab (0 player runes, 1 pet runes); onlyBag leaves out worn runes.
        /// Better runes come first: quality, then level.
        /// </summary>
        public List<RuneInfo> GetRuneInfoList(int bagTab, bool onlyBag)
        {
            int type = bagTab == 0 ? PlayerRuneType : PetRuneType;
            List<RuneInfo> list = new List<RuneInfo>();
            for (int i = 0; i < listRuneInfo.Count; i++)
            {
                RuneInfo ri = listRuneInfo[i];
                if (onlyBag && ri.m_pos != 0)
                    continue;
                Cfgrune cfg = Cfgrune.Get((int)ri.m_runeID);
                if (cfg != null && cfg.Type == type)
                    list.Add(ri);
            }
            list.Sort(CompareRune);
            return list;
        }

        /// <summary>The uids of the runes a target wears.</summary>
        public List<ulong> GetRuneUIDs(int target)
        {
            List<ulong> uids = new List<ulong>();
            for (int i = 0; i < listRuneInfo.Count; i++)
            {
                if (listRuneInfo[i].m_pos == (uint)target)
                    uids.Add(listRuneInfo[i].m_runeUID);
            }
            return uids;
        }

        /// <summary>
        /// Recommended embedding for a target: for each slot the strongest bag rune of the
        /// target's kind that beats the rune worn there (or fills an empty slot).
        /// </summary>
        public List<RuneInfo> GetTJXQ(int target)
        {
            int type = target == (int)PlayerTarget ? PlayerRuneType : PetRuneType;
            List<RuneInfo> result = new List<RuneInfo>();
            for (int slot = 0; slot < SlotCount; slot++)
            {
                RuneInfo worn = GetRuneInfo((uint)target, slot);
                int best = worn == null ? -1 : GetRuneInfoPower(worn);
                RuneInfo pick = null;
                for (int i = 0; i < listRuneInfo.Count; i++)
                {
                    RuneInfo ri = listRuneInfo[i];
                    if (ri.m_pos != 0)
                        continue;
                    Cfgrune cfg = Cfgrune.Get((int)ri.m_runeID);
                    if (cfg == null || cfg.Type != type || cfg.Subtype != slot)
                        continue;
                    int power = GetRuneInfoPower(ri);
                    if (power > best)
                    {
                        best = power;
                        pick = ri;
                    }
                }
                if (pick != null)
                    result.Add(pick);
            }
            return result;
        }

        /// <summary>
        /// Bag or worn runes (m_pos equal to pos) of a rune type whose quality is at most
        /// maxQuality, weakest first, at most count of them, leaving out one uid (melt materials).
        /// </summary>
        public List<RuneInfo> GetRuneByMaxQualityAndPos(int maxQuality, uint pos, int type, int count, ulong exceptUID)
        {
            List<RuneInfo> list = new List<RuneInfo>();
            for (int i = 0; i < listRuneInfo.Count; i++)
            {
                RuneInfo ri = listRuneInfo[i];
                if (ri.m_pos != pos || ri.m_runeUID == exceptUID)
                    continue;
                Cfgrune cfg = Cfgrune.Get((int)ri.m_runeID);
                if (cfg != null && cfg.Type == type && cfg.quality <= maxQuality)
                    list.Add(ri);
            }
            list.Sort((a, b) => -CompareRune(a, b));
            if (list.Count > count)
                list.RemoveRange(count, list.Count - count);
            return list;
        }

        /// <summary>True when both runes are of the same kind and slot.</summary>
        public bool IsSameType(ulong uid1, ulong uid2)
        {
            RuneInfo a = GetRuneInfo(uid1);
            RuneInfo b = GetRuneInfo(uid2);
            if (a == null || b == null)
                return false;
            Cfgrune ca = Cfgrune.Get((int)a.m_runeID);
            Cfgrune cb = Cfgrune.Get((int)b.m_runeID);
            return ca != null && cb != null && ca.Type == cb.Type && ca.Subtype == cb.Subtype;
        }

        /// <summary>The unbound bag runes as goods (they can be sold on the market).</summary>
        public List<GoodsInfoBase> GetUnBindBagRuneInfoX()
        {
            List<GoodsInfoBase> list = new List<GoodsInfoBase>();
            for (int i = 0; i < listRuneInfo.Count; i++)
            {
                if (listRuneInfo[i].m_pos == 0 && !listRuneInfo[i].m_isBind)
                    list.Add(new RuneInfoX(listRuneInfo[i]));
            }
            return list;
        }

        /// <summary>
        /// The strength of a rune: each of its properties times the weight of that property for
        /// the player's career (CfgfightForce), as equipment strength is worked out.
        /// </summary>
        public int GetRuneInfoPower(RuneInfo ri)
        {
            if (ri == null)
                return 0;
            List<RuneBaseProp> props = new List<RuneBaseProp>();
            CollectBaseProps(ri.m_baseProps, props);
            CollectBaseProps(ri.m_randProps, props);
            CfgfightForce cfg = LPersistentData.props == null ? null : CfgfightForce.GetByCareer(LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Career));
            float force = 0;
            for (int i = 0; i < props.Count; i++)
            {
                force += props[i].m_value * (cfg == null ? 1f : cfg.GetAddProps(props[i].m_prop));
            }
            return (int)force;
        }

        /// <summary>The total of one property over the runes a pet wears.</summary>
        public float GetPetRuneAtt(ushort petID, int propKey)
        {
            float total = 0;
            for (int i = 0; i < listRuneInfo.Count; i++)
            {
                RuneInfo ri = listRuneInfo[i];
                if (ri.m_pos != petID || petID == PlayerTarget)
                    continue;
                List<RuneBaseProp> props = new List<RuneBaseProp>();
                CollectBaseProps(ri.m_baseProps, props);
                CollectBaseProps(ri.m_randProps, props);
                for (int j = 0; j < props.Count; j++)
                {
                    if (props[j].m_prop == propKey)
                        total += props[j].m_value;
                }
            }
            return total;
        }

        /// <summary>
        /// True when the bag holds a rune worth embedding: on the player, or on the pet in battle.
        /// </summary>
        public bool HasRuneCanEmbed(bool pet)
        {
            if (!MainMenuPanel.IsMenuActive(TMenuType.Rune))
                return false;
            if (!pet)
                return GetTJXQ((int)PlayerTarget).Count > 0;
            MountAndPet.MAPNode node = Singleton<MountAndPet.MAndPManager>.Instance.CurBattleInfo;
            return node != null && GetTJXQ(node.ID).Count > 0;
        }

        #endregion

        #region property helpers

        /// <summary>Adds base properties into the totals, one entry per property key.</summary>
        public static void CollectBaseProps(List<BaseProp> props, List<RuneBaseProp> totals)
        {
            if (props == null || totals == null)
                return;
            for (int i = 0; i < props.Count; i++)
            {
                if (props[i] != null)
                    AddTo(totals, props[i].m_prop, props[i].m_value, props[i].m_calcType);
            }
        }

        /// <summary>Adds random properties into the totals, one entry per property key.</summary>
        public static void CollectBaseProps(List<RandProp> props, List<RuneBaseProp> totals)
        {
            if (props == null || totals == null)
                return;
            for (int i = 0; i < props.Count; i++)
            {
                if (props[i] != null && props[i].m_prop != null)
                    AddTo(totals, props[i].m_prop.m_prop, props[i].m_prop.m_value, props[i].m_prop.m_calcType);
            }
        }

        private static void AddTo(List<RuneBaseProp> totals, int key, float value, byte calcType)
        {
            RuneBaseProp total = totals.Find(t => t.m_prop == key);
            if (total == null)
            {
                total = new RuneBaseProp();
                total.m_prop = key;
                total.m_calcType = calcType == (byte)E_PropType.basePoint;
                totals.Add(total);
            }
            total.m_value += value;
        }

        /// <summary>
        /// Property name to its shown value for the worn totals; with a preview (the totals if a
        /// selected rune were worn) the value is followed by "▶" and the previewed value. Keys of
        /// the preview only are shown too.
        /// </summary>
        public static Dictionary<string, string> GetStrBaseProps(List<RuneBaseProp> props, List<RuneBaseProp> preview)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            List<int> keys = new List<int>();
            if (props != null)
                props.ForEach(p => { if (!keys.Contains(p.m_prop)) keys.Add(p.m_prop); });
            if (preview != null)
                preview.ForEach(p => { if (!keys.Contains(p.m_prop)) keys.Add(p.m_prop); });
            keys.Sort();
            for (int i = 0; i < keys.Count; i++)
            {
                CfgbattlePropInfo c = CfgbattlePropInfo.Get(keys[i]);
                if (c == null || result.ContainsKey(c.desc))
                    continue;
                RuneBaseProp cur = props == null ? null : props.Find(p => p.m_prop == keys[i]);
                RuneBaseProp next = preview == null ? null : preview.Find(p => p.m_prop == keys[i]);
                bool calc = cur != null ? cur.m_calcType : next.m_calcType;
                string text = UIData.GetAttributrInfo(c.display, cur == null ? 0 : cur.m_value, calc);
                if (preview != null)
                    text += "▶" + UIData.GetAttributrInfo(c.display, next == null ? 0 : next.m_value, calc);
                result.Add(c.desc, text);
            }
            return result;
        }

        /// <summary>The slot name of a rune subtype (slot 0 is shown as 1).</summary>
        public static string GetRuneSubTypeTex(int subtype)
        {
            return string.Format("{0} {1}", TextManager.GetText_S(TextDef.main_rune), subtype + 1);
        }

        #endregion

        #region embedding

        /// <summary>
        /// Before runes are embedded on a target, the runes it wears in the same slots go back to
        /// the bag, so the screens show the swap at once; the server's answer confirms it.
        /// </summary>
        public void EmbedOffBeforeOn(uint target, List<ulong> uids)
        {
            if (uids == null)
                return;
            for (int i = 0; i < uids.Count; i++)
            {
                RuneInfo ri = GetRuneInfo(uids[i]);
                if (ri == null)
                    continue;
                Cfgrune cfg = Cfgrune.Get((int)ri.m_runeID);
                if (cfg == null)
                    continue;
                RuneInfo worn = GetRuneInfo(target, cfg.Subtype);
                if (worn != null && worn != ri)
                    worn.m_pos = 0;
                ri.m_pos = (ushort)target;
            }
            Refresh();
        }

        #endregion

        #region answers

        void OnNetMessage(GS2U_RuneInfoList msg)
        {
            listRuneInfo = msg.m_runeList ?? new List<RuneInfo>();
            Refresh();
        }

        void OnNetMessage(GS2U_RuneGrid msg)
        {
            playerGridCurr = msg.m_playerGridCurr;
            playerGridMax = msg.m_playerGridMax;
            petGridCurr = msg.m_petGridCurr;
            petGridMax = msg.m_petGridMax;
            Refresh();
        }

        void OnNetMessage(GS2U_RuneEmbedOnAck msg)
        {
            UpdateRunes(msg.m_runeList);
        }

        void OnNetMessage(GS2U_RuneEmbedOffAck msg)
        {
            UpdateRunes(msg.m_runeList);
        }

        void OnNetMessage(GS2U_RuneCastAck msg)
        {
            UpdateRunes(msg.m_runeList);
        }

        void OnNetMessage(GS2U_RuneMeltAck msg)
        {
            // The eaten materials are gone; the fed rune comes back in the list.
            if (msg.m_deleteUIDs != null)
                listRuneInfo.RemoveAll(r => msg.m_deleteUIDs.Contains(r.m_runeUID));
            UpdateRunes(msg.m_runeList);
        }

        void OnNetMessage(GS2U_QueryRuneTipsAck msg)
        {
            // The rune asked for by its uid (a chat link): its tips open at the tapped object.
            if (msg.m_runeInfo != null && goForTips != null)
                Singleton<UICommon.BaseTips>.Instance.RuneTipsShow(goForTips, msg.m_runeInfo);
        }

        /// <summary>Puts changed runes in place of the ones kept (or adds new ones).</summary>
        private void UpdateRunes(List<RuneInfo> runes)
        {
            if (runes != null)
            {
                for (int i = 0; i < runes.Count; i++)
                {
                    int index = listRuneInfo.FindIndex(r => r.m_runeUID == runes[i].m_runeUID);
                    if (index >= 0)
                        listRuneInfo[index] = runes[i];
                    else
                        listRuneInfo.Add(runes[i]);
                }
            }
            Refresh();
        }

        private void Refresh()
        {
            RunePanel panel = UIManager.Instance.FindUISceneByType<RunePanel>(false);
            if (panel != null)
            {
                // runes gone (eaten by a melt) leave the melt list and the forge slots before the panel redraws
                panel.CheckMeltList();
                panel.CheckSelectRune();
                panel.UpdateUI();
            }
            Singleton<RedPointManager>.Instance.MarkRedPointChange(RedPointType.RunePlayer, RedPointType.RunePet);
        }

        private static int CompareRune(RuneInfo a, RuneInfo b)
        {
            Cfgrune ca = Cfgrune.Get((int)a.m_runeID);
            Cfgrune cb = Cfgrune.Get((int)b.m_runeID);
            int qa = ca == null ? 0 : ca.quality;
            int qb = cb == null ? 0 : cb.quality;
            if (qa != qb)
                return qb.CompareTo(qa);
            return b.m_level.CompareTo(a.m_level);
        }

        #endregion
    }
}
