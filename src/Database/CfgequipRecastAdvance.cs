/*
 * Holds the equipRecastAdvance rows as records decoded lazily from the shared ConfigManager.baAll
 * buffer. FillBinary must run first: it records each row's id and byte offset and skips past the
 * row bytes. Get then decodes one row the first time its id is asked for, and GetAll decodes all
 * remaining rows through CacheAll. Decoded rows stay cached in arrData until Clear drops the
 * array, which leaves the id index and offsets in place.
 */
using System;
using System.Collections.Generic;

namespace Database
{
	/// <summary>
	/// One row of the equipRecastAdvance table, keyed by id; rows are decoded from ConfigManager.baAll on first access.
	/// </summary>
	public class CfgequipRecastAdvance
	{
		public const string fileName = "equipRecastAdvance";

		private static CfgequipRecastAdvance[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		private static int[] arrID;
		/// <summary>
		/// Parallel to arrID: entry i is the byte offset of row i, counted from tableDataOffset.
		/// </summary>
		private static int[] arrRowDataPosition;

		private int m_id;
		public int id{ get{ return m_id; } }
		
		private int m_Career;
		public int Career{ get{ return m_Career; } }
		
		private int[][] m_Cost_1;
		public int[][] Cost_1{ get{ return m_Cost_1; } }
		
		private int[][] m_Cost_2;
		public int[][] Cost_2{ get{ return m_Cost_2; } }
		
		private int[][] m_Cost_3;
		public int[][] Cost_3{ get{ return m_Cost_3; } }
		
		private int m_Level;
		public int Level{ get{ return m_Level; } }
		
		private int[] m_Props_1;
		public int[] Props_1{ get{ return m_Props_1; } }
		
		private int[] m_Props_2;
		public int[] Props_2{ get{ return m_Props_2; } }
		
		private int[] m_Props_3;
		public int[] Props_3{ get{ return m_Props_3; } }
		
		private int m_Slot;
		public int Slot{ get{ return m_Slot; } }
		
		private int m_displaymode_1;
		public int displaymode_1{ get{ return m_displaymode_1; } }
		
		private int m_displaymode_2;
		public int displaymode_2{ get{ return m_displaymode_2; } }
		
		private int m_displaymode_3;
		public int displaymode_3{ get{ return m_displaymode_3; } }
		
		// on demand load properties
		public static CfgequipRecastAdvance Get( int v )
		{
			// Linear search by key; null when not present.
			for(int i=0;i<_rowCount;i++)
			{
				// Ids are compared in index order, so with a duplicate id the first row wins;
				// before FillBinary _rowCount is 0, the loop never runs and null is returned.
				if( arrID[i] == v ) 
				{
					if( arrData[i] == null ) ReadRow( arrID[i], i, arrRowDataPosition[i] );
					
					return arrData[i];
				}
			}
			return null;
		}

		public static CfgequipRecastAdvance[] GetAll()
		{
			CacheAll();
			return arrData;
		}

		public static int rowCount{ get{ return _rowCount; } }
		private static int readedRowCount = 0;

		public static bool CacheAll()
		{
			if( arrData == null ) return false;
			// readedRowCount rises once per decoded row, so reaching _rowCount means no slot is
			// empty; with three rows after two Get calls it is 2, and only the third is decoded
			// here.
			if( (readedRowCount >= _rowCount) ) return true;

			for (int i = 0; i < _rowCount; i++)
			{
				if( arrData[i] == null ) ReadRow( arrID[i], i, arrRowDataPosition[i] );
			}
			return true;
		}

		internal static void Clear()
		{
			// Only the decoded rows go; _rowCount, arrID and the offsets stay, so Get needs a new
			// FillBinary to allocate arrData before it is called again.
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
			
			arrData = new CfgequipRecastAdvance[_rowCount];
			
			// One id and one offset per row, in row order.
			int i; for (i = 0; i < _rowCount; i++)
			{
				arrID[i] = ba.Read_int();
				arrRowDataPosition[i] = ba.Read_int();
			}
			int tableDataLength = ba.Read_int();
			tableDataOffset = ba.position;
			// Leaving the position after the row bytes lets the caller read the next block
			// straight on; rows are reached later by absolute position instead.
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
			// Saving and restoring the position lets a lazy decode happen at any time without
			// moving the cursor of other code reading ConfigManager.baAll.
			int savedPosition = ba.position;
			// Example: with tableDataOffset 1000 and a row offset of 48, decoding starts at byte
			// 1048.
			ba.position = (tableDataOffset + dataPosition);
			CfgequipRecastAdvance data = new CfgequipRecastAdvance();
			arrData[rowIndex] = data;
			
			// Column order must match the packed row layout (assets/config/schema.txt).
			data.m_id = id;
			data.m_Career = ba.Read_int();
			data.m_Cost_1 = ba.Read_int_array_2d();
			data.m_Cost_2 = ba.Read_int_array_2d();
			data.m_Cost_3 = ba.Read_int_array_2d();
			data.m_Level = ba.Read_int();
			data.m_Props_1 = ba.Read_int_array();
			data.m_Props_2 = ba.Read_int_array();
			data.m_Props_3 = ba.Read_int_array();
			data.m_Slot = ba.Read_int();
			data.m_displaymode_1 = ba.Read_int();
			data.m_displaymode_2 = ba.Read_int();
			data.m_displaymode_3 = ba.Read_int();
			ba.position = savedPosition;
		}
	}
}
