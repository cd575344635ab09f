/*
 * Decodes one configuration table from a packed binary buffer and exposes each row as a read-only
 * object. FillBinary reads only the header and the id-to-offset index. A row is decoded from
 * ConfigManager.baAll the first time Get, CacheAll or GetAll reaches it, and it then stays cached
 * in arrData. The picture string is resolved later still, on its first read. After a row's columns
 * are read, ParseEx turns its team pairs into sorted level ranges that GetMapId searches.
 */
using System;
using System.Collections.Generic;

namespace Database
{
	public class CfgDailyInterface
	{
		public const string fileName = "DailyInterface";

		/// <summary>
		/// One slot per row, in the same order as arrID and arrRowDataPosition; a null slot means
		/// the row has not been decoded yet.
		/// </summary>
		private static CfgDailyInterface[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		private static int[] arrID;
		private static int[] arrRowDataPosition;

		private int m_id;
		public int id{ get{ return m_id; } }
		
		private string m_name;
		public string name{ get{ return m_name; } }
		
		private int m_sort;
		public int sort{ get{ return m_sort; } }
		
		private int m_openconditions;
		public int openconditions{ get{ return m_openconditions; } }
		
		private int m_parameter;
		public int parameter{ get{ return m_parameter; } }
		
		private int m_level;
		public int level{ get{ return m_level; } }
		
		private string m_picture;
		/// <summary>
		/// Offset of the picture string inside the local string block, -1 for an empty string, or
		/// -2 once the string has been read into m_picture.
		/// </summary>
		private int m_picture_ba_pos;
		public string picture
		{
			get
			{
				if( m_picture_ba_pos != -2 )
				{
					if( m_picture_ba_pos == -1 ) m_picture = "";
					else
					{
						var ba = ConfigManager.baAll;
						// The offset is relative to stringDataOffset, the start of the string
						// block that FillBinary recorded. This moves the position of the shared
						// buffer that ReadRow also seeks in.
						ba.position = ((((stringDataOffset + m_picture_ba_pos))));
						m_picture = ba.Read_string();
					}
					// Setting -2 lets later reads return the cached string without touching the
					// buffer.
					m_picture_ba_pos = -2;
				}
				return m_picture;
			}
		}

		
		private int m_stars;
		public int stars{ get{ return m_stars; } }
		
		private int m_item_1;
		public int item_1{ get{ return m_item_1; } }
		
		private int m_item_2;
		public int item_2{ get{ return m_item_2; } }
		
		private int m_item_3;
		public int item_3{ get{ return m_item_3; } }
		
		private int m_item_4;
		public int item_4{ get{ return m_item_4; } }
		
		private int m_item_5;
		public int item_5{ get{ return m_item_5; } }
		
		private int m_item_6;
		public int item_6{ get{ return m_item_6; } }
		
		private string m_button;
		public string button{ get{ return m_button; } }
		
		private int[][] m_team;
		public int[][] team{ get{ return m_team; } }
		
		private string m_txt;
		public string txt{ get{ return m_txt; } }
		
		private string m_time;
		public string time{ get{ return m_time; } }
		
		private int m_num;
		public int num{ get{ return m_num; } }
		
		private int[][] m_mapid;
		public int[][] mapid{ get{ return m_mapid; } }
		
		private int m_npcid;
		public int npcid{ get{ return m_npcid; } }
		
		private int m_lookup_mapid;
		public int lookup_mapid{ get{ return m_lookup_mapid; } }
		
		private int[] m_coordinate;
		public int[] coordinate{ get{ return m_coordinate; } }
		
		private int m_is_showvip;
		public int is_showvip{ get{ return m_is_showvip; } }
		
		private int m_ispvp;
		public int ispvp{ get{ return m_ispvp; } }
		
		private int[][] m_mapid_team;
		public int[][] mapid_team{ get{ return m_mapid_team; } }
		

		
		// on demand load properties
		public static CfgDailyInterface Get( int v )
		{
			// Linear search by id, so with duplicate ids the first row wins; returns null when no
			// row has this id.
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

		public static CfgDailyInterface[] GetAll()
		{
			CacheAll();
			return arrData;
		}

		public static int rowCount{ get{ return _rowCount; } }
		private static int readedRowCount = 0;

		public static bool CacheAll()
		{
			// readedRowCount counts rows decoded since FillBinary or Clear, so once it reaches the
			// row count nothing is left to read.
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
		}

		private static int tableDataOffset = -1;
		private static int stringDataOffset = -1;
		
		/// <summary>
		/// Reads in this order: the row count, the length of the local string block, and the block
		/// itself, which is skipped with its start kept in stringDataOffset. Then come a key-column
		/// flag, a key type, one id and row offset pair per row, and the table data length. The
		/// table data is skipped with its start kept in tableDataOffset, and on return ba sits just
		/// past this table.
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
			
			arrData = new CfgDailyInterface[_rowCount];
			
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
			// Until FillBinary has run there is no table to read, so the slot stays null and Get
			// returns null for it.
			if(tableDataOffset == -1) return;
			++readedRowCount;
			ByteArray ba = ConfigManager.baAll;
			ba.position = (tableDataOffset + dataPosition);
			CfgDailyInterface data = new CfgDailyInterface();
			arrData[rowIndex] = data;
			
			// Columns are read back to back, so this order has to match the column order in the
			// binary; adding or reordering a read shifts every later field.
			data.m_id = id;
			data.m_name = ba.Read_localize();
			data.m_sort = ba.Read_int();
			data.m_openconditions = ba.Read_int();
			data.m_parameter = ba.Read_int();
			data.m_level = ba.Read_int();
			data.m_picture_ba_pos = ba.Read_int();
			data.m_stars = ba.Read_int();
			data.m_item_1 = ba.Read_int();
			data.m_item_2 = ba.Read_int();
			data.m_item_3 = ba.Read_int();
			data.m_item_4 = ba.Read_int();
			data.m_item_5 = ba.Read_int();
			data.m_item_6 = ba.Read_int();
			data.m_button = ba.Read_localize();
			data.m_team = ba.Read_int_array_2d();
			data.m_txt = ba.Read_localize();
			data.m_time = ba.Read_localize();
			data.m_num = ba.Read_int();
			data.m_mapid = ba.Read_int_array_2d();
			data.m_npcid = ba.Read_int();
			data.m_lookup_mapid = ba.Read_int();
			data.m_coordinate = ba.Read_int_array();
			data.m_is_showvip = ba.Read_int();
			data.m_ispvp = ba.Read_int();
			data.m_mapid_team = ba.Read_int_array_2d();
			// ParseEx needs m_team, so it runs only after every column is read.
			ParseEx(data);

		}

        /// <summary>
        /// Returns the map id of the range with startLv &lt;= level &lt; endLv, or 0 when the row
        /// has no ranges or none covers the level. For team [[1,101],[30,102],[60,103]], level 45
        /// gives 102, level 60 gives 103, and level 100 gives 0 because the last range ends at 100.
        /// </summary>
        public int GetMapId(int level)
        {
            if (listTeam == null)
                return 0;

            for (int i = 0; i < listTeam.Count; i++)
            {
                if (listTeam[i].startLv <= level && listTeam[i].endLv > level)
                    return listTeam[i].mapid;
            }
            return 0;
        }

        class TTeamMapConfig
        {
            public int startLv;
            public int endLv;
            public int mapid;

            public TTeamMapConfig()
            {
                // After sorting, the last range keeps this end, so levels of 100 and above match
                // nothing.
                endLv = 100;
            }
        }
        private static void ParseEx(CfgDailyInterface data)
        {
            // With an empty team array listTeam stays null, which GetMapId treats as no mapping.
            if (data.team.Length > 0)
            {
                data.listTeam = new List<TTeamMapConfig>();
                for (int i = 0, max = data.team.Length; i < max; i++)
                {
                    int[] array = data.team[i];
                    // Each pair is a start level then a map id; rows with fewer than two values
                    // are skipped, and values past the second are ignored.
                    if (array.Length > 1)
                    {
                        TTeamMapConfig config = new TTeamMapConfig();
                        config.startLv = array[0];
                        config.mapid = array[1];
                        data.listTeam.Add(config);
                    }
                }

                // Sorted ascending by start level so that each range can end where the next one
                // starts.
                data.listTeam.Sort((a, b) => { return a.startLv > b.startLv ? 1 : a.startLv < b.startLv ? -1 : 0; });

                for (int i = 0, max = data.listTeam.Count - 1; i < max; i++)
                {
                    TTeamMapConfig config = data.listTeam[i];
                    TTeamMapConfig config1 = data.listTeam[i + 1];

                    // Chains the ranges: starts of 1, 30 and 60 give ends of 30, 60 and the
                    // default 100.
                    config.endLv = config1.startLv;
                }
            }
        }


        private List<TTeamMapConfig> listTeam;
	}
}
