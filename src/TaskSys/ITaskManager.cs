using System;
using System.Collections.Generic;
using TaskSys;

/// <summary>What the other systems ask of the task manager (the task screens get the internal part through it too).</summary>
public interface ITaskManager : ITaskMangerInternal
{
    TaskSys.eTaskState QueryTaskState(int id);
    bool IsTaskCompleted(int taskId);
    List<Task> GetDailyTasks();
    void ClearTaskRunningData();
    void StopFindTaskTarget();
    void RequestCollectionObj(UInt64 code);
    void RequestUseableObj(UInt64 code);
    void RequestGuildTask();
    bool IsSendTalkToNpcMsg { get; set; }
    Task CurMainTask { get; }
    bool IsReady { get; }
    ITaskUIModuleOutter TaskUIModule { get; }
    Task GetWorkingTask();
}

/// <summary>What the task system's own parts (tasks, executers, task screens) ask of the task manager.</summary>
public interface ITaskMangerInternal
{
    void AddCompletedList(Task task);
    void SubmitCompeletedTask();
    void RequestOperateLoopTask(eGuildTaskOperateType type, ushort taskID);
    sGuildTaskInfo GetGuildTaskInfo();
    List<sGuildTaskState> GetGuildTaskHeap();
    void Handin(ushort taskID, ulong npcCode, ushort itemID, uint itemCount);
    bool ExistInTaskHeap(Task task);
    List<Task> TaskHeap { get; }
    int RewardCoinToItemID(int rewardId);
    event RefrashTaskDelegate RefrashTaskEvent;
    Task WorkingTask { get; set; }
}

/// <summary>What the task manager asks of the task screens (TaskSys.TaskUIModule).</summary>
public interface ITaskUIModuleInner
{
    void AddTaskUI(Task task);
    void RefrashTaskUI(Task task);
    void DeleteTaskUI(Task task);
    void ClearAllTaskTips();
    void CloseRunningUI();
    bool CouldOpenTaskTipsPanel();
    void OpenProectionUI(bool open);
    void OpenTaskNoticePanel(uint star, string desc, string name);
    void OpenTaskSysPanel(Task task, int sontype = 1);
}

/// <summary>What other screens ask of the task screens.</summary>
public interface ITaskUIModuleOutter
{
    void GetTaskTipsPanel();
    void ShowTaskTipsAndTeamPanel(bool isShow);
    void OpenNewDialoguePanel(uint npcId, ulong npcCode);
}
