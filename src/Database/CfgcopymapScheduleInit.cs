/*
 * Holds schedule rows decoded lazily from a binary config buffer: FillBinary indexes row IDs and
 * their data offsets and records where the string and row blocks start. Get, GetAll and CacheAll
 * decode rows on demand from ConfigManager.baAll into the static arrData cache. ReadRow stores
 * most columns directly but keeps only offsets for the door and bone strings, which the matching
 * properties resolve from the string block on first access. GetShowType turns the two play_show
 * columns into a Cfgtask_new.ShowTypeAndShowGroup.
 */
namespace Database
{
	public class CfgcopymapScheduleInit
	{
		internal static void Clear()
		{
			arrData = null;
			readedRowCount = 0;
		}

		internal static void FillBinary(ByteArray ba)
		{
			_rowCount = ba.Read_int();
			int _stringDataLength = ba.Read_int();
			// String offsets stored in rows are relative to this position, so it must be set
			// before any lazy string property is read.
			stringDataOffset = ba.position;
			ba.position += _stringDataLength;
			hasKeyColumn = (ba.Read_int() == 1);
			// This int is read only to step past it.
			ba.Read_int();
			arrID = new int[_rowCount];
			arrRowDataPosition = new int[_rowCount];
			arrData = new CfgcopymapScheduleInit[_rowCount];

			// Each index entry is a row ID followed by that row's offset within the table block.
			for (int i = 0; i < _rowCount; i++)
			{
				arrID[i] = ba.Read_int();
				arrRowDataPosition[i] = ba.Read_int();
			}

			int _tableDataLength = ba.Read_int();
			// ReadRow adds the row offsets from the index to this base.
			tableDataOffset = ba.position;
			ba.position += _tableDataLength;
		}

		/// <summary>
		/// Returns the first row whose ID matches, decoding it on first request; an unknown ID
		/// gives null.
		/// </summary>
		public static CfgcopymapScheduleInit Get(int v)
		{
			for (int i = 0; i < _rowCount; i++)
			{
				if (arrID[i] == v)
				{
					if (arrData[i] == null)
					{
						ReadRow(arrID[i], i, arrRowDataPosition[i]);
					}
					return arrData[i];
				}
			}
			return null;
		}

		public static CfgcopymapScheduleInit[] GetAll()
		{
			CacheAll();
			return arrData;
		}

		public static int rowCount
		{
			get { return _rowCount; }
		}

		public static bool CacheAll()
		{
			// Skips the scan once as many rows have been decoded as exist.
			if (readedRowCount >= _rowCount)
				return true;
			
			for (int i = 0; i < _rowCount; i++)
			{
				if (arrData[i] == null)
				{
					ReadRow(arrID[i], i, arrRowDataPosition[i]);
				}
			}
			return true;
		}

		public const string fileName = "copymapScheduleInit";
		static CfgcopymapScheduleInit[] arrData;
		static int _rowCount;
		static bool hasKeyColumn;
		static int[] arrID;
		static int[] arrRowDataPosition;
		static int readedRowCount = 0;
		static int tableDataOffset = -1;
		static int stringDataOffset = -1;

		/// <summary>
		/// Convenience overload that looks up the ID and data offset for a row index.
		/// </summary>
		static void ReadRow(int rowIndex)
		{
			ReadRow(arrID[rowIndex], rowIndex, arrRowDataPosition[rowIndex]);
		}

