using System;
using System.Collections.Generic;
using UnityEngine;
using Common;
using Network;
using Network.Messages;

/// <summary>
/// The pet round battle activity: which kind of battle runs (BattleType 0 PvE, 1 PvP) and, for
/// PvE, the stage reached. A won PvE battle can go on to the next stage.
/// </summary>
public class PetActivityManager : Singleton<PetActivityManager>
{
    /// <summary>0 while a PvE battle runs, 1 while a PvP battle runs.</summary>
    public int BattleType;
    /// <summary>The PvE stage being fought (from 1).</summary>
    public int Stage = 1;
    /// <summary>The last PvE stage.</summary>
    public int MaxStage = 10;

    private NetMessageReg m_msgReg;

    public override void Initialize()
    {
        base.Initialize();
        if (m_msgReg == null)
        {
            m_msgReg = new NetMessageReg(new[]
            {
                NetMessageReg.Bind<GS2U_PVEBattleResult>(OnNetMessage),
                NetMessageReg.Bind<GS2U_PvpBattleResult>(OnNetMessage),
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
    }

    /// <summary>Starts a pet battle of a kind (0 PvE from its first stage, 1 PvP).</summary>
    public void StartBattle(int battleType)
    {
        BattleType = battleType;
        if (battleType == 0)
            Stage = 1;
    }

    /// <summary>
    /// After a PvE result: a won battle goes on to the next stage (true); a lost one, or the last
    /// stage, ends the activity (false).
    /// </summary>
    public bool PVEBattleAgain(bool succeeded)
    {
        if (BattleType != 0 || !succeeded || Stage >= MaxStage)
            return false;
        Stage++;
        return true;
    }

    /// <summary>
    /// A battle's result: the result screen shows it (PetRoundBattleResultLogic) once the scene's
    /// battle, if one was set up, has played its rounds and signals its end.
    /// </summary>
    void OnNetMessage(GS2U_PVEBattleResult msg)
    {
        BattleType = 0;
        Singleton<PetRoundBattleResultLogic>.Instance.OnRecv_PVEReslut(msg);
        BattleOver();
    }

    void OnNetMessage(GS2U_PvpBattleResult msg)
    {
        BattleType = 1;
        Singleton<PetRoundBattleResultLogic>.Instance.OnRecv_PVPResult(msg);
        BattleOver();
    }

    static void BattleOver()
    {
        PelnoTra.Scene scene = PelnoTra.WorldState.activeScene;
        if (scene != null && scene.turnbasedMultiController.initialized)
            scene.turnbasedMultiController.BattleOver();
    }
}
