/*
 * Loads the task_new table from the shared config byte buffer, serves its rows as read-only
 * objects, and builds caches of the main chain and the epic chains on top of them. FillBinary
 * records where the string table and the row data start, plus an id and row-offset index. Get and
 * CacheAll then decode rows on demand through ReadRow, and each string column is read from the
 * string table only the first time its property is used. CacheAllIdByGroupId walks the task_after
 * links from beginMissId, grouping ids by groupid and caching each epic chain named in
 * open_epic_group, so the group and epic lookups depend on it having run, and ClearCacheEx empties
 * those caches again.
 */
using System.Collections.Generic;

namespace Database {
 	//基础模版,视怪物表 任务表 npc表调用
	public class Cfgtask_new {
	public const string fileName = "task_new";
	private const int noShowType = 0;

		/// <summary>
		/// Decoded rows, one slot per table row in file order. A null slot means that row has not
		/// been read yet; Get and CacheAll fill slots through ReadRow.
		/// </summary>
		private static Cfgtask_new[] arrData;
		/// <summary>
		/// Counts ReadRow calls. Rows are only read into empty slots, so once this reaches
		/// _rowCount, CacheAll can skip its scan.
		/// </summary>
		private static int readedRowCount = 0;
		private static int _rowCount;
		private static bool hasKeyColumn;
		/// <summary>
		/// arrID and arrRowDataPosition run parallel to arrData: entry i holds the row's key and
		/// its byte offset counted from tableDataOffset.
		/// </summary>
		private static int[] arrID;
		private static int[] arrRowDataPosition;
		/// <summary>
		/// Both offsets stay -1 until FillBinary runs, and ReadRow returns without reading while
		/// tableDataOffset is -1.
		/// </summary>
		private static int tableDataOffset = -1;
		private static int stringDataOffset = -1;
	
		// id
		private int m_id;
		// 任务类型
		private int m_tasktype;
		// 地图ID
		private int m_maps;
		// 对应大分类(分支任务需要控制出现链路)
		private int m_groupid;
		// 是否活动任务
		private int m_epic_task_groupid;
		// 对应怪物、物品等(对应 taskparameter表)
		private int m_target_type;
		// 后置任务ID
		private int m_task_after;
		// 前置任务ID
		private int m_task_before;
		// 任务名称
		private string m_task_name;
		// 任务描述
		private string m_task_content;
		// 活动描述
		private string m_task_epic_content;
		// 追加奖励
		private string m_task_reward_copy;
		/// <summary>
		/// Each *_ba_pos field holds the lazy state of its string. -1 means empty, -2 means already
		/// resolved into the paired string field, and any other value is an offset into the string
		/// table counted from stringDataOffset.
		/// </summary>
		private int m_task_reward_copy_ba_pos;
		// 显示类型1
		private int m_show_type1;
		// 显示类型2
		private int m_show_type2;
		// 显示类型3
		private string m_show_type3;
		private int m_show_type3_ba_pos;
		// 运行脚本
		private string m_runscript;
		private int m_runscript_ba_pos;
		// 任务追踪
		private string m_open;
		private int m_open_ba_pos;
		// 跳转活动分支
		private string m_open_epic_group;
		private int m_open_epic_group_ba_pos;
		// 寻路开关
		private int m_is_pathfinding;
		// 分镜
		private string m_cutscene;
		private int m_cutscene_ba_pos;
		// 支线寻路开关
		private int m_branch_is_pathfinding;
#region prop

		// id
		public int id{get{ return m_id;}}

		// 任务类型
		public int tasktype{get{ return m_tasktype;}}

		// 地图ID
		public int maps{get{ return m_maps;}}

		// 对应大分类(分支任务需要控制出现链路)
		public int groupid{get{ return m_groupid;}}

		// 是否活动任务
		public int epic_task_groupid{get{ return m_epic_task_groupid;}}

		// 对应怪物、物品等(对应 taskparameter表)
		public int target_type{get{ return m_target_type;}}

		// 后置任务ID
		public int task_after{get{ return m_task_after;}}

		// 前置任务ID
		public int task_before{get{ return m_task_before;}}

		// 任务名称
		public string task_name{get{ return m_task_name;}}

