/*
 * Holds the weddingring config table as static index arrays filled by FillBinary, and decodes each
 * row into an instance only when Get, GetAll or CacheAll first needs it. FillBinary must run
 * first. It records where the string block and the row block start inside the shared
 * ConfigManager.baAll buffer, plus each row's id and byte offset. ReadRow seeks to a row, reads
 * its columns in order and restores the buffer position, so lookups leave other readers of baAll
 * where they were. The model string is decoded later still, on its first get.
 */
using System;
using System.Collections.Generic;

namespace Database
{
	/// <summary>
	/// One row of the weddingring table, keyed by id; rows are decoded from ConfigManager.baAll on first access.
	/// </summary>
	public class Cfgweddingring
	{
		public const string fileName = "weddingring";

		private static Cfgweddingring[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		private static int[] arrID;
		private static int[] arrRowDataPosition;

		private int m_id;
		public int id{ get{ return m_id; } }
		
		private int[][] m_Property;
		public int[][] Property{ get{ return m_Property; } }
		
		private int[][] m_break_itemID;
		public int[][] break_itemID{ get{ return m_break_itemID; } }
		
		private int m_exp;
		public int exp{ get{ return m_exp; } }
		
		private int m_intimacy;
		public int intimacy{ get{ return m_intimacy; } }
		
		private int m_level;
		public int level{ get{ return m_level; } }
		
		private int m_levelLimit;
		public int levelLimit{ get{ return m_levelLimit; } }
		
		private string m_model;
		private int m_model_ba_pos;
		public string model
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_model_ba_pos != -2 )
				{
					if( m_model_ba_pos == -1 ) m_model = "";
					else
					{
						var ba = ConfigManager.baAll;
						int pos = ba.position;
						// stringDataOffset is the buffer position just after the string-array
						// length in FillBinary, so a stored offset of 0 reads the first string of
						// that block.
						ba.position = stringDataOffset + m_model_ba_pos;
						m_model = ba.Read_string();
						ba.position = pos;
					}
					// After this, later gets return the cached string without moving baAll.
					m_model_ba_pos = -2;
				}
				return m_model;
			}
		}
		
		private string m_name;
		/// <summary>
		/// Unlike model, name is filled when the row is decoded, through Read_localize, rather than
		/// kept as an offset.
		/// </summary>
		public string name{ get{ return m_name; } }
		
		private int m_stage;
		public int stage{ get{ return m_stage; } }
		
		// on demand load properties
		public static Cfgweddingring Get( int v )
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

		public static Cfgweddingring[] GetAll()
		{
			CacheAll();
			return arrData;
		}

		public static int rowCount{ get{ return _rowCount; } }
		/// <summary>
		/// Counts rows decoded so far; CacheAll takes reaching _rowCount as every slot being
		/// filled. Example: with 3 rows, one Get makes it 1, then CacheAll reads the other two and
		/// it becomes 3.
		/// </summary>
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
		
		/// <summary>
		/// Reads the header and id-to-offset index; row bytes are decoded on demand.
		/// </summary>
		internal static void FillBinary(ByteArray ba)
		{
			_rowCount = ba.Read_int();
			
			int localStringArrayLength = ba.Read_int();
			// Example: if position is 100 after reading a length of 40, strings occupy bytes 100
			// to 139 and the header continues at 140.
			stringDataOffset = ba.position;
			ba.position += localStringArrayLength; // skip local string array
			hasKeyColumn = ba.Read_int() == 1; // has sys_id column
			ba.Read_int(); // primary key type: int,string
			
			arrID = new int[_rowCount];
			arrRowDataPosition = new int[_rowCount];
			
			arrData = new Cfgweddingring[_rowCount];
			
			int i; for (i = 0; i < _rowCount; i++)
			{
				arrID[i] = ba.Read_int();
				arrRowDataPosition[i] = ba.Read_int();
			}
			int tableDataLength = ba.Read_int();
			// Row offsets in arrRowDataPosition are relative to this point, so an offset of 12
			// reads the row starting at tableDataOffset + 12.
			tableDataOffset = ba.position;
			ba.position += tableDataLength;
		}
		
		private static void ReadRow(int rowIndex)
		{
			ReadRow( arrID[rowIndex], rowIndex, arrRowDataPosition[rowIndex] );
		}

		private static void ReadRow(int id, int rowIndex, int dataPosition)
		{
			// Before FillBinary has run, nothing is read and the arrData slot is left unchanged.
			if(tableDataOffset == -1) return;
			++readedRowCount;
			ByteArray ba = ConfigManager.baAll;
			int savedPosition = ba.position;
			ba.position = (tableDataOffset + dataPosition);
			Cfgweddingring data = new Cfgweddingring();
			arrData[rowIndex] = data;
			
			// Column order must match the packed row layout (assets/config/schema.txt).
			data.m_id = id;
			data.m_Property = ba.Read_int_array_2d();
			data.m_break_itemID = ba.Read_int_array_2d();
			data.m_exp = ba.Read_int();
			data.m_intimacy = ba.Read_int();
			data.m_level = ba.Read_int();
			data.m_levelLimit = ba.Read_int();
			data.m_model_ba_pos = ba.Read_int();
			data.m_name = ba.Read_localize();
			data.m_stage = ba.Read_int();
			ba.position = savedPosition;
		}
	}
}
