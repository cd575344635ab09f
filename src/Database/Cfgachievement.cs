using System;
using System.Collections.Generic;

namespace Database
{
	/// <summary>
	/// One row of the achievement table, keyed by id; rows are decoded from ConfigManager.baAll on first access.
	/// </summary>
	public class Cfgachievement
	{
		public const string fileName = "achievement";

		private static Cfgachievement[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		private static int[] arrID;
		private static int[] arrRowDataPosition;

		private int m_id;
		public int id{ get{ return m_id; } }
		
		private string m_name;
		private int m_name_ba_pos;
		public string name
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_name_ba_pos != -2 )
				{
					if( m_name_ba_pos == -1 ) m_name = "";
					else
					{
						var ba = ConfigManager.baAll;
						int pos = ba.position;
						ba.position = stringDataOffset + m_name_ba_pos;
						m_name = ba.Read_string();
						ba.position = pos;
					}
					m_name_ba_pos = -2;
				}
				return m_name;
			}
		}
		
		private int m_subtype;
		public int subtype{ get{ return m_subtype; } }
		
		private int m_type;
		public int type{ get{ return m_type; } }
		
		private int m_is_open;
		public int is_open{ get{ return m_is_open; } }
		
		private int[] m_target_num;
		public int[] target_num{ get{ return m_target_num; } }
		
		private int[] m_diamond;
		public int[] diamond{ get{ return m_diamond; } }
		
		private int[][] m_reward;
		public int[][] reward{ get{ return m_reward; } }
		
		private string m_description;
		public string description{ get{ return m_description; } }
		
		// on demand load properties
		public static Cfgachievement Get( int v )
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

		public static Cfgachievement[] GetAll()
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
			
			arrData = new Cfgachievement[_rowCount];
			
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
			Cfgachievement data = new Cfgachievement();
			arrData[rowIndex] = data;
			
			// Column order must match the packed row layout (assets/config/schema.txt).
			data.m_id = id;
			data.m_name_ba_pos = ba.Read_int();
			data.m_subtype = ba.Read_int();
			data.m_type = ba.Read_int();
			data.m_is_open = ba.Read_int();
			data.m_target_num = ba.Read_int_array();
			data.m_diamond = ba.Read_int_array();
			data.m_reward = ba.Read_int_array_2d();
			data.m_description = ba.Read_localize();
			ba.position = savedPosition;
		}


		/// <summary>The rows whose type is t, in table order.</summary>
		public static List<Cfgachievement> GetAchievementByType(int t)
		{
			List<Cfgachievement> list = new List<Cfgachievement>();
			Cfgachievement[] all = GetAll();
			if (all != null)
				for (int i = 0; i < all.Length; i++)
					if (all[i] != null && all[i].type == t) list.Add(all[i]);
			return list;
		}

		/// <summary>Ids of the achievements that are open (is_open).</summary>
		public static List<int> GetOpenedAchievements()
		{
			List<int> list = new List<int>();
			Cfgachievement[] all = GetAll();
			if (all != null)
				for (int i = 0; i < all.Length; i++)
					if (all[i] != null && all[i].is_open != 0) list.Add(all[i].m_id);
			return list;
		}

		/// <summary>How many steps the achievement has (one target each).</summary>
		public int GetStepCount()
		{
			return target_num == null ? 0 : target_num.Length;
		}

		/// <summary>The target of a step; -1 past the last step.</summary>
		public int GetTargetNum(int step)
		{
			if (target_num == null || step < 0 || step >= target_num.Length)
				return -1;
			return target_num[step];
		}

		/// <summary>The diamonds step gives; 0 past the last step.</summary>
		public int GetDiamendCurrentStep(int step)
		{
			if (diamond == null || step < 0 || step >= diamond.Length)
				return 0;
			return diamond[step];
		}

		/// <summary>The diamonds of the steps before step.</summary>
		public int GetTotalDiamendUntilCurrentStep(int step)
		{
			int sum = 0;
			if (diamond != null)
				for (int i = 0; i < step && i < diamond.Length; i++)
					sum += diamond[i];
			return sum;
		}

		/// <summary>The reward of a step: [item id, count, ...].</summary>
		public List<int> GetReward(int step)
		{
			if (reward == null || step < 0 || step >= reward.Length)
				return new List<int>();
			return new List<int>(reward[step]);
		}

		/// <summary>The description with the step's target filled in for {0}.</summary>
		public string Getdescription(int step)
		{
			string d = description ?? "";
			int target = GetTargetNum(step);
			return d.Replace("{0}", (target < 0 ? 0 : target).ToString());
		}
	}
}
