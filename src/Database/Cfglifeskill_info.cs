/*
 * Gives typed, read-only access to one packed table inside the shared buffer ConfigManager.baAll.
 * FillBinary must run first: it reads the row count, the offset of the string block, and an index
 * of ids paired with row offsets, then moves the buffer past the table. Get and CacheAll decode a
 * row only on first access, by jumping to its offset and putting the buffer position back
 * afterwards. The name string is read only when the property is first used.
 */
using System;
using System.Collections.Generic;

namespace Database
{
	/// <summary>
	/// One row of the lifeskill_info table, keyed by id; rows are decoded from ConfigManager.baAll on first access.
	/// </summary>
	public class Cfglifeskill_info
	{
		public const string fileName = "lifeskill_info";

		/// <summary>
		/// Slots stay null until their row is decoded; slot i belongs to arrID[i] and
		/// arrRowDataPosition[i].
		/// </summary>
		private static Cfglifeskill_info[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		private static int[] arrID;
		private static int[] arrRowDataPosition;

		private int m_id;
		public int id{ get{ return m_id; } }
		
		private int m_energy_cost;
		public int energy_cost{ get{ return m_energy_cost; } }
		
		private int m_get_exp;
		public int get_exp{ get{ return m_get_exp; } }
		
		private int[] m_get_num;
		public int[] get_num{ get{ return m_get_num; } }
		
		private int[] m_get_way;
		public int[] get_way{ get{ return m_get_way; } }
		
		private int m_ifshow;
		public int ifshow{ get{ return m_ifshow; } }
		
		private int m_item_id;
		public int item_id{ get{ return m_item_id; } }
		
		private int m_level;
		public int level{ get{ return m_level; } }
		
		private string m_name;
		private int m_name_ba_pos;
		public string name
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_name_ba_pos != -2 )
				{
					if( m_name_ba_pos == -1 ) m_name = "";
					else
					{
						var ba = ConfigManager.baAll;
						int pos = ba.position;
						// The stored value is relative to the string block start that FillBinary
						// recorded in stringDataOffset.
						ba.position = stringDataOffset + m_name_ba_pos;
						m_name = ba.Read_string();
						// Restoring the position lets this getter run while other code is reading
						// the same buffer.
						ba.position = pos;
					}
					m_name_ba_pos = -2;
				}
				return m_name;
			}
		}
		
		private int m_poolid;
		public int poolid{ get{ return m_poolid; } }
		
		private int[][] m_stuff;
		public int[][] stuff{ get{ return m_stuff; } }
		
		private int[] m_target;
		public int[] target{ get{ return m_target; } }
		
		private int m_type;
		public int type{ get{ return m_type; } }
		
		// on demand load properties
		public static Cfglifeskill_info Get( int v )
		{
			// Linear search by key; null when not present.
			for(int i=0;i<_rowCount;i++)
			{
				// With duplicate ids the first one in table order wins; before FillBinary,
				// _rowCount is 0, so the result is null.
				if( arrID[i] == v ) 
				{
					if( arrData[i] == null ) ReadRow( arrID[i], i, arrRowDataPosition[i] );
					
					return arrData[i];
				}
			}
			return null;
		}

		public static Cfglifeskill_info[] GetAll()
		{
			CacheAll();
			return arrData;
		}

		public static int rowCount{ get{ return _rowCount; } }
		private static int readedRowCount = 0;

		public static bool CacheAll()
		{
			// This is false before FillBinary or after Clear, and GetAll then returns null.
			if( arrData == null ) return false;
			// ReadRow runs at most once per slot, so the counter reaches _rowCount only once every
			// row is decoded. For example, with 10 rows and 3 already fetched by Get, the loop
			// below decodes the other 7.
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
			// Only the decoded rows are dropped; the index and offsets stay as they are.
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
			ba.position += localStringArrayLength; // skip local string array
			hasKeyColumn = ba.Read_int() == 1; // has sys_id column
			ba.Read_int(); // primary key type: int,string
			
			arrID = new int[_rowCount];
			arrRowDataPosition = new int[_rowCount];
			
			arrData = new Cfglifeskill_info[_rowCount];
			
			int i; for (i = 0; i < _rowCount; i++)
			{
				arrID[i] = ba.Read_int();
				arrRowDataPosition[i] = ba.Read_int();
			}
			// Row offsets are relative to this point. With tableDataOffset 500 and a dataPosition
			// of 24, the row is read at 524.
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
			// Guards against decoding before FillBinary has set the data offset.
			if(tableDataOffset == -1) return;
			++readedRowCount;
			ByteArray ba = ConfigManager.baAll;
			int savedPosition = ba.position;
			ba.position = (tableDataOffset + dataPosition);
			Cfglifeskill_info data = new Cfglifeskill_info();
			// The row is stored in its slot before its fields are read.
			arrData[rowIndex] = data;
			
			// Column order must match the packed row layout (assets/config/schema.txt).
			data.m_id = id;
			data.m_energy_cost = ba.Read_int();
			data.m_get_exp = ba.Read_int();
			data.m_get_num = ba.Read_int_array();
			data.m_get_way = ba.Read_int_array();
			data.m_ifshow = ba.Read_int();
			data.m_item_id = ba.Read_int();
			data.m_level = ba.Read_int();
			// Only the string offset is kept here; the name getter reads the text itself.
			data.m_name_ba_pos = ba.Read_int();
			data.m_poolid = ba.Read_int();
			data.m_stuff = ba.Read_int_array_2d();
			data.m_target = ba.Read_int_array();
			data.m_type = ba.Read_int();
			ba.position = savedPosition;
		}


		/// <summary>The first row whose item_id is item_id; null when there is none.</summary>
		public static Cfglifeskill_info GetByItemId(int item_id)
		{
			// GetAll decodes every row first, so the scan sees all of them in table order.
			Cfglifeskill_info[] all = GetAll();
			if (all != null)
				for (int i = 0; i < all.Length; i++)
					if (all[i] != null && all[i].item_id == item_id) return all[i];
			return null;
		}
	}
}
