using System;
using System.Collections.Generic;

namespace Database
{
	/// <summary>
	/// One row of the rune_level table, keyed by id; rows are decoded from ConfigManager.baAll on first access.
	/// </summary>
	public class Cfgrune_level
	{
		public const string fileName = "rune_level";

		private static Cfgrune_level[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		private static int[] arrID;
		private static int[] arrRowDataPosition;

		private int m_id;
		public int id{ get{ return m_id; } }
		
		private int m_cost;
		public int cost{ get{ return m_cost; } }
		
		private int m_exp;
		public int exp{ get{ return m_exp; } }
		
		private int m_group_id;
		public int group_id{ get{ return m_group_id; } }
		
		private int m_level;
		public int level{ get{ return m_level; } }
		
		private float m_att_rate;
		public float att_rate{ get{ return m_att_rate; } }
		
		// on demand load properties
		public static Cfgrune_level Get( int v )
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

		public static Cfgrune_level[] GetAll()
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
			
			arrData = new Cfgrune_level[_rowCount];
			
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
			Cfgrune_level data = new Cfgrune_level();
			arrData[rowIndex] = data;
			
			// Column order must match the packed row layout (assets/config/schema.txt).
			data.m_id = id;
			data.m_cost = ba.Read_int();
			data.m_exp = ba.Read_int();
			data.m_group_id = ba.Read_int();
			data.m_level = ba.Read_int();
			data.m_att_rate = ba.Read_float();
			ba.position = savedPosition;
		}


		/// <summary>The row whose group_id is group_id and level is level; null when there is none.</summary>
		public static Cfgrune_level GetByIdAndLevel(int group_id, int level)
		{
			Cfgrune_level[] all = GetAll();
			if (all != null)
				for (int i = 0; i < all.Length; i++)
					if (all[i] != null && all[i].group_id == group_id && all[i].level == level) return all[i];
			return null;
		}

		private static int ExpOf(int groupId, int level)
		{
			Cfgrune_level r = GetByIdAndLevel(groupId, level);
			return r == null ? 0 : r.exp;
		}

		/// <summary>The experience a rune of a group has in total at level plus exp gained in it.</summary>
		public static int GetLevelExp(int groupId, int level, int exp)
		{
			int sum = exp;
			for (int l = 1; l < level; l++)
				sum += ExpOf(groupId, l);
			return sum;
		}

		/// <summary>The level a rune at level reaches when it has exp in that level (exp[l] is what level l needs).</summary>
		public static int GetAddedExpLevel(int groupId, int level, int exp)
		{
			int l = level;
			while (true)
			{
				int need = ExpOf(groupId, l);
				if (need <= 0 || exp < need)
					break;
				exp -= need;
				l++;
			}
			return l;
		}

		/// <summary>A property value at targetLevel: scaled by the att_rate of the levels.</summary>
		public static float GetTargetAtt(int groupId, int level, int targetLevel, float value)
		{
			Cfgrune_level cur = GetByIdAndLevel(groupId, level);
			Cfgrune_level target = GetByIdAndLevel(groupId, targetLevel);
			if (cur == null || target == null || cur.att_rate == 0)
				return value;
			return value * target.att_rate / cur.att_rate;
		}
	}
}
