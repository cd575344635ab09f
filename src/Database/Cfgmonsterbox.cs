/*
 * Holds the monsterbox table: each row has ints, five strings p0 to p4 and several int arrays,
 * decoded from ConfigManager.baAll on first access. FillBinary reads the header and id/offset
 * index and must run first. ReadRow then reads the columns in their packed order and restores the
 * buffer position. The strings stay as offsets into the string block until their getters are first
 * called. GetByMonsterId decodes the whole table to filter by monster_id. ContainID checks a
 * single row against both monster_id and monster_ids.
 */
using System;
using System.Collections.Generic;

namespace Database
{
	/// <summary>
	/// One row of the monsterbox table, keyed by id; rows are decoded from ConfigManager.baAll on first access.
	/// </summary>
	public class Cfgmonsterbox
	{
		public const string fileName = "monsterbox";

		private static Cfgmonsterbox[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		private static int[] arrID;
		private static int[] arrRowDataPosition;

		private int m_id;
		public int id{ get{ return m_id; } }
		
		private int m_odds1;
		public int odds1{ get{ return m_odds1; } }
		
		private int m_odds2;
		public int odds2{ get{ return m_odds2; } }
		
		private string m_p0;
		/// <summary>
		/// m_p0_ba_pos works the same way as the other _ba_pos fields. Each getter below overwrites
		/// it with -2 after its first read.
		/// </summary>
		private int m_p0_ba_pos;
		public string p0
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_p0_ba_pos != -2 )
				{
					if( m_p0_ba_pos == -1 ) m_p0 = "";
					else
					{
						var ba = ConfigManager.baAll;
						int pos = ba.position;
						// Example: with stringDataOffset 200 and a stored offset of 16, the text
						// is read at 216. The previous position is then put back for whoever was
						// reading ba.
						ba.position = stringDataOffset + m_p0_ba_pos;
						m_p0 = ba.Read_string();
						ba.position = pos;
					}
					m_p0_ba_pos = -2;
				}
				return m_p0;
			}
		}
		
		private string m_p1;
		private int m_p1_ba_pos;
		public string p1
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_p1_ba_pos != -2 )
				{
					if( m_p1_ba_pos == -1 ) m_p1 = "";
					else
					{
						var ba = ConfigManager.baAll;
						int pos = ba.position;
						ba.position = stringDataOffset + m_p1_ba_pos;
						m_p1 = ba.Read_string();
						ba.position = pos;
					}
					m_p1_ba_pos = -2;
				}
				return m_p1;
			}
		}
		
		private string m_p2;
		private int m_p2_ba_pos;
		public string p2
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_p2_ba_pos != -2 )
				{
					if( m_p2_ba_pos == -1 ) m_p2 = "";
					else
					{
						var ba = ConfigManager.baAll;
						int pos = ba.position;
						ba.position = stringDataOffset + m_p2_ba_pos;
						m_p2 = ba.Read_string();
						ba.position = pos;
					}
					m_p2_ba_pos = -2;
				}
				return m_p2;
			}
		}
		
		private string m_p3;
		private int m_p3_ba_pos;
		public string p3
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_p3_ba_pos != -2 )
				{
					if( m_p3_ba_pos == -1 ) m_p3 = "";
					else
					{
						var ba = ConfigManager.baAll;
						int pos = ba.position;
						ba.position = stringDataOffset + m_p3_ba_pos;
						m_p3 = ba.Read_string();
						ba.position = pos;
					}
					m_p3_ba_pos = -2;
				}
				return m_p3;
			}
		}
		
		private string m_p4;
		private int m_p4_ba_pos;
		public string p4
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_p4_ba_pos != -2 )
				{
					if( m_p4_ba_pos == -1 ) m_p4 = "";
					else
					{
						var ba = ConfigManager.baAll;
						int pos = ba.position;
						ba.position = stringDataOffset + m_p4_ba_pos;
						m_p4 = ba.Read_string();
						ba.position = pos;
					}
					m_p4_ba_pos = -2;
				}
				return m_p4;
			}
		}
		
		private int[] m_param2;
		/// <summary>
		/// The getter hands out the cached array itself, so a caller that changes its elements
		/// changes them for every later reader.
		/// </summary>
		public int[] param2{ get{ return m_param2; } }
		
		private int m_time;
		public int time{ get{ return m_time; } }
		
		private int[] m_trigger1;
		public int[] trigger1{ get{ return m_trigger1; } }
		
		private int[] m_trigger2;
		public int[] trigger2{ get{ return m_trigger2; } }
		
		private int m_monster_id;
		public int monster_id{ get{ return m_monster_id; } }
		
		private int[] m_monster_ids;
		public int[] monster_ids{ get{ return m_monster_ids; } }
		
		// on demand load properties
		public static Cfgmonsterbox Get( int v )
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

		public static Cfgmonsterbox[] GetAll()
		{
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
			
			arrData = new Cfgmonsterbox[_rowCount];
			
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
			++readedRowCount;
			ByteArray ba = ConfigManager.baAll;
			int savedPosition = ba.position;
			ba.position = (tableDataOffset + dataPosition);
			Cfgmonsterbox data = new Cfgmonsterbox();
			arrData[rowIndex] = data;
			
			// Column order must match the packed row layout (assets/config/schema.txt).
			data.m_id = id;
			data.m_odds1 = ba.Read_int();
			data.m_odds2 = ba.Read_int();
			// These five columns hold only offsets here. The text is fetched later by the p0 to p4
			// getters.
			data.m_p0_ba_pos = ba.Read_int();
			data.m_p1_ba_pos = ba.Read_int();
			data.m_p2_ba_pos = ba.Read_int();
			data.m_p3_ba_pos = ba.Read_int();
			data.m_p4_ba_pos = ba.Read_int();
			// Read_int_array consumes a variable number of bytes, so each following column lines
			// up only if this read order matches the data.
			data.m_param2 = ba.Read_int_array();
			data.m_time = ba.Read_int();
			data.m_trigger1 = ba.Read_int_array();
			data.m_trigger2 = ba.Read_int_array();
			data.m_monster_id = ba.Read_int();
			data.m_monster_ids = ba.Read_int_array();
			ba.position = savedPosition;
		}


		/// <summary>The rows whose monster_id is monsterId, in table order.</summary>
		public static List<Cfgmonsterbox> GetByMonsterId(int monsterId)
		{
			List<Cfgmonsterbox> list = new List<Cfgmonsterbox>();
			// GetAll decodes every undecoded row first, so the first call pays for reading the
			// full table.
			Cfgmonsterbox[] all = GetAll();
			if (all != null)
				for (int i = 0; i < all.Length; i++)
					if (all[i] != null && all[i].monster_id == monsterId) list.Add(all[i]);
			// Empty rather than null when the table is not loaded or nothing matches.
			return list;
		}

		/// <summary>True when the row is for the monster: its monster_id or one of monster_ids.</summary>
		public bool ContainID(int monsterId)
		{
			// A null monster_ids leaves only the single-id check. Otherwise Array.IndexOf scans
			// the array linearly.
			return monster_id == monsterId || (monster_ids != null && Array.IndexOf(monster_ids, monsterId) >= 0);
		}
	}
}
