/*
 * Lazily decoded lookup table of TierBonus rows. FillBinary reads only the header: the row count,
 * the string block (its start is recorded, then skipped), and an index of id and row-offset pairs,
 * then records where the row bytes start and skips past them. Get finds a row by id and decodes it
 * with ReadRow the first time it is asked for; GetAll and CacheAll decode every row not yet
 * decoded. ReadRow and the TierName getter seek into ConfigManager.baAll using the offsets that
 * FillBinary recorded, so FillBinary must run first.
 */
using System;
using System.Collections.Generic;

namespace Database
{
	/// <summary>
	/// One row of the TierBonus table, keyed by id; rows are decoded from ConfigManager.baAll on first access.
	/// </summary>
	public class CfgTierBonus
	{
		public const string fileName = "TierBonus";

		/// <summary>
		/// Slot i is null until row i is decoded, and lines up with arrID[i] and
		/// arrRowDataPosition[i].
		/// </summary>
		private static CfgTierBonus[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		private static int[] arrID;
		private static int[] arrRowDataPosition;

		private int m_id;
		public int id{ get{ return m_id; } }
		
		private int m_Count;
		public int Count{ get{ return m_Count; } }
		
		private int m_MulityOrPlus1;
		public int MulityOrPlus1{ get{ return m_MulityOrPlus1; } }
		
		private int m_MulityOrPlus2;
		public int MulityOrPlus2{ get{ return m_MulityOrPlus2; } }
		
		private int m_MulityOrPlus3;
		public int MulityOrPlus3{ get{ return m_MulityOrPlus3; } }
		
		private int m_MulityOrPlus4;
		public int MulityOrPlus4{ get{ return m_MulityOrPlus4; } }
		
		private int m_PropType1;
		public int PropType1{ get{ return m_PropType1; } }
		
		private int m_PropType2;
		public int PropType2{ get{ return m_PropType2; } }
		
		private int m_PropType3;
		public int PropType3{ get{ return m_PropType3; } }
		
		private int m_PropType4;
		public int PropType4{ get{ return m_PropType4; } }
		
		private int m_Skill1;
		public int Skill1{ get{ return m_Skill1; } }
		
		private int m_Skill2;
		public int Skill2{ get{ return m_Skill2; } }
		
		private int m_Skill3;
		public int Skill3{ get{ return m_Skill3; } }
		
		private int m_Skill4;
		public int Skill4{ get{ return m_Skill4; } }
		
		private string m_TierName;
		/// <summary>
		/// Holds a string-block offset until TierName is first read, then -2 so later reads return
		/// the cached string.
		/// </summary>
		private int m_TierName_ba_pos;
		public string TierName
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_TierName_ba_pos != -2 )
				{
					if( m_TierName_ba_pos == -1 ) m_TierName = "";
					else
					{
						var ba = ConfigManager.baAll;
						int pos = ba.position;
						// For example, stringDataOffset 100 and a stored offset of 12 read the
						// string at 112; the cursor is saved and restored so the caller's read
						// position is not disturbed.
						ba.position = stringDataOffset + m_TierName_ba_pos;
						m_TierName = ba.Read_string();
						ba.position = pos;
					}
					m_TierName_ba_pos = -2;
				}
				return m_TierName;
			}
		}
		
		private int m_Value1;
		public int Value1{ get{ return m_Value1; } }
		
		private int m_Value2;
		public int Value2{ get{ return m_Value2; } }
		
		private int m_Value3;
		public int Value3{ get{ return m_Value3; } }
		
		private int m_Value4;
		public int Value4{ get{ return m_Value4; } }
		
		private int m_class_id;
		public int class_id{ get{ return m_class_id; } }
		
		// on demand load properties
		public static CfgTierBonus Get( int v )
		{
			// Linear search by key; null when not present.
			for(int i=0;i<_rowCount;i++)
			{
				// With duplicate ids, the first match in index order wins.
				if( arrID[i] == v ) 
				{
					if( arrData[i] == null ) ReadRow( arrID[i], i, arrRowDataPosition[i] );
					
					return arrData[i];
				}
			}
			return null;
		}

		public static CfgTierBonus[] GetAll()
		{
			CacheAll();
			// Null if FillBinary has not run or after Clear.
			return arrData;
		}

		public static int rowCount{ get{ return _rowCount; } }
		private static int readedRowCount = 0;

		public static bool CacheAll()
		{
			if( arrData == null ) return false;
			// For example, with 3 rows of which 2 were already read through Get, the count is 2,
			// so the loop runs and decodes only the third.
			if( (readedRowCount >= _rowCount) ) return true;

			for (int i = 0; i < _rowCount; i++)
			{
				if( arrData[i] == null ) ReadRow( arrID[i], i, arrRowDataPosition[i] );
			}
			return true;
		}

		internal static void Clear()
		{
			// Only the decoded rows and the counter are dropped; the index stays as it was.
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
			// The string block begins right after its length, so this position is the base for
			// every string offset.
			stringDataOffset = ba.position;
			ba.position += localStringArrayLength; // skip local string array
			// Both header values are read to move the cursor past them; the key type is discarded.
			hasKeyColumn = ba.Read_int() == 1; // has sys_id column
			ba.Read_int(); // primary key type: int,string
			
			arrID = new int[_rowCount];
			arrRowDataPosition = new int[_rowCount];
			
			arrData = new CfgTierBonus[_rowCount];
			
			int i; for (i = 0; i < _rowCount; i++)
			{
				arrID[i] = ba.Read_int();
				arrRowDataPosition[i] = ba.Read_int();
			}
			int tableDataLength = ba.Read_int();
			// Row offsets are relative to this point; skipping the data leaves ba positioned after
			// this table.
			tableDataOffset = ba.position;
			ba.position += tableDataLength;
		}
		
		private static void ReadRow(int rowIndex)
		{
			ReadRow( arrID[rowIndex], rowIndex, arrRowDataPosition[rowIndex] );
		}

		private static void ReadRow(int id, int rowIndex, int dataPosition)
		{
			// -1 means FillBinary never ran: the slot stays null and the counter is untouched.
			if(tableDataOffset == -1) return;
			++readedRowCount;
			ByteArray ba = ConfigManager.baAll;
			int savedPosition = ba.position;
			ba.position = (tableDataOffset + dataPosition);
			CfgTierBonus data = new CfgTierBonus();
			// The row is stored in its slot before any field is read.
			arrData[rowIndex] = data;
			
			// Column order must match the packed row layout (assets/config/schema.txt).
			data.m_id = id;
			// Fields are read in a fixed order, so adding or reordering a column shifts every
			// later value.
			data.m_Count = ba.Read_int();
			data.m_MulityOrPlus1 = ba.Read_int();
			data.m_MulityOrPlus2 = ba.Read_int();
			data.m_MulityOrPlus3 = ba.Read_int();
			data.m_MulityOrPlus4 = ba.Read_int();
			data.m_PropType1 = ba.Read_int();
			data.m_PropType2 = ba.Read_int();
			data.m_PropType3 = ba.Read_int();
			data.m_PropType4 = ba.Read_int();
			data.m_Skill1 = ba.Read_int();
			data.m_Skill2 = ba.Read_int();
			data.m_Skill3 = ba.Read_int();
			data.m_Skill4 = ba.Read_int();
			data.m_TierName_ba_pos = ba.Read_int();
			data.m_Value1 = ba.Read_int();
			data.m_Value2 = ba.Read_int();
			data.m_Value3 = ba.Read_int();
			data.m_Value4 = ba.Read_int();
			data.m_class_id = ba.Read_int();
			ba.position = savedPosition;
		}


		/// <summary>The rows whose class_id is classId, in table order.</summary>
		public static List<CfgTierBonus> GetTierBonusList(int classId)
		{
			// Empty when no row matches or the table is not loaded; each match decodes every row
			// through GetAll.
			List<CfgTierBonus> list = new List<CfgTierBonus>();
			CfgTierBonus[] all = GetAll();
			if (all != null)
				for (int i = 0; i < all.Length; i++)
					if (all[i] != null && all[i].class_id == classId) list.Add(all[i]);
			return list;
		}
	}
}
