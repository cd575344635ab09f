/*
 * Decodes one configuration table lazily: FillBinary indexes the rows, and Get or CacheAll decode
 * each row from ConfigManager.baAll on first use. ParseEx turns each row's item rows into Reward
 * objects. GetDailyItemByGay groups every decoded row by its day column and keeps one list per
 * weekday.
 */
using System;
using System.Collections.Generic;

namespace Database
{
	public class CfgDailyrecharge
	{
		public const string fileName = "Dailyrecharge";

		private static CfgDailyrecharge[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		private static int[] arrID;
		private static int[] arrRowDataPosition;

		private int m_id;
		public int id{ get{ return m_id; } }
		
		private int m_day;
		public int day{ get{ return m_day; } }
		
		private int m_diamond;
		public int diamond{ get{ return m_diamond; } }
		
		private int[][] m_item;
		public int[][] item{ get{ return m_item; } }
		

		/// <summary>
		/// Same length as item; an entry whose item row has fewer than four values stays null.
		/// </summary>
		private Reward[] m_reward;
		public Reward[] reward { get { return m_reward; } }
		
		// on demand load properties
		public static CfgDailyrecharge Get( int v )
		{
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

		public static CfgDailyrecharge[] GetAll()
		{
			CacheAll();
			return arrData;
		}

		public static int rowCount{ get{ return _rowCount; } }
		private static int readedRowCount = 0;

		public static bool CacheAll()
		{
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
			
			arrData = new CfgDailyrecharge[_rowCount];
			// The day lists hold rows from the previous table, so they are dropped whenever the
			// table is refilled.
			m_dayCacheData.Clear();
			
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
			if(tableDataOffset == -1) return;
			// Counts decoded rows so that CacheAll can skip its scan once all of them are read.
			++readedRowCount;
			ByteArray ba = ConfigManager.baAll;
			ba.position = (tableDataOffset + dataPosition);
			CfgDailyrecharge data = new CfgDailyrecharge();
			arrData[rowIndex] = data;
			
			data.m_id = id;
			data.m_day = ba.Read_int();
			data.m_diamond = ba.Read_int();
			data.m_item = ba.Read_int_array_2d();
			ParseEx(data);

		}


        //对应给定的天获取充值列表
        static Dictionary<int, List<CfgDailyrecharge>> m_dayCacheData = new Dictionary<int, List<CfgDailyrecharge>>(); 
        /// <summary>
        /// Maps DayOfWeek to 1 for Monday through 7 for Sunday, then caches the matching rows per
        /// day. The cache is cleared whenever the table is refilled.
        /// </summary>
        public static List<CfgDailyrecharge> GetDailyItemByGay(DayOfWeek dayofWeek)
        {
            if (!CacheAll())
                return null;

            List<CfgDailyrecharge> list = null;
            // DayOfWeek runs from Sunday = 0 to Saturday = 6, so Wednesday (3) stays 3 and Sunday
            // becomes 7.
            int day = dayofWeek == DayOfWeek.Sunday ? 7 : (int)dayofWeek;
            // Only a value cast outside the enum range fails this check, and then null is
            // returned.
            if (day > 0 && day < 8)
            {
                // The cached list itself is returned, so a caller that changes it changes what
                // later calls see.
                if (!m_dayCacheData.TryGetValue(day, out list))
				{
					list = new List<CfgDailyrecharge>();
					for(int i=0;i<_rowCount;i++)
					{
						// After CacheAll, a slot is still null only when no table has been filled,
						// and such slots are skipped.
						var row = arrData[i];
						if(row != null && row.m_day == day)
						{
							list.Add(row);
						}
					}
					
					m_dayCacheData[day] = list;
				}
            }
            return list;
        }

        private static void ParseEx(CfgDailyrecharge data)
        {
            // Each item row is id, param, carrer and an effect flag. For example, [1001, 5, 0, 1]
            // gives a Reward with effect true, because any nonzero flag counts as true.
            data.m_reward = new Reward[data.item.Length];

            for (int i = 0; i < data.item.Length; ++i)
            {
                if (data.item[i].Length >= 4)
                {
                    data.m_reward[i] = new Reward();
                    data.m_reward[i].id = data.item[i][0];
                    data.m_reward[i].param = data.item[i][1];
                    data.m_reward[i].carrer = data.item[i][2];
                    data.m_reward[i].effect = (data.item[i][3] == 0) ? false : true;
                }
            }
        }
	}
}
