/*
 * Turns the lottery_store table inside a shared binary config buffer into rows holding an item id,
 * a specialty, start and end time arrays, a week and a store id. FillBinary must run first to load
 * the row count and the id/offset index. Get, GetAll and CacheAll then decode rows through ReadRow
 * on first use and keep them in arrData. GetCfgByStoreId builds on GetAll to filter the rows by a
 * set of store ids.
 */
using System;
using System.Collections.Generic;

namespace Database
{
	/// <summary>
	/// One row of the lottery_store table, keyed by id; rows are decoded from ConfigManager.baAll on first access.
	/// </summary>
	public class Cfglottery_store
	{
		public const string fileName = "lottery_store";

		private static Cfglottery_store[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		private static int[] arrID;
		private static int[] arrRowDataPosition;

		private int m_id;
		public int id{ get{ return m_id; } }
		
		/// <summary>
		/// Read as an int array in the same step as startTime; what the array's elements mean is
		/// not checked here.
		/// </summary>
		private int[] m_endTime;
		public int[] endTime{ get{ return m_endTime; } }
		
		private int m_itemID;
		public int itemID{ get{ return m_itemID; } }
		
		private int m_specialty;
		public int specialty{ get{ return m_specialty; } }
		
		private int[] m_startTime;
		public int[] startTime{ get{ return m_startTime; } }
		
		private int m_week;
		public int week{ get{ return m_week; } }
		
		private int m_store_id;
		public int store_id{ get{ return m_store_id; } }
		
		// on demand load properties
		public static Cfglottery_store Get( int v )
		{
			// Linear search by key; null when not present.
			for(int i=0;i<_rowCount;i++)
			{
				if( arrID[i] == v ) 
				{
					// The first request for an id decodes and caches the row; later requests reuse
					// that object.
					if( arrData[i] == null ) ReadRow( arrID[i], i, arrRowDataPosition[i] );
					
					return arrData[i];
				}
			}
			return null;
		}

		public static Cfglottery_store[] GetAll()
		{
			CacheAll();
			return arrData;
		}

		public static int rowCount{ get{ return _rowCount; } }
		private static int readedRowCount = 0;

		public static bool CacheAll()
		{
			if( arrData == null ) return false;
			// Once every row has been decoded, CacheAll returns without scanning.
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
			
			arrData = new Cfglottery_store[_rowCount];
			
			int i; for (i = 0; i < _rowCount; i++)
			{
				arrID[i] = ba.Read_int();
				arrRowDataPosition[i] = ba.Read_int();
			}
			int tableDataLength = ba.Read_int();
			// Row offsets in arrRowDataPosition count from here; for example, an offset of 20 with
			// tableDataOffset 300 means byte 320.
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
			// Counted per decoded row, and CacheAll uses this count to know when every row is
			// done.
			++readedRowCount;
			ByteArray ba = ConfigManager.baAll;
			int savedPosition = ba.position;
			ba.position = (tableDataOffset + dataPosition);
			Cfglottery_store data = new Cfglottery_store();
			arrData[rowIndex] = data;
			
			// Column order must match the packed row layout (assets/config/schema.txt).
			data.m_id = id;
			// Columns are read in packed order, and the arrays vary in length, so reordering these
			// reads would misread every later column.
			data.m_endTime = ba.Read_int_array();
			data.m_itemID = ba.Read_int();
			data.m_specialty = ba.Read_int();
			data.m_startTime = ba.Read_int_array();
			data.m_week = ba.Read_int();
			data.m_store_id = ba.Read_int();
			// Restores the caller's position in the shared buffer.
			ba.position = savedPosition;
		}

		/// <summary>The goods of the given stores, in table order.</summary>
		public static List<Cfglottery_store> GetCfgByStoreId(List<int> storeIds)
		{
			List<Cfglottery_store> list = new List<Cfglottery_store>();
			Cfglottery_store[] all = GetAll();
			// A null storeIds yields an empty list. GetAll decodes every row before filtering.
			if (all != null && storeIds != null)
				for (int i = 0; i < all.Length; i++)
					if (all[i] != null && storeIds.Contains(all[i].store_id)) list.Add(all[i]);
			// A row is added at most once even if its store_id appears twice in storeIds.
			// List.Contains makes the cost rows times store ids.
			return list;
		}
	}
}
