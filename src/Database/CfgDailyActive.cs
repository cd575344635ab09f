/*
 * Loads a lookup table of rows from a binary config buffer: FillBinary reads the header and an
 * ID-to-offset index and steps over the string and row blocks. Get, GetAll and CacheAll then
 * decode rows on demand from ConfigManager.baAll and cache them in arrData. All of this state is
 * static and shared, so FillBinary must run before any lookup, and Clear drops the cached rows
 * until FillBinary runs again. After a row is decoded, ParseEx derives the two jump values from
 * Relation_UI.
 */
using DataCenter;

namespace Database
{
	public class CfgDailyActive
	{
		internal static void Clear()
		{
			arrData = null;
			readedRowCount = 0;
		}

		internal static void FillBinary(ByteArray ba)
		{
			// The header is read in a fixed order: row count, string block length, the string
			// block, the key flag, one skipped int, the ID/offset pairs, then the table block.
			// This leaves ba just past this table.
			_rowCount = ba.Read_int();
			int _stringDataLength = ba.Read_int();
			stringDataOffset = ba.position;
			ba.position += _stringDataLength;
			hasKeyColumn = (ba.Read_int() == 1);
			ba.Read_int();
			arrID = new int[_rowCount];
			arrRowDataPosition = new int[_rowCount];
			arrData = new CfgDailyActive[_rowCount];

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
		/// Scans arrID linearly, so with duplicate IDs the first match wins, and an unknown ID
		/// returns null.
		/// </summary>
		public static CfgDailyActive Get(int v)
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

		public static CfgDailyActive[] GetAll()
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
			// readedRowCount counts decoded rows, so once it reaches _rowCount every slot is
			// filled and the scan is skipped.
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

		public const string fileName = "DailyActive";
		static CfgDailyActive[] arrData;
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
			// Without FillBinary the offset stays -1, so the row is left null and Get returns null
			// for it.
			if(tableDataOffset == -1) return;
			readedRowCount++;

			// This moves the shared buffer's position, and the reads below must keep the column
			// order of the binary row.
			ByteArray ba = ConfigManager.baAll;
			ba.position = tableDataOffset + dataPosition;
			CfgDailyActive data = new CfgDailyActive();
			arrData[rowIndex] = data;
			data.m_ID = id;
			data.m_sort = ba.Read_int();
			data.m_name = ba.Read_localize();
			data.m_type = ba.Read_int();
			data.m_SubType = ba.Read_int();
			data.m_ActiveDegree = ba.Read_int();
			data.m_Limit = ba.Read_int();
			data.m_Relation_UI = ba.Read_int_array();
			data.m_CompleteCondition = ba.Read_int();
			data.m_Itemshow = ba.Read_int();
			data.m_ActiveReward = ba.Read_int();

			ParseEx(data);
		}

//--#field

        int m_ID;
        public int ID{get{return m_ID;}}
        
        int m_sort;
        public int sort{get{return m_sort;}}
        
        string m_name;
        public string name{get{return m_name;}}
        
        int m_type;
        public int type{get{return m_type;}}
        
        int m_SubType;
        public int SubType{get{return m_SubType;}}
        
        int m_ActiveDegree;
        public int ActiveDegree{get{return m_ActiveDegree;}}
        
        int m_Limit;
        public int Limit{get{return m_Limit;}}
        
        int[] m_Relation_UI;
        public int[] Relation_UI{get{return m_Relation_UI;}}
        
        int m_CompleteCondition;
        public int CompleteCondition{get{return m_CompleteCondition;}}
        
        int m_Itemshow;
        public int Itemshow{get{return m_Itemshow;}}
        
        int m_ActiveReward;
        public int ActiveReward{get{return m_ActiveReward;}}
        
//--#end
        int m_jumpId;
        int m_jumpSonId;
        public int JumpId
        {
            get { return m_jumpId; }
        }
        public int JumpSonId
        {
            get { return m_jumpSonId; }
        }
        /// <summary>
        /// Jump values are set only when Relation_UI holds exactly two entries. For example, [5, 3]
        /// gives JumpId 5 and JumpSonId 3, while [5] or [5, 3, 1] leave both at 0.
        /// </summary>
        private static void ParseEx(CfgDailyActive data)
        {
            if (data.Relation_UI.Length > 0)
            {
                int length = data.Relation_UI.Length;
                if (length == 2)
                {
                    data.m_jumpId = data.Relation_UI[0];
                    data.m_jumpSonId = data.Relation_UI[1];
                }
            }
        }
	}
}
