using System;
using System.Collections.Generic;
using UnityEngine;
using Common;
using PelnoTra;

namespace TaskSys
{
    /// <summary>
    /// The task screens seen from the task system: the task list beside the main screen
    /// (TaskTipsPanel), the task book (TaskPanel), the action bar with the read bar and collect
    /// button (TaskActionUI), hand-in, notice and npc dialogue screens.
    /// </summary>
    public class TaskUIModule : ITaskUIModuleInner, ITaskUIModuleOutter
    {
        static TaskUIModule s_instance;

        public static TaskUIModule Instance()
        {
            return s_instance ?? (s_instance = new TaskUIModule());
        }

        public static ITaskUIModuleOutter InstanceOuter()
        {
            return Instance();
        }

        TaskActionUI ActionUI()
        {
            TaskActionUI ui = UIManager.Instance.FindUISceneByType<TaskActionUI>(true);
            return ui != null ? ui : TaskActionUI.Open();
        }

        // ------------------------------------------------------------------ task list and book

        public void OpenTaskSysPanel(Task task, int taskType = 1)
        {
            TaskPanel.Open(task, taskType);
        }

        public bool CouldOpenTaskTipsPanel()
        {
            return UIManager.Instance.FindUISceneByType<TaskTipsPanel>(false) == null;
        }

        /// <summary>Opens the task list.</summary>
        public void GetTaskTipsPanel()
        {
            TaskTipsPanel.Open();
        }

        public bool TaskTipsPanelIsOpen()
        {
            TaskTipsPanel p = UIManager.Instance.FindUISceneByType<TaskTipsPanel>(false);
            return p != null && !p.hasHide;
        }

        public void ShowTaskTipsAndTeamPanel(bool isShow)
        {
            TaskTipsPanel p = UIManager.Instance.FindUISceneByType<TaskTipsPanel>(true);
            if (p != null && p.mRootTP != null)
                p.mRootTP.gameObject.SetActive(isShow);
        }

        public void AddTaskUI(Task task)
        {
            TaskTipsPanel p = UIManager.Instance.FindUISceneByType<TaskTipsPanel>(true);
            if (p != null) p.SetTask(task);
        }

        public void RefrashTaskUI(Task task)
        {
            TaskTipsPanel p = UIManager.Instance.FindUISceneByType<TaskTipsPanel>(true);
            if (p != null) p.SetTask(task);
        }

        public void DeleteTaskUI(Task task)
        {
            TaskTipsPanel p = UIManager.Instance.FindUISceneByType<TaskTipsPanel>(true);
            if (p != null) p.RemoveTask(task);
        }

        public void ClearAllTaskTips()
        {
            TaskTipsPanel p = UIManager.Instance.FindUISceneByType<TaskTipsPanel>(true);
            if (p != null) p.ClearTasks();
        }

        /// <summary>Closes the screens of the task being done (action bar, hand in, dialogue).</summary>
        public void CloseRunningUI()
        {
            TaskActionUI.Close();
            TaskHandinPanel.Close();
            NpcDialoguePanel.ForceClose();
        }

        public void OpenTaskNoticePanel(uint star, string content, string name)
        {
            TaskNoticePanel.Open(star, content, name);
        }

        public void OpenProectionUI(bool isOpen)
        {
            ActionUI().OpenProtectionUI(isOpen);
        }

        public void OpenHandinPanel(Dictionary<int, int> items, ushort taskId, ulong npcCode)
        {
            TaskHandinPanel.Open(items, taskId, npcCode);
        }

        public void OpenNewDialoguePanel(uint npcId, ulong npcCode)
        {
            NewNpcDialoguePanel.Open(npcId, npcCode);
        }

        // ------------------------------------------------------------------ action bar

        public void ResetActionUI() { ActionUI().Reset(); }
        public void ReadBar(float value, string name) { TaskActionUI ui = ActionUI(); ui.ReadBar(value, name); ShowBar(ui, value); }
        public void CloseReadbar() { TaskActionUI ui = UIManager.Instance.FindUISceneByType<TaskActionUI>(true); if (ui != null) { ui.CloseReadbar(); ShowBar(ui, -1f); } }

        /// <summary>
        /// The screen's ReadBar, which TaskActionUI looks up and never fills, shows the read's
        /// progress while it runs and hides when it closes (a value below 0).
        /// </summary>
        static void ShowBar(TaskActionUI ui, float value)
        {
            Transform bar = ui.hasLoaded ? ui.rootTransform.Find("Anchor/Offset/ReadBar") : null;
            if (bar == null) return;
            bar.gameObject.SetActive(value >= 0f);
            UIProgressBar progress = bar.GetComponent<UIProgressBar>();
            if (progress != null && value >= 0f) progress.value = Mathf.Clamp01(value);
        }
        public void CountDown(float value) { ActionUI().CountDown(value); }
        public void InitClikBtn(string name, Action action) { ActionUI().InitClikBtn(name, action); }
        public void ClikBtn() { ActionUI().ClikBtn(); }
        public void ShowCollectBtn(bool show, int itemId, Action doSth) { ActionUI().CollectBtn(show, itemId, doSth); }
    }

    /// <summary>
    /// The list of the player's tasks beside the main screen; mRootTP is the list's root (hidden
    /// in copies). Each task is a row (Item) with its name and what is left to do; a click on a
    /// row goes to the task's target, the TaskBtn opens the task book (TaskManager.OpenTaskPanel).
    /// </summary>
    public class TaskTipsPanel : UIScene
    {
        public const string ResPath = "UI/Panel/Task/TaskTipsPanel";

