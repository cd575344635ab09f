/*
 * Wraps one server-sent task record together with its config row. From them it derives progress,
 * state, display text and sort colours, and it drives the task's executer, the scene objects it
 * spawns and its cinemas. The constructor and Refrash read the config, and Update is polled to run
 * pending deferred actions (delayed init, object loading, tips refresh); each action clears itself
 * once the local player or scene exists. Scene signals subscribed in the constructor unload
 * objects before a map change, reload them on scene entry and hide or show them on change, and
 * Release unsubscribes them. Execute waits half a second, then runs the executer or submits a
 * completed task.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using System.Text.RegularExpressions;

using Common;
using Game;
using UniScene;
using Network;
using Network.Messages;
using Database;

namespace TaskSys
{
	/// <summary>
	/// Remembers, for each spawned model, whether its name carried the trailing '!' flag and where
	/// it was placed, so Scene_slot_ChangeMap can put it back after moving it away.
	/// </summary>
	public struct TaskObjComplexInfo
	{
		public bool isCouldBeMove;
		public Vector3 position;
		public TaskObjComplexInfo(bool icbm, Vector3 pos)
		{
			isCouldBeMove = icbm;
            position = pos;
		}
	}

	public class Task : ITask
	{
		/// <summary>
		/// Shared by every task. While true, the constructor schedules no delayed init and InitTask
		/// skips auto-pathfinding; nothing here changes it.
		/// </summary>
		public static bool mIsFirstCreated = true;
		/// <summary>
		/// Starts as a no-op; LoadModelAndVfx replaces it with a loader that sets it to null after
		/// one full pass.
		/// </summary>
		private System.Action mLoadTaskObjAction = ()=>{};
		/// <summary>
		/// Handle of the half-second timer started in Execute, so Release can cancel a pending
		/// ExecuteCore.
		/// </summary>
		private int timeID;
		private bool mIsRelease;
		/// <summary>
		/// Set after InitDataModelAndVfx loads objects, so the next Scene_slot_EnterScene does not
		/// load them a second time. That handler and UnloadModelAndVfx clear it.
		/// </summary>
		private bool mInitObjectByConstructor;

		/// <summary>
		/// Coloured type labels are built once by the first constructor that finds them empty, then
		/// shared by all tasks through TaskTypeName.
		/// </summary>
		static private string MainThreadStr = "";
		static private string EveryDayStr = "";
		static private string BranchStr = "";
		static private string MarriageStr = "";
		static private string HuntingStr = "";
		static private string FloatingStr = "";
		static private string PoetRequest = "";

		/// <summary>
		/// When set, Update calls it every frame until a local player exists; it then runs
		/// InitTaskDelay and sets itself to null.
		/// </summary>
		private System.Action mTaskInitAction;
		/// <summary>
		/// Pending tips refresh, retried by Update until it succeeds; see RefrashTipsInfo.
		/// </summary>
		private System.Action mTaskTipsAction;

		TaskExecuter mTaskExecuter;

		private int mCurNumber;
		private int mMaxNumber;
		private int mChapter;
		
		private eTaskState mTaskState;
		private eTaskType	mTaskType;
		private eTaskSubType mTaskSubType;

		private Cfgtask mCfgData;
		private taskInfo mNetData;
		
		private List<Cfgtask_obj> mTaskObjList = new List<Cfgtask_obj>();
		private List<VFXffect> mVfxList = new List<VFXffect>();
		private Dictionary<Transform, TaskObjComplexInfo> mModelList = new Dictionary<Transform, TaskObjComplexInfo>();
		private List<Cfgitem> mRewards = new List<Cfgitem>();

		private SortIndex mSortIndex = new SortIndex(eTaskType.MainThread);
		private string mDescInfo = "";
		private Color mDescInfoColor = Color.white;
		private string mDesc = "";
		private string mName= "";

		/// <summary>
		/// Used as a format string, with the task's level limit filled into its first placeholder.
		/// </summary>
		readonly private string LowLevelTips = Singleton<Locale.TextManager>.Instance.GetText(Locale.TextDef.marriage_level);

		readonly private Color YellowColor = new Color(1.0f, 0.843137f, 0.0f);
		readonly private Color GreenColor = new Color(0.498039f, 1.0f, 0.0f);

        /// <summary>
        /// Each task type has a solid colour (the type label and GetNameSoildColor) and a side
        /// colour (GetNameSideColor).
        /// </summary>
        readonly private string MainThread_SoildColor = "a6ff7aff";
        readonly private string MainThread_SideColor = "095e00ff";

        readonly private string EveryDay_SoildColor = "29caffff";
        readonly private string EveryDay_SideColor = "004377ff";

        readonly private string Branch_SoildColor = "29caffff";
        readonly private string Branch_SideColor = "004377ff";

        readonly private string Marriage_SoildColor = "ff76ffff";
        readonly private string Marriage_SideColor = "650074ff";

        readonly private string Hunting_SoildColor = "29caffff";
        readonly private string Hunting_SideColor = "004377ff";

        readonly private string FloatingStone_SoildColor = "29caffff";
        readonly private string FloatingStone_SideColor = "004377ff";

        readonly private string PoetRequest_SoildColor = "29caffff";
        readonly private string PoetRequest_SideColor = "004377ff";

		/// <summary>
		/// CreateSingleModelAndVfx picks one of these prefab folders from the first letter of the
		/// object name.
		/// </summary>
		readonly private string TasObjModelPath = "Prefab/object/";
		readonly private string TasObjModelNpcPath = "Prefab/role/npc/";
		readonly private string TasObjMOdelMonsterPath = "Prefab/role/monster/";

		/// <summary>
		/// VFX names that contain '/' are resolved under the root folder; the rest go under the
		/// "other" subfolder.
		/// </summary>
		readonly private string TasObjVfxPath = "VFX/other/";
		readonly private string TasObjVfxRootPath = "VFX/";

		/// <summary>
		/// Refrash runs only when the config row exists, but the scene signals are subscribed
		/// either way, so Release must still be called.
		/// </summary>
		public Task(taskInfo data)
		{
			if (string.IsNullOrEmpty(MainThreadStr))
				MainThreadStr = GameUtil.ColourStringForNGUI(MainThread_SoildColor, GetMainTaskTypeName(eTaskType.MainThread));
			if (string.IsNullOrEmpty(EveryDayStr))
				EveryDayStr = GameUtil.ColourStringForNGUI(EveryDay_SoildColor, GetMainTaskTypeName(eTaskType.Everyday));
			if (string.IsNullOrEmpty(BranchStr))
				BranchStr = GameUtil.ColourStringForNGUI(Branch_SoildColor, GetMainTaskTypeName(eTaskType.Branch));
			if (string.IsNullOrEmpty(MarriageStr))
				MarriageStr = GameUtil.ColourStringForNGUI(Marriage_SoildColor, GetMainTaskTypeName(eTaskType.Lovers));
			if (string.IsNullOrEmpty(HuntingStr))
				HuntingStr = GameUtil.ColourStringForNGUI(Hunting_SoildColor, GetMainTaskTypeName(eTaskType.HuntingTask));
			if (string.IsNullOrEmpty(FloatingStr))
				FloatingStr = GameUtil.ColourStringForNGUI(FloatingStone_SoildColor, GetMainTaskTypeName(eTaskType.FloatingStone));
			if (string.IsNullOrEmpty(PoetRequest))
				PoetRequest = GameUtil.ColourStringForNGUI(PoetRequest_SoildColor, GetMainTaskTypeName(eTaskType.PoetRequest));

			mNetData = data;
			Cfgtask cfg = Cfgtask.Get(data.m_taskID);
			if (cfg != null)
			{
				Refrash(data);

				// Later-created tasks defer the full init until a local player exists, because it
				// plays cinemas and spawns scene objects.
				if (!mIsFirstCreated)
					mTaskInitAction = ()=>{
						if (GameUtil.GetLocalPlayer() != null)
						{
							InitTaskDelay(mNetData);
							mTaskInitAction = null;
						}
					};
			}

			Sig.scene.slot_EnterScene += this.Scene_slot_EnterScene;
			Sig.scene.slot_RequestChangeMap += this.Scene_slot_RequestChangeMap;
			Sig.scene.slot_ChangeMap += this.Scene_slot_ChangeMap;
		}

		~Task()
		{
			Release();
		}

		/// <summary>
		/// Unlisted types fall back to the A_4 text. With needBracket false, the first and last
		/// characters are cut off, so a 6-character text becomes 4 characters; a text shorter than
		/// two characters makes Substring throw.
		/// </summary>
		static public string GetMainTaskTypeName(eTaskType type, bool needBracket = true)
		{
			Locale.TextDef textDef = Locale.TextDef.A_4;
			switch (type)
			{
			case eTaskType.MainThread:
				textDef = Locale.TextDef.MainThreadStr;
				break;
			case eTaskType.Branch:
				textDef = Locale.TextDef.ElseStr;
				break;
			case eTaskType.Everyday:
				textDef = Locale.TextDef.BranchStr;
				break;
			case eTaskType.Lovers:
				textDef = Locale.TextDef.MarriageStr;
				break;
			case eTaskType.HuntingTask:
				textDef = Locale.TextDef.task_hunt;
				break;
			case eTaskType.FloatingStone:
				textDef = Locale.TextDef.StoneStr;
				break;
			case eTaskType.PoetRequest:
				textDef = Locale.TextDef.poet_request;
				break;
			}

			string res = Singleton<Locale.TextManager>.Instance.GetText(textDef);
			if (!needBracket)
			{
				res = res.Substring(1, res.Length - 2);
			}

			return res;
		}

		/// <summary>
		/// Guarded by mIsRelease, so a second call does nothing; the timer, the signal handlers and
		/// the spawned objects are dropped first.
		/// </summary>
		public void Release()
		{
			if (mIsRelease)
				return;

			TimerUtil.RemoveTimeOut(timeID);

			Sig.scene.slot_RequestChangeMap -= this.Scene_slot_RequestChangeMap;
			Sig.scene.slot_EnterScene -= this.Scene_slot_EnterScene;
			Sig.scene.slot_ChangeMap -= this.Scene_slot_ChangeMap;

			UnloadModelAndVfx();

			// For a finished hunting task, each reward_item row is read as item id at [0] and
			// count at [1]. The result panel is then opened for the life-skill pool of the first
			// item.
			if (mTaskType == eTaskType.HuntingTask && TaskState == eTaskState.Completed && mCfgData.reward_item != null)
			{
				List<itemInfo> items = new List<itemInfo>();
				foreach (var k in mCfgData.reward_item)
				{
					itemInfo item = new itemInfo();
					item.m_itemID = (ushort)k[0];
					item.m_itemNum = (ushort)k[1];
					items.Add(item);
				}

				Cfglifeskill_info lifeSkillInfo = Cfglifeskill_info.GetByItemId(items[0].m_itemID);

				Singleton<LifeSkillManager>.Instance.AddGetItem(items);

				LifeSkillResultPanel.Open(LifeSkillType.Hunting, lifeSkillInfo.poolid);
			}
			
			mIsRelease = true;
			
			ClearRunningData();
			// Whatever the map, the executer's map walks stop listening to scene signals.
			if (mTaskExecuter != null)
				mTaskExecuter.ClearRunningData();
		}

		/// <summary>
		/// Order per tick: delayed init, executer update, pending object load, pending tips
		/// refresh.
		/// </summary>
		public void Update()
		{
			if (mTaskInitAction != null)
				mTaskInitAction();
			if (mTaskExecuter != null)
				mTaskExecuter.Update();
			if (mLoadTaskObjAction != null)
				mLoadTaskObjAction();
			if (mTaskTipsAction != null)
				mTaskTipsAction();
		}

		/// <summary>
		/// Re-reads the config for the task id. A max of 0 is treated as 1, and the task counts as
		/// Completed once the current count reaches the max. For example, 3 of 3 is Completed,
		/// while 0 with max 0 becomes 0 of 1 and stays UnCompleted.
		/// </summary>
		public void Refrash(taskInfo data)
		{
			mNetData = data;
			Cfgtask cfg = Cfgtask.Get(data.m_taskID);
			mCfgData = cfg;
			mTaskType = (eTaskType)cfg.type;
			mTaskSubType = (eTaskSubType)cfg.sub_type;	

			mName = cfg.name;
			mDesc = cfg.desc;
			mChapter = cfg.chapter;
			mMaxNumber = data.m_maxNumber == 0 ? 1 : data.m_maxNumber;
			mCurNumber = data.m_curNumber;
			mTaskState = mCurNumber < (mMaxNumber == 0 ? 1 : mMaxNumber) ? eTaskState.UnCompleted : eTaskState.Completed;

			RefrashTipsInfo();
			CalculateSortIndex();

			// Here reward_item rows are read as lists of item ids; ids with no Cfgitem are
			// skipped.
			int[][] items = cfg.reward_item;
			if (items != null && items.Length > 0)
			{
				foreach (var i in items)
				{
					if (i != null && i.Length > 0)
					{
						foreach (var j in i)
						{
							Cfgitem item = Cfgitem.Get(j);
							if (item != null)
								mRewards.Add(item);
						}
					}
				}
			}

			// The executer is created only once, on the first refresh, and kept for later
			// refreshes.
			if (mTaskExecuter == null)
				mTaskExecuter = TaskExecuter.CreateTaskExecuter(this);

			// A completed task is registered with the manager, announced through the CompleteTask
			// signal, and plays its trigger-2 cinema. An unfinished Collect task runs its executer
			// directly instead.
			if (TaskState == eTaskState.Completed)
			{
				ITaskMangerInternal mgr = Singleton<TaskManager>.Instance;
				mgr.AddCompletedList(this);
				Sig.task.emit_CompleteTask(this.ID);
				PlayCinema(mCfgData, 2, eCinemaTrigger.TriggerByTaskSysComplete);
			}
 			else if (TaskSubType == eTaskSubType.Collect)
 			{
 				CollectTaskExecuter cte = mTaskExecuter as CollectTaskExecuter;
 				if (cte != null)
					cte.ExecuteDirect();
 			}
		}

		/// <summary>
		/// Builds the text update as a closure and runs it at once if a player exists. Otherwise
		/// Update retries it each frame until both a player and the config are present. Below the
		/// level limit the tip shows the limit in yellow; otherwise the parsed processDesc shows in
		/// green when completed, or in white.
		/// </summary>
		public void RefrashTipsInfo()
		{
			PelnoTra.LocalPlayer lp = GameUtil.GetLocalPlayer();
			mTaskTipsAction = () =>
			{
				lp = GameUtil.GetLocalPlayer();
				if (lp != null && mCfgData != null)
				{
                    if (lp.GetProp_Level() < mCfgData.level_limit)
                    {
                        mDescInfo = string.Format(this.LowLevelTips, this.mCfgData.level_limit);
                        mDescInfoColor = YellowColor;
                    }
                    else
                    {

                        if (!string.IsNullOrEmpty(mCfgData.processDesc))
                        {
                            mDescInfo = TaskCfgParse.DescParse(mCfgData, mCfgData.processDesc);
                        }
                        else
                        {
                            mDescInfo = "";
                        }
                        mDescInfoColor = TaskState == eTaskState.Completed ? GreenColor : Color.white;
                    }

					if (!string.IsNullOrEmpty(mCfgData.desc))
					{
						mDesc = TaskCfgParse.DescParse(mCfgData, mCfgData.desc);
					}
					else
					{
						mDesc = "";
					}

					TaskUIModule.Instance().RefrashTaskUI(this);
					mTaskTipsAction = null;
				}
			};
			if (lp != null)
			{
				mTaskTipsAction();
				// Cleared here as well, because when mCfgData is null the closure returns without
				// clearing itself.
				mTaskTipsAction = null;
			}
		}

		/// <summary>
		/// Main-line tasks cannot be dropped. Other types only send a drop request here.
		/// </summary>
		public void GiveUp()
		{
			if (mTaskType == eTaskType.MainThread)
				return;
			U2GS_DropTask req = new U2GS_DropTask();
			req.m_taskID = mCfgData.id;
			Network.Networker.Instance.SendMessage(req);
		}

		/// <summary>
		/// A RealTimeFight task does nothing while the active map is already its target
		/// (target_conf[0]). Otherwise the task becomes the manager's working task before the
		/// executer submits.
		/// </summary>
		public void Sumbit()
		{
			if (TaskSubType == eTaskSubType.RealTimeFight && WorldState.activeScene.mapId == mCfgData.target_conf[0])
				return;

			if (mTaskExecuter != null)
			{
				ITaskMangerInternal mgr = Singleton<TaskManager>.Instance;
				mgr.WorkingTask = this;

				mTaskExecuter.Submit();
				if (PelnoTra.LPersistentData.localPlayer != null)
				{
					PelnoTra.LocalPlayer player = PelnoTra.LPersistentData.localPlayer;
					if (player != null && player.props != null)
					{
                        // For players at level 15 or below, a platform log mark is sent, derived
                        // from the task id plus a fixed offset.
                        if (player.props.GetBaseProp<int>(RolebaseAttribute.Level) <= 15)
                        {
                            PlatformInterface.LogMark(this.mCfgData.id + 400000);
                        }
					}
				}
			}
		}

		public void Complete()
		{
		}

		/// <summary>
		/// Clears the shared TaskUtil state unless this is a system-function task. ExecuteCore then
		/// runs after 0.5 seconds, and the timer id is kept so Release can cancel it.
		/// </summary>
		public void Execute()
		{
            if (!(mTaskExecuter is SystemFuncTaskExecuter))
            {
                TaskUtil.Instance.ClearAllState();
            }
			timeID = TimerUtil.SetTimeOut(0.5f, ExecuteCore);
		}

		/// <summary>
		/// Everyday tasks are not reset; other types send a reset request.
		/// </summary>
		public void Reset()
		{
			if (mTaskType == eTaskType.Everyday)
				return;
			U2GS_ResetTask req = new U2GS_ResetTask();
			req.m_taskID = this.ID;
			Network.Networker.Instance.SendMessage(req);
		}

		/// <summary>
		/// If the begin cinema (trigger 1) starts a new playback, InitTask is handed to the cinema
		/// manager to run when the cinema begins the task. Otherwise it runs now.
		/// </summary>
		private void InitTaskDelay(taskInfo data)
		{
			Cfgtask cfg = Cfgtask.Get(data.m_taskID);
			if (PlayCinema(cfg, 1, eCinemaTrigger.TriggerByTaskSysBegin))
			{
				taskInfo localData = data;
				Singleton<CinemaManager>.Instance.TaskBeginAction = () =>
					{
						InitTask(localData);
					};
			}
			else
			{
				InitTask(data);
			}
		}

		/// <summary>
		/// Refreshes again with the same data and spawns the configured objects. For later-created
		/// main or everyday tasks still unfinished, it starts auto-pathfinding when the tips panel
		/// is open and auto_pathfind is 1.
		/// </summary>
		private void InitTask(taskInfo taskInfo)
		{
			Refrash(taskInfo);
			InitDataModelAndVfx();

			if (!mIsFirstCreated)
			{
				if (TaskType == eTaskType.MainThread ||
					TaskType == eTaskType.Everyday)
				{
					if (TaskState == eTaskState.UnCompleted && TaskUIModule.Instance().TaskTipsPanelIsOpen() && mCfgData.auto_pathfind == 1)
						Execute();
				}
			}
		}

		/// <summary>
		/// Returns false with no local player. Below the level limit it opens the improve-force
		/// panel. Task 3001 additionally needs marriage info with a non-zero id, and shows a prompt
		/// otherwise.
		/// </summary>
		private bool ExecuteConditional()
		{
			PelnoTra.LocalPlayer lp = GameUtil.GetLocalPlayer();

			if (lp == null)
				return false;

			if (lp.GetProp_Level() < mCfgData.level_limit)
			{
				ImproveFoece.ImproveForcePanel.OpenOtherPanel(TMenuType.ImproveForcePanel, 2);
				return false;
			}

			switch (ID)
			{
				case 3001:
                    bool canExecute;
					if (Singleton<NewMarriageManager>.Instance.marrigaeInfo != null && Singleton<NewMarriageManager>.Instance.marrigaeInfo.m_id != 0)
						canExecute = true;
					else
					{
						canExecute = false;
						Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.marriage_issingle), null, null, 0, MsgPriority.Low, true, true);
					}
					return canExecute;
			}

			return true;
		}

		/// <summary>
		/// The player's current moves, controller action and action sequences are stopped before
		/// the conditions are checked, so a refused task still halts movement. Unfinished tasks run
		/// the executer; finished ones are submitted.
		/// </summary>
		private void ExecuteCore()
		{
			if (this == null)
				return;

			ITaskMangerInternal mgr = Singleton<TaskManager>.Instance;
			mgr.WorkingTask = this;
			
			if (PelnoTra.LPersistentData.backboard != null)
			{
				PelnoTra.LPersistentData.backboard.Erase_ContinueMoveToTarget();
				PelnoTra.LPersistentData.backboard.Erase_MoveTo();
				PelnoTra.LPersistentData.backboard.controller.StopAction();
			}

			ActionSequenceMaster.Instance.Clear("");
			
			if (!ExecuteConditional())
				return;

			if (TaskState != eTaskState.Completed)
			{
				if (mTaskExecuter != null)
					mTaskExecuter.Execute();
			}
			else
				Sumbit();
		}

		/// <summary>
		/// Reached from RefrashNetInfo when it receives null; submits only a completed task whose
		/// config has auto_submit set to 1.
		/// </summary>
		private void AutoSubmit()
		{
			if (mTaskState == eTaskState.Completed && mCfgData.auto_submit == 1)
			{
				Sumbit();
			}
		}

		/// <summary>
		/// Only tasks present in the manager's heap spawn objects. Ids in add_obj with no config
		/// row are skipped, and the load itself is deferred through LoadModelAndVfx.
		/// </summary>
		private void InitDataModelAndVfx()
		{
			ITaskMangerInternal mgr = Singleton<TaskManager>.Instance;
			if (mgr.ExistInTaskHeap(this) == false)
				return;

			int[] objId = mCfgData.add_obj;
			if (objId == null)
				return;

			if (objId.Length == 0)
				return;

			foreach (var k in objId)
			{
				Cfgtask_obj obj = Cfgtask_obj.Get(k);
				if (obj != null)
					mTaskObjList.Add(obj);
			}

			LoadModelAndVfx();
			mInitObjectByConstructor = true;
		}

		/// <summary>
		/// The loader runs from Update and waits for an active scene and a local player. It spawns
		/// only objects whose maps field equals the scene name and whose location, rotate and scale
		/// each have three values. An attached object is placed at the parent's location plus its
		/// optional offset, using its own rotation and scale.
		/// </summary>
		private void LoadModelAndVfx()
		{
			ITaskMangerInternal mgr = Singleton<TaskManager>.Instance;
			if (mgr.ExistInTaskHeap(this) == false)
				return;

			mLoadTaskObjAction = () => {

				PelnoTra.GameWorld world = WorldState.activeScene;

				if (world == null)
					return;

				if (GameUtil.GetLocalPlayer() == null)
					return;

				foreach (var k in mTaskObjList)
				{
					if (world.name != k.maps)
						continue;

					if (k.location == null || k.rotate == null || k.scale == null)
						continue;

					if (k.location.Length != 3 || k.rotate.Length != 3 || k.scale.Length != 3)
						continue;

					CreateSingleModelAndVfx(k.type, k.name, new Vector3(k.location[0], k.location[1], k.location[2]), new Vector3(k.rotate[0], k.rotate[1], k.rotate[2]), new Vector3(k.scale[0], k.scale[1], k.scale[2]));

					if (k.attach != 0)
					{
						Cfgtask_obj attachObj = Cfgtask_obj.Get(k.attach);
						if (attachObj != null && attachObj.rotate != null && attachObj.rotate.Length == 3 && attachObj.scale != null && attachObj.scale.Length == 3)
						{
							Vector3 attachOffset = Vector3.zero;
							if (k.attachOffset != null && k.attachOffset.Length == 3)
							{
								attachOffset = new Vector3(k.attachOffset[0], k.attachOffset[1], k.attachOffset[2]);
							}
							CreateSingleModelAndVfx(attachObj.type, attachObj.name, new Vector3(k.location[0], k.location[1], k.location[2]) + attachOffset, new Vector3(attachObj.rotate[0], attachObj.rotate[1], attachObj.rotate[2]), new Vector3(attachObj.scale[0], attachObj.scale[1], attachObj.scale[2]));
						}
					}
				}

				mLoadTaskObjAction = null;
			};
			
		}

		/// <summary>
		/// Type 1 loads a model and type 2 a VFX; other types are ignored. A model name must be
		/// "m%", "n%" or "c%" followed by non-space text. For example, "n%guard!" loads "guard"
		/// from the npc folder, marked as movable and animated. Both loads are asynchronous, so the
		/// lists fill in later from the callbacks.
		/// </summary>
		private void CreateSingleModelAndVfx(int type, string name, Vector3 location, Vector3 rotate, Vector3 scale)
		{
			if (type == 1)
			{
				if (Regex.IsMatch(name, @"^(m|n|c)%\S+") == false)
					return;

				string path = TasObjModelPath;
				bool isAnimationObject = false;
				bool isCouldBeMove = false;
				if (name[0] == 'm')
				{
					path = TasObjMOdelMonsterPath;
				}
				else if (name[0] == 'n')
				{
					path = TasObjModelNpcPath;
				}
				else if(name[0] == 'c')
				{
					path = TasObjModelPath;
				}

				// Monster and npc models loop their "idle" animation once loaded; 'c' objects stay
				// static.
				isAnimationObject = name[0] == 'm' | name[0] == 'n';

				name = Regex.Replace(name, @"^(m|n|c)%", "");
				if (Regex.IsMatch(name, @"!$"))
				{
					isCouldBeMove = true;
					name = Regex.Replace(name, @"!$", "");
				}

				Res.ResManager.Instance.LoadAssetsFromPool(path + name, GameObjectPool.rolePool, (transObj, retPath, arr) => {
					Transform trans = transObj;

					if (trans != null)
					{
						Transform t = trans as Transform;
						t.SetLayerRecursively(LayerUtils.SceneObject);
						t.position = location;
						t.eulerAngles = rotate;
						t.localScale = scale;
						mModelList.Add(trans, new TaskObjComplexInfo(isCouldBeMove,location));

						if (isAnimationObject)
						{
							Animation anim = t.GetComponentInChildren<Animation>() as Animation;
							if (anim != null)
							{
								PelnoTra.RoleLoader.SetNormalShader(t);
								anim.wrapMode = WrapMode.Loop;
								anim.Play("idle");
							}
						}
					}
				});
			}
			else if (type == 2)
			{
				VFXffect vfx = null;
				Vector3 vfxLocation = location;
				Vector3 vfxRotate = rotate;
				Vector3 vfxScale = scale;

				string vfxPath = TasObjVfxPath;
				if (name.Contains("/"))
				{
					vfxPath = TasObjVfxRootPath;
				}
				Singleton<VFXManager>.Instance.LoadVFX<VFXffect>(vfxPath + name, false, (_vfx, arrObj) => {
					if (_vfx == null)
						return;
					vfx = _vfx as VFXffect;
					
					vfx.transform.SetLayerRecursively(LayerUtils.SceneObject);
					
					vfx.transform.position = vfxLocation;
					vfx.transform.eulerAngles = vfxRotate;
					vfx.transform.localScale = vfxScale;
					mVfxList.Add(vfx);

				},null);
			}
		}

		/// <summary>
		/// Returns every model to the asset loader and unloads every VFX. Clearing the flag makes
		/// the next scene entry load the objects again.
		/// </summary>
		private void UnloadModelAndVfx()
		{
			mInitObjectByConstructor = false;
			if (mModelList.Count > 0)
			{
				foreach (var k in mModelList)
				{
					GameAssetsLoader.Unload(k.Key);
				}

				mModelList.Clear();
			}

			if (mVfxList.Count > 0)
			{
				foreach (var k in mVfxList)
				{
					if (k != null)
					{
						Singleton<VFXManager>.Instance.Unload(k);
					}
				}
				mVfxList.Clear();
			}
		}

		/// <summary>
		/// Config animation is read as [trigger, cinema id]. The cinema plays when the trigger
		/// matches and the id is non-zero. For example, {1, 25} plays cinema 25 from InitTaskDelay
		/// but not from Refrash (trigger 2). Returns true only if that cinema was not already
		/// playing.
		/// </summary>
		private bool PlayCinema(Cfgtask cfg, int trigger, eCinemaTrigger type)
		{
			ITaskMangerInternal mgr = Singleton<TaskManager>.Instance;
			if (mgr.ExistInTaskHeap(this) == false)
				return false;

			if (cfg.animation != null && cfg.animation.Length == 2 && cfg.animation[0] == trigger && cfg.animation[1] != 0)
			{
				bool ret = !Singleton<CinemaManager>.Instance.IsPlayThis(cfg.animation[1]);
				Singleton<CinemaManager>.Instance.PlayCinema(cfg.animation[1], type);
				return ret;
			}

			return false;
		}

		/// <summary>
		/// Sort type follows the config type, except special tasks 3001 and 1501, which sort as
		/// Lovers and Everyday.
		/// </summary>
		private void CalculateSortIndex()
		{
			eTaskType type = (eTaskType)mCfgData.type;
			mSortIndex.SetSortID(type);
			if (type == eTaskType.SpecialTask)
			{
				if (mCfgData.id == 3001)
				{
					mSortIndex.SetSortID(eTaskType.Lovers);
				}
				else if (mCfgData.id == 1501)
				{
					mSortIndex.SetSortID(eTaskType.Everyday);
				}
			}
			return;
		}

		/// <summary>
		/// Skips one reload right after InitDataModelAndVfx has already loaded; later entries
		/// reload.
		/// </summary>
		private void Scene_slot_EnterScene(int mapid)
		{
			if (!mInitObjectByConstructor)
				this.LoadModelAndVfx();
			mInitObjectByConstructor = false;
		}

		private void Scene_slot_RequestChangeMap(string name)
		{
			this.UnloadModelAndVfx();
		}

		/// <summary>
		/// On the task's own map, models return to their stored positions and VFX are shown.
		/// Elsewhere, models move to the impossible position and VFX are hidden. On the own map
		/// everything is then unloaded with the flag cleared, so the next EnterScene loads fresh
		/// objects.
		/// </summary>
		private void Scene_slot_ChangeMap(Database.Cfgmapsetting map)
		{
			Database.Cfgmapsetting mapInfo = Database.Cfgmapsetting.Get(mCfgData.maps);
			if (mapInfo == null)
				return;

			bool ret = mapInfo.id == map.id;
			if (mModelList.Count > 0)
			{

				foreach (var modelPair in this.mModelList)
				{
					Transform modelTrans = modelPair.Key;
					modelTrans.position = ret ? modelPair.Value.position : GameUtil.Impossible_3DPosition;
				}
			}

			if (mVfxList.Count > 0)
			{
				foreach(var vfx in mVfxList)
				{
					vfx.gameObject.SetActive(ret);
				}
			}

			if (ret)
			{
				UnloadModelAndVfx();
				this.mInitObjectByConstructor = false;
			}
		}

		taskInfo ITask.TaskNetInfo()
		{
			return mNetData;
		}

		Cfgtask ITask.TaskLocalInfo()
		{
			return mCfgData;
		}

		/// <summary>
		/// A non-null record refreshes the data, text and UI; null only tries AutoSubmit.
		/// </summary>
		void ITask.RefrashNetInfo(taskInfo netInfo)
		{
			if (netInfo != null)
			{
				this.Refrash(netInfo);
				this.RefrashTipsInfo();
				TaskUIModule.Instance().RefrashTaskUI(this);
			}
			else
			{
				this.AutoSubmit();
			}
		}

		eTaskState ITask.TaskState()
		{
			return mTaskState;
		}

		/// <summary>
		/// Only completed tasks submit. The code of the spawned NPC whose id equals submit_task_npc
		/// is sent with the request, or 0 when none is configured or found.
		/// </summary>
		void ITask.SubmitTask()
		{
			if (this.TaskState != eTaskState.Completed)
				return;

			ulong npcCode = 0L;
			if (this.mCfgData.submit_task_npc != 0)
			{
				List<PelnoTra.Npc> npcs = GameUtil.GetEntitiesFromWorldState<PelnoTra.Npc>();
				if (npcs != null)
				{
					PelnoTra.Npc target = npcs.Find((npc) => { return npc.id == this.mCfgData.submit_task_npc; });
					if (target != null)
						npcCode = target.code;
				}
			}

			U2GS_SumbitTask req = new U2GS_SumbitTask();
			req.m_taskID = this.mCfgData.id;
			req.m_code = npcCode;
			Network.Networker.Instance.SendMessage(req);

			if (TaskState == eTaskState.Completed)
			{
				ITaskMangerInternal mgr = Singleton<TaskManager>.Instance;
				mgr.AddCompletedList(this);
			}
		}

		/// <summary>
		/// Turns every spawned model to face the local player.
		/// </summary>
		void ITask.RotateObjectToLP()
		{
			PelnoTra.LocalPlayer lp =  GameUtil.GetLocalPlayer();
			if (lp == null)
				return;

			if (mModelList.Count > 0)
			{
				foreach (var modelPair in this.mModelList)
				{
					Transform modelTrans = modelPair.Key;
					modelTrans.LookAt(lp.transform);
				}
			}
		}

		
		/// <summary>
		/// Special tasks 1501 and 3001 borrow the everyday and marriage labels; any other special
		/// id or unlisted type gets an empty label.
		/// </summary>
		string TaskTypeName()
		{
			switch (mTaskType)
			{
				case eTaskType.MainThread:
					return MainThreadStr;
				case eTaskType.Everyday:
					return EveryDayStr;
				case eTaskType.Branch:
					return BranchStr;
				case eTaskType.SpecialTask:
					{
						string special = "";
						switch (mCfgData.id)
						{
							case 1501:
								special = EveryDayStr;
								break;
							case 3001:
								special = MarriageStr;
								break;
						}
						return special;
					}
				case eTaskType.Lovers:
					return MarriageStr;
				case eTaskType.HuntingTask:
					return HuntingStr;
				case eTaskType.FloatingStone:
					return FloatingStr;
				case eTaskType.PoetRequest:
					return PoetRequest;
			}
			return "";
		}

		/// <summary>
		/// Leaves the executer alone when there is no active scene, or when the map has a config
		/// whose type is not MAP_RESERVED. It clears on a reserved map or a map with no config.
		/// </summary>
		public void ClearRunningData()
        {
            if (WorldState.activeScene == null)
            {
                return;
            }
            Database.Cfgmapsetting maps = Database.Cfgmapsetting.Get(WorldState.activeScene.mapId);
            if (maps != null && (int)maps.GetMapType() != (int)Network.MAP_TYPE.MAP_RESERVED)
            {
                return;
            }
            if (mTaskExecuter != null)
			{
				mTaskExecuter.ClearRunningData();
			}
		}

		public bool IsWorking()
		{
			return mTaskExecuter != null && mTaskExecuter.IsWorking;
		}

		/// <summary>
		/// Keyed by the sort type rather than the config type, so tasks 3001 and 1501 take the
		/// Lovers and Everyday colours; unlisted types get white.
		/// </summary>
		public Color GetNameSideColor()
		{
			switch (SortIndex.taskType)
			{
				case eTaskType.MainThread:
					return GameUtil.HexToColor(MainThread_SideColor);
				case eTaskType.Branch:
					return GameUtil.HexToColor(Branch_SideColor);
				case eTaskType.Everyday:
					return GameUtil.HexToColor(EveryDay_SideColor);
				case eTaskType.Lovers:
					return GameUtil.HexToColor(Marriage_SideColor);
				case eTaskType.HuntingTask:
					return GameUtil.HexToColor(Hunting_SideColor);
				case eTaskType.FloatingStone:
					return GameUtil.HexToColor(FloatingStone_SideColor);
				case eTaskType.PoetRequest:
					return GameUtil.HexToColor(PoetRequest_SideColor);
			}
			return Color.white;
		}

		public Color GetNameSoildColor()
		{
			switch (mSortIndex.taskType)
			{
				case eTaskType.MainThread:
					return GameUtil.HexToColor(MainThread_SoildColor);
				case eTaskType.Branch:
					return GameUtil.HexToColor(Branch_SoildColor);
				case eTaskType.Everyday:
					return GameUtil.HexToColor(EveryDay_SoildColor);
				case eTaskType.Lovers:
					return GameUtil.HexToColor(Marriage_SoildColor);
				case eTaskType.HuntingTask:
					return GameUtil.HexToColor(Hunting_SoildColor);
				case eTaskType.FloatingStone:
					return GameUtil.HexToColor(FloatingStone_SoildColor);
				case eTaskType.PoetRequest:
					return GameUtil.HexToColor(PoetRequest_SoildColor);
			}
			return Color.white;
		}

		#region Public Properties for UI
		public eTaskType		TaskType { get { return mTaskType; } }
		public eTaskSubType	TaskSubType { get { return mTaskSubType; } }
		public eTaskState		TaskState { get { return mTaskState; } }
		public string			Name { get { return TaskTypeName() + mName; } }
		public string			Desc { get { return mDesc; } }
		public string			ProcessInfo { get { return mDescInfo; } }
		public Color			ProcessInfoColor { get { return mDescInfoColor; } }
		public string			Chapter { get { return ""; } }
		public int				ChapterID { get { return mCfgData != null ? mCfgData.chapter : 0; } }
		public int				ID { get { return mCfgData != null ? mCfgData.id : 0; } }
		/// <summary>
		/// A max of 0 counts as 1; for example, 1 of 4 gives 0.25 and "1/4".
		/// </summary>
		public float			RateOfProcess { get { return (float)mCurNumber / (mMaxNumber == 0 ? 1 : mMaxNumber); } }
		public string			RateOfProcessStr { get { return mCurNumber + "/" + (mMaxNumber == 0 ? 1 : mMaxNumber); } }
		private List<Cfgitem>.Enumerator Rewards { get { return mRewards.GetEnumerator(); } }
		public SortIndex		SortIndex { get { return mSortIndex; } }
		public int				Star { get { return mCfgData.task_star; } }
		#endregion
	}
}
