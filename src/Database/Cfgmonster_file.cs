/*
 * Turns a packed binary table in the shared ConfigManager.baAll buffer into Cfgmonster_file
 * objects, decoded one row at a time. FillBinary must run first: it records where the string block
 * and the row data start, skips both, and builds parallel arrays of row ids and row offsets. Get,
 * CacheAll and GetAll then call ReadRow, which seeks to a row, reads its columns in a fixed order
 * and restores the buffer position. The monster_area text stays a string-block offset until its
 * property is first read.
 */
using System;
using System.Collections.Generic;

namespace Database
{
	/// <summary>
	/// One row of the monster_file table, keyed by id; rows are decoded from ConfigManager.baAll on first access.
	/// </summary>
	public class Cfgmonster_file
	{
		public const string fileName = "monster_file";

		/// <summary>
		/// Slot i holds the decoded row for arrID[i] and stays null until ReadRow fills it; arrID
		/// and arrRowDataPosition use the same index.
		/// </summary>
		private static Cfgmonster_file[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		private static int[] arrID;
		private static int[] arrRowDataPosition;

		private int m_id;
		public int id{ get{ return m_id; } }
		
		private int m_area;
		public int area{ get{ return m_area; } }
		
		private int[] m_extra_bonus;
		public int[] extra_bonus{ get{ return m_extra_bonus; } }
		
		private int m_extra_target;
		public int extra_target{ get{ return m_extra_target; } }
		
		private string m_monster_area;
		private int m_monster_area_ba_pos;
		public string monster_area
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_monster_area_ba_pos != -2 )
				{
					if( m_monster_area_ba_pos == -1 ) m_monster_area = "";
					else
					{
						var ba = ConfigManager.baAll;
						int pos = ba.position;
						// The stored offset counts from the string block, so with stringDataOffset
						// 200 and an offset of 12 the read starts at 212.
						ba.position = stringDataOffset + m_monster_area_ba_pos;
						m_monster_area = ba.Read_string();
						ba.position = pos;
					}
					m_monster_area_ba_pos = -2;
				}
				return m_monster_area;
			}
		}
		
		private string m_monster_desc;
		public string monster_desc{ get{ return m_monster_desc; } }
		
		private int m_monster_id;
		public int monster_id{ get{ return m_monster_id; } }
		
		private string m_monster_name;
		public string monster_name{ get{ return m_monster_name; } }
		
		private int m_size;
		public int size{ get{ return m_size; } }
		
		private int[] m_unlock_reward;
		public int[] unlock_reward{ get{ return m_unlock_reward; } }
		
		private int[] m_unlock_way;
		public int[] unlock_way{ get{ return m_unlock_way; } }
		
		// on demand load properties
		public static Cfgmonster_file Get( int v )
		{
			// Linear search by key; null when not present.
			for(int i=0;i<_rowCount;i++)
			{
				if( arrID[i] == v ) 
				{
					// Only the first row with a matching id is returned, so a later duplicate id
					// cannot be reached through Get.
					if( arrData[i] == null ) ReadRow( arrID[i], i, arrRowDataPosition[i] );
					
					return arrData[i];
				}
			}
			return null;
		}

		public static Cfgmonster_file[] GetAll()
		{
			CacheAll();
			return arrData;
		}

		public static int rowCount{ get{ return _rowCount; } }
		private static int readedRowCount = 0;

		public static bool CacheAll()
		{
			if( arrData == null ) return false;
			// Example: with 3 rows and one already decoded through Get, readedRowCount is 1, so
			// the loop runs and decodes just the two null slots.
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
		/// Reads the header and id-to-offset index; row bytes are decoded on demand.
		/// </summary>
		internal static void FillBinary(ByteArray ba)
		{
			_rowCount = ba.Read_int();
			
			int localStringArrayLength = ba.Read_int();
			// These positions are later applied to ConfigManager.baAll, so ba must be that same
			// buffer.
			stringDataOffset = ba.position;
			ba.position += localStringArrayLength; // skip local string array
			hasKeyColumn = ba.Read_int() == 1; // has sys_id column
			ba.Read_int(); // primary key type: int,string
			
			arrID = new int[_rowCount];
			arrRowDataPosition = new int[_rowCount];
			
			arrData = new Cfgmonster_file[_rowCount];
			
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
			// Before FillBinary has run there is no row data to seek to, so nothing is decoded.
			if(tableDataOffset == -1) return;
			++readedRowCount;
			ByteArray ba = ConfigManager.baAll;
			int savedPosition = ba.position;
			// Example: with tableDataOffset 500 and a row offset of 40, reading starts at 540.
			ba.position = (tableDataOffset + dataPosition);
			Cfgmonster_file data = new Cfgmonster_file();
			arrData[rowIndex] = data;
			
			// Column order must match the packed row layout (assets/config/schema.txt).
			data.m_id = id;
			data.m_area = ba.Read_int();
			data.m_extra_bonus = ba.Read_int_array();
			data.m_extra_target = ba.Read_int();
			data.m_monster_area_ba_pos = ba.Read_int();
			data.m_monster_desc = ba.Read_localize();
			data.m_monster_id = ba.Read_int();
			data.m_monster_name = ba.Read_localize();
			data.m_size = ba.Read_int();
			data.m_unlock_reward = ba.Read_int_array();
			data.m_unlock_way = ba.Read_int_array();
			// Putting the position back leaves any other reader of the shared buffer where it was.
			ba.position = savedPosition;
		}
	}
}
