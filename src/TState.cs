/// <summary>
/// A pet's battle status (MAPNode.Status, the server m_status). Ordered: OnVacation and every later value count as in battle (RolePetHead), NotAssist and later as out in battle.
/// </summary>
public enum TState
{
    Rest = 0,
    Assist,
    NotAssist,
    OnVacation,
    BattleOut,
    BattleIn,
    Playing,
    Option,
    Failed,
    Cancel,
    Record,
    Succeeded,
}
