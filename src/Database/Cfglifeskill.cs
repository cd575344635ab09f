using System;
using System.Collections.Generic;

namespace Database
{
	/// <summary>
	/// One row of the lifeskill table, keyed by id; rows are decoded from ConfigManager.baAll on first access.
	/// </summary>
	public class Cfglifeskill
	{
		public const string fileName = "lifeskill";

		private static Cfglifeskill[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		private static int[] arrID;
		private static int[] arrRowDataPosition;

		private int m_id;
		public int id{ get{ return m_id; } }
		
		private int m_cd;
		public int cd{ get{ return m_cd; } }
		
		private int[] m_product;
		public int[] product{ get{ return m_product; } }
		
		private int m_skill_exp;
		public int skill_exp{ get{ return m_skill_exp; } }
		
		private int m_skill_level;
		public int skill_level{ get{ return m_skill_level; } }
		
		private int m_skill_type;
		public int skill_type{ get{ return m_skill_type; } }
		
		private int m_level;
		public int level{ get{ return m_level; } }
		
		private int[][] m_buy_info;
		public int[][] buy_info{ get{ return m_buy_info; } }
		
		private int m_limit_times;
		public int limit_times{ get{ return m_limit_times; } }
		
		// on demand load properties
		public static Cfglifeskill Get( int v )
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

		public static Cfglifeskill[] GetAll()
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
			
			arrData = new Cfglifeskill[_rowCount];
			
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
			Cfglifeskill data = new Cfglifeskill();
			arrData[rowIndex] = data;
			
			// Column order must match the packed row layout (assets/config/schema.txt).
			data.m_id = id;
			data.m_cd = ba.Read_int();
			data.m_product = ba.Read_int_array();
			data.m_skill_exp = ba.Read_int();
			data.m_skill_level = ba.Read_int();
			data.m_skill_type = ba.Read_int();
			data.m_level = ba.Read_int();
			data.m_buy_info = ba.Read_int_array_2d();
			data.m_limit_times = ba.Read_int();
			ba.position = savedPosition;
		}


		/// <summary>The row whose skill_type is skill_type and level is level; null when there is none.</summary>
		public static Cfglifeskill GetSkillDataByTypeAndLevel(int skill_type, int level)
		{
			Cfglifeskill[] all = GetAll();
			if (all != null)
				for (int i = 0; i < all.Length; i++)
					if (all[i] != null && all[i].skill_type == skill_type && all[i].level == level) return all[i];
			return null;
		}

		/// <summary>The rows whose skill_type is type, in table order.</summary>
		public static List<Cfglifeskill> GetSkillDatasByType(int type)
		{
			List<Cfglifeskill> list = new List<Cfglifeskill>();
			Cfglifeskill[] all = GetAll();
			if (all != null)
				for (int i = 0; i < all.Length; i++)
					if (all[i] != null && all[i].skill_type == type) list.Add(all[i]);
			return list;
		}

		/// <summary>The buy prices of a skill at a level (buy_info: [count, wealth type, price] each).</summary>
		public static int[][] GetBuyInfo(int type, int level)
		{
			Cfglifeskill row = GetSkillDataByTypeAndLevel(type, level);
			return row == null || row.buy_info == null ? new int[0][] : row.buy_info;
		}

		/// <summary>How many times a day a skill's energy can be bought (limit_times of its first row).</summary>
		public static int GetLimitTimes(int type)
		{
			List<Cfglifeskill> rows = GetSkillDatasByType(type);
			return rows.Count == 0 ? 0 : rows[0].limit_times;
		}
	}
}