		// 任务描述
		public string task_content{get{ return m_task_content;}}

		// 活动描述
		public string task_epic_content{get{ return m_task_epic_content;}}

		// 追加奖励
		public string task_reward_copy{get{ if(m_task_reward_copy_ba_pos != -2){
				                            if(m_task_reward_copy_ba_pos == -1){
				                                m_task_reward_copy = string.Empty;
				                            }
				                            else{
				                                // Reads through the shared ConfigManager.baAll and
				                                // moves its position, so any other code reading that
				                                // buffer must set position itself before reading.
				                                ByteArray ba = ConfigManager.baAll;
				                                ba.position = stringDataOffset + m_task_reward_copy_ba_pos;
				                                m_task_reward_copy = ba.Read_string();
				                            }
				                            // Setting -2 makes later calls return the cached
				                            // string without touching the buffer. Every string
				                            // getter below repeats these same steps.
				                            m_task_reward_copy_ba_pos = -2;
				                        }
				                        return m_task_reward_copy;}}

		// 显示类型1
		public int show_type1{get{ return m_show_type1;}}

		// 显示类型2
		public int show_type2{get{ return m_show_type2;}}

		// 显示类型3
		public string show_type3{get{ if(m_show_type3_ba_pos != -2){
				                            if(m_show_type3_ba_pos == -1){
				                                m_show_type3 = string.Empty;
				                            }
				                            else{
				                                ByteArray ba = ConfigManager.baAll;
				                                ba.position = stringDataOffset + m_show_type3_ba_pos;
				                                m_show_type3 = ba.Read_string();
				                            }
				                            m_show_type3_ba_pos = -2;
				                        }
				                        return m_show_type3;}}

		// 运行脚本
		public string runscript{get{ if(m_runscript_ba_pos != -2){
				                            if(m_runscript_ba_pos == -1){
				                                m_runscript = string.Empty;
				                            }
				                            else{
				                                ByteArray ba = ConfigManager.baAll;
				                                ba.position = stringDataOffset + m_runscript_ba_pos;
				                                m_runscript = ba.Read_string();
				                            }
				                            m_runscript_ba_pos = -2;
				                        }
				                        return m_runscript;}}

		// 任务追踪
		public string open{get{ if(m_open_ba_pos != -2){
				                            if(m_open_ba_pos == -1){
				                                m_open = string.Empty;
				                            }
				                            else{
				                                ByteArray ba = ConfigManager.baAll;
				                                ba.position = stringDataOffset + m_open_ba_pos;
				                                m_open = ba.Read_string();
				                            }
				                            m_open_ba_pos = -2;
				                        }
				                        return m_open;}}

		// 跳转活动分支
		public string open_epic_group{get{ if(m_open_epic_group_ba_pos != -2){
				                            if(m_open_epic_group_ba_pos == -1){
				                                m_open_epic_group = string.Empty;
				                            }
				                            else{
				                                ByteArray ba = ConfigManager.baAll;
				                                ba.position = stringDataOffset + m_open_epic_group_ba_pos;
				                                m_open_epic_group = ba.Read_string();
				                            }
				                            m_open_epic_group_ba_pos = -2;
				                        }
				                        return m_open_epic_group;}}

		// 寻路开关
		public int is_pathfinding{get{ return m_is_pathfinding;}}

		// 分镜
		public string cutscene{get{ if(m_cutscene_ba_pos != -2){
				                            if(m_cutscene_ba_pos == -1){
				                                m_cutscene = string.Empty;
				                            }
				                            else{
				                                ByteArray ba = ConfigManager.baAll;
				                                ba.position = stringDataOffset + m_cutscene_ba_pos;
				                                m_cutscene = ba.Read_string();
				                            }
				                            m_cutscene_ba_pos = -2;
				                        }
				                        return m_cutscene;}}

		// 支线寻路开关
		public int branch_is_pathfinding{get{ return m_branch_is_pathfinding;}}



#endregion
#region method

