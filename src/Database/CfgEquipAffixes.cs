/*
 * Holds the EquipAffixes table, whose rows are five int columns keyed by id. FillBinary indexes
 * ids and row offsets in the shared config buffer. Get builds one row on its first lookup, and
 * GetAll builds every remaining row. GetByIdAndLevel searches all rows by the affixid and level
 * pair instead of by id.
 */
using System;
using System.Collections.Generic;

namespace Database
{
	/// <summary>
	/// One row of the EquipAffixes table, keyed by id; rows are decoded from ConfigManager.baAll on first access.
	/// </summary>
	public class CfgEquipAffixes
	{
		public const string fileName = "EquipAffixes";

		private static CfgEquipAffixes[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		private static int[] arrID;
		private static int[] arrRowDataPosition;

		private int m_id;
		public int id{ get{ return m_id; } }
		
		private int m_Min;
		public int Min{ get{ return m_Min; } }
		
		private int m_MulityOrPlus;
		public int MulityOrPlus{ get{ return m_MulityOrPlus; } }
		
		private int m_PropType;
		public int PropType{ get{ return m_PropType; } }
		
		private int m_affixid;
		public int affixid{ get{ return m_affixid; } }
		
		private int m_level;
		public int level{ get{ return m_level; } }
		
		// on demand load properties
		public static CfgEquipAffixes Get( int v )
		{
			// Linear search by key; null when not present.
			for(int i=0;i<_rowCount;i++)
			{
				// Every call scans arrID from the start, so lookup cost grows with the row count.
				if( arrID[i] == v ) 
				{
					if( arrData[i] == null ) ReadRow( arrID[i], i, arrRowDataPosition[i] );
					
					return arrData[i];
				}
			}
			return null;
		}

		public static CfgEquipAffixes[] GetAll()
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
			
			// The string block is skipped, because no column of this table reads from it.
			int localStringArrayLength = ba.Read_int();
			stringDataOffset = ba.position;
			ba.position += localStringArrayLength; // skip local string array
			hasKeyColumn = ba.Read_int() == 1; // has sys_id column
			ba.Read_int(); // primary key type: int,string
			
			arrID = new int[_rowCount];
			arrRowDataPosition = new int[_rowCount];
			
			arrData = new CfgEquipAffixes[_rowCount];
			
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
			// The row's stored offset is relative to the start of the row data, not to the start
			// of the buffer.
			ba.position = (tableDataOffset + dataPosition);
			CfgEquipAffixes data = new CfgEquipAffixes();
			arrData[rowIndex] = data;
			
			// Column order must match the packed row layout (assets/config/schema.txt).
			data.m_id = id;
			// Five ints, 20 bytes per row, read in this fixed order.
			data.m_Min = ba.Read_int();
			data.m_MulityOrPlus = ba.Read_int();
			data.m_PropType = ba.Read_int();
			data.m_affixid = ba.Read_int();
			data.m_level = ba.Read_int();
			ba.position = savedPosition;
		}


		/// <summary>The row whose affixid is affixid and level is level; null when there is none.</summary>
		public static CfgEquipAffixes GetByIdAndLevel(int affixid, int level)
		{
			// GetAll decodes every row first, so the first call pays for the whole table. GetAll
			// returns null before FillBinary has run, which makes this method return null too.
			CfgEquipAffixes[] all = GetAll();
			if (all != null)
				for (int i = 0; i < all.Length; i++)
					if (all[i] != null && all[i].affixid == affixid && all[i].level == level) return all[i];
			return null;
		}
	}
}
