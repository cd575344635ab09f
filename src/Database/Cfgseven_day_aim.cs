/*
 * Holds seven-day aim rows as a static table read from a packed binary buffer. FillBinary records
 * each row's id and byte offset, and Get, CacheAll and GetAll decode a row from
 * ConfigManager.baAll the first time it is needed and keep it in arrData. Most columns are read
 * when the row is decoded, but show is stored only as an offset into the table's string block and
 * read from the buffer on first access. Both steps rely on offsets FillBinary saved, so they point
 * at the right bytes only when FillBinary was given the buffer that ConfigManager.baAll holds.
 */
using System;
using System.Collections.Generic;

namespace Database
{
	/// <summary>
	/// One row of the seven_day_aim table, keyed by id; rows are decoded from ConfigManager.baAll on first access.
	/// </summary>
	public class Cfgseven_day_aim
	{
		public const string fileName = "seven_day_aim";

		private static Cfgseven_day_aim[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		private static int[] arrID;
		private static int[] arrRowDataPosition;

		private int m_id;
		public int id{ get{ return m_id; } }
		
		private int[] m_args1;
		public int[] args1{ get{ return m_args1; } }
		
		private int[] m_args2;
		public int[] args2{ get{ return m_args2; } }
		
		private int[] m_args3;
		public int[] args3{ get{ return m_args3; } }
		
		private int m_day;
		public int day{ get{ return m_day; } }
		
		private string m_name;
		public string name{ get{ return m_name; } }
		
		private int m_preview;
		public int preview{ get{ return m_preview; } }
		
		private int[][] m_rewardCoin;
		public int[][] rewardCoin{ get{ return m_rewardCoin; } }
		
		private int[][] m_rewardItem;
		public int[][] rewardItem{ get{ return m_rewardItem; } }
		
		private string m_show;
		private int m_show_ba_pos;
		public string show
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_show_ba_pos != -2 )
				{
					if( m_show_ba_pos == -1 ) m_show = "";
					else
					{
						var ba = ConfigManager.baAll;
						int pos = ba.position;
						// For example, with the string block starting at 120 and a stored offset
						// of 40, the text is read from position 160. The cursor is then put back
						// so other readers of the shared buffer keep their place.
						ba.position = stringDataOffset + m_show_ba_pos;
						m_show = ba.Read_string();
						ba.position = pos;
					}
					// Marking the field as decoded makes later reads return the cached string
					// without touching the buffer.
					m_show_ba_pos = -2;
				}
				return m_show;
			}
		}
		
		private int m_subType1;
		public int subType1{ get{ return m_subType1; } }
		
		private int m_subType2;
		public int subType2{ get{ return m_subType2; } }
		
		private int m_subType3;
		public int subType3{ get{ return m_subType3; } }
		
		private int m_type;
		public int type{ get{ return m_type; } }
		
		// on demand load properties
		public static Cfgseven_day_aim Get( int v )
		{
			// Linear search by key; null when not present.
			for(int i=0;i<_rowCount;i++)
			{
				if( arrID[i] == v ) 
				{
					// The first lookup of an id decodes that row, and later lookups return the
					// same object.
					if( arrData[i] == null ) ReadRow( arrID[i], i, arrRowDataPosition[i] );
					
					return arrData[i];
				}
			}
			return null;
		}

		public static Cfgseven_day_aim[] GetAll()
		{
			CacheAll();
			return arrData;
		}

		public static int rowCount{ get{ return _rowCount; } }
		private static int readedRowCount = 0;

		public static bool CacheAll()
		{
			if( arrData == null ) return false;
			// Once as many rows have been decoded as the table holds, every slot is filled and the
			// scan is skipped.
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
			// The show offsets that ReadRow stores are added to this position, the start of the
			// string block skipped on the next line.
			stringDataOffset = ba.position;
			ba.position += localStringArrayLength; // skip local string array
			hasKeyColumn = ba.Read_int() == 1; // has sys_id column
			ba.Read_int(); // primary key type: int,string
			
			arrID = new int[_rowCount];
			arrRowDataPosition = new int[_rowCount];
			
			arrData = new Cfgseven_day_aim[_rowCount];
			
			int i; for (i = 0; i < _rowCount; i++)
			{
				arrID[i] = ba.Read_int();
				arrRowDataPosition[i] = ba.Read_int();
			}
			int tableDataLength = ba.Read_int();
			// Row offsets from the index are relative to this position, where the row bytes begin.
			tableDataOffset = ba.position;
			ba.position += tableDataLength;
		}
		
		private static void ReadRow(int rowIndex)
		{
			ReadRow( arrID[rowIndex], rowIndex, arrRowDataPosition[rowIndex] );
		}

		private static void ReadRow(int id, int rowIndex, int dataPosition)
		{
			// Until FillBinary has run no row can be located, so the slot is left null.
			if(tableDataOffset == -1) return;
			++readedRowCount;
			ByteArray ba = ConfigManager.baAll;
			int savedPosition = ba.position;
			// For example, with row data starting at 500 and a row offset of 36, decoding begins
			// at 536. The saved position is restored after the last column.
			ba.position = (tableDataOffset + dataPosition);
			Cfgseven_day_aim data = new Cfgseven_day_aim();
			arrData[rowIndex] = data;
			
			// Column order must match the packed row layout (assets/config/schema.txt).
			data.m_id = id;
			data.m_args1 = ba.Read_int_array();
			data.m_args2 = ba.Read_int_array();
			data.m_args3 = ba.Read_int_array();
			data.m_day = ba.Read_int();
			data.m_name = ba.Read_localize();
			data.m_preview = ba.Read_int();
			data.m_rewardCoin = ba.Read_int_array_2d();
			data.m_rewardItem = ba.Read_int_array_2d();
			// Only the string's offset is read here; the show getter decodes the text later from
			// the string block.
			data.m_show_ba_pos = ba.Read_int();
			data.m_subType1 = ba.Read_int();
			data.m_subType2 = ba.Read_int();
			data.m_subType3 = ba.Read_int();
			data.m_type = ba.Read_int();
			ba.position = savedPosition;
		}
	}
}
