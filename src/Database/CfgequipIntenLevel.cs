/*
 * Serves the equipIntenLevel rows, which mix int, float, 2D-array and converted property or
 * material columns, by decoding each row lazily from ConfigManager.baAll. FillBinary indexes the
 * table by key and row offset; Get decodes one row, while GetAll decodes everything and is the
 * entry point of the three query helpers. GetDataByLevelAndPart, maxLevel and GetShowSetProps each
 * scan the full array linearly, so the first call to any of them decodes every row. ReadRow reads
 * each column straight after the previous one, so its layout must stay in step with the packed
 * data.
 */
using System;
using System.Collections.Generic;

namespace Database
{
	/// <summary>
	/// One row of the equipIntenLevel table, keyed by id; rows are decoded from ConfigManager.baAll on first access.
	/// </summary>
	public class CfgequipIntenLevel
	{
		public const string fileName = "equipIntenLevel";

		private static CfgequipIntenLevel[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		private static int[] arrID;
		private static int[] arrRowDataPosition;

		private int m_id;
		public int id{ get{ return m_id; } }
		
		private int m_Level;
		public int Level{ get{ return m_Level; } }
		
		private int m_SuitIs;
		public int SuitIs{ get{ return m_SuitIs; } }
		
		private int m_Vfx_templates;
		public int Vfx_templates{ get{ return m_Vfx_templates; } }
		
		/// <summary>
		/// Bonus columns are stored as 2D float arrays, which TableConvert turns into TProperty
		/// entries when the row is decoded.
		/// </summary>
		private TProperty[] m_arrAllbonus;
		public TProperty[] arrAllbonus{ get{ return m_arrAllbonus; } }
		
		private TProperty[] m_arrBonus;
		public TProperty[] arrBonus{ get{ return m_arrBonus; } }
		
		private Materialcost[] m_arrMaterialTransform;
		public Materialcost[] arrMaterialTransform{ get{ return m_arrMaterialTransform; } }
		
		private Materialcost m_arrMaterialcost;
		public Materialcost arrMaterialcost{ get{ return m_arrMaterialcost; } }
		
		private int m_limit_level;
		public int limit_level{ get{ return m_limit_level; } }
		
		private float m_odd;
		public float odd{ get{ return m_odd; } }
		
		/// <summary>
		/// Kept as the raw 2D float array read from the row, with no conversion.
		/// </summary>
		private float[][] m_rune_odd;
		public float[][] rune_odd{ get{ return m_rune_odd; } }
		
		private float m_standard_odd;
		public float standard_odd{ get{ return m_standard_odd; } }
		
		private int m_part;
		public int part{ get{ return m_part; } }
		
		// on demand load properties
		public static CfgequipIntenLevel Get( int v )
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

		public static CfgequipIntenLevel[] GetAll()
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
			
			int localStringArrayLength = ba.Read_int();
			stringDataOffset = ba.position;
			ba.position += localStringArrayLength; // skip local string array
			hasKeyColumn = ba.Read_int() == 1; // has sys_id column
			ba.Read_int(); // primary key type: int,string
			
			arrID = new int[_rowCount];
			arrRowDataPosition = new int[_rowCount];
			
			arrData = new CfgequipIntenLevel[_rowCount];
			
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
			CfgequipIntenLevel data = new CfgequipIntenLevel();
			arrData[rowIndex] = data;
			
			// Column order must match the packed row layout (assets/config/schema.txt).
			data.m_id = id;
			data.m_Level = ba.Read_int();
			data.m_SuitIs = ba.Read_int();
			data.m_Vfx_templates = ba.Read_int();
			// Variable-length columns are read in sequence, so reading one column with the wrong
			// method would shift every later column in the row.
			data.m_arrAllbonus = TableConvert.ToProperties(ba.Read_float_array_2d());
			data.m_arrBonus = TableConvert.ToProperties(ba.Read_float_array_2d());
			data.m_arrMaterialTransform = TableConvert.ToMaterialcosts(ba.Read_int_array_2d());
			data.m_arrMaterialcost = TableConvert.ToMaterialcost(ba.Read_int_array());
			data.m_limit_level = ba.Read_int();
			data.m_odd = ba.Read_float();
			data.m_rune_odd = ba.Read_float_array_2d();
			data.m_standard_odd = ba.Read_float();
			data.m_part = ba.Read_int();
			ba.position = savedPosition;
		}


		/// <summary>The row whose Level is level and part is part; null when there is none.</summary>
		public static CfgequipIntenLevel GetDataByLevelAndPart(int level, int part)
		{
			// GetAll decodes every row first; when several rows share the same level and part, the
			// first row in table order is returned.
			CfgequipIntenLevel[] all = GetAll();
			if (all != null)
				for (int i = 0; i < all.Length; i++)
					if (all[i] != null && all[i].Level == level && all[i].part == part) return all[i];
			return null;
		}

		/// <summary>The highest level of the table.</summary>
		public static int maxLevel
		{
			get
			{
				// Starting at 0 means an empty or unloaded table, or one whose levels are all 0 or
				// below, reports 0; for levels 1, 4 and 3 the result is 4.
				int max = 0;
				CfgequipIntenLevel[] all = GetAll();
				if (all != null)
					for (int i = 0; i < all.Length; i++)
						if (all[i] != null && all[i].Level > max) max = all[i].Level;
				return max;
			}
		}

		/// <summary>
		/// The whole-set rows (part 0) around level: cur is the highest one at or below level,
		/// next the lowest one above it; either is null when there is none.
		/// </summary>
		public static void GetShowSetProps(int level, out CfgequipIntenLevel cur, out CfgequipIntenLevel next)
		{
			cur = null;
			next = null;
			CfgequipIntenLevel[] all = GetAll();
			if (all == null)
				return;
			for (int i = 0; i < all.Length; i++)
			{
				CfgequipIntenLevel r = all[i];
				// Only rows with part 0 and SuitIs equal to 1 count as set rows.
				if (r == null || r.part != 0 || r.SuitIs != 1)
					continue;
				// For set rows at levels 5, 10 and 15 and level 12, cur becomes 10 and next 15;
				// for level 3, cur stays null and next is 5. The strict comparisons keep the first
				// of two rows that share a level.
				if (r.Level <= level && (cur == null || r.Level > cur.Level))
					cur = r;
				if (r.Level > level && (next == null || r.Level < next.Level))
					next = r;
			}
		}
	}
}
