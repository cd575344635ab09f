/*
 * Decodes the equipstar rows on demand from ConfigManager.baAll, one row per star level and part.
 * FillBinary indexes row ids and offsets; Get decodes a single row on first access, and GetAll,
 * used by GetStarByLvAndPart, decodes the whole table before scanning it. While a row is decoded,
 * the two property grids are converted through TableConvert.ToProperties and desc is localized,
 * while starProps stays a raw float grid.
 */
using System;
using System.Collections.Generic;

namespace Database
{
	/// <summary>
	/// One row of the equipstar table, keyed by id; rows are decoded from ConfigManager.baAll on first access.
	/// </summary>
	public class Cfgequipstar
	{
		public const string fileName = "equipstar";

		private static Cfgequipstar[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		private static int[] arrID;
		private static int[] arrRowDataPosition;

		private int m_id;
		public int id{ get{ return m_id; } }
		
		/// <summary>
		/// Built from a float grid by TableConvert.ToProperties as the row is decoded, as improInfo
		/// is.
		/// </summary>
		private TProperty[] m_allImproInfo;
		public TProperty[] allImproInfo{ get{ return m_allImproInfo; } }
		
		private int m_cost_coin;
		public int cost_coin{ get{ return m_cost_coin; } }
		
		private int m_cost_item;
		public int cost_item{ get{ return m_cost_item; } }
		
		private int m_cost_num;
		public int cost_num{ get{ return m_cost_num; } }
		
		private string m_desc;
		public string desc{ get{ return m_desc; } }
		
		private float m_fail_odd;
		public float fail_odd{ get{ return m_fail_odd; } }
		
		private TProperty[] m_improInfo;
		public TProperty[] improInfo{ get{ return m_improInfo; } }
		
		private int m_isup;
		public int isup{ get{ return m_isup; } }
		
		private int m_level;
		public int level{ get{ return m_level; } }
		
		private int m_limit_level;
		public int limit_level{ get{ return m_limit_level; } }
		
		private float m_odd;
		public float odd{ get{ return m_odd; } }
		
		private int m_progress;
		public int progress{ get{ return m_progress; } }
		
		private float m_ratio;
		public float ratio{ get{ return m_ratio; } }
		
		/// <summary>
		/// Kept as the raw float grid read from the buffer, with no conversion.
		/// </summary>
		private float[][] m_starProps;
		public float[][] starProps{ get{ return m_starProps; } }
		
		private int m_transform_item;
		public int transform_item{ get{ return m_transform_item; } }
		
		private int m_transform_num;
		public int transform_num{ get{ return m_transform_num; } }
		
		private int m_type;
		public int type{ get{ return m_type; } }
		
		private int m_part;
		public int part{ get{ return m_part; } }
		
		// on demand load properties
		public static Cfgequipstar Get( int v )
		{
			// Linear search by key; null when not present.
			for(int i=0;i<_rowCount;i++)
			{
				// With a duplicate id the first index is returned; null when no id matches.
				if( arrID[i] == v ) 
				{
					if( arrData[i] == null ) ReadRow( arrID[i], i, arrRowDataPosition[i] );
					
					return arrData[i];
				}
			}
			return null;
		}

		public static Cfgequipstar[] GetAll()
		{
			CacheAll();
			return arrData;
		}

		public static int rowCount{ get{ return _rowCount; } }
		private static int readedRowCount = 0;

		public static bool CacheAll()
		{
			if( arrData == null ) return false;
			// A false result means no table is loaded, so GetAll then returns null too.
			if( (readedRowCount >= _rowCount) ) return true;

			for (int i = 0; i < _rowCount; i++)
			{
				if( arrData[i] == null ) ReadRow( arrID[i], i, arrRowDataPosition[i] );
			}
			return true;
		}

		internal static void Clear()
		{
			// The id index and offsets survive; only the decoded rows and their counter are reset.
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
			// Saved before the skip because string offsets count from the start of this block.
			stringDataOffset = ba.position;
			ba.position += localStringArrayLength; // skip local string array
			hasKeyColumn = ba.Read_int() == 1; // has sys_id column
			ba.Read_int(); // primary key type: int,string
			
			arrID = new int[_rowCount];
			arrRowDataPosition = new int[_rowCount];
			
			arrData = new Cfgequipstar[_rowCount];
			
			int i; for (i = 0; i < _rowCount; i++)
			{
				arrID[i] = ba.Read_int();
				arrRowDataPosition[i] = ba.Read_int();
			}
			// The row block's length lets FillBinary step over it; rows are read later from
			// tableDataOffset.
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
			// Without a table offset the slot stays null and the counter is not raised.
			if(tableDataOffset == -1) return;
			++readedRowCount;
			ByteArray ba = ConfigManager.baAll;
			int savedPosition = ba.position;
			ba.position = (tableDataOffset + dataPosition);
			Cfgequipstar data = new Cfgequipstar();
			// The slot is filled before decoding, so a null slot always means the row has not been
			// read.
			arrData[rowIndex] = data;
			
			// Column order must match the packed row layout (assets/config/schema.txt).
			data.m_id = id;
			data.m_allImproInfo = TableConvert.ToProperties(ba.Read_float_array_2d());
			data.m_cost_coin = ba.Read_int();
			data.m_cost_item = ba.Read_int();
			data.m_cost_num = ba.Read_int();
			// desc is localized here, once per row, rather than on each access.
			data.m_desc = ba.Read_localize();
			data.m_fail_odd = ba.Read_float();
			data.m_improInfo = TableConvert.ToProperties(ba.Read_float_array_2d());
			data.m_isup = ba.Read_int();
			data.m_level = ba.Read_int();
			data.m_limit_level = ba.Read_int();
			data.m_odd = ba.Read_float();
			data.m_progress = ba.Read_int();
			data.m_ratio = ba.Read_float();
			data.m_starProps = ba.Read_float_array_2d();
			data.m_transform_item = ba.Read_int();
			data.m_transform_num = ba.Read_int();
			data.m_type = ba.Read_int();
			data.m_part = ba.Read_int();
			ba.position = savedPosition;
		}


		/// <summary>The row whose level is level and part is part; null when there is none.</summary>
		public static Cfgequipstar GetStarByLvAndPart(int level, int part)
		{
			// GetAll decodes all rows before the scan, so the first call reads the whole table;
			// the lowest matching index is the one returned.
			Cfgequipstar[] all = GetAll();
			if (all != null)
				for (int i = 0; i < all.Length; i++)
					if (all[i] != null && all[i].level == level && all[i].part == part) return all[i];
			// Reached when no row has this level and part, or when GetAll gave null because
			// nothing is loaded.
			return null;
		}
	}
}
