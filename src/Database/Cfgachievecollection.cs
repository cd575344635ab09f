/*
 * Lazily decodes the achievecollection table and adds two helpers over its item lists. FillBinary
 * reads the header and the id/offset index and records where the string and row blocks begin. Get,
 * CacheAll and GetAll then decode rows on demand through ReadRow. The describe text is decoded
 * eagerly in ReadRow, while pic is read from the string block only when first asked for.
 * GetTotalItemsCount forces every row to be decoded before it sums.
 */
using System;
using System.Collections.Generic;

namespace Database
{
	/// <summary>
	/// One row of the achievecollection table, keyed by id; rows are decoded from ConfigManager.baAll on first access.
	/// </summary>
	public class Cfgachievecollection
	{
		public const string fileName = "achievecollection";

		private static Cfgachievecollection[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		private static int[] arrID;
		private static int[] arrRowDataPosition;

		private int m_id;
		public int id{ get{ return m_id; } }
		
		private int m_achieveid;
		public int achieveid{ get{ return m_achieveid; } }
		
		private string m_describe;
		/// <summary>
		/// Read_localize fills this when the row is decoded. pic is different: it keeps only an
		/// offset until it is read.
		/// </summary>
		public string describe{ get{ return m_describe; } }
		
		private int m_map;
		public int map{ get{ return m_map; } }
		
		private string m_pic;
		private int m_pic_ba_pos;
		public string pic
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_pic_ba_pos != -2 )
				{
					if( m_pic_ba_pos == -1 ) m_pic = "";
					else
					{
						var ba = ConfigManager.baAll;
						int pos = ba.position;
						ba.position = stringDataOffset + m_pic_ba_pos;
						m_pic = ba.Read_string();
						ba.position = pos;
					}
					m_pic_ba_pos = -2;
				}
				return m_pic;
			}
		}
		
		private int m_rank;
		public int rank{ get{ return m_rank; } }
		
		private int[] m_items;
		public int[] items{ get{ return m_items; } }
		
		// on demand load properties
		public static Cfgachievecollection Get( int v )
		{
			// Linear search by key; null when not present.
			for(int i=0;i<_rowCount;i++)
			{
				if( arrID[i] == v ) 
				{
					// A row is decoded at most once, and later calls reuse the cached object.
					if( arrData[i] == null ) ReadRow( arrID[i], i, arrRowDataPosition[i] );
					
					return arrData[i];
				}
			}
			return null;
		}

		public static Cfgachievecollection[] GetAll()
		{
			CacheAll();
			// Returns the shared cache array itself, not a copy. Its entries are the same objects
			// that Get returns.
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
			// The string block is not read here. Only its start is kept, so the string getters can
			// seek into it later.
			ba.position += localStringArrayLength; // skip local string array
			hasKeyColumn = ba.Read_int() == 1; // has sys_id column
			ba.Read_int(); // primary key type: int,string
			
			arrID = new int[_rowCount];
			arrRowDataPosition = new int[_rowCount];
			
			arrData = new Cfgachievecollection[_rowCount];
			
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
			Cfgachievecollection data = new Cfgachievecollection();
			arrData[rowIndex] = data;
			
			// Column order must match the packed row layout (assets/config/schema.txt).
			data.m_id = id;
			data.m_achieveid = ba.Read_int();
			// Reads are sequential, so map, pic, rank and items are found only if describe is read
			// first.
			data.m_describe = ba.Read_localize();
			data.m_map = ba.Read_int();
			data.m_pic_ba_pos = ba.Read_int();
			data.m_rank = ba.Read_int();
			data.m_items = ba.Read_int_array();
			ba.position = savedPosition;
		}

		/// <summary>The items of the collection, in order.</summary>
		public List<int> GetItems()
		{
			// A new list is built on each call, so callers can change it without touching the row.
			// A null items array gives an empty list.
			return new List<int>(items ?? new int[0]);
		}

		/// <summary>The number of items of all collections.</summary>
		public static int GetTotalItemsCount()
		{
			int sum = 0;
			// GetAll decodes every row first. The sum skips null rows and null item arrays, so
			// collections of 3 and 5 items give 8.
			Cfgachievecollection[] all = GetAll();
			if (all != null)
				for (int i = 0; i < all.Length; i++)
					if (all[i] != null && all[i].items != null) sum += all[i].items.Length;
			return sum;
		}
	}
}