        public Transform mRootTP;
        UIGrid mGrid;
        GameObject mItem;
        readonly List<Task> mTasks = new List<Task>();

        public static TaskTipsPanel Open()
        {
            TaskTipsPanel p = UIManager.Instance.FindUISceneByType<TaskTipsPanel>(true);
            if (p == null)
                p = UIManager.Instance.OpenScene<TaskTipsPanel>(ResPath);
            // The team list stands beside the task list (ShowTaskTipsAndTeamPanel).
            TeamFasterPanel.Open();
            return p;
        }

        public static void Close()
        {
            TaskTipsPanel p = UIManager.Instance.FindUISceneByType<TaskTipsPanel>(true);
            if (p != null)
                UIManager.Instance.CloseScene(p);
        }

        protected override void OnUIResLoaded()
        {
            mRootTP = rootTransform.Find("Anchor/TaskRoot");
            if (mRootTP == null)
                mRootTP = rootTransform;
            mGrid = mRootTP.GetComponentInChildren<UIGrid>();
            mItem = mRootTP.Find("Item").gameObject;
            mItem.SetActive(false);
            UIEventListener.Get(rootTransform.Find("Anchor/TaskBtn").gameObject).onClick = go => TaskManager.Instance.OpenTaskPanel();
            Refresh();
        }

        public List<Task> tasks { get { return mTasks; } }

        public void SetTask(Task task)
        {
            if (task != null && !mTasks.Contains(task))
                mTasks.Add(task);
            Refresh();
        }

        public void RemoveTask(Task task)
        {
            mTasks.Remove(task);
            Refresh();
        }

        public void ClearTasks()
        {
            mTasks.Clear();
            Refresh();
        }

        /// <summary>A row a task (named by its id): its name and progress.</summary>
        void Refresh()
        {
            if (mItem == null) return;
            for (int i = mGrid.transform.childCount - 1; i >= 0; --i)
            {
                Transform row = mGrid.transform.GetChild(i);
                if (row != mItem.transform && mTasks.Find(t => t.ID.ToString() == row.name) == null)
                    NGUITools.Destroy(row.gameObject); // out of the grid at once: a new list may bring the same task back
            }
            foreach (Task task in mTasks)
            {
                Transform row = mGrid.transform.Find(task.ID.ToString());
                if (row == null)
                {
                    row = NGUITools.AddChild(mGrid.gameObject, mItem).transform;
                    row.name = task.ID.ToString();
                    Task clicked = task;
                    UIEventListener.Get(row.gameObject).onClick = go => clicked.Execute();
                }
                row.gameObject.SetActive(true);
                row.Find("Name").GetComponent<UILabel>().text = task.Name;
                row.Find("Desc").GetComponent<UILabel>().text = task.ProcessInfo;
            }
            if (mGrid != null)
                mGrid.Reposition();
        }
    }

}

/// <summary>
/// An npc's dialogue for a task: the npc's name and the dialogue text of id `dialogueId`;
/// the player clicks through it and the task is told when it is over (IsOver).
/// </summary>
public class NpcDialoguePanel : UIScene
{
    public const string ResPath = "UI/Panel/Task/NpcDialoguePanel";

    static int s_dialogueId;
    static ulong s_npcCode;
    static TaskSys.ITask s_task;
    static bool s_over = true;

    UILabel mName;
    UILabel mContent;

    public static NpcDialoguePanel Open(int dialogueId, object npc = null, TaskSys.ITask task = null)
    {
        s_dialogueId = dialogueId;
        s_npcCode = npc is ulong ? (ulong)npc : 0;
        s_task = task;
        s_over = false;
        NpcDialoguePanel p = UIManager.Instance.FindUISceneByType<NpcDialoguePanel>(true);
        if (p == null)
            p = UIManager.Instance.OpenScene<NpcDialoguePanel>(ResPath);
        else
            p.Refresh();
        return p;
    }

    public static bool IsOver()
    {
        return s_over;
    }

    /// <summary>Closes the dialogue without finishing it (the scene changes).</summary>
    public static void ForceClose()
    {
        NpcDialoguePanel p = UIManager.Instance.FindUISceneByType<NpcDialoguePanel>(true);
        if (p != null)
            UIManager.Instance.CloseScene(p);
        s_task = null;
        s_over = true;
    }

    protected override void OnUIResLoaded()
    {
        mName = GetChildComponent<UILabel>("Anchor/Name");
        mContent = GetChildComponent<UILabel>("Anchor/Content");
        Transform next = rootTransform.Find("Anchor/BtnNext");
        if (next != null)
            UIEventListener.Get(next.gameObject).onClick = go => Finish();
        Refresh();
    }

    void Refresh()
    {
        if (mContent != null)
            mContent.text = Locale.TextManager.GetText_S(s_dialogueId);
        if (mName != null)
        {
            PelnoTra.Scene scene = global::WorldState.activeScene;
            Npc npc = scene != null ? scene.Find<Npc>(s_npcCode) : null;
            mName.text = npc != null ? npc.props.GetBaseProp<string>(RolebaseAttribute.Name) : string.Empty;
        }
    }

    /// <summary>The player read the dialogue: the task may submit.</summary>
    void Finish()
    {
        s_over = true;
        TaskSys.ITask task = s_task;
        s_task = null;
        UIManager.Instance.CloseScene(this);
        if (task != null && task.TaskState() == TaskSys.eTaskState.Completed)
            task.SubmitTask();
    }
}
