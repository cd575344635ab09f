using System;
using System.Collections.Generic;
using Common;
using Database;
using Network;
using Network.Messages;
using PelnoTra;

/// <summary>
/// The battle royale: the sign-up (applied or not), the gear the player picked up on the map
/// (weapon, helmet, breastplate, boots, by pickup object id), each player's own gear kept as the
/// fallback for an empty slot, and the requests of the sign-up screen.
/// </summary>
public class BattleRoyaleManager : Singleton<BattleRoyaleManager>
{
    /// <summary>The gear slots of the battle royale, in m_listVE order.</summary>
    public enum BattleRoyaleEquip
    {
        Weapon = 0,
        Helmet = 1,
        Breastplate = 2,
        Boot = 3,
        Count = 4,
    }

    /// <summary>The server's answer to the sign-up; null while not signed up.</summary>
    public GS2U_AliveApply_Ack aliveApply;

    /// <summary>Pickup object ids in the gear slots (0: empty).</summary>
    public List<int> m_listVE = new List<int>(new int[(int)BattleRoyaleEquip.Count]);

    /// <summary>Each player's own gear (weapon, helmet, breastplate, boots) by role id.</summary>
    public Dictionary<ulong, List<int>> preEquipDic = new Dictionary<ulong, List<int>>();

    /// <summary>The highest force of the players signed up, as the server last reported it (GS2U_AliveMaxForce_Ack).</summary>
    public uint maxForce;

    private NetMessageReg m_msgReg;
    private bool m_isInit;

    public override void Initialize()
    {
        if (m_isInit)
        {
            return;
        }
        m_isInit = true;
        m_msgReg = new NetMessageReg(
            NetMessageReg.Bind<GS2U_AliveApply_Ack>(OnNetMessage),
            NetMessageReg.Bind<GS2U_AliveCancel_Ack>(OnNetMessage),
            NetMessageReg.Bind<GS2U_AliveMaxForce_Ack>(OnNetMessage),
            NetMessageReg.Bind<GS2U_AliveRole_Sync>(OnNetMessage));
    }

    public override void Uninitialize()
    {
        if (!m_isInit)
        {
            return;
        }
        m_isInit = false;
        if (m_msgReg != null)
        {
            m_msgReg.Dispose();
            m_msgReg = null;
        }
    }

    /// <summary>Back to login: the role's sign-up and battle gear are dropped.</summary>
    public void BackToLoginClearData()
    {
        aliveApply = null;
        maxForce = 0;
        ResetEquip(null);
        preEquipDic.Clear();
    }

    public void AliveApply_Request()
    {
        Networker.Instance.SendMessage(new U2GS_AliveApply_Request());
    }

    public void CancelApply()
    {
        Networker.Instance.SendMessage(new U2GS_AliveCancel_Request());
    }

    public void RequestMaxForce()
    {
        Networker.Instance.SendMessage(new U2GS_AliveMaxForce_Request());
    }

    /// <summary>Leaving the battle royale map asks first.</summary>
    public void ShowOutTip()
    {
        ActivityLeaveTip.Show();
    }

    /// <summary>Back from the battle royale the player wears its own gear again.</summary>
    public void ResetEquip(LocalPlayer lp)
    {
        for (int i = 0; i < m_listVE.Count; ++i)
        {
            m_listVE[i] = 0;
        }
        if (lp != null && !MapUtil.MapIsBattleRoyale(Cfgmapsetting.Get(WorldState.activeScene == null ? 0 : WorldState.activeScene.mapId)))
        {
            preEquipDic.Clear();
        }
    }

    /// <summary>
    /// A buff was added to a character (the scene's buff handler calls this for each). Nothing is
    /// done with it here; a buff leaves the sign-up as it is (only the cancel answer and going
    /// back to login drop it).
    /// </summary>
    public void CheckDeBuff(GS2U_BuffInfo msg)
    {
    }

    /// <summary>The background sprite of a gear slot.</summary>
    public string GetEquipBackSprite(BattleRoyaleEquip slot)
    {
        return "Alive_Equip_" + (int)slot;
    }

    /// <summary>The equipment a pickup gives (its table row).</summary>
    public int GetEquipIDCareer(Cfgalive ve)
    {
        return ve == null ? 0 : ve.id;
    }

    /// <summary>A player's own gear in a slot, the fallback for an empty pickup slot.</summary>
    public int GetRealEquip(ulong playerID, int slot)
    {
        List<int> equips;
        if (preEquipDic != null && preEquipDic.TryGetValue(playerID, out equips) && slot >= 0 && slot < equips.Count)
        {
            return equips[slot];
        }
        return 0;
    }

    private void OnNetMessage(GS2U_AliveApply_Ack msg)
    {
        aliveApply = msg;
    }

    private void OnNetMessage(GS2U_AliveCancel_Ack msg)
    {
        aliveApply = null;
    }

    private void OnNetMessage(GS2U_AliveMaxForce_Ack msg)
    {
        maxForce = msg.m_maxForce;
        BattleRoyaleEnterPanel scene = Common.UIManager.Instance.FindUISceneByType<BattleRoyaleEnterPanel>(false);
        if (scene != null)
        {
            scene.SetMaxForce(maxForce);
        }
    }

    private void OnNetMessage(GS2U_AliveRole_Sync msg)
    {
        if (msg.m_roleID != LPersistentData.lpRoleId || msg.m_listVE == null)
        {
            return;
        }
        for (int i = 0; i < m_listVE.Count && i < msg.m_listVE.Count; ++i)
        {
            m_listVE[i] = msg.m_listVE[i];
        }
    }
}
