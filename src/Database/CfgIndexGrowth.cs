/*
 * Holds the IndexGrowth rows of a packed config buffer, each row an id plus sixty-three integer
 * columns, and decodes a row only when it is first requested. FillBinary must run first: it reads
 * the row count, skips the string block, reads the id and row-offset index, and records where row
 * data begins, leaving the buffer past the table. Get decodes one row through ReadRow, while
 * GetAll and CacheAll decode every row still missing. ReadRow seeks into ConfigManager.baAll using
 * offsets taken from the buffer given to FillBinary, so both must hold the same bytes, and it
 * restores the buffer position when done.
 */
using System;
using System.Collections.Generic;

namespace Database
{
	/// <summary>
	/// One row of the IndexGrowth table, keyed by id; rows are decoded from ConfigManager.baAll on first access.
	/// </summary>
	public class CfgIndexGrowth
	{
		public const string fileName = "IndexGrowth";

		/// <summary>
		/// Row cache, parallel to arrID and arrRowDataPosition; null entries are rows not yet
		/// decoded, and the array is null before FillBinary or after Clear.
		/// </summary>
		private static CfgIndexGrowth[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		/// <summary>
		/// Filled in file order by FillBinary; Get returns the first row whose id matches.
		/// </summary>
		private static int[] arrID;
		/// <summary>
		/// Row offsets relative to tableDataOffset, not to the start of the buffer.
		/// </summary>
		private static int[] arrRowDataPosition;

		private int m_id;
		public int id{ get{ return m_id; } }
		
		private int m_Index1;
		public int Index1{ get{ return m_Index1; } }
		
		/// <summary>
		/// Fields are listed in the order ReadRow reads them, which is the text order of the column
		/// names, so Index10 to Index19 come before Index2.
		/// </summary>
		private int m_Index10;
		public int Index10{ get{ return m_Index10; } }
		
		private int m_Index11;
		public int Index11{ get{ return m_Index11; } }
		
		private int m_Index12;
		public int Index12{ get{ return m_Index12; } }
		
		private int m_Index13;
		public int Index13{ get{ return m_Index13; } }
		
		private int m_Index14;
		public int Index14{ get{ return m_Index14; } }
		
		private int m_Index15;
		public int Index15{ get{ return m_Index15; } }
		
		private int m_Index16;
		public int Index16{ get{ return m_Index16; } }
		
		private int m_Index17;
		public int Index17{ get{ return m_Index17; } }
		
		private int m_Index18;
		public int Index18{ get{ return m_Index18; } }
		
		private int m_Index19;
		public int Index19{ get{ return m_Index19; } }
		
		private int m_Index2;
		public int Index2{ get{ return m_Index2; } }
		
		private int m_Index20;
		public int Index20{ get{ return m_Index20; } }
		
		private int m_Index21;
		public int Index21{ get{ return m_Index21; } }
		
		private int m_Index22;
		public int Index22{ get{ return m_Index22; } }
		
		private int m_Index23;
		public int Index23{ get{ return m_Index23; } }
		
		private int m_Index24;
		public int Index24{ get{ return m_Index24; } }
		
		private int m_Index25;
		public int Index25{ get{ return m_Index25; } }
		
		private int m_Index26;
		public int Index26{ get{ return m_Index26; } }
		
		private int m_Index27;
		public int Index27{ get{ return m_Index27; } }
		
		private int m_Index28;
		public int Index28{ get{ return m_Index28; } }
		
		private int m_Index29;
		public int Index29{ get{ return m_Index29; } }
		
		private int m_Index3;
		public int Index3{ get{ return m_Index3; } }
		
		private int m_Index30;
		public int Index30{ get{ return m_Index30; } }
		
		private int m_Index31;
		public int Index31{ get{ return m_Index31; } }
		
		private int m_Index32;
		public int Index32{ get{ return m_Index32; } }
		
		private int m_Index33;
		public int Index33{ get{ return m_Index33; } }
		
		private int m_Index34;
		public int Index34{ get{ return m_Index34; } }
		
		private int m_Index35;
		public int Index35{ get{ return m_Index35; } }
		
		private int m_Index36;
		public int Index36{ get{ return m_Index36; } }
		
		private int m_Index37;
		public int Index37{ get{ return m_Index37; } }
		
		private int m_Index38;
		public int Index38{ get{ return m_Index38; } }
		
		private int m_Index39;
		public int Index39{ get{ return m_Index39; } }
		
		private int m_Index4;
		public int Index4{ get{ return m_Index4; } }
		
		private int m_Index40;
		public int Index40{ get{ return m_Index40; } }
		
		private int m_Index41;
		public int Index41{ get{ return m_Index41; } }
		
		private int m_Index42;
		public int Index42{ get{ return m_Index42; } }
		
		private int m_Index43;
		public int Index43{ get{ return m_Index43; } }
		
		private int m_Index44;
		public int Index44{ get{ return m_Index44; } }
		
		private int m_Index45;
		public int Index45{ get{ return m_Index45; } }
		
		private int m_Index46;
		public int Index46{ get{ return m_Index46; } }
		
		private int m_Index47;
		public int Index47{ get{ return m_Index47; } }
		
		private int m_Index48;
		public int Index48{ get{ return m_Index48; } }
		
		private int m_Index49;
		public int Index49{ get{ return m_Index49; } }
		
		private int m_Index5;
		public int Index5{ get{ return m_Index5; } }
		
		private int m_Index50;
		public int Index50{ get{ return m_Index50; } }
		
		private int m_Index51;
		public int Index51{ get{ return m_Index51; } }
		
		private int m_Index52;
		public int Index52{ get{ return m_Index52; } }
		
		private int m_Index53;
		public int Index53{ get{ return m_Index53; } }
		
		private int m_Index54;
		public int Index54{ get{ return m_Index54; } }
		
		private int m_Index55;
		public int Index55{ get{ return m_Index55; } }
		
		private int m_Index56;
		public int Index56{ get{ return m_Index56; } }
		
		private int m_Index57;
		public int Index57{ get{ return m_Index57; } }
		
		private int m_Index58;
		public int Index58{ get{ return m_Index58; } }
		
		private int m_Index59;
		public int Index59{ get{ return m_Index59; } }
		
		private int m_Index6;
		public int Index6{ get{ return m_Index6; } }
		
		private int m_Index60;
		public int Index60{ get{ return m_Index60; } }
		
		private int m_Index61;
		public int Index61{ get{ return m_Index61; } }
		
		private int m_Index7;
		public int Index7{ get{ return m_Index7; } }
		
		private int m_Index8;
		public int Index8{ get{ return m_Index8; } }
		
		private int m_Index9;
		public int Index9{ get{ return m_Index9; } }
		
		/// <summary>
		/// The two limit columns are read after all sixty-one Index columns.
		/// </summary>
		private int m_Energy_limit1;
		public int Energy_limit1{ get{ return m_Energy_limit1; } }
		
		private int m_Energy_limit2;
		public int Energy_limit2{ get{ return m_Energy_limit2; } }
		
		// on demand load properties
		public static CfgIndexGrowth Get( int v )
		{
			// Linear search by key; null when not present.
			for(int i=0;i<_rowCount;i++)
			{
				// A scan over every id, so a lookup costs up to rowCount comparisons; an id not
				// present gives null.
				if( arrID[i] == v ) 
				{
					// The row is decoded on its first lookup, and the same object is returned
					// afterwards.
					if( arrData[i] == null ) ReadRow( arrID[i], i, arrRowDataPosition[i] );
					
					return arrData[i];
				}
			}
			return null;
		}

		public static CfgIndexGrowth[] GetAll()
		{
			// CacheAll does nothing and returns false when no table is loaded, and GetAll then
			// returns null.
			CacheAll();
			// The cache array itself is returned, so callers see the same row objects Get returns.
			return arrData;
		}

		public static int rowCount{ get{ return _rowCount; } }
		/// <summary>
		/// Counts ReadRow calls; CacheAll treats the table as fully decoded once this reaches the
		/// row count.
		/// </summary>
		private static int readedRowCount = 0;

		public static bool CacheAll()
		{
			if( arrData == null ) return false;
			// Once every row has been read, the scan over null entries is skipped.
			if( (readedRowCount >= _rowCount) ) return true;

			for (int i = 0; i < _rowCount; i++)
			{
				if( arrData[i] == null ) ReadRow( arrID[i], i, arrRowDataPosition[i] );
			}
			return true;
		}

		internal static void Clear()
		{
			// The index arrays and offsets are kept; rows can be decoded again only after
			// FillBinary rebuilds arrData.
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
			// The row count sizes the three parallel arrays created below.
			_rowCount = ba.Read_int();
			
			int localStringArrayLength = ba.Read_int();
			stringDataOffset = ba.position;
			// The string block is jumped over in one step using its byte length.
			ba.position += localStringArrayLength; // skip local string array
			hasKeyColumn = ba.Read_int() == 1; // has sys_id column
			// The key type is read only to advance past it.
			ba.Read_int(); // primary key type: int,string
			
			arrID = new int[_rowCount];
			arrRowDataPosition = new int[_rowCount];
			
			arrData = new CfgIndexGrowth[_rowCount];
			
			// Each index entry is one id followed by one row offset.
			int i; for (i = 0; i < _rowCount; i++)
			{
				arrID[i] = ba.Read_int();
				arrRowDataPosition[i] = ba.Read_int();
			}
			int tableDataLength = ba.Read_int();
			// ReadRow adds each row offset to this position; for example, a row offset of 252 with
			// tableDataOffset 500 is read from position 752.
			tableDataOffset = ba.position;
			// Skipping the row bytes leaves ba at whatever follows this table.
			ba.position += tableDataLength;
		}
		
		private static void ReadRow(int rowIndex)
		{
			ReadRow( arrID[rowIndex], rowIndex, arrRowDataPosition[rowIndex] );
		}

		private static void ReadRow(int id, int rowIndex, int dataPosition)
		{
			// No row can be located before FillBinary has set the offset.
			if(tableDataOffset == -1) return;
			// Counted once per decoded row, because callers call ReadRow only for entries that are
			// still null.
			++readedRowCount;
			ByteArray ba = ConfigManager.baAll;
			int savedPosition = ba.position;
			ba.position = (tableDataOffset + dataPosition);
			CfgIndexGrowth data = new CfgIndexGrowth();
			// The row is stored in the cache before its columns are read.
			arrData[rowIndex] = data;
			
			// Column order must match the packed row layout (assets/config/schema.txt).
			data.m_id = id;
			// Columns must be read in the same text order of their names as the fields above;
			// reading Index2 before Index10 would shift every later value by one column.
			data.m_Index1 = ba.Read_int();
			data.m_Index10 = ba.Read_int();
			data.m_Index11 = ba.Read_int();
			data.m_Index12 = ba.Read_int();
			data.m_Index13 = ba.Read_int();
			data.m_Index14 = ba.Read_int();
			data.m_Index15 = ba.Read_int();
			data.m_Index16 = ba.Read_int();
			data.m_Index17 = ba.Read_int();
			data.m_Index18 = ba.Read_int();
			data.m_Index19 = ba.Read_int();
			// Index2 is the twelfth column read, after Index1 and Index10 to Index19.
			data.m_Index2 = ba.Read_int();
			data.m_Index20 = ba.Read_int();
			data.m_Index21 = ba.Read_int();
			data.m_Index22 = ba.Read_int();
			data.m_Index23 = ba.Read_int();
			data.m_Index24 = ba.Read_int();
			data.m_Index25 = ba.Read_int();
			data.m_Index26 = ba.Read_int();
			data.m_Index27 = ba.Read_int();
			data.m_Index28 = ba.Read_int();
			data.m_Index29 = ba.Read_int();
			// In this order Index3 follows Index29.
			data.m_Index3 = ba.Read_int();
			data.m_Index30 = ba.Read_int();
			data.m_Index31 = ba.Read_int();
			data.m_Index32 = ba.Read_int();
			data.m_Index33 = ba.Read_int();
			data.m_Index34 = ba.Read_int();
			data.m_Index35 = ba.Read_int();
			data.m_Index36 = ba.Read_int();
			data.m_Index37 = ba.Read_int();
			data.m_Index38 = ba.Read_int();
			data.m_Index39 = ba.Read_int();
			data.m_Index4 = ba.Read_int();
			data.m_Index40 = ba.Read_int();
			data.m_Index41 = ba.Read_int();
			data.m_Index42 = ba.Read_int();
			data.m_Index43 = ba.Read_int();
			data.m_Index44 = ba.Read_int();
			data.m_Index45 = ba.Read_int();
			data.m_Index46 = ba.Read_int();
			data.m_Index47 = ba.Read_int();
			data.m_Index48 = ba.Read_int();
			data.m_Index49 = ba.Read_int();
			data.m_Index5 = ba.Read_int();
			data.m_Index50 = ba.Read_int();
			data.m_Index51 = ba.Read_int();
			data.m_Index52 = ba.Read_int();
			data.m_Index53 = ba.Read_int();
			data.m_Index54 = ba.Read_int();
			data.m_Index55 = ba.Read_int();
			data.m_Index56 = ba.Read_int();
			data.m_Index57 = ba.Read_int();
			data.m_Index58 = ba.Read_int();
			data.m_Index59 = ba.Read_int();
			data.m_Index6 = ba.Read_int();
			data.m_Index60 = ba.Read_int();
			data.m_Index61 = ba.Read_int();
			data.m_Index7 = ba.Read_int();
			data.m_Index8 = ba.Read_int();
			data.m_Index9 = ba.Read_int();
			// Energy_limit1 and Energy_limit2 are the last two integers of the row.
			data.m_Energy_limit1 = ba.Read_int();
			data.m_Energy_limit2 = ba.Read_int();
			// Restores the shared buffer to where the caller left it.
			ba.position = savedPosition;
		}
	}
}
