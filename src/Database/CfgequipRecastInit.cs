/*
 * Decodes the equipRecastInit rows on demand from the shared config buffer. FillBinary indexes
 * each row's id and offset, Get decodes one row the first time its id is asked for, and GetAll
 * fills the empty slots at once. Each decoded row keeps its career, level, slot, two int arrays
 * and a cost grid.
 */
using System;
using System.Collections.Generic;

namespace Database
{
	/// <summary>
	/// One row of the equipRecastInit table, keyed by id; rows are decoded from ConfigManager.baAll on first access.
	/// </summary>
	public class CfgequipRecastInit
	{
		public const string fileName = "equipRecastInit";

		private static CfgequipRecastInit[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		private static int[] arrID;
		private static int[] arrRowDataPosition;

		private int m_id;
		public int id{ get{ return m_id; } }
		
		private int m_Career;
		public int Career{ get{ return m_Career; } }
		
		private int m_Level;
		public int Level{ get{ return m_Level; } }
		
		private int[] m_LockCastVal;
		public int[] LockCastVal{ get{ return m_LockCastVal; } }
		
		private int[] m_ReCastValue;
		public int[] ReCastValue{ get{ return m_ReCastValue; } }
		
		private int m_Slot;
		public int Slot{ get{ return m_Slot; } }
		
		private int[][] m_cost;
		public int[][] cost{ get{ return m_cost; } }
		
		// on demand load properties
		public static CfgequipRecastInit Get( int v )
		{
			// Linear search by key; null when not present.
			for(int i=0;i<_rowCount;i++)
			{
				// Each call compares ids one by one, so lookup time grows with the row count; a
				// row decoded once is returned from arrData afterwards.
				if( arrID[i] == v ) 
				{
					if( arrData[i] == null ) ReadRow( arrID[i], i, arrRowDataPosition[i] );
					
					return arrData[i];
				}
			}
			return null;
		}

		public static CfgequipRecastInit[] GetAll()
		{
			CacheAll();
			return arrData;
		}

		public static int rowCount{ get{ return _rowCount; } }
		private static int readedRowCount = 0;

		public static bool CacheAll()
		{
			if( arrData == null ) return false;
			// Returns false just when arrData is null, meaning FillBinary has not run or Clear has
			// dropped the rows.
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
			// Resetting the counter matters: a stale count would make CacheAll skip decoding after
			// the next FillBinary.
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
			// String offsets of this table would be measured from this position, so it is saved
			// before the block is skipped.
			stringDataOffset = ba.position;
			ba.position += localStringArrayLength; // skip local string array
			hasKeyColumn = ba.Read_int() == 1; // has sys_id column
			ba.Read_int(); // primary key type: int,string
			
			arrID = new int[_rowCount];
			arrRowDataPosition = new int[_rowCount];
			
			arrData = new CfgequipRecastInit[_rowCount];
			
			int i; for (i = 0; i < _rowCount; i++)
			{
				arrID[i] = ba.Read_int();
				arrRowDataPosition[i] = ba.Read_int();
			}
			// The row bytes are skipped here and decoded later by ReadRow from tableDataOffset.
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
			// Without a table offset no row is stored and the counter is left unchanged, so the
			// slot stays null.
			if(tableDataOffset == -1) return;
			++readedRowCount;
			ByteArray ba = ConfigManager.baAll;
			int savedPosition = ba.position;
			ba.position = (tableDataOffset + dataPosition);
			CfgequipRecastInit data = new CfgequipRecastInit();
			// The row goes into its slot before its columns are read, so the slot counts as
			// decoded while ReadRow is still filling it.
			arrData[rowIndex] = data;
			
			// Column order must match the packed row layout (assets/config/schema.txt).
			data.m_id = id;
			data.m_Career = ba.Read_int();
			data.m_Level = ba.Read_int();
			data.m_LockCastVal = ba.Read_int_array();
			data.m_ReCastValue = ba.Read_int_array();
			data.m_Slot = ba.Read_int();
			data.m_cost = ba.Read_int_array_2d();
			// Restoring the saved position hands the shared buffer back exactly where the caller
			// left it.
			ba.position = savedPosition;
		}
	}
}
