/*
 * Gives access to petreborn rows, mostly integer columns plus one jagged int array, decoding each
 * row from ConfigManager.baAll only when it is first needed. FillBinary builds the key and offset
 * index. Get serves a single key and GetAll/CacheAll the whole table, and both paths go through
 * ReadRow, which fills one slot of the static arrData. Decoded objects are kept until Clear.
 */
using System;
using System.Collections.Generic;

namespace Database
{
	/// <summary>
	/// One row of the petreborn table, keyed by id; rows are decoded from ConfigManager.baAll on first access.
	/// </summary>
	public class Cfgpetreborn
	{
		public const string fileName = "petreborn";

		private static Cfgpetreborn[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		private static int[] arrID;
		private static int[] arrRowDataPosition;

		private int m_id;
		public int id{ get{ return m_id; } }
		
		private int m_groupid;
		public int groupid{ get{ return m_groupid; } }
		
		private int[][] m_item_star;
		public int[][] item_star{ get{ return m_item_star; } }
		
		private int m_limit_reborn;
		public int limit_reborn{ get{ return m_limit_reborn; } }
		
		private int m_limit_star;
		public int limit_star{ get{ return m_limit_star; } }
		
		private int m_lv;
		public int lv{ get{ return m_lv; } }
		
		private int m_reborn;
		public int reborn{ get{ return m_reborn; } }
		
		private int m_star;
		public int star{ get{ return m_star; } }
		
		private int m_star_up;
		public int star_up{ get{ return m_star_up; } }
		
		// on demand load properties
		public static Cfgpetreborn Get( int v )
		{
			// Linear search by key; null when not present.
			for(int i=0;i<_rowCount;i++)
			{
				if( arrID[i] == v ) 
				{
					// The slot index is passed as rowIndex so ReadRow stores the new object
					// exactly where this lookup reads it back.
					if( arrData[i] == null ) ReadRow( arrID[i], i, arrRowDataPosition[i] );
					
					return arrData[i];
				}
			}
			return null;
		}

		public static Cfgpetreborn[] GetAll()
		{
			// CacheAll decodes every remaining row first, so the returned array has no null slots
			// unless ReadRow returned early.
			CacheAll();
			return arrData;
		}

		public static int rowCount{ get{ return _rowCount; } }
		private static int readedRowCount = 0;

		public static bool CacheAll()
		{
			if( arrData == null ) return false;
			// With an empty table (_rowCount 0) this returns true without reading anything.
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
			// Header order is row count, string block length and bytes, key-column flag, key type,
			// index pairs, then row data length; a read out of order shifts every later value.
			_rowCount = ba.Read_int();
			
			int localStringArrayLength = ba.Read_int();
			stringDataOffset = ba.position;
			ba.position += localStringArrayLength; // skip local string array
			hasKeyColumn = ba.Read_int() == 1; // has sys_id column
			ba.Read_int(); // primary key type: int,string
			
			arrID = new int[_rowCount];
			arrRowDataPosition = new int[_rowCount];
			
			arrData = new Cfgpetreborn[_rowCount];
			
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
			// Counted before decoding; CacheAll compares this total with _rowCount to know when
			// every row has been read.
			++readedRowCount;
			ByteArray ba = ConfigManager.baAll;
			int savedPosition = ba.position;
			ba.position = (tableDataOffset + dataPosition);
			Cfgpetreborn data = new Cfgpetreborn();
			// The object is stored before its columns are filled, so the slot is non-null from
			// here on.
			arrData[rowIndex] = data;
			
			// Column order must match the packed row layout (assets/config/schema.txt).
			data.m_id = id;
			data.m_groupid = ba.Read_int();
			// Read_int_array_2d consumes a variable number of bytes, so the int columns after it
			// can only be located by reading it first.
			data.m_item_star = ba.Read_int_array_2d();
			data.m_limit_reborn = ba.Read_int();
			data.m_limit_star = ba.Read_int();
			data.m_lv = ba.Read_int();
			data.m_reborn = ba.Read_int();
			data.m_star = ba.Read_int();
			data.m_star_up = ba.Read_int();
			ba.position = savedPosition;
		}
	}
}
