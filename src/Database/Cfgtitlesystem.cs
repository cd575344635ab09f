/*
 * Gives read access to the titlesystem table in ConfigManager.baAll using the same scheme as the
 * other tables. FillBinary records the start of the string block and each row's id and byte
 * offset. Get and CacheAll decode a row into a Cfgtitlesystem on first use. The param string is
 * read from the string block only when its property is first read. GetByType decodes the whole
 * table and then filters it.
 */
using System;
using System.Collections.Generic;

namespace Database
{
	/// <summary>
	/// One row of the titlesystem table, keyed by id; rows are decoded from ConfigManager.baAll on first access.
	/// </summary>
	public class Cfgtitlesystem
	{
		public const string fileName = "titlesystem";

		private static Cfgtitlesystem[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		private static int[] arrID;
		private static int[] arrRowDataPosition;

		private int m_id;
		public int id{ get{ return m_id; } }
		
		private string m_describe;
		public string describe{ get{ return m_describe; } }
		
		private int m_hide;
		public int hide{ get{ return m_hide; } }
		
		private string m_param;
		/// <summary>
		/// ReadRow fills this from the row bytes, and the getter replaces it with -2 once param is
		/// cached.
		/// </summary>
		private int m_param_ba_pos;
		public string param
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_param_ba_pos != -2 )
				{
					if( m_param_ba_pos == -1 ) m_param = "";
					else
					{
						var ba = ConfigManager.baAll;
						int pos = ba.position;
						ba.position = stringDataOffset + m_param_ba_pos;
						m_param = ba.Read_string();
						ba.position = pos;
					}
					m_param_ba_pos = -2;
				}
				return m_param;
			}
		}
		
		private int m_position;
		/// <summary>
		/// This is a table column, unrelated to the buffer cursor ba.position used while decoding.
		/// </summary>
		public int position{ get{ return m_position; } }
		
		private int m_rank;
		public int rank{ get{ return m_rank; } }
		
		private int m_time;
		public int time{ get{ return m_time; } }
		
		private string m_title;
		public string title{ get{ return m_title; } }
		
		private int m_type1;
		public int type1{ get{ return m_type1; } }
		
		private int m_type2;
		public int type2{ get{ return m_type2; } }
		
		private int m_type;
		public int type{ get{ return m_type; } }
		
		// on demand load properties
		public static Cfgtitlesystem Get( int v )
		{
			// Linear search by key; null when not present.
			for(int i=0;i<_rowCount;i++)
			{
				// This is a linear scan in stored order, so a duplicate id resolves to the first
				// matching row.
				if( arrID[i] == v ) 
				{
					if( arrData[i] == null ) ReadRow( arrID[i], i, arrRowDataPosition[i] );
					
					return arrData[i];
				}
			}
			return null;
		}

		public static Cfgtitlesystem[] GetAll()
		{
			CacheAll();
			return arrData;
		}

		public static int rowCount{ get{ return _rowCount; } }
		private static int readedRowCount = 0;

		public static bool CacheAll()
		{
			// False means no table has been loaded, or Clear has run since.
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
			stringDataOffset = ba.position;
			ba.position += localStringArrayLength; // skip local string array
			hasKeyColumn = ba.Read_int() == 1; // has sys_id column
			ba.Read_int(); // primary key type: int,string
			
			arrID = new int[_rowCount];
			arrRowDataPosition = new int[_rowCount];
			
			arrData = new Cfgtitlesystem[_rowCount];
			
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
			Cfgtitlesystem data = new Cfgtitlesystem();
			arrData[rowIndex] = data;
			
			// Column order must match the packed row layout (assets/config/schema.txt).
			data.m_id = id;
			// describe and title are decoded eagerly here with Read_localize, unlike param, which
			// waits for its getter.
			data.m_describe = ba.Read_localize();
			data.m_hide = ba.Read_int();
			data.m_param_ba_pos = ba.Read_int();
			data.m_position = ba.Read_int();
			data.m_rank = ba.Read_int();
			data.m_time = ba.Read_int();
			data.m_title = ba.Read_localize();
			data.m_type1 = ba.Read_int();
			data.m_type2 = ba.Read_int();
			data.m_type = ba.Read_int();
			// Putting the cursor back keeps the shared buffer where the caller left it.
			ba.position = savedPosition;
		}


		/// <summary>The rows whose type is t, in table order.</summary>
		public static List<Cfgtitlesystem> GetByType(int t)
		{
			// Each call returns a new list, which is empty rather than null when nothing matches
			// or no table is loaded.
			List<Cfgtitlesystem> list = new List<Cfgtitlesystem>();
			// Every remaining row is decoded first, because a row's type is only known once the
			// row has been read.
			Cfgtitlesystem[] all = GetAll();
			if (all != null)
				for (int i = 0; i < all.Length; i++)
					if (all[i] != null && all[i].type == t) list.Add(all[i]);
			return list;
		}
	}
}
