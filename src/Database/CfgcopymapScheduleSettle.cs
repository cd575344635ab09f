/*
 * Decodes settlement rows for copy-map schedules from a binary config buffer on demand. FillBinary
 * indexes row IDs and offsets in static arrays, and Get, GetAll and CacheAll decode rows from
 * ConfigManager.baAll into the static arrData cache. Each decoded row is post-processed by
 * ParseEx, which turns the two-value entries of collect into m_lstCopyScheduleCollection.
 * GetShowType maps the play_show columns to a Cfgtask_new.ShowTypeAndShowGroup.
 */
namespace Database
{
	public class CfgcopymapScheduleSettle
	{
		internal static void Clear()
		{
			// Drops decoded rows and the counter but keeps the index, so FillBinary must run again
			// before Get, which indexes arrData.
			arrData = null;
			readedRowCount = 0;
		}

		internal static void FillBinary(ByteArray ba)
		{
			// The header is read in a fixed order, and ba is left just past this table's row block
			// so the next table can be read from the same position.
			_rowCount = ba.Read_int();
			int _stringDataLength = ba.Read_int();
			stringDataOffset = ba.position;
			ba.position += _stringDataLength;
			hasKeyColumn = (ba.Read_int() == 1);
			ba.Read_int();
			arrID = new int[_rowCount];
			arrRowDataPosition = new int[_rowCount];
			arrData = new CfgcopymapScheduleSettle[_rowCount];

			for (int i = 0; i < _rowCount; i++)
			{
				arrID[i] = ba.Read_int();
				arrRowDataPosition[i] = ba.Read_int();
			}

			int _tableDataLength = ba.Read_int();
			tableDataOffset = ba.position;
			ba.position += _tableDataLength;
		}

		/// <summary>
		/// Scans arrID in order, so the first matching ID wins; a miss returns null.
		/// </summary>
		public static CfgcopymapScheduleSettle Get(int v)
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

		public static CfgcopymapScheduleSettle[] GetAll()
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
			// Counts decoded rows; a value equal to _rowCount means every slot is already filled.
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

		public const string fileName = "copymapScheduleSettle";
		static CfgcopymapScheduleSettle[] arrData;
		static int _rowCount;
		static bool hasKeyColumn;
		static int[] arrID;
		static int[] arrRowDataPosition;
		static int readedRowCount = 0;
		static int tableDataOffset = -1;
		static int stringDataOffset = -1;

		static void ReadRow(int rowIndex)
		{
			ReadRow(arrID[rowIndex], rowIndex, arrRowDataPosition[rowIndex]);
		}

		static void ReadRow(int id, int rowIndex, int dataPosition)
		{
			// Rows are not decoded until FillBinary has set the table offset.
			if(tableDataOffset == -1) return;
			readedRowCount++;

			ByteArray ba = ConfigManager.baAll;
			// This seeks the shared buffer. The reads below must follow the row's column order,
			// and ParseEx must come after collect is read.
			ba.position = tableDataOffset + dataPosition;
			CfgcopymapScheduleSettle data = new CfgcopymapScheduleSettle();
			arrData[rowIndex] = data;

			data.m_id = id;
			data.m_name = ba.Read_localize();
			data.m_killmonster = ba.Read_int_array_2d();
			data.m_collect = ba.Read_int_array_2d();
			data.m_countdown = ba.Read_int();
			data.m_task = ba.Read_int();
			data.m_play_show1 = ba.Read_int();
			data.m_play_show2 = ba.Read_int();
			data.m_cd_show2 = ba.Read_int();
			data.m_iskillall = ba.Read_int();
			data.m_condition = ba.Read_float_array_2d();
			data.m_event_ = ba.Read_int_array();
			data.m_eventParam1 = ba.Read_int_array();
			data.m_eventParam2 = ba.Read_int_array();
			data.m_eventParam3 = ba.Read_int_array();
			data.m_defeatmonster = ba.Read_int_array_2d();

            ParseEx(data);
		}

//--#field

        int m_id;
        public int id{get{return m_id;}}
        
        string m_name;
        public string name{get{return m_name;}}
        
        int[][] m_killmonster;
        public int[][] killmonster{get{return m_killmonster;}}
        
        int[][] m_collect;
        public int[][] collect{get{return m_collect;}}
        
        int m_countdown;
        public int countdown{get{return m_countdown;}}
        
        int m_task;
        public int task{get{return m_task;}}
        
        int m_play_show1;
        public int play_show1{get{return m_play_show1;}}
        
        int m_play_show2;
        public int play_show2{get{return m_play_show2;}}
        
        int m_cd_show2;
        public int cd_show2{get{return m_cd_show2;}}
        
        int m_iskillall;
        public int iskillall{get{return m_iskillall;}}
        
        float[][] m_condition;
        public float[][] condition{get{return m_condition;}}
        
        int[] m_event_;
        public int[] event_{get{return m_event_;}}
        
        int[] m_eventParam1;
        public int[] eventParam1{get{return m_eventParam1;}}
        
        int[] m_eventParam2;
        public int[] eventParam2{get{return m_eventParam2;}}
        
        int[] m_eventParam3;
        public int[] eventParam3{get{return m_eventParam3;}}
        
        int[][] m_defeatmonster;
        public int[][] defeatmonster{get{return m_defeatmonster;}}
        
//--#end

        public Cfgtask_new.ShowTypeAndShowGroup GetShowType()
        {
            // play_show1 wins when it is non-zero, play_show2 is used only if play_show1 is 0, and
            // null means neither is set.
            if (play_show1 != 0)
                return new Cfgtask_new.ShowTypeAndShowGroup(Cfgtask_new.ShowType.ShowType1,play_show1);
            if (play_show2 != 0)
                return new Cfgtask_new.ShowTypeAndShowGroup(Cfgtask_new.ShowType.ShowType2,play_show2);
            return null;
        }

        /// <summary>
        /// ParseEx fills this once when the row is decoded. The cached row is shared, so any change
        /// to this list is seen by every later caller of Get.
        /// </summary>
        public System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<int, int>> m_lstCopyScheduleCollection = 
            new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<int, int>>();

        /// <summary>
        /// Only entries of collect with exactly two values become pairs. For example, [[101, 3],
        /// [102], [103, 1]] gives (101, 3) and (103, 1), and [102] is skipped.
        /// </summary>
        private static void ParseEx(CfgcopymapScheduleSettle data)
        {
            int collect_len = data.collect.Length;
            for (int i = 0; i < collect_len; ++i)
            {
                int collect_len_2 = data.collect[i].Length;
                if (collect_len_2 == 2)
                {
                    int collect_x = data.collect[i][0];
                    int collect_y = data.collect[i][1];
                    data.m_lstCopyScheduleCollection.Add(new System.Collections.Generic.KeyValuePair<int, int>(collect_x, collect_y));
                }
            }
            
        }
	}
}