		static void ReadRow(int id, int rowIndex, int dataPosition)
		{
			// Until FillBinary sets the table offset, nothing is decoded and the slot stays null.
			if(tableDataOffset == -1) return;
			readedRowCount++;

			ByteArray ba = ConfigManager.baAll;
			// This seeks the shared buffer, so its position changes after this call. Every read
			// below must follow the column order written in the binary row.
			ba.position = tableDataOffset + dataPosition;
            CfgcopymapScheduleInit data = new CfgcopymapScheduleInit();
			arrData[rowIndex] = data;

            data.m_id = id;
			data.m_name = ba.Read_localize();
			data.m_addmonster = ba.Read_float_array_2d();
			data.m_addcollect = ba.Read_int_array_2d();
			// The three door columns and the bone column are kept as offsets into the string
			// block, not read as strings here.
			data.m_openthedoor1_ba_pos = ba.Read_int();
			data.m_openthedoor2_ba_pos = ba.Read_int();
			data.m_openthedoor3_ba_pos = ba.Read_int();
			data.m_openthedoor4 = ba.Read_int();
			data.m_play_show1 = ba.Read_int();
			data.m_play_show2 = ba.Read_int();
			data.m_cd_show2 = ba.Read_int();
			data.m_characters = ba.Read_int_array();
			data.m_progress = ba.Read_int_array();
			data.m_radius = ba.Read_int();
			data.m_elite = ba.Read_int_array_2d();
			data.m_elitenum = ba.Read_int();
			data.m_monster = ba.Read_int_array_2d();
			data.m_boss = ba.Read_int();
			data.m_coordinate = ba.Read_int_array_2d();
			data.m_pathfinding = ba.Read_float_array();
			data.m_condition = ba.Read_float_array_2d();
			data.m_event_ = ba.Read_int_array();
			data.m_eventParam1 = ba.Read_int_array_2d();
			data.m_eventParam2 = ba.Read_int_array();
			data.m_eventParam3 = ba.Read_int_array();
			data.m_animation = ba.Read_int();
			data.m_inprocess_buff = ba.Read_int_array_2d();
			data.m_fable_die = ba.Read_int();
			data.m_fable_preparetime = ba.Read_int();
			data.m_fable_challengetime = ba.Read_int();
			data.m_camera_boss = ba.Read_int();
			data.m_bossid = ba.Read_int();
			data.m_bone_ba_pos = ba.Read_int();
			data.m_cam_target = ba.Read_int_array();
			data.m_movetime = ba.Read_int();
			data.m_cam_shake = ba.Read_int_array();
			data.m_add_buff = ba.Read_int_array_2d();
		}

//--#field

        int m_id;
        public int id{get{return m_id;}}
        
        string m_name;
        public string name{get{return m_name;}}
        
        float[][] m_addmonster;
        public float[][] addmonster{get{return m_addmonster;}}
        
        int[][] m_addcollect;
        public int[][] addcollect{get{return m_addcollect;}}
        
        string m_openthedoor1;
        public string openthedoor1{get
{
	// The _ba_pos field doubles as state: -2 means already resolved, -1 means an empty string, and
	// any other value is an offset from stringDataOffset. For example, 40 reads the string at
	// stringDataOffset + 40 and then sets -2, so later calls return the cached value without
	// touching the buffer.
	if (m_openthedoor1_ba_pos != -2)
	{
		if (m_openthedoor1_ba_pos == -1)
			m_openthedoor1 = "";
		else
		{
			ByteArray ba = ConfigManager.baAll;
			// Reading here moves ConfigManager.baAll, so this getter must not run while another
			// reader depends on that buffer's position.
			ba.position = stringDataOffset + m_openthedoor1_ba_pos;
			m_openthedoor1 = ba.Read_string();
		}
		m_openthedoor1_ba_pos = -2;
	}
	return m_openthedoor1;
}}
        int m_openthedoor1_ba_pos;
		string m_openthedoor2;
        public string openthedoor2{get
{
	// Uses the same sentinel scheme as openthedoor1: -2 means resolved, -1 means empty, and
	// anything else is an offset into the string block.
	if (m_openthedoor2_ba_pos != -2)
	{
		if (m_openthedoor2_ba_pos == -1)
			m_openthedoor2 = "";
		else
		{
			ByteArray ba = ConfigManager.baAll;
			ba.position = stringDataOffset + m_openthedoor2_ba_pos;
			m_openthedoor2 = ba.Read_string();
		}
		m_openthedoor2_ba_pos = -2;
	}
	return m_openthedoor2;
}}
        int m_openthedoor2_ba_pos;
		string m_openthedoor3;
        public string openthedoor3{get
{
	// Resolved once through the same -2 and -1 sentinels as the other door strings.
	if (m_openthedoor3_ba_pos != -2)
	{
		if (m_openthedoor3_ba_pos == -1)
			m_openthedoor3 = "";
		else
		{
			ByteArray ba = ConfigManager.baAll;
			ba.position = stringDataOffset + m_openthedoor3_ba_pos;
			m_openthedoor3 = ba.Read_string();
		}
		m_openthedoor3_ba_pos = -2;
	}
	return m_openthedoor3;
}}
        int m_openthedoor3_ba_pos;
		int m_openthedoor4;
        public int openthedoor4{get{return m_openthedoor4;}}
        