		/// <summary>
		/// 根据id获取数据
		/// </summary>
		/// <param name="v">id</param>
		public static Cfgtask_new Get( int v ){
			// Linear scan over arrID, so lookup cost grows with the row count. The first row with
			// a matching key is returned, and that row is decoded the first time it is requested.
			for(int i=0; i<_rowCount; i++)
			{
			    if(arrID[i] == v)
			    {
			        if(arrData[i] == null)
			        {
                    ReadRow(arrID[i], i, arrRowDataPosition[i]);
			        }
			        return arrData[i];
			    }
			}
			// Unknown ids give null, including 0 when no row has key 0. The chain walks below rely
			// on this null to stop.
			return null;
		}

		/// <summary>
		/// 获取该表中所有的数据
		/// </summary>
		public static Cfgtask_new[] GetAll(){
			// Decodes every unread row first, so once FillBinary has run there are no null slots.
			// The caller receives the internal array itself.
			CacheAll();
			return arrData;
		}

		/// <summary>
		/// 该表总行数
		/// </summary>
		public static int rowCount{
			get{ return _rowCount; }
		}


		/// <summary>
		/// 加载并缓存该表中所有的数据
		/// </summary>
		/// <returns>是否成功</returns>
		public static bool CacheAll(){
			// Fast path once every row has been read. This method returns true on every path.
			if(readedRowCount >= _rowCount)return true;
			for(int i=0; i<_rowCount; i++)
			{
			    if(arrData[i] == null)
			    {
			        ReadRow(arrID[i], i, arrRowDataPosition[i]);
			    }
			}
			return true;
		}

		/// <summary>
		/// Drops the decoded rows but keeps _rowCount and the id index, so FillBinary must run
		/// again before Get, GetAll or CacheAll, which all index arrData.
		/// </summary>
		internal static void Clear(){
			arrData = null;
			readedRowCount = 0;
		}

		/// <summary>
		/// Reads the header in this order: row count, string table length, the string table (offset
		/// recorded, bytes skipped), key-column flag, row length, one id and row-offset pair per
		/// row, then the row data length and the row data (offset recorded, bytes skipped). Rows
		/// are decoded later from ConfigManager.baAll, so these offsets only hold if ba is that
		/// same buffer.
		/// </summary>
		internal static void FillBinary(ByteArray ba){
			_rowCount = ba.Read_int();
			int stringTableLen = ba.Read_int();
			stringDataOffset = ba.position;
			ba.position += stringTableLen;
			hasKeyColumn = ( ba.Read_int() == 1 );
			int rowLen = ba.Read_int();
			arrID = new int[_rowCount];
			arrRowDataPosition = new int[_rowCount];
			arrData = new Cfgtask_new[_rowCount];
			for(int row=0; row<_rowCount; row++){
				arrID[row] = ba.Read_int();
				arrRowDataPosition[row] = ba.Read_int();
			}
			int tableDataLen = ba.Read_int();
			tableDataOffset = ba.position;
			// Leaves ba positioned just past this table's data.
			ba.position += tableDataLen;
		}

		/// <summary>
		/// 每个字段的位置、长度已经确定以后，调用此方法来读取指定位置的数据
		/// </summary>
		private static void ReadRow(int rowIndex)
		{
			ReadRow(arrID[rowIndex], rowIndex, arrRowDataPosition[rowIndex]);
		}

