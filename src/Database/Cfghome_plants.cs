/*
 * Provides lazily decoded, cached rows of the packed home_plants table. FillBinary has to be
 * called before any lookup. It records where the string block and row data start, reads an
 * id-to-offset index and skips the row bytes. Get or CacheAll then decode each row at most once,
 * until Clear, from ConfigManager.baAll into arrData. The five text columns stay as offsets until
 * their getters first read them from the string block.
 */
using System;
using System.Collections.Generic;

namespace Database
{
	/// <summary>
	/// One row of the home_plants table, keyed by id; rows are decoded from ConfigManager.baAll on first access.
	/// </summary>
	public class Cfghome_plants
	{
		public const string fileName = "home_plants";

		/// <summary>
		/// Indexed like arrID; an entry is null until ReadRow decodes that row.
		/// </summary>
		private static Cfghome_plants[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		/// <summary>
		/// Keys in file order; Get scans them linearly, so a lookup costs time in proportion to the
		/// row count.
		/// </summary>
		private static int[] arrID;
		private static int[] arrRowDataPosition;

		private int m_id;
		public int id{ get{ return m_id; } }
		
		private int m_buy_type;
		public int buy_type{ get{ return m_buy_type; } }
		
		private string m_droop_model;
		private int m_droop_model_ba_pos;
		public string droop_model
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_droop_model_ba_pos != -2 )
				{
					// A stored -1 yields an empty string without touching the buffer.
					if( m_droop_model_ba_pos == -1 ) m_droop_model = "";
					else
					{
						var ba = ConfigManager.baAll;
						int pos = ba.position;
						// E.g. stringDataOffset 64 plus a stored offset 30 reads from byte 94; the
						// position is put back afterwards because every table shares baAll.
						ba.position = stringDataOffset + m_droop_model_ba_pos;
						m_droop_model = ba.Read_string();
						ba.position = pos;
					}
					// Marking -2 makes later calls return the cached string without reading the
					// buffer again.
					m_droop_model_ba_pos = -2;
				}
				return m_droop_model;
			}
		}
		
		private string m_final_model;
		private int m_final_model_ba_pos;
		public string final_model
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_final_model_ba_pos != -2 )
				{
					if( m_final_model_ba_pos == -1 ) m_final_model = "";
					else
					{
						var ba = ConfigManager.baAll;
						int pos = ba.position;
						ba.position = stringDataOffset + m_final_model_ba_pos;
						m_final_model = ba.Read_string();
						ba.position = pos;
					}
					m_final_model_ba_pos = -2;
				}
				return m_final_model;
			}
		}
		
		private string m_growing_model;
		private int m_growing_model_ba_pos;
		/// <summary>
		/// Each text column has its own offset field, so decoding one column's text does not decode
		/// the others.
		/// </summary>
		public string growing_model
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_growing_model_ba_pos != -2 )
				{
					if( m_growing_model_ba_pos == -1 ) m_growing_model = "";
					else
					{
						var ba = ConfigManager.baAll;
						int pos = ba.position;
						ba.position = stringDataOffset + m_growing_model_ba_pos;
						m_growing_model = ba.Read_string();
						ba.position = pos;
					}
					m_growing_model_ba_pos = -2;
				}
				return m_growing_model;
			}
		}
		
		private int[] m_growtime;
		public int[] growtime{ get{ return m_growtime; } }
		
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
						ba.position = stringDataOffset + m_name_ba_pos;
						m_name = ba.Read_string();
						ba.position = pos;
					}
					m_name_ba_pos = -2;
				}
				return m_name;
			}
		}
		
		private int m_price;
		public int price{ get{ return m_price; } }
		
		private string m_seed_model;
		private int m_seed_model_ba_pos;
		public string seed_model
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_seed_model_ba_pos != -2 )
				{
					if( m_seed_model_ba_pos == -1 ) m_seed_model = "";
					else
					{
						var ba = ConfigManager.baAll;
						int pos = ba.position;
						ba.position = stringDataOffset + m_seed_model_ba_pos;
						m_seed_model = ba.Read_string();
						ba.position = pos;
					}
					m_seed_model_ba_pos = -2;
				}
				return m_seed_model;
			}
		}
		
		// on demand load properties
		public static Cfghome_plants Get( int v )
		{
			// Linear search by key; null when not present.
			for(int i=0;i<_rowCount;i++)
			{
				if( arrID[i] == v ) 
				{
					// Unknown ids return null; for a repeated id only the first index position is
					// ever returned.
					if( arrData[i] == null ) ReadRow( arrID[i], i, arrRowDataPosition[i] );
					
					return arrData[i];
				}
			}
			return null;
		}

		public static Cfghome_plants[] GetAll()
		{
			CacheAll();
			// Null when FillBinary has not run or after Clear; otherwise every slot has been
			// decoded by CacheAll.
			return arrData;
		}

		public static int rowCount{ get{ return _rowCount; } }
		private static int readedRowCount = 0;

		public static bool CacheAll()
		{
			if( arrData == null ) return false;
			// Early exit once every row has been read; readedRowCount counts ReadRow calls.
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
			// Resetting the count lets CacheAll do a full pass again after the next FillBinary.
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
			// Both header words must be consumed so that the index after them is read from the
			// right byte.
			hasKeyColumn = ba.Read_int() == 1; // has sys_id column
			ba.Read_int(); // primary key type: int,string
			
			arrID = new int[_rowCount];
			arrRowDataPosition = new int[_rowCount];
			
			arrData = new Cfghome_plants[_rowCount];
			
			// Each index entry is two ints, id then row offset; e.g. 3 rows take 24 bytes.
			int i; for (i = 0; i < _rowCount; i++)
			{
				arrID[i] = ba.Read_int();
				arrRowDataPosition[i] = ba.Read_int();
			}
			int tableDataLength = ba.Read_int();
			// ReadRow adds the row offsets in arrRowDataPosition to this value.
			tableDataOffset = ba.position;
			ba.position += tableDataLength;
		}
		
		private static void ReadRow(int rowIndex)
		{
			// Looks up the id and offset by index and passes them to the three-argument ReadRow.
			ReadRow( arrID[rowIndex], rowIndex, arrRowDataPosition[rowIndex] );
		}

		private static void ReadRow(int id, int rowIndex, int dataPosition)
		{
			if(tableDataOffset == -1) return;
			// Counted before decoding; CacheAll's early exit relies on each slot being read only
			// once, which the null checks in Get and CacheAll keep true.
			++readedRowCount;
			ByteArray ba = ConfigManager.baAll;
			int savedPosition = ba.position;
			ba.position = (tableDataOffset + dataPosition);
			Cfghome_plants data = new Cfghome_plants();
			arrData[rowIndex] = data;
			
			// Column order must match the packed row layout (assets/config/schema.txt).
			data.m_id = id;
			// Fields are read in this fixed sequence; reordering these lines would shift every
			// later column onto the wrong bytes.
			data.m_buy_type = ba.Read_int();
			data.m_droop_model_ba_pos = ba.Read_int();
			data.m_final_model_ba_pos = ba.Read_int();
			data.m_growing_model_ba_pos = ba.Read_int();
			// A variable-length array; the position of every later column depends on how many
			// bytes it takes.
			data.m_growtime = ba.Read_int_array();
			data.m_level = ba.Read_int();
			data.m_name_ba_pos = ba.Read_int();
			data.m_price = ba.Read_int();
			data.m_seed_model_ba_pos = ba.Read_int();
			// Puts baAll back where the caller left it, since ReadRow can run in the middle of
			// other reads.
			ba.position = savedPosition;
		}
	}
}
