/*
 * Gives lazy, cached access to the find_res table stored in ConfigManager.baAll. FillBinary must
 * run first to record the row count and the id and offset of each row. Get, GetAll and CacheAll
 * then decode a row into an instance the first time it is asked for, and keep that instance. Each
 * decode saves and restores the shared buffer position.
 */
using System;
using System.Collections.Generic;

namespace Database
{
	/// <summary>
	/// One row of the find_res table, keyed by id; rows are decoded from ConfigManager.baAll on first access.
	/// </summary>
	public class Cfgfind_res
	{
		public const string fileName = "find_res";

		/// <summary>
		/// One cache slot per row, in the order FillBinary read the ids.
		/// </summary>
		private static Cfgfind_res[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		private static int[] arrID;
		private static int[] arrRowDataPosition;

		private int m_id;
		public int id{ get{ return m_id; } }
		
		private int m_ac_id;
		public int ac_id{ get{ return m_ac_id; } }
		
		private int[][] m_ext_item;
		public int[][] ext_item{ get{ return m_ext_item; } }
		
		private int m_max_times;
		public int max_times{ get{ return m_max_times; } }
		
		private string m_name;
		public string name{ get{ return m_name; } }
		
		private int m_reward_exp;
		public int reward_exp{ get{ return m_reward_exp; } }
		
		private int[][] m_type_number;
		public int[][] type_number{ get{ return m_type_number; } }
		
		private int m_use_diamond;
		public int use_diamond{ get{ return m_use_diamond; } }
		
		// on demand load properties
		public static Cfgfind_res Get( int v )
		{
			// Linear search by key; null when not present.
			for(int i=0;i<_rowCount;i++)
			{
				// Linear scan; a duplicate id resolves to its first row.
				if( arrID[i] == v ) 
				{
					if( arrData[i] == null ) ReadRow( arrID[i], i, arrRowDataPosition[i] );
					
					return arrData[i];
				}
			}
			return null;
		}

		public static Cfgfind_res[] GetAll()
		{
			// Returns null when FillBinary has not run or Clear was called, since CacheAll leaves
			// arrData untouched then.
			CacheAll();
			return arrData;
		}

		public static int rowCount{ get{ return _rowCount; } }
		private static int readedRowCount = 0;

		public static bool CacheAll()
		{
			if( arrData == null ) return false;
			if( (readedRowCount >= _rowCount) ) return true;

			for (int i = 0; i < _rowCount; i++)
			{
				if( arrData[i] == null ) ReadRow( arrID[i], i, arrRowDataPosition[i] );
			}
			return true;
		}

		internal static void Clear()
		{
			// CacheAll reports false until FillBinary allocates the cache again.
			arrData = null;
			readedRowCount = 0;
		}

		private static int tableDataOffset = -1;
		private static int stringDataOffset = -1;
		
		/// <summary>
		/// Reads the header and id-to-offset index; row bytes are decoded on demand.
		/// </summary>
		internal static void FillBinary(ByteArray ba)
		{
			_rowCount = ba.Read_int();
			
			int localStringArrayLength = ba.Read_int();
			stringDataOffset = ba.position;
			// The string block is skipped here, but its start is kept in stringDataOffset.
			ba.position += localStringArrayLength; // skip local string array
			hasKeyColumn = ba.Read_int() == 1; // has sys_id column
			ba.Read_int(); // primary key type: int,string
			
			arrID = new int[_rowCount];
			arrRowDataPosition = new int[_rowCount];
			
			arrData = new Cfgfind_res[_rowCount];
			
			int i; for (i = 0; i < _rowCount; i++)
			{
				arrID[i] = ba.Read_int();
				// Row offsets are relative to tableDataOffset, which is known only once the index
				// has been read.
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
			// Counts decoded rows so CacheAll can skip its scan once all of them are read.
			++readedRowCount;
			ByteArray ba = ConfigManager.baAll;
			int savedPosition = ba.position;
			ba.position = (tableDataOffset + dataPosition);
			Cfgfind_res data = new Cfgfind_res();
			// Cached before the columns are read.
			arrData[rowIndex] = data;
			
			// Column order must match the packed row layout (assets/config/schema.txt).
			data.m_id = id;
			data.m_ac_id = ba.Read_int();
			data.m_ext_item = ba.Read_int_array_2d();
			data.m_max_times = ba.Read_int();
			// name is read with Read_localize rather than stored as a string-block offset.
			data.m_name = ba.Read_localize();
			data.m_reward_exp = ba.Read_int();
			data.m_type_number = ba.Read_int_array_2d();
			data.m_use_diamond = ba.Read_int();
			// Puts the shared buffer back where the caller left it.
			ba.position = savedPosition;
		}
	}
}