		/// <summary>
		/// 每个字段的位置、长度已经确定以后，调用此方法来读取指定位置的数据
		/// </summary>
		/// <param name="id">主键ID</param>
		private static void ReadRow(int id, int rowIndex, int dataPosition)
		{
			// Before FillBinary there is no row data to read, so the slot stays null.
			if(tableDataOffset==-1)return;
			// Counted before decoding; CacheAll compares this count with _rowCount to decide
			// whether to scan.
			readedRowCount++;
			ByteArray ba = ConfigManager.baAll;
			ba.position = tableDataOffset + dataPosition;
			Cfgtask_new data = new Cfgtask_new();
			arrData[rowIndex] = data;
			data.m_id = id;
			// The reads below must follow the binary column order exactly. Each read advances the
			// position, so inserting, removing or reordering one shifts every later column.
			data.m_tasktype = ba.Read_int();
			data.m_maps = ba.Read_int();
			data.m_groupid = ba.Read_int();
			data.m_epic_task_groupid = ba.Read_int();
			data.m_target_type = ba.Read_int();
			data.m_task_after = ba.Read_int();
			data.m_task_before = ba.Read_int();
			// Localized columns are read in place, while the string columns below only store their
			// string-table offset for the lazy getters.
			data.m_task_name = ba.Read_localize();
			data.m_task_content = ba.Read_localize();
			data.m_task_epic_content = ba.Read_localize();
			data.m_task_reward_copy_ba_pos = ba.Read_int();
			data.m_show_type1 = ba.Read_int();
			data.m_show_type2 = ba.Read_int();
			data.m_show_type3_ba_pos = ba.Read_int();
			data.m_runscript_ba_pos = ba.Read_int();
			data.m_open_ba_pos = ba.Read_int();
			data.m_open_epic_group_ba_pos = ba.Read_int();
			data.m_is_pathfinding = ba.Read_int();
			data.m_cutscene_ba_pos = ba.Read_int();
			data.m_branch_is_pathfinding = ba.Read_int();
			ParseEx(data);
		}


#endregion

    public List<string> m_lstTargetPara = new List<string>();

    //奖励数量
    public List<int> m_lstRewardNum = new List<int>();

    //奖励列表
    private List<RewardEquip> m_lstRewardEquip = new List<RewardEquip>();

		public List<RewardEquip> LstRewardEquip{
			get {return m_lstRewardEquip;}
		}

    //奖励列表
    private List<RewardItem> m_lstRewardITem = new List<RewardItem>();

		public List<RewardItem> LstRewardItem{
			get {return m_lstRewardITem;}
		}

    //清除缓存
    public static void ClearCacheEx()
    {
        // Empties the group, first-task and epic caches but leaves the decoded rows alone. Until
        // CacheAllIdByGroupId rebuilds them, GetEpicByEpicGroup throws and
        // GetOrderedNewTaskByGroupId returns null.
        dicGroupToFirstTaskId.Clear();
        dicCacheTaskByGroupId.Clear();
        dicEpicGroup.Clear();
    }



    #region 活动 分支任务 （对活动线路 支线 关联 进行cache）

    /// <summary>
    /// 活动关联对应的任务ID
    /// </summary>
    /// 已经按后续任务进行排序
    /// <param name="epicGroupId"></param>
    /// <returns></returns>
    public static List<Cfgtask_new> GetEpicByEpicGroup(int epicGroupId)
    {
        // The indexer throws KeyNotFoundException for a group that has not been cached. The list
        // order is the task_after order recorded by CacheEpicByEpicGroupId.
        List<int> epicIdLst = dicEpicGroup[epicGroupId];
        List<Cfgtask_new> epicLst = new List<Cfgtask_new>();
        for (int i = 0; i < epicIdLst.Count; i++)
        {
            epicLst.Add(Get(epicIdLst[i]));
        }
        return epicLst;
    }

    //分割获取活动ID和活动的第一个任务ID
    public static void SplitEpicInfo(string str, out int epicGroupId, out int epicFirstMissId)
    {
        // Both outputs default to 0, which the callers treat as unset. For example, "12/3005"
        // gives 12 and 3005, and "12/x" gives 12 and 0 because TryParse writes 0 on failure. Both
        // "12" and "1/2/3" leave both outputs at 0.
        epicGroupId = 0;
        epicFirstMissId = 0;

        if (str.IndexOf('/') != -1)
        {
            string[] epicArr = str.Split('/');
            if (epicArr.Length == 2)
            {
                int.TryParse(epicArr[0], out epicGroupId);
                int.TryParse(epicArr[1], out epicFirstMissId);
            }
        }
    }

