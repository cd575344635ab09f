/*
 * Serves the rune_suite table, whose rows hold a count, a jagged int array and a suite_id,
 * decoding each row only when it is first needed. FillBinary parses the header and the id/offset
 * index, and records tableDataOffset. ReadRow seeks ConfigManager.baAll to that offset plus the
 * row's own offset, reads the columns in order, and then puts the stream position back. GetById
 * goes through GetAll, so it decodes every row before it filters them by suite_id.
 */
using System;
using System.Collections.Generic;

namespace Database
{
	/// <summary>
	/// One row of the rune_suite table, keyed by id; rows are decoded from ConfigManager.baAll on first access.
	/// </summary>
	public class Cfgrune_suite
	{
		public const string fileName = "rune_suite";

		private static Cfgrune_suite[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		private static int[] arrID;
		private static int[] arrRowDataPosition;

		private int m_id;
		public int id{ get{ return m_id; } }
		
		private int m_num;
		public int num{ get{ return m_num; } }
		
		private int[][] m_property;
		/// <summary>
		/// Returns the cached array itself, so a caller that changes it changes the row for
		/// everyone.
		/// </summary>
		public int[][] property{ get{ return m_property; } }
		
		private int m_suite_id;
		public int suite_id{ get{ return m_suite_id; } }
		
		// on demand load properties
		public static Cfgrune_suite Get( int v )
		{
			// Linear search by key; null when not present.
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

		public static Cfgrune_suite[] GetAll()
		{
			CacheAll();
			return arrData;
		}

		public static int rowCount{ get{ return _rowCount; } }
		private static int readedRowCount = 0;

		public static bool CacheAll()
		{
			if( arrData == null ) return false;
			// Example: with 4 rows, one of them already decoded by Get, readedRowCount is 1, so
			// the loop decodes the other 3 and brings the count to 4. The next call then returns
			// at once.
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
			
			arrData = new Cfgrune_suite[_rowCount];
			
			int i; for (i = 0; i < _rowCount; i++)
			{
				arrID[i] = ba.Read_int();
				arrRowDataPosition[i] = ba.Read_int();
			}
			int tableDataLength = ba.Read_int();
			// tableDataOffset stays -1 until this point, and ReadRow does nothing while it is -1.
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
			// The counter is raised before decoding. CacheAll's shortcut depends on each slot
			// being decoded at most once, which the null checks in Get and CacheAll ensure.
			++readedRowCount;
			ByteArray ba = ConfigManager.baAll;
			int savedPosition = ba.position;
			ba.position = (tableDataOffset + dataPosition);
			Cfgrune_suite data = new Cfgrune_suite();
			arrData[rowIndex] = data;
			
			// Column order must match the packed row layout (assets/config/schema.txt).
			data.m_id = id;
			data.m_num = ba.Read_int();
			data.m_property = ba.Read_int_array_2d();
			data.m_suite_id = ba.Read_int();
			ba.position = savedPosition;
		}


		/// <summary>The rows whose suite_id is suiteId, in table order.</summary>
		public static List<Cfgrune_suite> GetById(int suiteId)
		{
			// Builds a new list on each call. It is empty when no row matches or the table is not
			// loaded. It matches on suite_id, not on the id that Get uses.
			List<Cfgrune_suite> list = new List<Cfgrune_suite>();
			Cfgrune_suite[] all = GetAll();
			if (all != null)
				for (int i = 0; i < all.Length; i++)
					if (all[i] != null && all[i].suite_id == suiteId) list.Add(all[i]);
			return list;
		}
	}
}
