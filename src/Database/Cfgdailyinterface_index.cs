/*
 * Decodes a configuration table of activity entries from ConfigManager.baAll, using the index that
 * FillBinary builds. As each row is decoded, ParseEx sorts it into the daily, limited or athletics
 * list. The three lists therefore grow as Get, CacheAll or GetAll reach more rows. The activity
 * icon string is resolved on its first read and then cached. Clear resets both the row cache and
 * the three lists.
 */
using System.Collections.Generic;

namespace Database
{
	public class Cfgdailyinterface_index
	{
		public const string fileName = "dailyinterface_index";

		private static Cfgdailyinterface_index[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		private static int[] arrID;
		private static int[] arrRowDataPosition;

		private int m_id;
		public int id{ get{ return m_id; } }
		
		private int m_activitytype;
		public int activitytype{ get{ return m_activitytype; } }
		
		private string m_name;
		public string name{ get{ return m_name; } }
		
		private int m_position;
		public int position{ get{ return m_position; } }
		
		private string m_activity_icon;
		/// <summary>
		/// Offset into the local string block, -1 for an empty icon, or -2 once the string is
		/// cached in m_activity_icon.
		/// </summary>
		private int m_activity_icon_ba_pos;
		public string activity_icon
		{
			get
			{
				if( m_activity_icon_ba_pos != -2 )
				{
					if( m_activity_icon_ba_pos == -1 ) m_activity_icon = "";
					else
					{
						var ba = ConfigManager.baAll;
						// The offset is relative to stringDataOffset. This moves the position of
						// the shared buffer that ReadRow also seeks in.
						ba.position = ((((stringDataOffset + m_activity_icon_ba_pos))));
						m_activity_icon = ba.Read_string();
					}
					// Setting -2 lets later reads skip the buffer.
					m_activity_icon_ba_pos = -2;
				}
				return m_activity_icon;
			}
		}

		
		private int[] m_rewardtype;
		public int[] rewardtype{ get{ return m_rewardtype; } }
		
		private int m_active_num;
		public int active_num{ get{ return m_active_num; } }
		
		private int m_level;
		public int level{ get{ return m_level; } }
		
		private string m_describe_all;
		public string describe_all{ get{ return m_describe_all; } }
		
		private int[] m_main_output;
		public int[] main_output{ get{ return m_main_output; } }
		
		private string m_begintime;
		public string begintime{ get{ return m_begintime; } }
		
		private string m_button_string;
		public string button_string{ get{ return m_button_string; } }
		
		private string[] m_activity_background;
		public string[] activity_background{ get{ return m_activity_background; } }
		
		private int m_limited_icon;
		public int limited_icon{ get{ return m_limited_icon; } }
		
		private int m_vipShow;
		public int vipShow{ get{ return m_vipShow; } }
		

		
		// on demand load properties
		public static Cfgdailyinterface_index Get( int v )
		{
			// Linear search in which the first row with this id wins, and null means no such id. A
			// first hit decodes the row, which also adds it to one of the activity lists.
			for(int i=0;i<_rowCount;i++)
			{
				if( arrID[i] == v ) 
				{
					if( arrData[i] == null ) ReadRow( arrID[i], i, arrRowDataPosition[i] );
					
					return arrData[i];
				}
			}
			return null;
		}

		public static Cfgdailyinterface_index[] GetAll()
		{
			CacheAll();
			return arrData;
		}

		public static int rowCount{ get{ return _rowCount; } }
		private static int readedRowCount = 0;

		public static bool CacheAll()
		{
			// Skips the scan once the count of decoded rows reaches the row count.
			if( (readedRowCount >= _rowCount) ) return true;

			for (int i = 0; i < _rowCount; i++)
			{
				if( arrData[i] == null ) ReadRow( arrID[i], i, arrRowDataPosition[i] );
			}
			return true;
		}

		internal static void Clear()
		{
			arrData = null;
			readedRowCount = 0;
			// The lists hold references to rows from arrData, so they are emptied along with it.
			dailyList.Clear();
			limitList.Clear();
			athleticsList.Clear();
		}

		private static int tableDataOffset = -1;
		private static int stringDataOffset = -1;
		
		/// <summary>
		/// Reads the same header as the other tables: the row count, the local string block
		/// (skipped, with its start kept), a key flag and a key type, the id and offset of each
		/// row, and then the start of the table data. On return ba sits just past the table.
		/// </summary>
		internal static void FillBinary(ByteArray ba)
		{
			_rowCount = ba.Read_int();
			
			int localStringArrayLength = ba.Read_int();
			stringDataOffset = ba.position;
			ba.position += localStringArrayLength; // skip local string array
			hasKeyColumn = ba.Read_int() == 1; // has sys_id column
			ba.Read_int(); // primary key type: int,string
			
			arrID = new int[_rowCount];
			arrRowDataPosition = new int[_rowCount];
			
			arrData = new Cfgdailyinterface_index[_rowCount];
			
			int i; for (i = 0; i < _rowCount; i++)
			{
				arrID[i] = ba.Read_int();
				arrRowDataPosition[i] = ba.Read_int();
			}
			int tableDataLength = ba.Read_int();
			tableDataOffset = ba.position;
			ba.position += tableDataLength;
		}
		
		private static void ReadRow(int rowIndex)
		{
			ReadRow( arrID[rowIndex], rowIndex, arrRowDataPosition[rowIndex] );
		}

		private static void ReadRow(int id, int rowIndex, int dataPosition)
		{
			// Until FillBinary has run, the slot stays null and no list gains an entry.
			if(tableDataOffset == -1) return;
			++readedRowCount;
			ByteArray ba = ConfigManager.baAll;
			ba.position = (tableDataOffset + dataPosition);
			Cfgdailyinterface_index data = new Cfgdailyinterface_index();
			arrData[rowIndex] = data;
			
			// Columns are read back to back, so this order has to match the column order in the
			// binary.
			data.m_id = id;
			data.m_activitytype = ba.Read_int();
			data.m_name = ba.Read_localize();
			data.m_position = ba.Read_int();
			data.m_activity_icon_ba_pos = ba.Read_int();
			data.m_rewardtype = ba.Read_int_array();
			data.m_active_num = ba.Read_int();
			data.m_level = ba.Read_int();
			data.m_describe_all = ba.Read_localize();
			data.m_main_output = ba.Read_int_array();
			data.m_begintime = ba.Read_localize();
			data.m_button_string = ba.Read_localize();
			data.m_activity_background = ba.Read_string_array();
			data.m_limited_icon = ba.Read_int();
			data.m_vipShow = ba.Read_int();
			// Runs after every column is read because it needs activitytype.
			ParseEx(data);

		}

        /// <summary>
        /// Filled only as rows are decoded, so they are complete only after CacheAll or GetAll;
        /// they stay empty while no row of that type has been read.
        /// </summary>
        static List<Cfgdailyinterface_index> dailyList = new List<Cfgdailyinterface_index>();
        static List<Cfgdailyinterface_index> limitList = new List<Cfgdailyinterface_index>();
        static List<Cfgdailyinterface_index> athleticsList = new List<Cfgdailyinterface_index>();

        public static List<Cfgdailyinterface_index> DailyList { get { return dailyList; } }
        public static List<Cfgdailyinterface_index> LimitList { get { return limitList; } }
        public static List<Cfgdailyinterface_index> AthleticsList { get { return athleticsList; } }

        /// <summary>
        /// Type 1 goes to the daily list, 2 to the limited list, 4 to the athletics list; other
        /// types join no list. Clear empties these lists.
        /// </summary>
        private static void ParseEx(Cfgdailyinterface_index data)
        {
            if (data != null)
            {
                if (data.activitytype == 1)
                {
                    if (dailyList == null)
                    {
                        dailyList = new List<Cfgdailyinterface_index>();
                    }
                    // Rows are appended in decode order: rows reached first through Get come
                    // before the rest, which CacheAll adds in table order.
                    dailyList.Add(data);
                }
                else if (data.activitytype == 2)
                {
                    if (limitList == null)
                    {
                        limitList = new List<Cfgdailyinterface_index>();
                    }
                    limitList.Add(data);
                }
                else if (data.activitytype == 4)
                {
                    if (athleticsList == null)
                    {
                        athleticsList = new List<Cfgdailyinterface_index>();
                    }
                    athleticsList.Add(data);
                }
            }
        }
	}
}
