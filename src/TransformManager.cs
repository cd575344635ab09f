using System;
using System.Collections.Generic;
using UnityEngine;
using Common;
using Database;
using Locale;
using Network;
using Network.Messages;

/// <summary>
/// The goddess transformation (wake) cards of the local player that TransformPanel shows: the
/// progress of each card (GS2U_WakeInfoList, GS2U_WakeInfo), and the starting passive skills of
/// the four goddesses (from Cfgtransform). After the player calls a goddess into battle
/// (needFightTip), the first skill the server activates is announced. An open TransformPanel
/// shows each change of the cards.
/// </summary>
public class TransformManager : Singleton<TransformManager>
{
    /// <summary>Progress at which a card's active skill unlocks (the card is awakened).</summary>
    public const int AwakenProgress = 100;

    public List<WakeInfo> listWakeInfo = new List<WakeInfo>();
    /// <summary>Goddess 1 to 4 (card id modulo 4, 0 taken as 4) to her starting passive skills.</summary>
    public Dictionary<int, int[]> goddessStartPassiveSkillsMap = new Dictionary<int, int[]>();
    /// <summary>Set when a goddess was called into battle and her activation is to be announced.</summary>
    public bool needFightTip;

    private NetMessageReg m_msgReg;

    public override void Initialize()
    {
        base.Initialize();
        if (m_msgReg == null)
        {
            m_msgReg = new NetMessageReg(new[]
            {
                NetMessageReg.Bind<GS2U_WakeInfoList>(OnNetMessage),
                NetMessageReg.Bind<GS2U_WakeInfo>(OnNetMessage),
                NetMessageReg.Bind<GS2U_GoddessActiveSkill>(OnNetMessage),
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
        listWakeInfo.Clear();
    }

    /// <summary>Back to login: the role's cards are dropped, and a call into battle is no longer announced.</summary>
    public void BackToLoginClearData()
    {
        listWakeInfo.Clear();
        needFightTip = false;
    }

    /// <summary>The server's wake info of a card; a card it has sent none for is at level 1, not awakened yet.</summary>
    public WakeInfo GetWakeInfo(int cardID)
    {
        return listWakeInfo.Find(w => w.m_cardID == cardID) ?? new WakeInfo { m_cardID = cardID, m_level = 1 };
    }

    /// <summary>
    /// Fills goddessStartPassiveSkillsMap from the level-1 rows of the cards: the passive skills a
    /// goddess starts with.
    /// </summary>
    public void InitGoddessStartPassiveSkillsMap()
    {
        goddessStartPassiveSkillsMap.Clear();
        Cfgtransform[] all = Cfgtransform.GetAll();
        if (all == null)
            return;
        for (int i = 0; i < all.Length; i++)
        {
            Cfgtransform cfg = all[i];
            if (cfg == null || cfg.level != 1 || cfg.passiveSkills == null)
                continue;
            int pos = cfg.CardID % 4 == 0 ? 4 : cfg.CardID % 4;
            if (!goddessStartPassiveSkillsMap.ContainsKey(pos))
                goddessStartPassiveSkillsMap.Add(pos, cfg.passiveSkills);
        }
    }

    /// <summary>
    /// True when a goddess is awakened: resources can then be found back through her (welfare).
    /// </summary>
    public bool RetrieveResAble()
    {
        for (int i = 0; i < listWakeInfo.Count; i++)
        {
            if (listWakeInfo[i].m_activeProgress >= AwakenProgress)
                return true;
        }
        return false;
    }

    void OnNetMessage(GS2U_WakeInfoList msg)
    {
        listWakeInfo = msg.m_wakeInfoList ?? new List<WakeInfo>();
        Changed();
    }

    void OnNetMessage(GS2U_WakeInfo msg)
    {
        if (msg.m_wakeInfo == null)
            return;
        int index = listWakeInfo.FindIndex(w => w.m_cardID == msg.m_wakeInfo.m_cardID);
        if (index >= 0)
            listWakeInfo[index] = msg.m_wakeInfo;
        else
            listWakeInfo.Add(msg.m_wakeInfo);
        Changed();
    }

    void OnNetMessage(GS2U_GoddessActiveSkill msg)
    {
        if (!needFightTip)
            return;
        needFightTip = false;
        Cfgskill skill = Cfgskill.Get(msg.m_skillID);
        string text = TextManager.GetText_S(TextDef.transform_skill);
        Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, skill == null ? text : text + ": " + skill.SkillName, null, null);
    }

    private void Changed()
    {
        Singleton<RedPointManager>.Instance.MarkRedPointChange(RedPointType.Goddess, RedPointType.GoddessRes);
        TransformPanel panel = UIManager.Instance.FindUISceneByType<TransformPanel>(false);
        if (panel != null && panel.hasLoaded)
            panel.UpdateUI();
    }
}
