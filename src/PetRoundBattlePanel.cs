using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>
/// The pet round battle screen (UI/Panel/PetRoundBattlePanel, through GlobalUI): the turn
/// number and what happens in the turn (the pet acting, moving, using a skill, being attacked)
/// as the battle signals report it (PetRoundBattlePanelManager binds the static handlers). The
/// screen opens with the first sequence and closes when the battle is over.
/// </summary>
public class PetRoundBattlePanel : UIScene
{
    private static int s_turn;
    private static int s_sequenceCount;
    private static string s_action = string.Empty;

    private UILabel m_turn;
    private UILabel m_action;

    /// <summary>The turn being played (from 1).</summary>
    public static int Turn { get { return s_turn; } }
    /// <summary>What happens now in the turn.</summary>
    public static string CurrentAction { get { return s_action; } }

    private static PetRoundBattlePanel Current
    {
        get { return Game.GlobalUI.sharedInstance.TryGet<PetRoundBattlePanel>(); }
    }

    private static void SetAction(string action)
    {
        s_action = action;
        PetRoundBattlePanel panel = Current;
        if (panel != null)
            panel.Refresh();
    }

    public static void OnPetBattleSequence(List<RoundBattleSequence> sequence)
    {
        s_sequenceCount = sequence == null ? 0 : sequence.Count;
        if (s_turn == 0)
            s_turn = 1;
        if (Current == null)
            Singleton<SinglePanelMgr>.Instance.getPetRoundBattlePanel.Refresh();
        SetAction("sequence " + s_sequenceCount);
    }

    public static void OnPetMove()
    {
        SetAction("move");
    }

    public static void OnPetUseSkill()
    {
        SetAction("skill");
    }

    public static void OnPetBeAttack()
    {
        SetAction("attacked");
    }

    public static void OnBeAttackPets()
    {
        SetAction("attack");
    }

    public static void OnPetBattleRoundTurn()
    {
        s_turn++;
        SetAction(string.Empty);
    }

    public static void OnPetBattleOver()
    {
        s_turn = 0;
        s_sequenceCount = 0;
        s_action = string.Empty;
        PetRoundBattlePanel panel = Current;
        if (panel != null)
        {
            Game.GlobalUI.sharedInstance.Remove<PetRoundBattlePanel>();
            UIManager.Instance.CloseScene(panel, true);
        }
    }

    protected override void OnUIResLoaded()
    {
        base.OnUIResLoaded();
        m_turn = rootTransform.Find("Anchor/Turn").GetComponent<UILabel>();
        m_action = rootTransform.Find("Anchor/Action").GetComponent<UILabel>();
        Refresh();
    }

    private void Refresh()
    {
        if (m_turn == null)
            return;
        m_turn.text = s_turn.ToString();
        m_action.text = s_action;
    }
}
