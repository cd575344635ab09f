/*
 * Keeps the client's copy of the player's quests in step with game server messages. Task list,
 * accept, update, delete and completion messages rebuild or edit the active task list, a bitset of
 * completed task IDs and the current main-thread task, and each change is pushed to the task UI
 * module and to RefrashTaskEvent listeners. Initialize must run before any message arrives,
 * because it binds the network handlers and game signals and fetches the UI module that the
 * handlers call; Uninitialize removes the same bindings. Loop (guild) tasks keep their own state
 * list and counters, filled from sync and daily-count messages, and accept, operate and hand-in
 * requests go back to the server from here. NPC talk signals are routed here to the panel or
 * request for each NPC, and Refrash advances running tasks and any pending buff action each time
 * it is called.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TaskSys;
using Robust;
using GSGameLogic;
using JsonFx.Json;

public class TaskManager : Singleton<TaskManager>, ITaskManager,ITaskMangerInternal
{
    #region Attributes
    /// <summary>
    /// Set by the cinema play event. While it is true, ClearTaskRunningData returns at once and
    /// leaves every task's running data as it is.
    /// </summary>
    bool mIsCinemaPlaying = false;
    /// <summary>
    /// Pending work built by the GS2U_BuffInfo handler. Refrash calls it again on every tick until
    /// a run reaches its last step and sets it back to null.
    /// </summary>
    System.Action mBuffAddAction;
    /// <summary>
    /// Listeners combined through RefrashTaskEvent. They receive a task ID after updates and
    /// deletes, or 0 when a guild sync carries no list.
    /// </summary>
    private RefrashTaskDelegate mRefrashTaskDelegate;
    #region Task Logic Attributes
    /// <summary>
    /// Tasks the player has accepted, in arrival order. Every lookup by ID scans the list and takes
    /// the first match.
    /// </summary>
    private List<TaskSys.Task> mTaskHeap = new List<TaskSys.Task>();
    private Actuator mActuator = new Actuator(() =>
    {
        return true;
    });
    /// <summary>
    /// Set once task 1100 is completed and auto-submitted in the update handler. After that,
    /// AddTask executes task 1101 as soon as it is added.
    /// </summary>
    private bool youyinshirenTaskIsDone = false;
    /// <summary>
    /// Passed to the reward panel on guild sync states 9 and 10. mListLevel is rebuilt there and
    /// holds the local player's level when a player exists.
    /// </summary>
    private List<int> mListTaskID = new List<int>();
    private List<int> mListLevel = new List<int>();
    #endregion
    public ulong NpcCode;
    /// <summary>
    /// Recorded when a talk request is sent, so the later GS2U_TalkToNpcResult knows which NPC's
    /// dialogue to open.
    /// </summary>
    private int NpcId;
    public int CycleMissisonCount;
    /// <summary>
    /// Completed tasks as 64-bit slots: task ID n is bit n % 64 of the slot whose m_slot is n / 64.
    /// </summary>
    private List<Network.Messages.SubmittedTaskInfo> mCompletedTask = new List<Network.Messages.SubmittedTaskInfo>();
    private Task workingTask;
    private bool mIsGotTaskList = false;
    /// <summary>
    /// Branch task infos waiting to become active. PushBranchTask moves the first one into the heap
    /// only while no branch task is active, and the update handler refreshes their counters.
    /// </summary>
    private List<Network.Messages.taskInfo> mBranchTaskHeap = new List<Network.Messages.taskInfo>();
    #region Guild Task Logic
    private List<TaskSys.sGuildTaskState> mGuildTaskHeap = new List<TaskSys.sGuildTaskState>();
    private TaskSys.sGuildTaskInfo mGuildTaskInfo;
    /// <summary>
    /// Set when the player confirms the accept prompt in RequestGuildTask. Cleared by the next
    /// guild sync with state 2, which opens the task panel.
    /// </summary>
    private bool mCouldOpenGuildTask = false;
    #endregion
    /// <summary>
    /// current main thread task
    /// </summary>
    private Task mCurMainThreadTask;
    /// <summary>
    /// task ui module interface
    /// </summary>
    private ITaskUIModuleInner mUIModule;
    
    private Network.NetMessageReg mMsgReger;
    #endregion
    #region Initialization & Registration

    public override void Initialize()
    {
        // Each Bind selects the OnNetMessage overload by message type. Adding a message therefore
        // needs both a Bind here and a matching overload below.
        mMsgReger = new Network.NetMessageReg(
            Network.NetMessageReg.Bind<Network.Messages.GS2U_TaskList>(OnNetMessage),
            Network.NetMessageReg.Bind<Network.Messages.GS2U_AcceptTask>(OnNetMessage),
            Network.NetMessageReg.Bind<Network.Messages.GS2U_UpdateTask>(OnNetMessage),
            Network.NetMessageReg.Bind<Network.Messages.GS2U_DeleteAcceptTask>(OnNetMessage),
            Network.NetMessageReg.Bind<Network.Messages.GS2U_CompleteTaskList>(OnNetMessage),
            Network.NetMessageReg.Bind<Network.Messages.GS2U_AddNewCompleteTask>(OnNetMessage),
            Network.NetMessageReg.Bind<Network.Messages.GS2U_AddNewAcceptTask>(OnNetMessage),
            Network.NetMessageReg.Bind<Network.Messages.GS2U_TalkToNpcResult>(OnNetMessage),
            Network.NetMessageReg.Bind<Network.Messages.GS2U_SyncStateLoopTask>(OnNetMessage),
            Network.NetMessageReg.Bind<Network.Messages.GS2U_SendPlayerDailyCountList>(OnNetMessage)
            );

        Game.Sig.property.slot_LevelUpTo += Property_slot_LevelUpTo;
        Game.Sig.scene.slot_LeaveWorldState += Scene_slot_LeaveWorldState;
        Game.Sig.scene.slot_EnterScene += Scene_slot_EnterScene;
        Game.Sig.scene.slot_ChangeMap += Scene_slot_ChangeMap;
        Game.Sig.npc.slot_NPCTalk += Npc_slot_NPCTalk;
        Singleton<CinemaManager>.Instance.CinemaPlayEvent += Instance_CinemaPlayEvent;
        // The buff cache delegate resolves to the GS2U_BuffInfo overload through its signature.
        PelnoTra.BuffCache.delegate_BuffInfo += OnNetMessage;
        // The handlers call mUIModule without a null check, so it has to be assigned here before
        // any task message is handled.
        mUIModule = TaskUIModule.Instance();
    }

    /// <summary>
    /// Removes each handler that Initialize added. The message registration is disposed only when
    /// Initialize created it.
    /// </summary>
    public override void Uninitialize()
    {
        Game.Sig.property.slot_LevelUpTo -= Property_slot_LevelUpTo;
        Game.Sig.scene.slot_LeaveWorldState -= Scene_slot_LeaveWorldState;
        Game.Sig.scene.slot_EnterScene -= Scene_slot_EnterScene;
        Game.Sig.npc.slot_NPCTalk -= Npc_slot_NPCTalk;
        Game.Sig.scene.slot_ChangeMap -= Scene_slot_ChangeMap;
        Singleton<CinemaManager>.Instance.CinemaPlayEvent -= Instance_CinemaPlayEvent;
        PelnoTra.BuffCache.delegate_BuffInfo -= OnNetMessage;
        if (mMsgReger != null)
        {
            mMsgReger.Dispose();
        }
    }

    /// <summary>
    /// Releases every active task before clearing the list, and resets the ready flag. IsReady then
    /// stays false until a new task list and a non-empty completed list arrive. Guild state is
    /// replaced with a fresh info value.
    /// </summary>
    public void BackToLoginClearData()
    {
        for (int i = 0; i < mTaskHeap.Count; i++)
        {
            mTaskHeap[i].Release();
        }
        mTaskHeap.Clear();
        mCompletedTask.Clear();

        if (mCurMainThreadTask != null)
            mCurMainThreadTask.Release();
        mCurMainThreadTask = null;
        mIsGotTaskList = false;
        mGuildTaskHeap.Clear();
        mGuildTaskInfo = new sGuildTaskInfo();
    }

    #endregion

    public static ITaskManager GetInstance()
    {
        return TaskManager.Instance;
    }

    public void OpenTaskPanel(int sontype = 1)
    {
        mUIModule.OpenTaskSysPanel(mCurMainThreadTask,sontype);
    }

    public bool CouldOpenTaskTipsPanel()
    {
        return mUIModule.CouldOpenTaskTipsPanel();
    }

    /// <summary>
    /// Checks run in priority order. A set completed bit wins, then any entry in the active list
    /// gives Flying, and only an ID outside the list is compared with the main task. An ID found
    /// nowhere yields NotInTheQuene.
    /// </summary>
    public TaskSys.eTaskState QueryTaskState(int id)
    {
        if (IsTaskCompleted(id))
            return TaskSys.eTaskState.Completed;
        if (IsTaskFlying(id))
            return TaskSys.eTaskState.Flying;
        if (mCurMainThreadTask == null)
            return TaskSys.eTaskState.NotInTheQuene;
        if (mCurMainThreadTask.ID == id)
            return mCurMainThreadTask.TaskState;
        return TaskSys.eTaskState.NotInTheQuene;
    }

    /// <summary>
    /// Example: task 130 gives slot 2 and bit 2, so mask 4 is ORed into the slot-2 value. A
    /// matching slot is changed in place and the method returns; otherwise a new slot holding only
    /// that bit is added.
    /// </summary>
    private void SetTaskCompleted(int taskId)
    {
        int slotId = taskId / 64;
        int biteId = taskId % 64;

        for (int i = 0; i < mCompletedTask.Count; i++)
        {
            var completedSlot = mCompletedTask[i];
            if (completedSlot.m_slot == slotId)
            {
                completedSlot.m_value |= 1UL << biteId;
                return;
            }
        }
        // Reaching this point means no slot matched in the loop above, so the slot built here is
        // the one that gets appended.
        var newSlot = new Network.Messages.SubmittedTaskInfo();
        newSlot.m_slot = (ushort)slotId;
        newSlot.m_value = 1UL << biteId;
        if (mCompletedTask.Count == 0)
        {
            mCompletedTask.Add(newSlot);
        }
        else
        {
            var query = mCompletedTask.Find(item =>
            {
                return item.m_slot == newSlot.m_slot;
            });
            if (query == null)
            {
                mCompletedTask.Add(newSlot);
            }
            else
            {
                mCompletedTask.ForEach(item => 
                {
                    if (item.m_slot == newSlot.m_slot)
                    {
                        item.m_value = newSlot.m_value;
                    }
                });
            }
        }

    }

    public bool IsTaskFlying(int taskId)
    {
        // Linear scan by ID. An empty list returns false without searching.
        if (mTaskHeap == null || mTaskHeap.Count == 0) return false;

        return mTaskHeap.FindIndex(task =>
        {
            return task.ID == taskId;
        }) != -1;
    }

    /// <summary>
    /// Reads one bit from the slot for the ID. Example: ID 130 tests bit 2 of slot 2. A missing
    /// slot means the task is not completed.
    /// </summary>
    public bool IsTaskCompleted(int taskId)
    {
        int slotId = taskId / 64;
        int biteId = taskId % 64;

        for (int i = 0; i < mCompletedTask.Count; i++)
        {
            Network.Messages.SubmittedTaskInfo taskInfo = mCompletedTask[i];
            if (taskInfo.m_slot == slotId)
                return (taskInfo.m_value >> biteId & 1) != 0;
        }

        return false;
    }

    #region TaskMangerInternal interface implement

    /// <summary>
    /// Only tasks in the Completed state set a bit. Null tasks and any other state are ignored, so
    /// deleting an unfinished task leaves it marked as not completed.
    /// </summary>
    void ITaskMangerInternal.AddCompletedList(Task task)
    {
        if (task == null)
            return;
        if (task.TaskState == eTaskState.Completed)
        {
            SetTaskCompleted(task.ID);
        }
    }

    /// <summary>
    /// Submits the main task only when it exists and is already Completed; otherwise nothing is
    /// sent.
    /// </summary>
    void ITaskMangerInternal.SubmitCompeletedTask()
    {
        if (mCurMainThreadTask!=null&& mCurMainThreadTask.TaskState== eTaskState.Completed)
        {
            mCurMainThreadTask.Sumbit();
        }
    }

    void ITaskMangerInternal.RequestOperateLoopTask(eGuildTaskOperateType type, ushort taskID)
    {
        RequestOperateLoopTask(type, taskID);
    }

    sGuildTaskInfo ITaskMangerInternal.GetGuildTaskInfo()
    {
        return mGuildTaskInfo;
    }

    List<sGuildTaskState> ITaskMangerInternal.GetGuildTaskHeap()
    {
        return mGuildTaskHeap;
    }

    void ITaskMangerInternal.Handin(ushort taskID, ulong npcCode, ushort itemID, uint itemCount)
    {
        RequestHandin(taskID, npcCode, itemID, itemCount);
    }

    bool ITaskMangerInternal.ExistInTaskHeap(Task task)
    {
        // Matches the task object itself, not its ID, so a separate Task built from the same data
        // is not found.
        return mTaskHeap.Contains(task);
    }

    List<Task> ITaskMangerInternal.TaskHeap
    {
        // Returns the live list, so callers that add or remove entries change the manager's own
        // heap.
        get
        {
            return mTaskHeap;
        }
    }

    /// <summary>
    /// find item icon id with reward item id
    /// </summary>
    /// <param name="rewardId"></param>
    /// <returns></returns>
    int ITaskMangerInternal.RewardCoinToItemID(int rewardId)
    {
        // Fixed table from reward IDs to icon item IDs. Any ID not listed yields 0, as do several
        // listed ones.
        switch (rewardId)
        {
            case -1:
                return 4;
            case -2:
                return 5;
            case -3:
                return 2;
            case -4:
                return 14;
            case -5:
                return 0;
            case -6:
                return 3;
            case -7:
                return 0;
            case -8:
                return 0;
            case -9:
                return 73;
            case -10:
                return 0;
            case -11:
                return 0;
            case -12:
                return 13;
            case 2:
                return 33;
            case 3:
                return 32;
            case 4:
                return 11;
            case 5:
                return 15;
            default:
                return 0;
        }
    }

    event RefrashTaskDelegate ITaskMangerInternal.RefrashTaskEvent
    {
        add
        {
            // The first handler is stored directly and later ones are combined with it. Removal is
            // attempted only when at least one handler is stored.
            if (mRefrashTaskDelegate == null)
                mRefrashTaskDelegate = value;
            else
                mRefrashTaskDelegate += value;
        }
        remove
        {
            if (mRefrashTaskDelegate != null)
                mRefrashTaskDelegate -= value;
        }
    }

    Task ITaskMangerInternal.WorkingTask
    {
        get
        {
            return workingTask;
        }

        set
        {
            workingTask = value;
        }
    }
    #endregion

    #region ITaskManager interface implement

    List<Task> ITaskManager.GetDailyTasks()
    {
        // FindAll builds a new list of Everyday tasks, so changing the result does not change the
        // heap.
        return mTaskHeap.FindAll(task =>
        {
            return task.TaskType == eTaskType.Everyday;
        });
    }

    void ITaskManager.ClearTaskRunningData()
    {
        // Returns at once while a cinema plays. Otherwise it clears each task's running data, then
        // the action sequence queue, the working task and the running UI, in that order.
        if (mIsCinemaPlaying)
        {
            return;
        }

        foreach (Task task in mTaskHeap)
        {
            if (task != null)
                task.ClearRunningData();
		}
        
		ActionSequenceMaster.Instance.Clear();

        workingTask = null;
        mUIModule.CloseRunningUI();

    }

    void ITaskManager.StopFindTaskTarget()
    {
        // Clears running data first. Then, if the player is still playing the run animation, the
        // move target is set to the current position so movement stops where the player stands.
        GetInstance().ClearTaskRunningData();

        PelnoTra.LocalPlayer player = GameUtil.GetLocalPlayer();
        PelnoTra.PlayerBT.Blackboard blackboard = PelnoTra.LPersistentData.backboard;
        if (player != null && blackboard != null && player.animation.IsPlaying("run"))
        {
            blackboard.Write_MoveTo(player.transform.localPosition);
        }
    }

    void ITaskManager.RequestCollectionObj(UInt64 code)
    {
        Network.Messages.U2GS_CollectObj send = new Network.Messages.U2GS_CollectObj();
        send.m_code = code;
        Network.Networker.Instance.SendMessage(send);
    }

    void ITaskManager.RequestUseableObj(UInt64 code)
    {
        Network.Messages.U2GS_UseItemObj send = new Network.Messages.U2GS_UseItemObj();
        send.m_code = code;
        Network.Networker.Instance.SendMessage(send);
    }

    void ITaskManager.RequestGuildTask()
    {
        RequestGuildTask();
    }

    /// <summary>
    /// Read by the talk result handler. While it is true, that handler opens no dialogue panel, and
    /// it always resets the flag to false afterwards.
    /// </summary>
    bool ITaskManager.IsSendTalkToNpcMsg { get; set; }


    Task ITaskManager.CurMainTask
    {
        get { return mCurMainThreadTask; }
    }

    bool ITaskManager.IsReady
    {
        // Both the task list and a non-empty completed list must have arrived, so a completed list
        // that is null or empty keeps this false.
        get { return mIsGotTaskList && mCompletedTask.Count > 0; }
    }

    ITaskUIModuleOutter ITaskManager.TaskUIModule
    {
        get { return TaskSys.TaskUIModule.InstanceOuter(); }
    }

    Task ITaskManager.GetWorkingTask()
    {
        return workingTask;
    }

    #endregion


    public bool hasHuntingTask(out Task task)
    {
        task = null;

        // Returns the first hunting task in the heap through the out parameter; on no match the
        // out value stays null.
        if (mTaskHeap == null || mTaskHeap.Count == 0) return false;
        for (int i = 0; i < mTaskHeap.Count; i++)
        {
            if (mTaskHeap[i].TaskType == eTaskType.HuntingTask)
            {
                task = mTaskHeap[i];
                return true;
            }
        }
        return false;
    }

    public bool ExecuteTask(int taskID)
    {
        // Executes only the first task with a matching ID and reports whether one was found.
        if (mTaskHeap == null || mTaskHeap.Count == 0) return false;
        for (int i = 0; i < mTaskHeap.Count; i++)
        {
            if (mTaskHeap[i].ID == taskID)
            {
                mTaskHeap[i].Execute();
                return true;
            }
        }
        return false;
    }

    // data receiving
    #region Receive Task Info
    void OnNetMessage(Network.Messages.GS2U_TaskList msg)
    {
        // Set before the null and empty checks. An empty list still marks the task list as
        // received, but the current heap is left untouched.
        mIsGotTaskList = true;
        var taskList = msg.m_list;
        if (taskList == null) return;
        if (taskList.Count == 0)
            return;

        // Clear Instance UI After Relogin
        mUIModule.ClearAllTaskTips();

        // Full rebuild: old tasks are released and dropped, the main task and the branch queue are
        // reset, and then each listed task that has a Cfgtask row is added through AddTask.
        for (int i = 0; i < mTaskHeap.Count; i++)
        {
            mTaskHeap[i].Release();
        }
        mTaskHeap.Clear();
        mCurMainThreadTask = null;
        mBranchTaskHeap.Clear();
        // This static flag is true only while the loop below adds tasks, and false again once
        // every entry has been processed.
        TaskSys.Task.mIsFirstCreated = true;
        for (int i = 0; i < taskList.Count; ++i)
        {
            if (taskList[i] != null)
            {
                Database.Cfgtask task = Database.Cfgtask.Get(taskList[i].m_taskID);
                if (task != null)
                {
                    AddTask(taskList[i]);
                }
            }

        }
        TaskSys.Task.mIsFirstCreated = false;
    }

    void OnNetMessage(Network.Messages.GS2U_AcceptTask msg)
    {
        Network.Messages.taskInfo taskIfo = msg.m_info;
        if (taskIfo == null)
            return;

        // Accepts that arrive before the full list are dropped, because the list handler clears
        // and rebuilds the heap anyway.
        if (!mIsGotTaskList)
            return;

        // filter    
        var task = QueryTask(taskIfo.m_taskID);
        // An ID that is already active is ignored entirely, which also skips the log mark further
        // down.
        if (task == null)
        {
            Database.Cfgtask cfgTask = Database.Cfgtask.Get(taskIfo.m_taskID);
            if (cfgTask != null)
            {
                AddTask(taskIfo);

                // Config type 3 opens a notice panel with the task's star, description and name.
                // Type 6 first clears the task's completed bit, so it no longer reads as
                // completed, and then executes it at once.
                if (cfgTask.type == 3)
                    mUIModule.OpenTaskNoticePanel((uint)Database.Cfgtask.Get(taskIfo.m_taskID).task_star, TaskCfgParse.DescParse(cfgTask, cfgTask.desc), cfgTask.name);
                if (cfgTask.type == 6) {

                    RemoveCompletedTask(taskIfo);

                    ExecuteTask(taskIfo.m_taskID);

                }
            }

            // For players at level 15 or below this logs the task ID plus 300000, so task 1200
            // logs 301200. It also runs when the task has no config row.
            if (PelnoTra.LPersistentData.localPlayer != null)
            {
                PelnoTra.LocalPlayer m_player = (PelnoTra.LPersistentData.localPlayer);
                if (m_player != null && m_player.props != null)
                {
                    if (m_player.props.GetBaseProp<int>(RolebaseAttribute.Level) <= 15)
                        PlatformInterface.LogMark(taskIfo.m_taskID + 300000);
                }
                
            }
        }
    }

    void OnNetMessage(Network.Messages.GS2U_UpdateTask msg)
    {
        var taskInfo = msg.m_info;
        if (taskInfo == null) return;

        var task = QueryTask(taskInfo.m_taskID);

        // Refreshes an active task's data, its UI and the listeners, in that order.
        if (task != null)
        {
            task.Refrash(taskInfo);
            // ui operate
            mUIModule.RefrashTaskUI(task);

            if (mRefrashTaskDelegate != null)
            {
                mRefrashTaskDelegate(taskInfo.m_taskID);
            }
            // Task 1100 submits itself once it is completed and sets the flag that makes AddTask
            // execute task 1101.
            if (task.ID == 1100 && task.TaskState == eTaskState.Completed)
            {
                task.Sumbit();
                youyinshirenTaskIsDone = true;
            }
        }
        else {
            // IDs not in the heap update the progress counters of queued branch infos; listeners
            // are called once for each matching entry.
            foreach (var item in mBranchTaskHeap)
            {
                if (item.m_taskID == taskInfo.m_taskID)
                {
                    item.m_curNumber = taskInfo.m_curNumber;
                    item.m_maxNumber = taskInfo.m_maxNumber;

                    if (mRefrashTaskDelegate != null)
                    {
                        mRefrashTaskDelegate(taskInfo.m_taskID);
                    }

                }
            }
        }

        // Guild entries can hold Task objects created by the sync handler that are not in
        // mTaskHeap, so they are refreshed here as well.
        sGuildTaskState guildTask = mGuildTaskHeap.Find(item =>
        {
            return item.mTask != null && item.mTask.ID == taskInfo.m_taskID;
        });
        if (guildTask != null)
        {
            guildTask.mTask.Refrash(taskInfo);
        }

    }

    void OnNetMessage(Network.Messages.GS2U_DeleteAcceptTask msg)
    {
        // Order matters: AddCompletedList reads the task's state, so it runs before Release, and
        // afterwards the task is removed from the list and the main pointer so neither keeps the
        // released task. Unknown IDs do nothing.
        var task = QueryTask(msg.m_taskID);
        if (task != null)
        {
            var internalManager = this as ITaskMangerInternal;
            internalManager.AddCompletedList(task);

            mUIModule.DeleteTaskUI(task);
            task.Release();

            mTaskHeap.Remove(task);
            if (mCurMainThreadTask == task)
                mCurMainThreadTask = null;
            task = null;
            if (mRefrashTaskDelegate != null)
            {
                mRefrashTaskDelegate(msg.m_taskID);
            }
        }
    }

    void OnNetMessage(Network.Messages.GS2U_CompleteTaskList msg)
    {
        // The manager keeps the message's own list object as its completed bitset. A null or empty
        // list leaves the bitset cleared.
        mCompletedTask.Clear();
        if (msg.m_list == null) return;
        if (msg.m_list.Count == 0)
            return;

        mCompletedTask = msg.m_list;
    }

    void OnNetMessage(Network.Messages.GS2U_AddNewCompleteTask msg)
    {
        // Emits once for every type-3 menu entry whose Parameters equal the task ID. With several
        // matching entries the signal fires several times; with none it never fires.
        Database.CfgmainMenu[] mainmenu = Database.CfgmainMenu.GetAll();
        for (int i = 0; i < mainmenu.Length; i++)
        {
            if (mainmenu[i].type==3)
            {
                if (mainmenu[i].Parameters == msg.m_taskID)
                {
                    Game.Sig.mission.emit_AddNewCompleteTask(msg.m_taskID);
                }
            }
        }
    }

    void OnNetMessage(Network.Messages.GS2U_AddNewAcceptTask msg)
    {
        Database.CfgmainMenu[] mainmenu = Database.CfgmainMenu.GetAll();
        for (int i = 0; i < mainmenu.Length; i++)
        {
            if (mainmenu[i].type == 3)
            {
                if (mainmenu[i].Parameters == msg.m_taskID)
                {
                    Game.Sig.mission.emit_AddNewAcceptTask(msg.m_taskID);
                }
            }
        }

    }

    void OnNetMessage(Network.Messages.GS2U_TalkToNpcResult msg)
    {
        Network.Messages.GS2U_TalkToNpcResult temp = msg;
        ulong npcid = temp.m_code;

        // Result 1 opens the dialogue for the NpcId recorded by the last NPC talk, unless the talk
        // flag is set or a TSDPanel is open. Any other result posts a failure chat message.
        if (temp.m_result == 1)
        {
            TSDPanel panel = Common.UIManager.Instance.FindUISceneByType<TSDPanel>();
            if (!TaskManager.GetInstance().IsSendTalkToNpcMsg && panel == null)
                TaskUIModule.InstanceOuter().OpenNewDialoguePanel((uint)NpcId, npcid);
        }
        else
        {
            Singleton<ChatManager>.Instance.SystemMsg(Locale.TextManager.GetText_S(Locale.TextDef.common_MissionNet_NPC_DiagFilaed));
        }
        if (TaskManager.GetInstance().IsSendTalkToNpcMsg) TaskManager.GetInstance().IsSendTalkToNpcMsg = false;


    }

    void OnNetMessage(Network.Messages.GS2U_BuffInfo msg)
    {
        if (msg == null) return;

        // Buff ID 0 is ignored, and no pending action is created for it.
        if (msg.m_buffID == (uint)0)

            return;

        // The work is kept in a field because the local player may be missing or may have another
        // code. Refrash reruns it until the last step clears the field. A later buff message
        // replaces any pending one, and the early returns below leave it set.
        mBuffAddAction = () =>
         {
             var localplayer = GameUtil.GetLocalPlayer();

             if (localplayer != null && localplayer.code == msg.m_code)
             {
                 var buffInfo = Database.Cfgbuff.Get((int)msg.m_buffID);

                 if (buffInfo == null)
                     return;

                 if (buffInfo.BuffEffect != 33) return;

                 // Flag 0 opens the protection UI with true and flag 1 with false. Any other flag
                 // opens nothing but still clears the pending action.
                 if (msg.m_flag == 0)

                     mUIModule.OpenProectionUI(true);

                 else if (msg.m_flag == 1)

                     mUIModule.OpenProectionUI(false);

                 mBuffAddAction = null;
             }
         };
        mBuffAddAction();
    }
    #endregion
    #region Receive Guild Task Info
    void OnNetMessage(Network.Messages.GS2U_SyncStateLoopTask msg)
    {
        if (msg == null)
            return;
        string text = Singleton<Locale.TextManager>.Instance.GetText(Locale.TextDef.orphans_strings_4);
        // States 5 and 6 show a system prompt, and states 9 and 10 open the reward panel; the last
        // panel argument is true only for state 9.
        if(msg.m_state==5|| msg.m_state == 6)
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, text, null, null);
        if (msg.m_state==9 || msg.m_state == 10)
        {
            GetRewardPanel panel = GetRewardPanel.Open();
            mListLevel= new List<int>();
            PelnoTra.LocalPlayer local = GameUtil.GetLocalPlayer();
            if (local != null)
                mListLevel = new List<int>() { local.GetProp_Level() };
            panel.SetData(mListTaskID, mListLevel, true, msg.m_state == 9);
        }

        // The guild list is rebuilt from scratch on each sync. A null list leaves it empty,
        // notifies listeners with 0, and leaves the five-star count unchanged.
        mGuildTaskHeap.Clear();
        if (msg.m_list == null)
        {
            if (mRefrashTaskDelegate != null)
            {
                mRefrashTaskDelegate(0);
            }
            return;
        }

        Task chooseTask = null;
        // The in-progress count is recomputed from the items in state 1.
        mGuildTaskInfo.mSingleLoopProcessCount = 0;
        foreach (var item in msg.m_list)
        {
            var guildTaskState = new TaskSys.sGuildTaskState();
            // Only items in state 0 reuse the matching active Task object. Other states, or IDs
            // missing from the heap, get a new Task from the message data. chooseTask keeps the
            // result for the last item, so it can be null.
            chooseTask = mTaskHeap.Find(task1 => task1.ID == item.m_task.m_taskID && item.m_state == 0);
            guildTaskState.mTask = chooseTask != null ? chooseTask : new TaskSys.Task(item.m_task);
            guildTaskState.mTaskState = (eGuildTaskState)item.m_state;

            if (item.m_state == 1)
            {
                ++mGuildTaskInfo.mSingleLoopProcessCount;
            }

            mGuildTaskHeap.Add(guildTaskState);
        }
        // State 2 opens the task panel once, and only after the player has confirmed the accept
        // prompt.
        if (msg.m_state == 2 && mCouldOpenGuildTask)
        {
            mUIModule.OpenTaskSysPanel(chooseTask);
            mCouldOpenGuildTask = false;
        }

        //过滤头顶显示任务最后刷新
        if (msg.m_state != 0 && msg.m_state != 1)
        {
            // For sync states other than 0 and 1, listeners get the ID of the first entry in the
            // Doing state, if there is one.
            sGuildTaskState doingTask = mGuildTaskHeap.Find(_guildtask => _guildtask.mTaskState == eGuildTaskState.Doing);
            if (doingTask != null && mRefrashTaskDelegate != null)
            {
                mRefrashTaskDelegate(doingTask.mTask.ID);
            }
        }


        mGuildTaskInfo.mOneKeyFiveStartCount = msg.m_allFive;
    }

    void OnNetMessage(Network.Messages.GS2U_SendPlayerDailyCountList msg)
    {
        if (msg.m_playerDailyCountList != null)
        {
            foreach (var daily in msg.m_playerDailyCountList)
            {
                // Only loop-task entries are read. Daily IDs 0, 2, 3 and 4 fill mLoopCount,
                // mFreeRefrashCount, mPayRefrashCount and mStartCount, and other IDs are ignored.
                if (daily.m_dailyType == (uint)Network.Messages.PlayerDailyCountType.PlayerDailyCountType_LoopTask)
                {
                    switch (daily.m_dailyID)
                    {
                        case 0:
                            mGuildTaskInfo.mLoopCount = daily.m_dailyValue;
                            break;
                        case 2:
                            mGuildTaskInfo.mFreeRefrashCount = daily.m_dailyValue;
                            break;
                        case 3:
                            mGuildTaskInfo.mPayRefrashCount = daily.m_dailyValue;
                            break;
                        case 4:
                            mGuildTaskInfo.mStartCount = daily.m_dailyValue;
                            break;
                    }
                }
            }
        }
    }

    void RequestGuildTask()
    {

        // The accept cap comes from the first element of the dailytask_number array, and the level
        // limit from dailytask_levellimit.
        int intArray = Database.Cfgglobalsetup.GetIntArray("dailytask_number")[0];
        int level = Database.Cfgglobalsetup.GetInt("dailytask_levellimit");
        if (GameUtil.GetLocalPlayer().GetProp_Level() < Database.Cfgglobalsetup.GetInt("dailytask_levellimit"))
        {
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, string.Format(Locale.TextManager.GetText_S(Locale.TextDef.guildtask_opensetlevel), level), null, null);
            return;
        }
        
        // Once the loop count reaches the cap, a prompt is shown and no request is sent.
        if (mGuildTaskInfo.mLoopCount >= intArray)
        {
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Singleton<Locale.TextManager>.Instance.GetText(Locale.TextDef.guildtask_accepttimes), null, null);
            return;
        }

        // Without an Everyday task, a prompt shows the remaining accepts (cap 20 with 5 done shows
        // 15); confirming sends the accept request and sets mCouldOpenGuildTask. With one, its
        // panel opens instead.
        Task task = mTaskHeap.Find(item => item.TaskType == eTaskType.Everyday);
        if (task == null)
        {
            ButtonInformation acceptButton = new ButtonInformation();
            ButtonInformation cancelButton = new ButtonInformation();
            string stringText = Singleton<Locale.TextManager>.Instance.GetText(Locale.TextDef.C_4);
            acceptButton.buttonName = stringText;
            acceptButton.buttonFunc = () =>
           {
               Network.Messages.U2GS_RequestAcceptLoopTask req = new Network.Messages.U2GS_RequestAcceptLoopTask();
               Network.Networker.Instance.SendMessage(req);
               mCouldOpenGuildTask = true;
           };
            cancelButton.buttonName = Singleton<Locale.TextManager>.Instance.GetTextCancel();
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, string.Format(Locale.TextManager.GetText_S(Locale.TextDef.guildtask_ui_accepttxt), intArray - mGuildTaskInfo.mLoopCount), acceptButton, cancelButton);
        }
        else
        {
            mUIModule.OpenTaskSysPanel(task);
        }
    }
    void RequestOperateLoopTask(eGuildTaskOperateType type, ushort taskID)
    {
        Network.Messages.U2GS_RequestOperateLoopTask req = new Network.Messages.U2GS_RequestOperateLoopTask();
        // The operation enum is narrowed to a byte for the message, so only values from 0 to 255
        // keep their value.
        req.m_opType = (byte)type;
        req.m_taskID = taskID;

        Network.Networker.Instance.SendMessage(req);
    }

    void RequestHandin(ushort taskID, ulong npcCode, ushort itemID, uint itemCount)
    {
        Network.Messages.U2GS_RequestHandIn req = new Network.Messages.U2GS_RequestHandIn();
        req.m_taskID = taskID;
        req.m_npcCode = npcCode;
        req.m_itemID = itemID;
        req.m_itemCount = itemCount;
        Network.Networker.Instance.SendMessage(req);
    }
    #endregion
    #region Event Callback

    void Property_slot_LevelUpTo(int level)
    {
        // A level change may alter task tips, so each non-null active task refreshes its tips
        // information.
        mTaskHeap.ForEach(item => { if (item != null) { item.RefrashTipsInfo(); } });
    }

    void Scene_slot_LeaveWorldState(PelnoTra.Scene scene)
    {
    }

    void Scene_slot_ChangeMap(Database.Cfgmapsetting map)
	{
		// Map type 2 disables the box collider on every transfer trigger, and any other type
		// enables them. Nothing changes when the map is null, the trigger root is missing or no
		// triggers are found.
		Database.Cfgmapsetting cfgmap = map;
		if (cfgmap == null) return;
		Transform transferTransform = Common.Root.root.Find("[SceneRoot]/[SceneObjects]/[TransferTrigger]");
		if (transferTransform == null) return;
		MapElement.TransferTrigger[] allTransferTriggers = transferTransform.GetComponentsInChildren<MapElement.TransferTrigger>();
		if (allTransferTriggers != null && allTransferTriggers.Length > 0)
        {
			if (cfgmap.type == 2)
			{
				foreach (MapElement.TransferTrigger t in allTransferTriggers)
				{
					t.GetComponent<BoxCollider>().enabled = false;
				}
			}
            else
            {
                foreach (MapElement.TransferTrigger t in allTransferTriggers)
                {
                    t.GetComponent<BoxCollider>().enabled = true;
                }
            }
		}
	}

    void Scene_slot_EnterScene(int mapid)
    {
    }

    void Npc_slot_NPCTalk(ulong code, int id)
    {
        // Filter and help NPCs do nothing. The branches below are tested in order and the first
        // match wins, so an earlier ID or guild check takes priority over the later button-type
        // checks.
        Database.Cfgnpc cfgnpc = Database.Cfgnpc.Get(id);
        if (cfgnpc == null) return;
        if (cfgnpc.type == (int)NpcType.NTYPE_FILTER || cfgnpc.type == (int)NpcType.NTYPE_HELP)
            return;

        // Convert button_type to bit array
        List<int> buttonTypeArray = Common.UnityUtils.DecimalNumDecompse(cfgnpc.button_type);

        if (id == BraveTrialsPanel.WarriorTrialId)
        {
            BraveTrialsPanel.Open();
  
            NewDailyPanel.Close();
            return;
        }
        else if(id== 4111) 
        {
            BikeRaceEnterPanel.Open();
            return;
        }
        else if (cfgnpc.id != 30014 && (Singleton<Guild.GuildManager>.Instance.NpcAndFacilities.ContainsKey(id) || cfgnpc.type == (int)NpcType.NTYPE_GUARD))
        {
            if (Singleton<Guild.GuildManager>.Instance.IsPlayingSet())
            {
                return;
            }

            Database.Cfgride ride;
            if (cfgnpc.type == (int)NpcType.NTYPE_GUARD)
                ride = Database.Cfgride.GetCfgrideByAdiminNPCID(id);
            else
                ride = Database.Cfgride.GetCfgride(id);
            if (ride == null) return;

            if (ride.open == 0)
            {
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.guild_facilitiesup_3));
                return;
            }
            Singleton<Guild.GuildManager>.Instance.TalkToNpc(code, cfgnpc, ride);
        } 
		else if(id== 30026) 
		{
			Guild.GuildGodPanel.Open ();
		}
        else if (cfgnpc.id == Guild.MyGuildMemberPanel.NpcID)
        {
            Guild.MyGuildMemberPanel.Open(1);
        }
        else if (cfgnpc.id == Guild.GuildShopPanel.NpcID)
        {
            Guild.GuildShopPanel.Open();
        }
        else if (cfgnpc.id == Guild.GuildActivityEnterPanel.NpcID)
        {
            int snowMapID = Daily.DailyManager.Instance.GetMapIdByType(Daily.DailyType.GuildSnowman);
            Daily.DailyManager.Instance.NeedUpdateResource(snowMapID, () =>
            {
                Network.Messages.U2GS_EnterCopyMap req = new Network.Messages.U2GS_EnterCopyMap();
                req.m_copyMapID = (ushort)snowMapID;

                Network.Networker.Instance.SendMessage(req);
            });
        }
        else if (cfgnpc.id == Guild.GuildBattlePanel.NpcID)
        {
            Singleton<Guild.GuildManager>.Instance.OpenGuildBattleSignUpPanel();
        }
        else if (cfgnpc.id == Guild.GuildBossPanel.NpcID)
        {
            Singleton<Guild.GuildBossManganer>.Instance.RequestGuildBossInfo();
        }
        else if (Daily.DailyManager.Instance.m_KingWarNPCIdList.Find(t => t == id) != 0)
        {
            Network.Messages.U2GS_RequestMarrorInfo req = new Network.Messages.U2GS_RequestMarrorInfo();
            Network.Networker.Instance.SendMessage(req);
        }
        else if (id == EscortPanel.m_EscortNpcId)
        {
            // Escort and plunder NPCs react only when the cross-server setting reads true.
            if (Singleton<GameSettingData>.Instance.TryGetEnumIndexedServerDataFromDict_Bool(Common.Robust.SettingCMD.CROSSVALID))
            {
                EscortPanel panel = Singleton<SinglePanelMgr>.Instance.GetEscortPanel;
            }
        }
        else if (id == PlunderPanel.m_PlunderNpcId)
        {
            if (Singleton<GameSettingData>.Instance.TryGetEnumIndexedServerDataFromDict_Bool(Common.Robust.SettingCMD.CROSSVALID))
            {
                var Msg = new Network.Messages.U2GS_RequestEscortList();
                Network.Networker.Instance.SendMessage(Msg);
            }
        }
        else if (buttonTypeArray.Contains(128))
        {
            CrossServerRankPanel.OpenCrossServerRankPanel();
        }
        else if (buttonTypeArray.Contains(256))
        {
            ArenaRankPanel.OpenCrossArenaRankPanel();
        }
        else if (id == Daily.DailyManager.Instance.m_KingWarWorldNPCId || cfgnpc.type == (int)NpcObjType.NPCTYPE_KINGSEEKER)
        {
            Network.Messages.U2GS_RequestMarrorInfo req = new Network.Messages.U2GS_RequestMarrorInfo();
            Network.Networker.Instance.SendMessage(req);
            if (Singleton<KingWarWorldPanelLogic>.Instance.m_marrorInfo != null)
            {
                KingAttributePanel.Open();
            }
        }
        else if (cfgnpc.istalk != 0)
        {
            // A repeated talk with an NPC whose dialogue is already open is ignored. The code and
            // ID are stored before the request, so the result handler can open the right dialogue.
            NewNpcDialoguePanel curPanel = Singleton<SinglePanelMgr>.Instance.GetNewNpcDialoguePanel();
            if (curPanel != null && NewNpcDialoguePanel.m_model.NpcId == id)
                return;

            NpcCode = code;
            NpcId = id;
            // A store list the server answers the talk with opens for this NPC (ShopManager).
            Singleton<NPCShop>.Instance.SetNpc((uint)id, code);

            Network.Messages.U2GS_TalkToNpc req = new Network.Messages.U2GS_TalkToNpc();
            req.m_code = code;
            Network.Networker.Instance.SendMessage(req);
        }
    }
    void Instance_CinemaPlayEvent(int cinemaid, bool startOrOver)
    {
        // startOrOver is true while a cinema is playing, and the clear method reads it.
        mIsCinemaPlaying = startOrOver;
    }
    public void Refrash()
    {

        // Each call runs four steps in this order: action sequences, each active task's Update,
        // the actuator, then any pending buff action.
        ActionSequenceMaster.Instance.Refrash();



        if (mTaskHeap.Count > 0)
        {
            for (int i = 0; i < mTaskHeap.Count; i++)
            {
                mTaskHeap[i].Update();
            }
        }


        if (mActuator != null)
        {
            mActuator.Refrash();
        }

        if (mBuffAddAction != null) mBuffAddAction();

    }
    #endregion
    #region Internal helpers

    Task QueryTask(int taskID)
    {
        // Linear scan that returns the first task with a matching ID, or null when none matches.
        if (mTaskHeap.Count > 0)
        {
            for(int i = 0; i < mTaskHeap.Count; ++i)
            {
                if (mTaskHeap[i].ID == taskID)
                return mTaskHeap[i];
            }
        }

        return null;
    }

    private void RefrashMainThread(Task task)
    {
        // Only MainThread tasks replace the main pointer. The previous main task is released but
        // stays in mTaskHeap, and tasks of other types leave the pointer unchanged.
        if (task.TaskType == TaskSys.eTaskType.MainThread)
        {
            if (mCurMainThreadTask != null)
            {
                mCurMainThreadTask.Release();
            }
            mCurMainThreadTask = task;
        }
    }

    private void PushBranchTask()
    {
        // Any active branch task blocks the queue, so at most one queued branch info becomes
        // active per call.
        foreach(var heapTask in mTaskHeap)
        {
            if(heapTask.TaskType == eTaskType.Branch)
            {
                return;
            }
        }
        if (mBranchTaskHeap.Count > 0)
        {
            AddTask(mBranchTaskHeap[0]);
            mBranchTaskHeap.RemoveAt(0);
        }
    }

    private void AddTask(Network.Messages.taskInfo taskInfo)
    {
        // Every new task is added to the heap, offered as main task and given UI. The accept
        // signal fires for every type except SpecialTask.
        Task task = new Task(taskInfo);
        mTaskHeap.Add(task);
        RefrashMainThread(task);
        mUIModule.AddTaskUI(task);
        if (task.TaskType != TaskSys.eTaskType.SpecialTask)
            Game.Sig.task.emit_AcceptTask(taskInfo.m_taskID);

        // Once task 1100 has been auto-submitted, task 1101 is executed as soon as it is added.
        if (youyinshirenTaskIsDone)
        {
            if (taskInfo.m_taskID == 1101)
            {
                if (task != null)
                {
                    task.Execute();
                }
            }
        }
    }

    void RemoveCompletedTask(Network.Messages.taskInfo taskInfo)
    {
        // Clears only the task's bit in its slot. XOR with MaxValue builds a mask with every other
        // bit set, so ID 130 ANDs slot 2 with all bits except bit 2. A missing slot leaves the
        // bitset unchanged.
        if (mCompletedTask == null || mCompletedTask.Count == 0)
            return;

        int slotId = taskInfo.m_taskID / 64;
        int biteId = taskInfo.m_taskID % 64;

        for (int i = 0; i < mCompletedTask.Count; i++)
        {
                if (mCompletedTask[i].m_slot == slotId)
                {
                mCompletedTask[i].m_value &= (((ulong)1 << biteId) ^ ulong.MaxValue);
                }
        }
    }
        #endregion
}
