using System;
using System.Collections.Generic;
using UnityEngine;
using Common;
using Database;
using Network;
using Network.Messages;
using PelnoTra;

/// <summary>
/// The local player's wing: its level (Cfgwing row id), updated by the rise results
/// (GS2U_WingRise), which the open wing screen then shows, and the strength a wing level gives: the properties of its row weighted as
/// the player's career weighs them (CfgfightForce), as equipment strength is worked out.
/// </summary>
public class WingPanelLogic : Singleton<WingPanelLogic>
{
    public int nowLevel = 1;
    public int nowExp;

    private NetMessageReg m_msgReg;

    public override void Initialize()
    {
        base.Initialize();
        if (m_msgReg == null)
        {
            m_msgReg = new NetMessageReg(new[]
            {
                NetMessageReg.Bind<GS2U_WingRise>(OnNetMessage),
            });
            Game.Sig.property.slot_AttributeChange_int += OnWingWorn;
        }
    }

    public override void Uninitialize()
    {
        base.Uninitialize();
        if (m_msgReg != null)
        {
            m_msgReg.Dispose();
            m_msgReg = null;
            Game.Sig.property.slot_AttributeChange_int -= OnWingWorn;
        }
    }

    public int GetWingFightValue(int level)
    {
        Cfgwing wing = Cfgwing.Get(level);
        if (wing == null || wing.Property == null)
            return 0;
        CfgfightForce cfg = LPersistentData.props == null ? null : CfgfightForce.GetByCareer(LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Career));
        float force = 0;
        for (int i = 0; i < wing.Property.Length; i++)
        {
            int[] prop = wing.Property[i];
            if (prop == null || prop.Length < 2)
                continue;
            force += prop[1] * (cfg == null ? 1f : cfg.GetAddProps(prop[0]));
        }
        return (int)force;
    }

    /// <summary>The look worn changed (the server's answer to U2GS_ChangeWingLevel): the open screen marks it and swaps Wear and Take off.</summary>
    void OnWingWorn(Character character, RolebaseAttribute type, int value, bool relativeValue)
    {
        if (type != RolebaseAttribute.WingLevel || character == null || !character.IsLocal())
            return;
        WingPanel panel = Singleton<SinglePanelMgr>.Instance.TryGetWingPanel();
        if (panel != null)
            panel.ResetModelList(value);
    }

    void OnNetMessage(GS2U_WingRise msg)
    {
        int oldLevel = nowLevel;
        nowLevel = msg.m_level;
        nowExp = msg.m_exp;
        Singleton<RedPointManager>.Instance.MarkRedPointChange(RedPointType.Wing);
        WingPanel panel = Singleton<SinglePanelMgr>.Instance.TryGetWingPanel();
        if (panel != null)
        {
            if (nowLevel != oldLevel)
            {
                panel.UpdateLevel(nowLevel);
                panel.PlayVFX();
            }
            panel.UpdateExp(nowExp, nowLevel);
            panel.UpdateSelectItemNum();
        }
    }
}