    /// <summary>
    /// Registers one epic chain from an open_epic_group value. It acts only when both parts are
    /// non-zero, and only the first chain seen for a group is kept; later values with the same
    /// group id are ignored.
    /// </summary>
    private static void CacheEpicByEpicGroupId(string str)
    {
        int tmpEpicGroupId;
        int tmpEpicFirstMissId;
        SplitEpicInfo(str, out tmpEpicGroupId, out tmpEpicFirstMissId);
        if (tmpEpicGroupId != 0 && tmpEpicFirstMissId != 0)
        {
            Cfgtask_new tmpEpicMissInfo = Get(tmpEpicFirstMissId);
            if (!dicEpicGroup.ContainsKey(tmpEpicGroupId))
            {
                List<int> lstEpicId = new List<int>();
                // Follows task_after links from the first mission until Get returns null, so the
                // list holds the chain in order. Example: first mission 3005 with task_after 3006,
                // where 3006 points at an id with no row, stores [3005, 3006].
                while (tmpEpicMissInfo != null)
                {
                    lstEpicId.Add(tmpEpicMissInfo.id);
                    tmpEpicMissInfo = Get(tmpEpicMissInfo.m_task_after);
                }
                dicEpicGroup.Add(tmpEpicGroupId, lstEpicId);
            }
        }
    }

    #endregion



    /// <summary>
    /// 显示类型1、2、3
    /// </summary>
    public enum ShowType
    {
        None = 0,
        ShowType1 = 1,
        ShowType2 = 2,
        ShowType3 = 3,
    }

    /// <summary>
    /// Pairs the show column that supplied a display group with that column's value, as returned by
    /// GetShowType.
    /// </summary>
    public class ShowTypeAndShowGroup
    {
        public ShowType m_showType;
        public int m_showGroupId;

        public ShowTypeAndShowGroup(ShowType showType, int showGroupId)
        {
            m_showType = showType;
            m_showGroupId = showGroupId;
        }
    }
    

    #region 处理任务链相关（显示在某些界面上）

    /// <summary>
    /// 获取主线任务链（分支任务）
    /// </summary>
    /// <returns></returns>
    public ShowTypeAndShowGroup GetShowType()
    {
        // Columns are checked in the order 1, 2, 3, and the first non-zero one decides. For
        // example, show_type1 0 and show_type2 5 give (ShowType2, 5).
        if (show_type1 != (int)ShowType.None)
        {
            return new ShowTypeAndShowGroup(ShowType.ShowType1, show_type1);
        }
        else if (show_type2 != (int)ShowType.None)
        {
            return new ShowTypeAndShowGroup(ShowType.ShowType2, show_type2);
        }
        else if (!string.IsNullOrEmpty(show_type3) && !show_type3.Equals(((int)ShowType.None).ToString()))
        {
            int showGroupId;
            // show_type3 is a string column. Empty or "0" counts as unset, a numeric value such as
            // "7" gives (ShowType3, 7), and non-numeric text falls through to None.
            if (int.TryParse(show_type3, out showGroupId))
            {
                return new ShowTypeAndShowGroup(ShowType.ShowType3, showGroupId);
            }
        }
        // None always comes with group 0.
        return new ShowTypeAndShowGroup(ShowType.None, 0);

    }

    /// <summary>
    /// 获取地图上能接到任务ID
    /// </summary>
    /// <returns></returns>
    public static List<int> GetTasksByMapId(int mapId)
    {
        // CacheAll decodes every row, so arrData can be scanned directly below.
        if (!CacheAll())
        {
            return null;
        }
        List<int> tmpLst = new List<int>();
        // The result keeps table row order and is empty, not null, when no row has that map id.
        for (int i = 0; i < _rowCount; i++)
        {
            Cfgtask_new tmp = arrData[i];
            if (tmp.maps == mapId)
            {
                tmpLst.Add(tmp.id);
            }
        }
        return tmpLst;
    }
    #endregion

    #region 处理地图 接任务页任务相关

    /// <summary>
    /// 检测所有主线任务之间的链接方式是否正确 
    /// </summary>
    /// <returns></returns>
    private static void CheckTaskAfterAndBefore()
    {
        CacheAll();
        for (int i = 0; i < _rowCount; i++)
        {
            Cfgtask_new tempStru = arrData[i];
            if(tempStru.epic_task_groupid == 0)
            {
                Cfgtask_new temp1 = Get(tempStru.m_task_before);
                Cfgtask_new temp2 =  Get(tempStru.m_task_after);
            }
        }
    }


