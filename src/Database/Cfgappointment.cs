/*
 * Serves one config table as row objects that are built lazily over the shared ConfigManager.baAll
 * buffer. FillBinary must run first: it reads the row count, records where the string block and
 * the row data start, and fills parallel arrays of ids and row offsets, leaving every arrData slot
 * null. Get and CacheAll fill a slot through ReadRow, which seeks to the row, reads the columns in
 * a fixed order and restores the buffer position. Some text columns keep only a string-block
 * offset that their getter decodes on first use; others are decoded by Read_localize while the row
 * is read.
 */
using System;
using System.Collections.Generic;

namespace Database
{
	/// <summary>
	/// One row of the appointment table, keyed by id; rows are decoded from ConfigManager.baAll on first access.
	/// </summary>
	public class Cfgappointment
	{
		public const string fileName = "appointment";

		private static Cfgappointment[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		private static int[] arrID;
		private static int[] arrRowDataPosition;

		private int m_id;
		public int id{ get{ return m_id; } }
		
		private int m_daily_count;
		public int daily_count{ get{ return m_daily_count; } }
		
		private int m_daily_type;
		public int daily_type{ get{ return m_daily_type; } }
		
		private string m_datepicture;
		/// <summary>
		/// Set by ReadRow to the row's string-block offset, then overwritten with -2 by the getter
		/// once m_datepicture holds the text.
		/// </summary>
		private int m_datepicture_ba_pos;
		public string datepicture
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_datepicture_ba_pos != -2 )
				{
					if( m_datepicture_ba_pos == -1 ) m_datepicture = "";
					else
					{
						var ba = ConfigManager.baAll;
						int pos = ba.position;
						// Offsets are relative to the string block, so offset 40 with
						// stringDataOffset 1000 reads from byte 1040.
						ba.position = stringDataOffset + m_datepicture_ba_pos;
						m_datepicture = ba.Read_string();
						// The buffer is shared, so the caller's read position is put back before
						// returning.
						ba.position = pos;
					}
					m_datepicture_ba_pos = -2;
				}
				return m_datepicture;
			}
		}
		
		/// <summary>
		/// Unlike datepicture, this text is decoded by Read_localize inside ReadRow, so the getter
		/// only returns the stored value.
		/// </summary>
		private string m_datetitle;
		public string datetitle{ get{ return m_datetitle; } }
		
		private string m_datetxt;
		private int m_datetxt_ba_pos;
		public string datetxt
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_datetxt_ba_pos != -2 )
				{
					if( m_datetxt_ba_pos == -1 ) m_datetxt = "";
					else
					{
						var ba = ConfigManager.baAll;
						int pos = ba.position;
						ba.position = stringDataOffset + m_datetxt_ba_pos;
						m_datetxt = ba.Read_string();
						ba.position = pos;
					}
					m_datetxt_ba_pos = -2;
				}
				return m_datetxt;
			}
		}
		
		private int m_level;
		public int level{ get{ return m_level; } }
		
		private int m_mapid;
		public int mapid{ get{ return m_mapid; } }
		
		private string m_name;
		public string name{ get{ return m_name; } }
		
		private int[] m_param;
		public int[] param{ get{ return m_param; } }
		
		private string m_picture;
		private int m_picture_ba_pos;
		public string picture
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_picture_ba_pos != -2 )
				{
					if( m_picture_ba_pos == -1 ) m_picture = "";
					else
					{
						var ba = ConfigManager.baAll;
						int pos = ba.position;
						ba.position = stringDataOffset + m_picture_ba_pos;
						m_picture = ba.Read_string();
						ba.position = pos;
					}
					m_picture_ba_pos = -2;
				}
				return m_picture;
			}
		}
		
		private int[] m_reward_show;
		public int[] reward_show{ get{ return m_reward_show; } }
		
		private string m_txt;
		private int m_txt_ba_pos;
		public string txt
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_txt_ba_pos != -2 )
				{
					if( m_txt_ba_pos == -1 ) m_txt = "";
					else
					{
						var ba = ConfigManager.baAll;
						int pos = ba.position;
						ba.position = stringDataOffset + m_txt_ba_pos;
						m_txt = ba.Read_string();
						ba.position = pos;
					}
					m_txt_ba_pos = -2;
				}
				return m_txt;
			}
		}
		
		private int m_type;
		public int type{ get{ return m_type; } }
		
		// on demand load properties
		public static Cfgappointment Get( int v )
		{
			// Linear search by key; null when not present.
			for(int i=0;i<_rowCount;i++)
			{
				// The first matching id wins, so a duplicated id makes the later row unreachable
				// through Get; every call scans up to rowCount entries.
				if( arrID[i] == v ) 
				{
					if( arrData[i] == null ) ReadRow( arrID[i], i, arrRowDataPosition[i] );
					
					return arrData[i];
				}
			}
			return null;
		}

		public static Cfgappointment[] GetAll()
		{
			CacheAll();
			// The internal array itself is returned, not a copy; after Clear it is null.
			return arrData;
		}

		public static int rowCount{ get{ return _rowCount; } }
		private static int readedRowCount = 0;

		public static bool CacheAll()
		{
			if( arrData == null ) return false;
			// readedRowCount rises by one per ReadRow call, and this shortcut skips the scan once
			// it reaches the row count.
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
			// Recorded before the skip so the lazy string getters can seek back into this block.
			stringDataOffset = ba.position;
			ba.position += localStringArrayLength; // skip local string array
			hasKeyColumn = ba.Read_int() == 1; // has sys_id column
			ba.Read_int(); // primary key type: int,string
			
			arrID = new int[_rowCount];
			arrRowDataPosition = new int[_rowCount];
			
			arrData = new Cfgappointment[_rowCount];
			
			int i; for (i = 0; i < _rowCount; i++)
			{
				arrID[i] = ba.Read_int();
				arrRowDataPosition[i] = ba.Read_int();
			}
			int tableDataLength = ba.Read_int();
			// Row offsets in arrRowDataPosition are relative to this point, and the skip leaves ba
			// just past this table's data.
			tableDataOffset = ba.position;
			ba.position += tableDataLength;
		}
		
		private static void ReadRow(int rowIndex)
		{
			ReadRow( arrID[rowIndex], rowIndex, arrRowDataPosition[rowIndex] );
		}

		private static void ReadRow(int id, int rowIndex, int dataPosition)
		{
			// Before FillBinary has set the offset nothing is read, the slot stays null and Get
			// returns null.
			if(tableDataOffset == -1) return;
			++readedRowCount;
			ByteArray ba = ConfigManager.baAll;
			int savedPosition = ba.position;
			ba.position = (tableDataOffset + dataPosition);
			Cfgappointment data = new Cfgappointment();
			arrData[rowIndex] = data;
			
			// Column order must match the packed row layout (assets/config/schema.txt).
			data.m_id = id;
			data.m_daily_count = ba.Read_int();
			data.m_daily_type = ba.Read_int();
			// Only the offset is kept here; -1 marks an empty value and the text is decoded later
			// by the getter.
			data.m_datepicture_ba_pos = ba.Read_int();
			data.m_datetitle = ba.Read_localize();
			data.m_datetxt_ba_pos = ba.Read_int();
			data.m_level = ba.Read_int();
			data.m_mapid = ba.Read_int();
			data.m_name = ba.Read_localize();
			data.m_param = ba.Read_int_array();
			data.m_picture_ba_pos = ba.Read_int();
			data.m_reward_show = ba.Read_int_array();
			data.m_txt_ba_pos = ba.Read_int();
			data.m_type = ba.Read_int();
			// Restoring the position lets ReadRow run in the middle of another read of the same
			// buffer.
			ba.position = savedPosition;
		}
	}
}
