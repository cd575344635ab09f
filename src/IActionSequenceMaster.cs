/// <summary>
/// Runs named action sequences (ActionSequenceMaster): actions are queued under a sequence
/// name, run in order on each refresh, and a sequence can be cleared.
/// </summary>
public interface IActionSequenceMaster
{
    void AddAction(string actionSequenceName, ActionSequence.ActionUnit actionUnit);
    void Refrash();
    void Clear(string actionSequenceName = null);
}