    /// <summary>
    /// Rebuilds dicCacheTaskByGroupId by walking the main chain from beginMissId through
    /// task_after, appending each task id to its groupid's list in visit order. Epic chains named
    /// along the way are cached too. dicEpicGroup is not cleared here, so epic groups cached
    /// earlier are kept. The walk ends when task_after has no row, or at the first id repeated
    /// within a group.
    /// </summary>
    public static void CacheAllIdByGroupId()
    {
        dicCacheTaskByGroupId.Clear();
        dicGroupToFirstTaskId.Clear();
        Cfgtask_new task = Get(beginMissId);
        while (task != null)
        {
            // Non-empty values go to CacheEpicByEpicGroupId, which ignores malformed values and
            // groups that are already cached.
            if (task.open_epic_group != null && task.open_epic_group != "")
            {
                CacheEpicByEpicGroupId(task.open_epic_group);
            }
            List<int> tmp = null;
            // The first task seen in a group creates that group's list.
            if (!dicCacheTaskByGroupId.TryGetValue(task.groupid,out tmp))
            {
                var lstTaskIds = new List<int>();
                dicCacheTaskByGroupId.Add(task.groupid, lstTaskIds);
                lstTaskIds.Add(task.id);
            }
            else
            {
                var lst = tmp;

                // List.Find returns the matching element itself, not a position, and 0 when
                // nothing matches. So 0 here means this id is not yet in the group's list.
                int index = lst.Find((int t) => { return t == task.id; });
                

                if (index == 0)
                {
                    tmp.Add(task.id);
                }
                else
                {
                    // A repeated id means the chain loops back. The path is rebuilt from this task
                    // along task_after until an id repeats, then logged. Example: with all tasks
                    // in one group, 1 -> 2 -> 3 -> 2 revisits 2 and logs "2-> 3-> 2-> ".
                    List<int> lstPath = new List<int>();
                    lstPath.Add(task.id);
                    Cfgtask_new cycleTask = Get(task.m_task_after);
                    while (cycleTask != null)
                    {
                        if (!lstPath.Contains(cycleTask.id))
                        {
                            lstPath.Add(cycleTask.id);
                        }
                        else
                        {
                            lstPath.Add(cycleTask.id);
                            break;
                        }
                        cycleTask = Get(cycleTask.m_task_after);
                    }
                    var strBuf = Common.StringUtils.newStringBuilder;
                    for (int i = 0; i < lstPath.Count; i++)
                    {
                        strBuf.Append(lstPath[i].ToString() + "-> ");
                    }
                    UnityEngine.Debug.LogError("task_new main chain repeats a task id in group " + task.groupid + ": " + strBuf.ToString());

                    // Stops the walk, leaving the caches filled only up to this point.
                    return;
                }
            }


            // A task_after with no row ends the walk.
            task = Get(task.m_task_after);
        }
    }

    /// <summary>
    /// 获取活动列表
    /// </summary>
    /// <returns></returns>
    public static List<Cfgtask_new> GetEpicFromList(List<Cfgtask_new> tasks)
    {
        // Returns null for null or empty input, and otherwise a new list that may be empty. For
        // example, tasks with epic_task_groupid 0, 4 and 0 yield just the middle task.
        if (tasks != null && tasks.Count > 0)
        {
            List<Cfgtask_new> epicLst = new List<Cfgtask_new>();
            for (int i = 0; i < tasks.Count; i++)
            {
                if (tasks[i].epic_task_groupid != 0)
                {
                    epicLst.Add(tasks[i]);
                }
            }
            return epicLst;
        }
        return null;
    }

    /// <summary>
    /// 活动的groupId对应活动第一个missionID
    /// </summary>
    /// <returns></returns>
    public static Dictionary<int, int> GetGroupToFirstTaskId()
    {
        // Returns the live dictionary, not a copy, so callers see later clears and can change its
        // contents.
        return dicGroupToFirstTaskId;
    }

    /// <summary>
    /// Appends only to groups that already have a list; a task whose groupid is not yet cached is
    /// left out.
    /// </summary>
    private static void AddtaskIdToDicOfGroup(Cfgtask_new r)
    {
        List<int> lstIds = null;
        dicCacheTaskByGroupId.TryGetValue(r.groupid,out lstIds);
        if (lstIds != null)
        {
            lstIds.Add(r.id);
        }
    }

