/// <summary>
/// Singleton that connects seven PetRoundBattle signals to the matching static handlers on
/// PetRoundBattlePanel, with slot_PetBattleTurn going to OnPetBattleRoundTurn. m_inited guards both
/// methods, so repeated Initialize calls do not subscribe twice and Uninitialize before Initialize
/// does nothing. Every handler added in Initialize must also be removed in Uninitialize, or it
/// stays attached.
/// </summary>
public class PetRoundBattlePanelManager : Singleton<PetRoundBattlePanelManager>
{
	private bool m_inited;
	public override void Initialize()
	{
		if (m_inited) return;
		m_inited = true;
		Game.Sig.PetRoundBattle.slot_PetBattleSequence += PetRoundBattlePanel.OnPetBattleSequence;
		Game.Sig.PetRoundBattle.slot_PetMove += PetRoundBattlePanel.OnPetMove;
		Game.Sig.PetRoundBattle.slot_PetUseSkill += PetRoundBattlePanel.OnPetUseSkill;
		Game.Sig.PetRoundBattle.slot_PetBeAttack += PetRoundBattlePanel.OnPetBeAttack;
		Game.Sig.PetRoundBattle.slot_PetBattleOver += PetRoundBattlePanel.OnPetBattleOver;
		Game.Sig.PetRoundBattle.slot_PetBattleTurn += PetRoundBattlePanel.OnPetBattleRoundTurn;
		Game.Sig.PetRoundBattle.slot_BeAttackPets += PetRoundBattlePanel.OnBeAttackPets;
	}
	public override void Uninitialize()
	{
		if (!m_inited) return;
		m_inited = false;
		Game.Sig.PetRoundBattle.slot_PetBattleSequence -= PetRoundBattlePanel.OnPetBattleSequence;
		Game.Sig.PetRoundBattle.slot_PetMove -= PetRoundBattlePanel.OnPetMove;
		Game.Sig.PetRoundBattle.slot_PetUseSkill -= PetRoundBattlePanel.OnPetUseSkill;
		Game.Sig.PetRoundBattle.slot_PetBeAttack -= PetRoundBattlePanel.OnPetBeAttack;
		Game.Sig.PetRoundBattle.slot_PetBattleOver -= PetRoundBattlePanel.OnPetBattleOver;
		Game.Sig.PetRoundBattle.slot_PetBattleTurn -= PetRoundBattlePanel.OnPetBattleRoundTurn;
		Game.Sig.PetRoundBattle.slot_BeAttackPets -= PetRoundBattlePanel.OnBeAttackPets;
	}
}
