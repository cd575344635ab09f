namespace TaskSys
{

    /// <summary>
    /// Pairs a guild task with its current guild-task state.
    /// </summary>
    public class sGuildTaskState
    {
        /// <summary>
        /// 公会任务枚举
        /// </summary>
        public eGuildTaskState mTaskState;
        /// <summary>
        /// 任务数据
        /// </summary>
        public Task mTask;

    }
}