    /// <summary>
    /// Returns null when the group has no cached list, which includes any call made before
    /// CacheAllIdByGroupId. Otherwise the tasks come back in main-chain visit order.
    /// </summary>
    public static List<Cfgtask_new> GetOrderedNewTaskByGroupId(int groupId)
    {
        List<int> lstMissionIds = null;
        dicCacheTaskByGroupId.TryGetValue(groupId, out lstMissionIds);
        if (lstMissionIds != null)
        {
            List<Cfgtask_new> lstTask = new List<Cfgtask_new>();
            for (int i = 0; i < lstMissionIds.Count; i++)
            {
                lstTask.Add( Get(lstMissionIds[i]));
            }
            return lstTask;
        }
        return null;
    }

    #endregion

    #region 拓展函数

    //字段分行
    static readonly string[] killMonPara = { "mst", "mstnum" };
    static readonly string[] collectPara = { "citem", "cnum", "cobj" };
    static readonly string[] killAndCollectPara = { "kitem", "knum", "kmst" };
    static readonly string[] useItem = { "ucontent", "unum", "uobj" };
    static readonly string[] rewardNum = { "silver", "gold", "exp", "honor", "credit" };
    static readonly string[] itemStrs = { "item1", "num1", "item2", "num2", "item3", "num3", "item4", "num4" };
    static readonly string[] equipStrs = { "equip1", "quality1", "equipjob1", "equip2", "quality2", "equipjob2", "equip3", "quality3", "equipjob3", "equip4", "quality4", "equipjob4" };
    static readonly string[] getNpcPara = { "getnpc" };
    static readonly string[] instancePara = { "finishcopy" };
    static readonly string[] miniCopyPara = { "minicopy", "mininpc", "minishow" };
    static readonly string[] dailyPara = { "getnpc", "dailyid" };
    static readonly string[] Levellimit = { "getlevel" };

    //策划要求任务的起始ID
    public static int beginMissId = 1;


    /// <summary>
    /// Maps each TaskConst.TaskType target value to the parameter key-name array declared above.
    /// </summary>
    private static readonly Dictionary<int, string[]> dicTargetType = new Dictionary<int, string[]>()
    {
        {(int)TaskConst.TaskType.TargetType12,getNpcPara},//寻找某人
        { (int)TaskConst.TaskType.TargetType11,killMonPara},
        { (int)TaskConst.TaskType.TargetType13,collectPara},
        { (int)TaskConst.TaskType.TargetType14,killAndCollectPara},
        { (int)TaskConst.TaskType.TargetType15,useItem},
        { (int)TaskConst.TaskType.TargetType16,instancePara},//完成副本
        { (int)TaskConst.TaskType.TargetType17,miniCopyPara},//小副本
        { (int)TaskConst.TaskType.TargetType18,dailyPara},//日常任务
        { (int)TaskConst.TaskType.TargetType19,Levellimit },
    };



    private static Dictionary<int/*groupID*/, int/*first missionID*/> dicGroupToFirstTaskId = new Dictionary<int, int>();

    /// <summary>
    /// Maps groupid to task ids in main-chain visit order; filled by CacheAllIdByGroupId.
    /// </summary>
    private static Dictionary<int, List<int>> dicCacheTaskByGroupId = new Dictionary<int, List<int>>();
    
    //活动Group 关联 所有活动任务
    private static Dictionary<int /*epicGroupId*/, List<int /*missionId*/>> dicEpicGroup = new Dictionary<int, List<int>>();

    public int m_task_type;


    private static void ParseEx(Cfgtask_new data)
    {
        string[] tempStrs;
        dicTargetType.TryGetValue(data.m_target_type, out tempStrs);
    }

    #endregion

    // 获取当前任务的下一个主线任务
    public static Cfgtask_new GetNextMainNewTask(int taskId)
    {
        // Returns null when taskId has no row, or when its task_after has no row, for example when
        // task_after is 0 and no row uses key 0.
        var task = Get(taskId);
        if (task != null)
        {
            var afterTask = Cfgtask_new.Get(task.m_task_after);
            if (afterTask != null)
            {
                return afterTask;
            }
        }
        return null;
    }


	}
}