        int m_play_show1;
        public int play_show1{get{return m_play_show1;}}
        
        int m_play_show2;
        public int play_show2{get{return m_play_show2;}}
        
        int m_cd_show2;
        public int cd_show2{get{return m_cd_show2;}}
        
        int[] m_characters;
        public int[] characters{get{return m_characters;}}
        
        int[] m_progress;
        public int[] progress{get{return m_progress;}}
        
        int m_radius;
        public int radius{get{return m_radius;}}
        
        int[][] m_elite;
        public int[][] elite{get{return m_elite;}}
        
        int m_elitenum;
        public int elitenum{get{return m_elitenum;}}
        
        int[][] m_monster;
        public int[][] monster{get{return m_monster;}}
        
        int m_boss;
        public int boss{get{return m_boss;}}
        
        int[][] m_coordinate;
        public int[][] coordinate{get{return m_coordinate;}}
        
        float[] m_pathfinding;
        public float[] pathfinding{get{return m_pathfinding;}}
        
        float[][] m_condition;
        public float[][] condition{get{return m_condition;}}
        
        int[] m_event_;
        public int[] event_{get{return m_event_;}}
        
        int[][] m_eventParam1;
        public int[][] eventParam1{get{return m_eventParam1;}}
        
        int[] m_eventParam2;
        public int[] eventParam2{get{return m_eventParam2;}}
        
        int[] m_eventParam3;
        public int[] eventParam3{get{return m_eventParam3;}}
        
        int m_animation;
        public int animation{get{return m_animation;}}
        
        int[][] m_inprocess_buff;
        public int[][] inprocess_buff{get{return m_inprocess_buff;}}
        
        int m_fable_die;
        public int fable_die{get{return m_fable_die;}}
        
        int m_fable_preparetime;
        public int fable_preparetime{get{return m_fable_preparetime;}}
        
        int m_fable_challengetime;
        public int fable_challengetime{get{return m_fable_challengetime;}}
        
        int m_camera_boss;
        public int camera_boss{get{return m_camera_boss;}}
        
        int m_bossid;
        public int bossid{get{return m_bossid;}}
        
        string m_bone;
        public string bone{get
{
	// Resolved once like the door strings, with the offset taken relative to stringDataOffset.
	if (m_bone_ba_pos != -2)
	{
		if (m_bone_ba_pos == -1)
			m_bone = "";
		else
		{
			ByteArray ba = ConfigManager.baAll;
			ba.position = stringDataOffset + m_bone_ba_pos;
			m_bone = ba.Read_string();
		}
		m_bone_ba_pos = -2;
	}
	return m_bone;
}}
        int m_bone_ba_pos;
		int[] m_cam_target;
        public int[] cam_target{get{return m_cam_target;}}
        
        int m_movetime;
        public int movetime{get{return m_movetime;}}
        
        int[] m_cam_shake;
        public int[] cam_shake{get{return m_cam_shake;}}
        
        int[][] m_add_buff;
        public int[][] add_buff{get{return m_add_buff;}}
        
//--#end

        public Cfgtask_new.ShowTypeAndShowGroup GetShowType()
        {
            // play_show1 takes priority: with play_show1 = 0 and play_show2 = 7 the result is
            // ShowType2 with group 7. When both are 0 the method returns null.
            if (play_show1 != 0)
                return new Cfgtask_new.ShowTypeAndShowGroup(Cfgtask_new.ShowType.ShowType1,play_show1);
            if (play_show2 != 0)
                return new Cfgtask_new.ShowTypeAndShowGroup(Cfgtask_new.ShowType.ShowType2,play_show2);
            return null;
        }
	}
}
