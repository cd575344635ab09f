/*
 * Loads the gembox_info config table, whose rows carry color, level, part and pos besides the id.
 * FillBinary reads the header and an id-to-offset index from a ByteArray and leaves the row bytes
 * undecoded. ReadRow later decodes one row from ConfigManager.baAll when Get, CacheAll or GetAll
 * first needs it. GetFromDict finds a row by its part and pos pair, which decodes every row first.
 */
using System;
using System.Collections.Generic;

namespace Database
{
	/// <summary>
	/// One row of the gembox_info table, keyed by id; rows are decoded from ConfigManager.baAll on first access.
	/// </summary>
	public class Cfggembox_info
	{
		public const string fileName = "gembox_info";

		private static Cfggembox_info[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		private static int[] arrID;
		private static int[] arrRowDataPosition;

		private int m_id;
		public int id{ get{ return m_id; } }
		
		private int m_color;
		public int color{ get{ return m_color; } }
		
		private int m_level;
		public int level{ get{ return m_level; } }
		
		private int m_part;
		public int part{ get{ return m_part; } }
		
		private int m_pos;
		public int pos{ get{ return m_pos; } }
		
		// on demand load properties
		public static Cfggembox_info Get( int v )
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

		public static Cfggembox_info[] GetAll()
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
			
			arrData = new Cfggembox_info[_rowCount];
			
			int i; for (i = 0; i < _rowCount; i++)
			{
				arrID[i] = ba.Read_int();
				arrRowDataPosition[i] = ba.Read_int();
			}
			// The row bytes follow the index as one block: its start is kept in tableDataOffset
			// and the position jumps past it, so the reader ends after this table.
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
			// Before FillBinary, tableDataOffset is still -1, so no row is built, the slot stays
			// null and Get returns null.
			if(tableDataOffset == -1) return;
			++readedRowCount;
			ByteArray ba = ConfigManager.baAll;
			// The shared buffer's position is saved here and restored after the columns are read,
			// so a read in progress elsewhere is not moved.
			int savedPosition = ba.position;
			ba.position = (tableDataOffset + dataPosition);
			Cfggembox_info data = new Cfggembox_info();
			arrData[rowIndex] = data;
			
			// Column order must match the packed row layout (assets/config/schema.txt).
			data.m_id = id;
			data.m_color = ba.Read_int();
			data.m_level = ba.Read_int();
			data.m_part = ba.Read_int();
			data.m_pos = ba.Read_int();
			ba.position = savedPosition;
		}

		/// <summary>The gem slot pos of an equipment part.</summary>
		public static Cfggembox_info GetFromDict(int part, int pos)
		{
			// Full scan in table order: the first row matching both part and pos wins, and later
			// rows with the same pair are never reached. Null when nothing matches or the table is
			// not loaded.
			Cfggembox_info[] all = GetAll();
			if (all != null)
				for (int i = 0; i < all.Length; i++)
					if (all[i] != null && all[i].part == part && all[i].pos == pos) return all[i];
			return null;
		}
	}
}
