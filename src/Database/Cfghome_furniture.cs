/*
 * Gives lazy, cached access to the rows of a packed home_furniture table. FillBinary must run
 * first. It reads only the header and an index of ids and row offsets, then moves the buffer past
 * the table. Get and CacheAll later decode a row from ConfigManager.baAll the first time it is
 * asked for, store it in arrData and reuse it. The string getters go back to that same buffer for
 * text kept in the table's string block.
 */
using System;
using System.Collections.Generic;

namespace Database
{
	/// <summary>
	/// One row of the home_furniture table, keyed by id; rows are decoded from ConfigManager.baAll on first access.
	/// </summary>
	public class Cfghome_furniture
	{
		public const string fileName = "home_furniture";

		/// <summary>
		/// One slot per index entry, null until that row is decoded; Clear drops the whole array.
		/// </summary>
		private static Cfghome_furniture[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		private static int[] arrID;
		/// <summary>
		/// Parallel to arrID: each entry is the row's byte offset, counted from tableDataOffset.
		/// </summary>
		private static int[] arrRowDataPosition;

		private int m_id;
		public int id{ get{ return m_id; } }
		
		private int[] m_cover;
		public int[] cover{ get{ return m_cover; } }
		
		private int m_crashbox;
		public int crashbox{ get{ return m_crashbox; } }
		
		private int m_function;
		public int function{ get{ return m_function; } }
		
		private string m_function_Param;
		private int m_function_Param_ba_pos;
		public string function_Param
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_function_Param_ba_pos != -2 )
				{
					if( m_function_Param_ba_pos == -1 ) m_function_Param = "";
					else
					{
						var ba = ConfigManager.baAll;
						int pos = ba.position;
						// E.g. stringDataOffset 120 and a stored offset 16 read the string
						// starting at byte 136; the saved position is restored because every table
						// shares ConfigManager.baAll.
						ba.position = stringDataOffset + m_function_Param_ba_pos;
						m_function_Param = ba.Read_string();
						ba.position = pos;
					}
					m_function_Param_ba_pos = -2;
				}
				return m_function_Param;
			}
		}
		
		private int m_function_Param2;
		public int function_Param2{ get{ return m_function_Param2; } }
		
		private int m_function_users;
		public int function_users{ get{ return m_function_users; } }
		
		private int m_home_level;
		public int home_level{ get{ return m_home_level; } }
		
		private int[] m_limit;
		public int[] limit{ get{ return m_limit; } }
		
		private string m_name;
		public string name{ get{ return m_name; } }
		
		private string m_path;
		private int m_path_ba_pos;
		public string path
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_path_ba_pos != -2 )
				{
					if( m_path_ba_pos == -1 ) m_path = "";
					else
					{
						var ba = ConfigManager.baAll;
						int pos = ba.position;
						ba.position = stringDataOffset + m_path_ba_pos;
						m_path = ba.Read_string();
						ba.position = pos;
					}
					m_path_ba_pos = -2;
				}
				return m_path;
			}
		}
		
		private int m_poolid;
		public int poolid{ get{ return m_poolid; } }
		
		private int m_share;
		public int share{ get{ return m_share; } }
		
		private int m_stylish;
		public int stylish{ get{ return m_stylish; } }
		
		private int m_sub_type;
		public int sub_type{ get{ return m_sub_type; } }
		
		private int m_type;
		public int type{ get{ return m_type; } }
		
		// on demand load properties
		public static Cfghome_furniture Get( int v )
		{
			// Linear search by key; null when not present.
			for(int i=0;i<_rowCount;i++)
			{
				if( arrID[i] == v ) 
				{
					// Each slot is decoded once; with duplicate ids the first index entry wins,
					// and later ones are never returned by Get.
					if( arrData[i] == null ) ReadRow( arrID[i], i, arrRowDataPosition[i] );
					
					return arrData[i];
				}
			}
			return null;
		}

		public static Cfghome_furniture[] GetAll()
		{
			CacheAll();
			// Returns the cache array itself, not a copy, so changes to its slots are seen by
			// every later Get.
			return arrData;
		}

		public static int rowCount{ get{ return _rowCount; } }
		private static int readedRowCount = 0;

		public static bool CacheAll()
		{
			if( arrData == null ) return false;
			// readedRowCount rises once per ReadRow call, so once it reaches _rowCount every slot
			// has been filled and the loop is skipped.
			if( (readedRowCount >= _rowCount) ) return true;

			for (int i = 0; i < _rowCount; i++)
			{
				if( arrData[i] == null ) ReadRow( arrID[i], i, arrRowDataPosition[i] );
			}
			return true;
		}

		internal static void Clear()
		{
			// arrID, the offsets and tableDataOffset are kept; CacheAll returns false and GetAll
			// returns null until FillBinary fills arrData again.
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
			// Taken before the skip, so it points at the first byte of the string block that the
			// string getters offset into.
			stringDataOffset = ba.position;
			ba.position += localStringArrayLength; // skip local string array
			hasKeyColumn = ba.Read_int() == 1; // has sys_id column
			ba.Read_int(); // primary key type: int,string
			
			arrID = new int[_rowCount];
			arrRowDataPosition = new int[_rowCount];
			
			arrData = new Cfghome_furniture[_rowCount];
			
			int i; for (i = 0; i < _rowCount; i++)
			{
				arrID[i] = ba.Read_int();
				arrRowDataPosition[i] = ba.Read_int();
			}
			int tableDataLength = ba.Read_int();
			tableDataOffset = ba.position;
			// Leaves ba just past this table, so whatever follows in the same buffer can be read
			// next.
			ba.position += tableDataLength;
		}
		
		private static void ReadRow(int rowIndex)
		{
			ReadRow( arrID[rowIndex], rowIndex, arrRowDataPosition[rowIndex] );
		}

		private static void ReadRow(int id, int rowIndex, int dataPosition)
		{
			// Before FillBinary has run no row data is known; the slot stays null, so Get returns
			// null.
			if(tableDataOffset == -1) return;
			++readedRowCount;
			// Positions recorded by FillBinary are applied to ConfigManager.baAll, so they line up
			// only when FillBinary was given that same buffer.
			ByteArray ba = ConfigManager.baAll;
			int savedPosition = ba.position;
			// E.g. tableDataOffset 500 and a row offset 40 start reading at byte 540.
			ba.position = (tableDataOffset + dataPosition);
			Cfghome_furniture data = new Cfghome_furniture();
			arrData[rowIndex] = data;
			
			// Column order must match the packed row layout (assets/config/schema.txt).
			data.m_id = id;
			data.m_cover = ba.Read_int_array();
			data.m_crashbox = ba.Read_int();
			data.m_function = ba.Read_int();
			// Only the 4-byte string-block offset is read here; the text itself is fetched later
			// by the function_Param getter.
			data.m_function_Param_ba_pos = ba.Read_int();
			data.m_function_Param2 = ba.Read_int();
			data.m_function_users = ba.Read_int();
			data.m_home_level = ba.Read_int();
			data.m_limit = ba.Read_int_array();
			// Unlike function_Param and path, name is decoded now through Read_localize.
			data.m_name = ba.Read_localize();
			data.m_path_ba_pos = ba.Read_int();
			data.m_poolid = ba.Read_int();
			data.m_share = ba.Read_int();
			data.m_stylish = ba.Read_int();
			data.m_sub_type = ba.Read_int();
			data.m_type = ba.Read_int();
			// Restoring the position keeps intact any read of baAll that was in progress before
			// this lazy load.
			ba.position = savedPosition;
		}
	}
}
