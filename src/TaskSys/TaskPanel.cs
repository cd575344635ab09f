/*
 * Drives a task window: a list of task groups on the left, built from the task manager's TaskHeap
 * and guild loop-task heap, and a right side that shows either an ordinary task view or a guild
 * loop-task view. Open stores the task to focus and the group to select in static fields before
 * the instance loads, so OnStart can click the toggles that CreateDynamicToggle recorded for them.
 * Each sub-toggle carries either a Task or an sGuildTaskState as its listener parameter, and that
 * type decides which right-side view gets filled. Task accept, complete and refresh events go to
 * Updatepanel, which may rebuild the toggle tree and then redraws the right side; OnPreDestroy
 * removes those handlers and the refresh cooldown timer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Database;
using PelnoTra;
using System.Linq;
using Locale;
using Daily;
using Common;
using Guild;

namespace TaskSys
{
 
    /// <summary>
    /// A maximized panel with a dynamic toggle tree that reports itself to the UI manager as
    /// UISceneType.Sigleton.
    /// </summary>
    public class TaskPanel : MaximizeBasePanel
    {
        /// <summary>
        /// Static so that Open can set it before any instance exists; it survives closing and
        /// reopening and is rewritten by row clicks and task events, and it is the task whose row
        /// CreateDynamicToggle marks for first selection.
        /// </summary>
        static Task m_currentTask;
        /// <summary>
        /// Group to select on start: 1 means select the group and row holding m_currentTask; any
        /// other value is matched against main toggle names, which CreateDynamicToggle sets to the
        /// integer value of each eTaskType.
        /// </summary>
        static int m_taskType;
        /// <summary>
        /// Star icons instantiated into the honor grid by RefrashBelowUI, kept so the next refresh
        /// can remove and destroy them before adding new ones.
        /// </summary>
        private List<GameObject> mStarList = new List<GameObject>();

        /// <summary>
        /// Tasks grouped by SortIndex.taskType, cleared and refilled on every CreateDynamicToggle.
        /// </summary>
        Dictionary<eTaskType, List<Task>> m_taskDic = new Dictionary<eTaskType, List<Task>>();
        List<GameObject> mRewardList = new List<GameObject>();
        
        /// <summary>
        /// Returns the existing panel re-activated or a newly opened one, and clears the task
        /// manager's running data on every call. The statics are written before the panel is opened
        /// or shown, so the instance reads the requested task and group when it starts.
        /// </summary>
        public static  TaskPanel Open(Task mainThreadTask,int taskType = 1)
        {
            TaskManager.GetInstance().ClearTaskRunningData();
            TaskPanel panel = UIManager.GetInstance().FindUISceneByType<TaskPanel>();
            m_currentTask = mainThreadTask;
            m_taskType = taskType;
            if (panel == null)
            {
                panel = UIManager.GetInstance().OpenScene<TaskPanel>("UI/Panel/Task/TaskPanel",true);
            }
            else
            {
                panel.gameObject.SetActive(true);
            }
  
            return panel;
        }

        /// <summary>
        /// Returns the panel if the UI manager already holds one, without opening it.
        /// </summary>
        public static TaskPanel GetExistingTaskPanel()
        {
            return UIManager.GetInstance().FindUISceneByType<TaskPanel>();
        }

        /// <summary>
        /// Closes the panel if one is found and does nothing otherwise.
        /// </summary>
        public static void Close()
        {
            TaskPanel panel = UIManager.GetInstance().FindUISceneByType<TaskPanel>(false);
            if (panel != null)
            {
                UIManager.GetInstance().CloseScene(panel);
            }
        }

        public override UISceneType sceneType
        {
            get
            {
                return UISceneType.Sigleton;
            }
        }

        /// <summary>
        /// Template cloned by CreatGlodClone for every icon-and-count reward.
        /// </summary>
        private Transform m_GlodClone;
        private Transform m_mainTaskTog;
        private Transform m_GuideTaskTog;
        private Transform m_GuildTaskTog;

        /// <summary>
        /// Main toggle group and sub-toggle row that hold m_currentTask, recorded by
        /// CreateDynamicToggle and clicked by OnChangeSelect when m_taskType is 1.
        /// </summary>
        private Transform m_FristOPenMain;
        private Transform m_FristOPenSub;

        private UILabel m_mainTask_Name;
        private UILabel m_mainTask_Target;
        private UILabel m_mainTask_Doc;
        private UIGrid m_mainItemGrid;
        private UIGrid m_mainGlodGrid;
        private UIEventListener m_mainBtn;
        private UILabel m_mainBtnLab;

        //guildPanel
        private UIProgressBar m_GuildTaskBar;
        /// <summary>
        /// Slots for the top reward icons; RefrashTopReward fills and empties their children.
        /// </summary>
        private Transform m_TopRewardRoot;
        private UIEventListener m_RefrashBtn;
        private UIEventListener m_LevelUpBtn;
        private UIEventListener m_OneKeyLevelUpBtn;
        private UIEventListener m_GiveUpBtn;
        private UIEventListener m_AutoMoveBtn;
        private UIGrid m_RewardItemGrid;
        private UILabel m_HonorLab;
        private Transform m_HonorRoot;
        /// <summary>
        /// Template cloned for each star shown in the honor grid.
        /// </summary>
        private GameObject m_StarTem;
        private UILabel m_TaskTarget;
        private UILabel m_TaskContent;
        private UISprite m_TaskStatus;
        private GameObject m_donateObj;
        private GameObject m_donateGetBtn;
        private UILabel m_donateGetCount;

        private ITaskMangerInternal m_TaskManager;
        /// <summary>
        /// Career and level are read once when the UI loads; career picks which reward equipment is
        /// shown and level picks the daily task row for the top rewards.
        /// </summary>
        uint m_career;
        int m_level;

        /// <summary>
        /// Set for two seconds after each refresh click that passes the check; while set, refresh
        /// clicks only show a prompt.
        /// </summary>
        bool m_RefrashCD = false;
        /// <summary>
        /// When set, Updatepanel rebuilds the toggle tree before redrawing the right side.
        /// </summary>
        bool needUpdateToggle = false;

        /// <summary>
        /// Id of the latest cooldown timer, removed in OnPreDestroy; only the most recent one is
        /// kept.
        /// </summary>
        int timeID;

        /// <summary>
        /// Caches child transforms and components by path; a path that is not found makes the
        /// chained calls throw here.
        /// </summary>
        protected override void OnUIResLoaded()
        {
            // Assigned before the base call so any of this class's overrides reached from it find
            // the manager already set.
            m_TaskManager = TaskManager.GetInstance();

            base.OnUIResLoaded();
            
            m_GlodClone = m_panelOffset.FindChild("GoldClone");
            m_mainTaskTog = m_panelOffset.FindChild("Switch/Main");
            m_GuideTaskTog = m_panelOffset.FindChild("Switch/Guide");
            m_GuildTaskTog = m_panelOffset.FindChild("Switch/Guild");

            m_mainTask_Name = m_mainTaskTog.transform.FindChild("TaskTitle").GetComponent<UILabel>();
            m_mainTask_Target = m_mainTaskTog.transform.FindChild("TaskTarget").GetComponent<UILabel>();
            m_mainTask_Doc = m_mainTaskTog.transform.FindChild("TaskDoc").GetComponent<UILabel>();
            m_mainItemGrid = m_mainTaskTog.transform.FindChild("ItemGird").GetComponent<UIGrid>();
            m_mainGlodGrid = m_mainTaskTog.transform.FindChild("Gold/GoldGrid").GetComponent<UIGrid>();
            m_mainBtn = UIEventListener.Get(m_mainTaskTog.transform.FindChild("GetBtn").gameObject);           
            m_mainBtnLab = m_mainTaskTog.transform.FindChild("GetBtn/Lab").GetComponent<UILabel>();

            //guildPanel
            m_GuildTaskBar = m_GuildTaskTog.transform.FindChild("RightHead/Progress").GetComponent<UIProgressBar>();
            m_TopRewardRoot = m_GuildTaskTog.transform.FindChild("RightHead/RewardTen/Rewards");
            m_RefrashBtn = UIEventListener.Get(m_GuildTaskTog.transform.FindChild("RightBottom/TaskContent/refrashBtn").gameObject);
            m_LevelUpBtn = UIEventListener.Get(m_GuildTaskTog.transform.FindChild("RightBottom/TaskContent/levelUpBtn").gameObject);
            m_OneKeyLevelUpBtn = UIEventListener.Get(m_GuildTaskTog.transform.FindChild("RightBottom/TaskContent/OneKeylevelUpBtn").gameObject);
            m_GiveUpBtn = UIEventListener.Get(m_GuildTaskTog.transform.FindChild("Below/giveUpbtn").gameObject);
            m_AutoMoveBtn = UIEventListener.Get(m_GuildTaskTog.transform.FindChild("Below/autoMovebtn").gameObject);
            m_RewardItemGrid = m_GuildTaskTog.transform.FindChild("RightBottom/TaskContent/reward/GoldGrid").GetComponent<UIGrid>();
            m_HonorRoot = GameUtil.GetComponent<Transform>(m_GuildTaskTog, "RightBottom/TaskContent/honor/itemList");
            m_HonorLab = GameUtil.GetComponent<UILabel>(m_GuildTaskTog, "RightBottom/TaskContent/honor");
            m_StarTem = GameUtil.GetComponent<Transform>(m_HonorRoot, "item").gameObject;
            m_TaskTarget = GameUtil.GetComponent<UILabel>(m_GuildTaskTog, "RightBottom/TaskContent/Target");
            m_TaskContent = GameUtil.GetComponent<UILabel>(m_GuildTaskTog, "RightBottom/TaskContent/TaskContent");
            m_TaskStatus = GameUtil.GetComponent<UISprite>(m_GuildTaskTog, "RightBottom/TaskContent/status");

            m_donateObj = m_GuildTaskTog.Find("RightBottom/TaskContent/donateTips").gameObject;
            m_donateGetBtn = m_GuildTaskTog.Find("RightBottom/TaskContent/donateTips/getBtn").gameObject;
            m_donateGetCount = m_GuildTaskTog.Find("RightBottom/TaskContent/donateTips/count").GetComponent<UILabel>();

            m_career = LPersistentData.props.GetBaseProp<uint>(RolebaseAttribute.Career);
            m_level =  LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Level);
            // The close button looks the panel up again rather than using this instance, and
            // closes it through the UI manager the same way Close does.
            UIEventListener.Get(m_panelOffset.FindChild("Bg/Close").gameObject).onClick += go =>
            {
                TaskPanel taskPanel = UIManager.GetInstance().FindUISceneByType<TaskPanel>(false);
                if (taskPanel != null)
                {
                    UIManager.GetInstance().CloseScene(taskPanel);
                }
            };
            // Subscribes to task events last, once every cached reference exists, because
            // Updatepanel uses them.
            InitHandle();
           
        }

        /// <summary>
        /// Routes accept, complete and manager refresh events to Updatepanel, each carrying a task
        /// ID.
        /// </summary>
        private void InitHandle()
        {
            Game.Sig.task.slot_AcceptTask += new Game.SigDef.AcceptTask(Updatepanel);
            Game.Sig.task.slot_CompleteTask += new Game.SigDef.CompleteTask(Updatepanel);

            m_TaskManager.RefrashTaskEvent += new RefrashTaskDelegate(Updatepanel);
        }

        /// <summary>
        /// Removes with fresh delegate objects, which works because delegates compare equal by
        /// target and method. The manager event is only touched when a manager instance still
        /// exists.
        /// </summary>
        private void UnInitHandle()
        {

            Game.Sig.task.slot_AcceptTask -= new Game.SigDef.AcceptTask(Updatepanel);
            Game.Sig.task.slot_CompleteTask -= new Game.SigDef.CompleteTask(Updatepanel);

            if (TaskManager.GetInstance() != null)
            {
                TaskManager.GetInstance().RefrashTaskEvent -= new RefrashTaskDelegate(Updatepanel);
            }
        }

        /// <summary>
        /// Selects the initial toggles, then sets the toggle list's UIPanel depth to 9.
        /// </summary>
        protected override void OnStart()
        {
            OnChangeSelect();
            m_mainToggleList.GetComponent<UIPanel>().depth = 9;           
        }

        /// <summary>
        /// With m_taskType other than 1 it clicks the main toggle named after that number, e.g. 5
        /// matches the toggle named "5"; if none exists nothing is selected. With 1 it clicks the
        /// recorded group and then the recorded row, either of which may be null when no row held
        /// m_currentTask.
        /// </summary>
        void OnChangeSelect()
        {
            if (m_taskType != 1)
            {
                GameObject mainTarget = null;
                for (int i = 0; i < m_mainToggleList.childCount; i++)
                {

                    if (m_mainToggleList.GetChild(i).gameObject.name == m_taskType.ToString())
                    {
                        mainTarget = m_mainToggleList.GetChild(i).gameObject;
                        break;
                    }

                }

                if (mainTarget != null)
                {
                    // Clicking the group also auto-selects its row at SubList index 1 through
                    // OnClick_MainToggle.
                    OnClick_MainToggle(mainTarget);
                    return;
                }

            }
            else
            {
                
                if (m_FristOPenMain != null)
                {
                    // The group is clicked first so the explicit row click below replaces the row
                    // it auto-selected.
                    OnClick_MainToggle(m_FristOPenMain.gameObject);
                }
                if (m_FristOPenSub != null)
                {
                    OnClick_SubToggle(m_FristOPenSub.gameObject);
                }          
            }

        }

        /// <summary>
        /// Reconciles m_currentTask with the refreshed TaskHeap after an event for taskID,
        /// optionally rebuilds the toggle tree, and always redraws the right side for
        /// m_currentTask. tmpTask is the heap entry with the current task's ID and task is the
        /// entry with taskID; either may be null.
        /// </summary>
        void Updatepanel(int taskID)
        {
			sGuildTaskInfo tmpGuildTaskInfo = m_TaskManager.GetGuildTaskInfo();

            Task tmpTask = m_TaskManager.TaskHeap.Find(
                  delegate(Task a)
                  {
                      if (m_currentTask != null && a.ID == m_currentTask.ID)
                      {
                          return true;
                      }
                      return false;
                  }
            );
            Task task = m_TaskManager.TaskHeap.Find(
                  delegate(Task a)
                  {
                      if (a.ID == taskID)
                      {
                          return true;
                      }
                      return false;
                  }
             );
            // Event for the shown task: if it is still in the heap its fresh entry replaces the
            // old object; if it left the heap the toggles are rebuilt and, when the guild loop
            // count is 10, focus moves to the first heap entry, otherwise the old object stays
            // focused.
            if (taskID == m_currentTask.ID)
            {
                if (tmpTask != null)
                    m_currentTask = task;
				else if(m_TaskManager.TaskHeap != null)
				{
                    //考虑到一条支线完成还会生成一条，activity类型的此时加个特判
                    needUpdateToggle = true;
                    // 10 is also the divisor RefrashTopUI uses for the loop progress bar, so this
                    // is the full-bar case.
                    if (tmpGuildTaskInfo.mSingleLoopProcessCount == 10)
                    {
                        m_currentTask = m_TaskManager.TaskHeap[0];
                    }
				}                    
            }
            else if (tmpTask == null)
            {
                // Event for another task while the shown one has left the heap: focus moves to the
                // event's task, which is null when that task is absent too.
                needUpdateToggle = true;
                m_currentTask = task;
            }

            if(needUpdateToggle)
            {
                // Rebuild, rebind events, then reselect, in that order, because the selection
                // looks up the toggles the rebuild creates.
                CreateDynamicToggle();
                InitEvent();     
                OnChangeSelect();
            }
           
            UpdateRPanel(m_currentTask);
        }

        /// <summary>
        /// Rebuilds the left-hand list: groups ordinary heap tasks and guild loop tasks by
        /// SortIndex.taskType, creates one main toggle per non-empty group in sort-index order 1 to
        /// 8 with a row per task, and records which group and row hold m_currentTask.
        /// </summary>
        protected override void CreateDynamicToggle()
        {
            // Destroyed in reverse because DestroyImmediate removes a child at once, which would
            // shift the indices of a forward loop.
            for (int i = m_mainToggleList.childCount - 1; i >= 0; i--)
            {
                GameObject go = m_mainToggleList.GetChild(i).gameObject;               
                DestroyImmediate(go);
            }

            m_taskDic.Clear();

            List<Task> taskHeap = m_TaskManager.TaskHeap;
            // Sorts the list returned by TaskHeap in place, by config type and then by ID, so rows
            // inside a group follow this order and taskHeap[0] below is the first entry of it.
            taskHeap.Sort((Task _a, Task _b) =>
            {
                if (((ITask)_a).TaskLocalInfo().type > ((ITask)_b).TaskLocalInfo().type)
                    return 1;
                if (((ITask)_a).TaskLocalInfo().type < ((ITask)_b).TaskLocalInfo().type)
                    return -1;
                return _a.ID <= _b.ID ? -1 : 1;
            });
            for (int i = 0; i < taskHeap.Count; i++)
            {
                Task task = taskHeap[i];
                eTaskType tastType = task.TaskType;                

                //屏蔽悬赏任务
                if (tastType == eTaskType.SpecialTask)
                    continue;

                //屏蔽活动任务
                if (tastType == eTaskType.Everyday)
                    continue;

                //临时活动任务分类并显示
                if (task.ID == 1501)
                {
                    tastType = eTaskType.Everyday;
                }

                if (task.ID == 3001)
                {
                    tastType = eTaskType.Lovers;
                }                    


                // Groups by SortIndex.taskType; a list is created the first time a type is seen.
                if (m_taskDic.ContainsKey(task.SortIndex.taskType))
                {
                    m_taskDic[task.SortIndex.taskType].Add(task);
                }
                else
                {
                    List<Task> tmp = new List<Task>();
                    tmp.Add(task);
                    m_taskDic.Add(task.SortIndex.taskType, tmp);
                }
            }
            //添加公会任务
            List<sGuildTaskState> guildtaskHeap = m_TaskManager.GetGuildTaskHeap();
            // With no guild heap the method ends here, leaving the old toggles destroyed and no
            // new ones created.
            if (guildtaskHeap == null)
                return;
            // Orders guild tasks by the integer value of their state, so the guild rows follow
            // that order.
            guildtaskHeap.Sort((sGuildTaskState a, sGuildTaskState b) =>
            {
                int c = (int)a.mTaskState;
                int d = (int)b.mTaskState;
                if (c < d)
                    return -1;
                else if (c > d)
                    return 1;
                else
                    return 0;
            });

            for (int i = 0; i < guildtaskHeap.Count; i++)
            {
                sGuildTaskState task = guildtaskHeap[i];

                if (m_taskDic.ContainsKey(task.mTask.SortIndex.taskType))
                {
                    m_taskDic[task.mTask.SortIndex.taskType].Add(task.mTask);
                }
                else
                {
                    List<Task> tmp = new List<Task>();
                    tmp.Add(task.mTask);
                    m_taskDic.Add(task.mTask.SortIndex.taskType, tmp);
                }
            }   

            //初始化排序
            m_taskDic.OrderBy(objDic => objDic.Key);

            List<List<Task>> tmpList = new List<List<Task>>();
            // Walks sort indexes 1 through 8 so the display order comes from SortIndex rather than
            // dictionary order; a missing type gets an empty list, which the next loop skips.
            for (int i = 1; i <= 8; i++)
            {
                eTaskType _taskType = SortIndex.GetTaskTypeBySortIndex((eSortIndexType)i);

                if (m_taskDic.ContainsKey(_taskType))
                {
                    tmpList.Add(m_taskDic[_taskType]);
                }
                else 
                {
                    tmpList.Add(new List<Task>());
                }                
            }
            
            for (int i = 0; i < tmpList.Count; i++)
            {
                eTaskType _taskType = SortIndex.GetTaskTypeBySortIndex((eSortIndexType)(i + 1));
                List<Task> ltask = tmpList[i];
                if (ltask == null || ltask.Count == 0)
                    continue;


                // One main toggle per non-empty group, cloned from m_mainToggleClone.
                Transform go = NGUITools.AddChild(m_mainToggleList.gameObject, m_mainToggleClone).transform;
                string name = "";
                // Types outside the listed cases leave the name empty.
                switch (_taskType)
                {
                    case eTaskType.Branch:
                        name = Task.GetMainTaskTypeName(eTaskType.Branch);
                        break;
                    case eTaskType.Everyday:
                        name = Task.GetMainTaskTypeName(eTaskType.Everyday);
                        break;
                    case eTaskType.HuntingTask:
                        name = Task.GetMainTaskTypeName(eTaskType.HuntingTask);
                        break;
                    case eTaskType.Lovers:
                        name = Task.GetMainTaskTypeName(eTaskType.Lovers);
                        break;
                    case eTaskType.MainThread:
                        name = Task.GetMainTaskTypeName(eTaskType.MainThread);
                        break;
                    case eTaskType.SpecialTask:
                        name = Task.GetMainTaskTypeName(eTaskType.SpecialTask);
                        break;
                    case eTaskType.FloatingStone:
                        name = Task.GetMainTaskTypeName(eTaskType.FloatingStone);
                        break;
                    case eTaskType.PoetRequest:
                        name = Task.GetMainTaskTypeName(eTaskType.PoetRequest);
                        break;
                }

                //main级
                go.Find("Name").GetComponent<UILabel>().text = name;
                go.Find("Check/Name").GetComponent<UILabel>().text = name;
                // The parameter and the object name both carry the type; OnChangeSelect finds
                // groups by this name, e.g. a type with value 3 yields the name "3".
                UIEventListener.Get(go.gameObject).parameter = _taskType;
                go.name = ((int)_taskType).ToString();

                //子级
                //需初始化currenttask是不是为空
                bool _opened = false;
                // With nothing focused yet, the first entry of the sorted heap becomes the focus;
                // an empty heap makes this index throw.
                if (m_currentTask == null)
                    m_currentTask = taskHeap[0];

                // Ordinary groups get one row per task in the group with the Task as parameter;
                // the Everyday group instead lists every guild task with its sGuildTaskState as
                // parameter, which is how OnClick_SubToggle tells the two apart.
                if (_taskType != eTaskType.Everyday)
                {
                    for (int j = 0; j < ltask.Count; ++j)
                    {
                        Task _task = ltask[j];
                        Transform _subGo = NGUITools.AddChild(go.FindChild("SubList").gameObject, m_subToggleClone).transform;
                        _subGo.Find("Name").GetComponent<UILabel>().text = ((ITask)_task).TaskLocalInfo().name;
                        _subGo.Find("Check/Name").GetComponent<UILabel>().text = ((ITask)_task).TaskLocalInfo().name;
                        UIEventListener.Get(_subGo.gameObject).parameter = _task;
                        // Only the first row whose ID matches the focused task is recorded.
                        if(!_opened)
                        {
                            if (_task.ID == m_currentTask.ID)
                            {
                                _opened = true;
                                m_FristOPenSub = _subGo;
                            }                           
                        }
                    }
                }
                else
                {             
                    for (int j = 0; j < guildtaskHeap.Count; ++j )
                    {
                        sGuildTaskState _task = guildtaskHeap[j];
                        Transform _subGo = NGUITools.AddChild(go.FindChild("SubList").gameObject, m_subToggleClone).transform;
                        _subGo.Find("Name").GetComponent<UILabel>().text = ((ITask)_task.mTask).TaskLocalInfo().name;
                        _subGo.Find("Check/Name").GetComponent<UILabel>().text = ((ITask)_task.mTask).TaskLocalInfo().name;
                        UIEventListener.Get(_subGo.gameObject).parameter = _task;
                        if (!_opened)
                        {
                            if (_task.mTask.ID == m_currentTask.ID)
                            {
                                _opened = true;
                                m_FristOPenSub = _subGo;
                            }
                        }
                    }
                }
                // If no row matched, m_FristOPenMain and m_FristOPenSub keep their earlier values;
                // objects destroyed at the start of this method compare equal to null in Unity, so
                // OnChangeSelect skips them.
                if (_opened)
                {
                    m_FristOPenMain = go;
                }                         
            }
        }

        /// <summary>
        /// Opens a group and auto-selects the row at SubList index 1, so a SubList with one child
        /// or none selects no row; the scroll view is reset afterwards.
        /// </summary>
        protected override void OnClick_MainToggle(GameObject go)
        {
            base.OnClick_MainToggle(go);
            if (go.transform.FindChild("SubList").childCount > 1)
            {
                OnClick_SubToggle(go.transform.FindChild("SubList").GetChild(1).gameObject);
            }         
           m_mainToggleList.GetComponent<UIScrollView>().ResetPosition();            
        }

        /// <summary>
        /// Handles a row click by the type of its listener parameter: a Task fills the ordinary
        /// view, an sGuildTaskState fills the guild view, and both update m_currentTask. A
        /// parameter of neither type does nothing.
        /// </summary>
        protected override void OnClick_SubToggle(GameObject go)
        {
            Task task = UIEventListener.Get(go).parameter as Task;
           
            if (task != null)
            {
                base.OnClick_SubToggle(go);
                go.GetComponent<UIToggle>().SetValue(true);
                m_currentTask = task;
                UpdateRPanel(task);
            }

            // sGuildTaskState is tested with as, so it is a reference type and the result is null
            // on a mismatch.
            sGuildTaskState stask = UIEventListener.Get(go).parameter as sGuildTaskState;
            if(stask != null)
            {
                base.OnClick_SubToggle(go);
                go.GetComponent<UIToggle>().SetValue(true);
                m_currentTask = stask.mTask;
                UpdateGuildRPanel(stask);
            }          
        }

        /// <summary>
        /// Picks the right-side view by task type. Each listed ordinary type shows the main view;
        /// Everyday shows the guild view for the guild state with the same ID; SpecialTask and
        /// unlisted types change nothing.
        /// </summary>
        void UpdateRPanel(Task task)
        {
            eTaskType type = task.TaskType;
            switch (type)
            {
				case eTaskType.MainThread:
				case eTaskType.Branch:

                case eTaskType.Lovers:
				case eTaskType.HuntingTask:
                case eTaskType.FloatingStone:
                case eTaskType.PoetRequest:
                    m_GuildTaskTog.gameObject.SetActive(false);
                    m_mainTaskTog.gameObject.SetActive(true);
                    //任务目标和内容
                    UpdateMainTaskPanel(task);     
                    break;
                case eTaskType.Everyday:
                    m_GuildTaskTog.gameObject.SetActive(true);
                    m_mainTaskTog.gameObject.SetActive(false);

                    List<sGuildTaskState> tmpList = m_TaskManager.GetGuildTaskHeap();
                    sGuildTaskState sTask = tmpList.Find((sGuildTaskState _a) =>
                    {
                        if (_a.mTask.ID == task.ID)
                            return true;
                        return false;
                    });


                    // The state found may be null; then RefrashBelowUI returns after re-enabling
                    // its buttons and RefrashBottomReward only empties its grid.
                    UpdateGuildTaskPanel(sTask);
					break;
                    
                case eTaskType.SpecialTask:
                    break;
            }
        }

		/// <summary>
		/// Only Everyday guild tasks are drawn; any other type leaves the view unchanged.
		/// </summary>
		void UpdateGuildRPanel(sGuildTaskState task)
		{
			eTaskType type = task.mTask.TaskType;
			switch (type)
			{
                case eTaskType.Everyday:
					m_GuildTaskTog.gameObject.SetActive(true);
					m_mainTaskTog.gameObject.SetActive(false);                                 
					UpdateGuildTaskPanel(task);
					break;
			}
		}
        //刷新主角色面板
        private void UpdateMainTaskPanel(Task task)
        {
            // Fills the ordinary view from the task's config: name, progress text, description,
            // reward icons, and a button whose action depends on the task state at click time.
            Cfgtask info = ((ITask)task).TaskLocalInfo();
            m_mainTask_Name.text = info.name.ToString();
            m_mainTask_Target.text = info.processDesc  + "  " + string.Format("({0})", task.RateOfProcessStr);
            m_mainTask_Doc.text = info.desc;

            // Both grids are emptied in reverse because DestroyImmediate shifts later children
            // down.
            for (int i = m_mainItemGrid.transform.childCount - 1; i >= 0; i--)
            {
                GameObject go = m_mainItemGrid.transform.GetChild(i).gameObject;
                DestroyImmediate(go);
            }

            for (int i = m_mainGlodGrid.transform.childCount - 1; i >= 0; i--)
            {
                GameObject go = m_mainGlodGrid.transform.GetChild(i).gameObject;
                DestroyImmediate(go);
            }

            // Item rewards are pairs of item ID and count; any entry not of length two is skipped.
            for (int i = 0; i < info.reward_item.Length; i++)
            {
                if (info.reward_item[i].Length == 2)
                {
                    ItemSet.SetTipsItem(m_mainItemGrid.gameObject, (int)Mathf.Ceil(info.reward_item[i][0]), (uint)info.reward_item[i][1]);
                }
            }

            for (int i = 0; i < info.reward_equips.Length; i++)
            {
                // Equipment rewards are pairs of career code and equipment ID, shown only when the
                // career code falls in the player's band of a hundred, e.g. career 203 matches 201
                // (both give 2) but not 301.
                if (info.reward_equips[i].Length == 2 && m_career / 100 == info.reward_equips[i][0] / 100)
                {
                    Cfgequipment cfgEquip = Cfgequipment.GetFromDict(info.reward_equips[i][1]);
                    // A missing equipment config falls back to quality 0.
                    int quality = cfgEquip != null ? cfgEquip.QualityType : 0;
                    ItemSet.SetEquip(m_mainItemGrid.gameObject, info.reward_equips[i][1], true, false, quality);
                }
            }

            m_mainItemGrid.Reposition();

            if (info.reward_exp > 0)
            {
                // Experience is drawn with the icon of item 1.
                CreatGlodClone(m_mainGlodGrid.gameObject, Cfgitem.Get(1).iconPath.ToString(), info.reward_exp);
            }

            // Coin rewards are pairs of coin type and amount; the type maps to an item through
            // RewardCoinToItemID, and entries without an item config are skipped.
            for (int i = 0; i < info.reward_coins.Length; i++)
            {
                if (info.reward_coins[i].Length == 2)
                {
                    Cfgitem cfgitem = Cfgitem.Get(m_TaskManager.RewardCoinToItemID(info.reward_coins[i][0]));
                    if (cfgitem != null)
                        CreatGlodClone(m_mainGlodGrid.gameObject, cfgitem.iconPath.ToString(), info.reward_coins[i][1]);
                }
            }

            // Special rewards are triples; the first value maps to the icon item and the third is
            // the count shown.
            for (int i = 0; i < info.reward_spcials.Length; i++)
            {
                if (info.reward_spcials[i].Length == 3)
                {
                    Cfgitem cfgitem = Cfgitem.Get(m_TaskManager.RewardCoinToItemID(info.reward_spcials[i][0]));
                    if (cfgitem != null)
                        CreatGlodClone(m_mainGlodGrid.gameObject, cfgitem.iconPath.ToString(), info.reward_spcials[i][2]);
                }
            }

            m_mainGlodGrid.Reposition();

            //任务完成按钮状态
            if (task.TaskState == eTaskState.Completed)
            {                
                m_mainBtnLab.text = TextManager.GetText_S(TextDef.N_3);
            }
            else
            {
                m_mainBtnLab.text = TextManager.GetText_S(TextDef.guildtask_ui_click5);
            }


            // Assigned with = so each redraw replaces the old handler; the captured task's state
            // is read on click, not when the label was set.
            m_mainBtn.onClick = go =>
            {
                //任务完成点击按钮领取任务
                if (task.TaskState == eTaskState.Completed)
                {
                    task.Sumbit();
                }
                else //任务未完成前往完成
                {
                    task.Execute();
                }
            };
        }

        /// <summary>
        /// Draws the guild view in three parts: loop progress and top rewards, the task detail with
        /// its buttons, then the reward row.
        /// </summary>
        void UpdateGuildTaskPanel(sGuildTaskState task)
        {
            RefrashTopUI();

            RefrashBelowUI(task);

            RefrashBottomReward(task);
        }

        void RefrashTopUI()
        {
            sGuildTaskInfo tmpGuildTaskInfo = m_TaskManager.GetGuildTaskInfo();

            // Progress is the loop count over 10, e.g. 4 gives 0.4 and 10 fills the bar.
            float rate = ((float)tmpGuildTaskInfo.mSingleLoopProcessCount) / 10;
            m_GuildTaskBar.value = rate;

            RefrashTopReward();
        }

        /// <summary>
        /// Fills the top reward slots in order from the daily task row for the player's level. IDs
        /// of 30000 or more are skipped, item 11 only appears when the player's guild ID is
        /// nonzero, and IDs without config are skipped; each accepted item clears its slot and
        /// places an icon, and leftover slots are emptied. Example: three slots, list 5, 11, 40000,
        /// 7 and no guild give slot 0 item 5, slot 1 item 7, slot 2 empty.
        /// </summary>
        void RefrashTopReward()
        {
            Scene scene = WorldState.activeScene;
            bool bShowFlag = false;
            if (scene != null)
            {
                LocalPlayer player = scene.GetLocalPlayer();
                var DailytaskTable = CfgDailytask.Get(m_level);
                if (DailytaskTable != null)
                {
                    int nTopRewardRootIndex = 0;            //顶部物品root的index
                    int nShowItemListIndex = 0;             //物品列表的index

                    while (nTopRewardRootIndex < m_TopRewardRoot.childCount && nShowItemListIndex < DailytaskTable.ShowItemList.Count)
                    {
                        Cfgitem item = null;
                        //itemId存在30000中，一定小于30000
                        int ItemID = DailytaskTable.ShowItemList[nShowItemListIndex];
                        if (ItemID < 30000)
                        {
                            //和公会相关的单独判断
                            if (11 == ItemID)
                            {
                                ulong guildid = player.props.GetBaseProp<ulong>(RolebaseAttribute.GuildID);
                                if (0 != guildid)
                                {
                                    item = Cfgitem.GetFromDict(ItemID);
                                }
                            }
                            else
                            {
                                item = Cfgitem.GetFromDict(ItemID);
                            }
                        }

                        if (item != null)
                        {
                            var itemRoot = m_TopRewardRoot.GetChild(nTopRewardRootIndex);
                            // Destroy is deferred to the end of the frame, so this forward loop
                            // still sees every child.
                            for (int j = 0; j < itemRoot.childCount; j++)
                            {
                                Destroy(itemRoot.transform.GetChild(j).gameObject);
                            }

                            ItemSet.SetTipsItem(itemRoot.gameObject, ItemID, 0);
                            nTopRewardRootIndex++;
                        }

                        nShowItemListIndex++;
                    }

                    while( nTopRewardRootIndex < m_TopRewardRoot.childCount)
                    {
                        var itemRoot = m_TopRewardRoot.GetChild(nTopRewardRootIndex);
                        for (int j = 0; j < itemRoot.childCount; j++)
                        {
                            Destroy(itemRoot.transform.GetChild(j).gameObject);
                        }
                        nTopRewardRootIndex++;
                    }

					// The root is shown only when a scene and a daily task row exist; otherwise it
					// is hidden.
					bShowFlag = true;
                }
            }
			m_TopRewardRoot.gameObject.SetActive(bShowFlag);
        }

        /// <summary>
        /// Shows claims left today as total minus used, floored at 0, e.g. total 5 with 7 used
        /// shows 0; a total of -1 shows empty text.
        /// </summary>
        public void UpdateDonateCount()
        {
            int totalCount = Cfgglobalsetup.GetInt("guild_claim_times");//*公会每天可领取的总次数
            int hasCount = DailyManager.Instance.GetDailyCounter(TDailyCounter.LoopTaskNum, 6);//玩家已经领取的次数
            int leftCount = totalCount > hasCount ? totalCount - hasCount : 0;
            m_donateGetCount.text =  totalCount == -1 ? "" : string.Format(TextManager.GetText_S(TextDef.guild_claim_string2), leftCount);
        }

        /// <summary>
        /// Draws the guild task detail and binds its buttons. All buttons start enabled and visible
        /// and are hidden again at the end when the task is not in the Doing state.
        /// </summary>
        void RefrashBelowUI(sGuildTaskState task)
        {
            m_RefrashBtn.GetComponent<UIButton>().isEnabled = true;
            m_LevelUpBtn.GetComponent<UIButton>().isEnabled = true;
            m_GiveUpBtn.GetComponent<UIButton>().isEnabled = true;
            m_AutoMoveBtn.GetComponent<UIButton>().isEnabled = true;

            m_RefrashBtn.gameObject.SetActive(true);
            m_LevelUpBtn.gameObject.SetActive(true);
            m_OneKeyLevelUpBtn.gameObject.SetActive(true);
            m_GiveUpBtn.gameObject.SetActive(true);
            m_AutoMoveBtn.gameObject.SetActive(true);
			m_RewardItemGrid.transform.parent.gameObject.SetActive(true);

            List<sGuildTaskState> tmpList = m_TaskManager.GetGuildTaskHeap();

            // Prefers the heap entry with the same ID and state over the passed object, so current
            // values are drawn; without a match the passed one is used.
            sGuildTaskState stask = task;
            for (int i = 0; i < tmpList.Count; ++i )
            {
                if (task != null && tmpList[i].mTask.ID == task.mTask.ID && task.mTaskState == tmpList[i].mTaskState)
                {
                    stask = tmpList[i];
                }
            }

            // A null state returns here, after the buttons were already shown.
            if (stask == null)
                return;
            //进度
            UIGrid grid = m_HonorRoot.GetComponent<UIGrid>();
            // Previous stars are removed from the grid and destroyed before new ones are made.
            foreach(var item in mStarList)
            {
                grid.RemoveChild(item.transform);
                GameObject.DestroyImmediate(item);
            }
            mStarList.Clear();
            var taskConfig = ((ITask)stask.mTask).TaskLocalInfo();
            for (int i = 0; i < taskConfig.task_star; ++i)
            {
                GameObject go = GameObject.Instantiate(m_StarTem) as GameObject;
                mStarList.Add(go);
                go.transform.SetParent(m_HonorRoot);
                go.SetActive(true);
                go.transform.localScale = Vector3.one;
                // Every star uses the same sprite picked by the star count, e.g. 3 stars give
                // three Star_2 sprites.
                go.GetComponent<UISprite>().spriteName = "Star_" + (taskConfig.task_star - 1);
                grid.Reposition();
            }
            // The grid layout is repeated two frames later as well.
            TimerUtil.AddFramesAction(()=>
            {
                grid.Reposition();
            }, 2);

            m_donateObj.SetActive(false);
            // The donation tip and its button appear only when the guild manager allows claiming
            // for this task config and the task is Doing.
            if (GuildManager.Instance.CanLoopTaskGet(taskConfig) && (int)stask.mTaskState == (int)eGuildTaskState.Doing)
            {
                m_donateObj.SetActive(true);
                UIEventListener.Get(m_donateGetBtn).onClick = o =>
                {
                    // With enough claims left it sends the request with the config ID; otherwise
                    // it shows a prompt.
                    if(GuildManager.Instance.LoopTaskGetCountEngouh())
					    GuildManager.Instance.GuildLoopTask_WantGet_Request((ushort)taskConfig.id);
                    else
                        SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.guild_donation_string11), null, null, 0, MsgPriority.Low, true);
                };
                UpdateDonateCount();
            }

            // Captured by the button handlers below.
            sGuildTaskState taskState = stask;
            m_HonorLab.text = taskConfig.name;
            m_TaskTarget.text = string.Format("{0}({1})", stask.mTask.ProcessInfo, stask.mTask.RateOfProcessStr);
            m_TaskContent.text = stask.mTask.Desc;

            // The status stamp is hidden while Doing; Complated shows Complete at y -322 and any
            // other state shows Give_Up at y -165.
            m_TaskStatus.gameObject.SetActive(stask.mTaskState != eGuildTaskState.Doing);
            m_TaskStatus.spriteName = stask.mTaskState == eGuildTaskState.Complated ? "Complete" : "Give_Up";
            Vector3 pos = m_TaskStatus.transform.localPosition;
            pos.y = stask.mTaskState == eGuildTaskState.Complated ? -322 : -165;
            m_TaskStatus.transform.localPosition = pos;
            
            //读表
            int freeTimes = Cfgglobalsetup.GetInt("datask_refreshcost_free");                           //免费刷新次数
            int[][] refrashCost = Cfgglobalsetup.GetIntArray_2d("datask_refreshcost_single");           //单个刷新价格

            sGuildTaskInfo tmpGuildTaskInfo = m_TaskManager.GetGuildTaskInfo();
            // The label shows the free wording while free refreshes used stay below the configured
            // free count.
            if (tmpGuildTaskInfo.mFreeRefrashCount < freeTimes)
            {
                m_RefrashBtn.GetComponentInChildren<UILabel>().text = TextManager.Instance.GetText(TextDef.guildtask_ui_click1);
            }
            else
            {
                m_RefrashBtn.GetComponentInChildren<UILabel>().text = TextManager.Instance.GetText(TextDef.guildtask_ui_click2);
            }
            // The handler reads the free and paid counts from tmpGuildTaskInfo as fetched when
            // this method ran, not at click time.
            m_RefrashBtn.onClick = delegate (GameObject go)
            {
                if(m_RefrashCD)
                {
                    string tmpstr = Locale.TextManager.Instance.GetText(Locale.TextDef.orphans_strings_3);
                    SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt, tmpstr, null, null, 0, MsgPriority.Low, true);
                    return;
                }

                // Free refreshes go straight to the request; paid ones first show a confirmation
                // with the cost.
                if (tmpGuildTaskInfo.mFreeRefrashCount < freeTimes)
                {
                    m_TaskManager.RequestOperateLoopTask(eGuildTaskOperateType.FreeRefrash, (ushort)taskState.mTask.ID);
                    
                }
                else
                {
                    //【确认】【取消】 按钮             
                    ButtonInformation sureBtn = new ButtonInformation();
                    ButtonInformation cancelBtn = new ButtonInformation();
                    sureBtn.buttonName = TextManager.GetText_S(TextDef.C_4);  //确定
                    sureBtn.buttonFunc = () =>
                    {
                        m_TaskManager.RequestOperateLoopTask(eGuildTaskOperateType.PayRefrash, (ushort)taskState.mTask.ID);
                    };
                    cancelBtn.buttonName = TextManager.Instance.GetTextCancel();  //取消
                    if (refrashCost != null)
                    {
                        string str = TextManager.GetText_S(TextDef.guildtask_ui_refreshtxt);
                        // The cost row is the paid count minus 1, clamped to the table: with 3
                        // rows, 0 paid gives -1 then 0, 2 paid gives 1, and 5 paid gives 2. Each
                        // row holds the cost type then the amount.
                        int index = tmpGuildTaskInfo.mPayRefrashCount > refrashCost.Length ? refrashCost.Length - 1 : (int)tmpGuildTaskInfo.mPayRefrashCount - 1;
                        index = index < 0 ? 0 : index;
                        SinglePanelMgr.Instance.MessagePanel(MsgType.SystemMsg, string.Format(str, refrashCost[index][1], RoleDefine.GetNameOfWealthyUseType(refrashCost[index][0])), sureBtn, cancelBtn, 0, MsgPriority.Low, true);
                    }
                }

                // The cooldown starts on every click that passes the check, free or paid, whether
                // or not the dialog is confirmed.
                m_RefrashCD = true;
                timeID = TimerUtil.SetTimeOut(2.0f, delegate
                {
                    // this == null becomes true once the panel object is destroyed, so the
                    // callback then returns without touching it.
                    if (this == null)
                        return;
                    m_RefrashCD = false;
                });
            };
            // Star upgrade asks for confirmation showing the cost row picked by the current star
            // count, with the same minus one and clamp rule as the refresh cost.
            m_LevelUpBtn.onClick = delegate (GameObject go)
            {
                //【确认】【取消】 按钮             
                ButtonInformation sureBtn = new ButtonInformation();
                ButtonInformation cancelBtn = new ButtonInformation();
                sureBtn.buttonName = TextManager.GetText_S(TextDef.C_4);  //确定
                sureBtn.buttonFunc = () =>
                {
                    m_TaskManager.RequestOperateLoopTask(eGuildTaskOperateType.LevelUp, (ushort)taskState.mTask.ID);
                };
                cancelBtn.buttonName = TextManager.Instance.GetTextCancel();  //取消

                int[][] tmpre = Cfgglobalsetup.GetIntArray_2d("datask_refreshcost_fivestars");   //提升一星需要道具数量
                if (tmpre != null)
                {
                    // e.g. with 5 rows, 1 star gives row 0 and 7 stars give row 4.
                    int index = tmpGuildTaskInfo.mStartCount > tmpre.Length ? tmpre.Length - 1 : (int)tmpGuildTaskInfo.mStartCount - 1;
                    index = index < 0 ? 0 : index;
                    SinglePanelMgr.Instance.MessagePanel(MsgType.SystemMsg, string.Format(TextManager.GetText_S(TextDef.guildtask_ui_refreshfivestartxt), tmpre[index][1], RoleDefine.GetNameOfWealthyUseType(tmpre[index][0])), sureBtn, cancelBtn, 0, MsgPriority.Low, true);
                }
            };

            // One-key upgrade is grayed and its collider disabled when this counter equals 1, so
            // clicks do not reach it.
            bool disableOneKeyLevelup = tmpGuildTaskInfo.mOneKeyFiveStartCount == 1;
            m_OneKeyLevelUpBtn.GetComponent<UISprite>().color = disableOneKeyLevelup ? Color.gray : Color.white;
            m_OneKeyLevelUpBtn.GetComponent<BoxCollider>().enabled = !disableOneKeyLevelup;
            m_OneKeyLevelUpBtn.onClick = delegate (GameObject go)
            {
                //【确认】【取消】 按钮             
                ButtonInformation sureBtn = new ButtonInformation();
                ButtonInformation cancelBtn = new ButtonInformation();
                sureBtn.buttonName = TextManager.GetText_S(TextDef.C_4);  //确定
                sureBtn.buttonFunc = () =>
                {
                    m_TaskManager.RequestOperateLoopTask(eGuildTaskOperateType.OneKeyLevelUp, (ushort)taskState.mTask.ID);
                };
                cancelBtn.buttonName = TextManager.Instance.GetTextCancel();  //取消

                int[] tmpre = Cfgglobalsetup.GetIntArray("datask_refreshcost_fivestars_all");   //一键升五星的总消耗数量
                int[] numList = Cfgglobalsetup.GetIntArray("dailytask_number");

                if (tmpre != null)
                {
                    // Total cost is one plus the configured number at index 1 minus the current
                    // guild heap size, times the unit cost, e.g. (1 + 10 - 4) * 20 = 140.
                    int totalNeedRes = (1 + numList[1] - m_TaskManager.GetGuildTaskHeap().Count) * tmpre[1];
                    SinglePanelMgr.Instance.MessagePanel(MsgType.SystemMsg, string.Format(TextManager.GetText_S(TextDef.guildtask_ui_refreshfivestartxt02), totalNeedRes, RoleDefine.GetNameOfWealthyUseType(tmpre[0])), sureBtn, cancelBtn, 0, MsgPriority.Low, true);
                }
            };
            // Give up sends the request only after confirmation.
            m_GiveUpBtn.onClick = delegate (GameObject go)
            {
                //【确认】【取消】 按钮             
                ButtonInformation sureBtn = new ButtonInformation();
                ButtonInformation cancelBtn = new ButtonInformation();
                sureBtn.buttonName = TextManager.GetText_S(TextDef.C_4);  //确定
                sureBtn.buttonFunc = () =>
                {
                    m_TaskManager.RequestOperateLoopTask(eGuildTaskOperateType.GiveUp, (ushort)taskState.mTask.ID);
                };
                cancelBtn.buttonName = TextManager.Instance.GetTextCancel();  //取消

                SinglePanelMgr.Instance.MessagePanel(MsgType.SystemMsg, TextManager.GetText_S(TextDef.guildtask_ui_giveuptasktxt), sureBtn, cancelBtn, 0, MsgPriority.Low, true);
            };
            // Starts the task, then closes this panel and the guild panel if it is open.
            m_AutoMoveBtn.onClick = delegate (GameObject go)
            {
                taskState.mTask.Execute();

                TaskPanel.Close();
                MyGuildPanel myGuildPanel = UIManager.GetInstance().FindUISceneByType<MyGuildPanel>(false);
                if (myGuildPanel != null)
                {
                    UIManager.GetInstance().CloseScene(myGuildPanel);
                }
            };
            //完成的任务无法进行后续操作
            if (stask.mTaskState != eGuildTaskState.Doing)
            {
                // Tasks not in Doing hide every action button and the reward row that were shown
                // at the top.
                m_RefrashBtn.gameObject.SetActive(false);
                m_LevelUpBtn.gameObject.SetActive(false);
                m_OneKeyLevelUpBtn.gameObject.SetActive(false);
                m_GiveUpBtn.gameObject.SetActive(false);
                m_AutoMoveBtn.gameObject.SetActive(false);
                m_RewardItemGrid.transform.parent.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Empties the bottom reward row, then refills it from coins, experience and specials in
        /// that order; a null state leaves it empty.
        /// </summary>
        void RefrashBottomReward(sGuildTaskState guildtask)
        {
            for (int i = m_RewardItemGrid.transform.childCount - 1; i >= 0; i--)
            {
                GameObject go = m_RewardItemGrid.transform.GetChild(i).gameObject;
                DestroyImmediate(go);
            }

			if (guildtask == null)
				return;

            Cfgtask info = ((ITask)guildtask.mTask).TaskLocalInfo();
            for (int i = 0; i < info.reward_coins.Length; i++)
            {
                if (info.reward_coins[i].Length == 2)
                {
                    Cfgitem cfgitem = Cfgitem.Get(m_TaskManager.RewardCoinToItemID(info.reward_coins[i][0]));
                    if (cfgitem != null)
                        CreatGlodClone(m_RewardItemGrid.gameObject, cfgitem.iconPath.ToString(), info.reward_coins[i][1]);
                }
            }

            if (info.reward_exp > 0)
            {
                CreatGlodClone(m_RewardItemGrid.gameObject, Cfgitem.Get(1).iconPath.ToString(), info.reward_exp);
            }

            for (int i = 0; i < info.reward_spcials.Length; i++)
            {
                if (info.reward_spcials[i].Length == 3)
                {
                    Cfgitem cfgitem = Cfgitem.Get(m_TaskManager.RewardCoinToItemID(info.reward_spcials[i][0]));
                    if (cfgitem != null)
                        CreatGlodClone(m_RewardItemGrid.gameObject, cfgitem.iconPath.ToString(), info.reward_spcials[i][2]);
                }
            }
            m_RewardItemGrid.Reposition();
        }        

        /// <summary>
        /// Clones the icon-and-count template under parent, sets the item icon by path and writes
        /// the count.
        /// </summary>
        void CreatGlodClone(GameObject parent, string IconPath,int num)
        {
            GameObject ChildGold = NGUITools.AddChild(parent, m_GlodClone.gameObject);
            UISprite icon = ChildGold.transform.FindChild("Icon").GetComponent<UISprite>();
            UIResourPath.SetAllIcon(ResourceType.Item, icon, IconPath);
            ChildGold.transform.FindChild("Count").GetComponent<UILabel>().text = num.ToString();           
        }

        /// <summary>
        /// Removes the event handlers and the latest refresh cooldown timer when the panel is
        /// destroyed.
        /// </summary>
        protected override void OnPreDestroy()
        {
            UnInitHandle();
            TimerUtil.RemoveTimeOut(timeID);
        }

        /// <summary>
        /// Nothing runs per frame; this panel redraws from events and clicks.
        /// </summary>
        public override void OnUpdate()
        {
        }
    }
}
