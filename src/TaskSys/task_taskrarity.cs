namespace TaskSys
{
    /// <summary>Task rarity (stars): tasks from TASK_NOTICE_LEVEL up are announced when done.</summary>
    public enum task_taskrarity
    {
        TASK_COMMON = 1,
        TASK_GOOD = 2,
        TASK_NOTICE_LEVEL = 3,
        TASK_EPIC = 4,
        TASK_LEGEND = 5,
    }
}
