/// <summary>
/// A full-screen show effect that ShowEffectUIController plays in turn (task or chapter completed, level up, force change).
/// </summary>
public enum ShowType
{
    None = 0,
    TaskCompleted,
    ChapterCompleted,
    LevelUp,
    ForceChange,
}
