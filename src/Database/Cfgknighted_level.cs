using System;
using System.Collections.Generic;

namespace Database
{
	/// <summary>
	/// One row of the knighted_level table, keyed by id; rows are decoded from ConfigManager.baAll on first access.
	/// </summary>
	public class Cfgknighted_level
	{
		public const string fileName = "knighted_level";

		private static Cfgknighted_level[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		private static int[] arrID;
		private static int[] arrRowDataPosition;

		private int m_id;
		public int id{ get{ return m_id; } }
		
		private int m_exp;
		public int exp{ get{ return m_exp; } }
		
		private string m_icon;
		private int m_icon_ba_pos;
		public string icon
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_icon_ba_pos != -2 )
				{
					if( m_icon_ba_pos == -1 ) m_icon = "";
					else
					{
						var ba = ConfigManager.baAll;
						int pos = ba.position;
						ba.position = stringDataOffset + m_icon_ba_pos;
						m_icon = ba.Read_string();
						ba.position = pos;
					}
					m_icon_ba_pos = -2;
				}
				return m_icon;
			}
		}
		
		private int m_is_effect;
		public int is_effect{ get{ return m_is_effect; } }
		
		private int m_level;
		public int level{ get{ return m_level; } }
		
		private string m_show;
		private int m_show_ba_pos;
		public string show
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_show_ba_pos != -2 )
				{
					if( m_show_ba_pos == -1 ) m_show = "";
					else
					{
						var ba = ConfigManager.baAll;
						int pos = ba.position;
						ba.position = stringDataOffset + m_show_ba_pos;
						m_show = ba.Read_string();
						ba.position = pos;
					}
					m_show_ba_pos = -2;
				}
				return m_show;
			}
		}
		
		private string m_txt;
		private int m_txt_ba_pos;
		public string txt
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_txt_ba_pos != -2 )
				{
					if( m_txt_ba_pos == -1 ) m_txt = "";
					else
					{
						var ba = ConfigManager.baAll;
						int pos = ba.position;
						ba.position = stringDataOffset + m_txt_ba_pos;
						m_txt = ba.Read_string();
						ba.position = pos;
					}
					m_txt_ba_pos = -2;
				}
				return m_txt;
			}
		}
		
		private int[][] m_rewards_raw;
		public int[][] rewards_raw{ get{ return m_rewards_raw; } }
		
		private int[][] m_powers_raw;
		public int[][] powers_raw{ get{ return m_powers_raw; } }
		
		// on demand load properties
		public static Cfgknighted_level Get( int v )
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

		public static Cfgknighted_level[] GetAll()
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
			
			arrData = new Cfgknighted_level[_rowCount];
			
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
			Cfgknighted_level data = new Cfgknighted_level();
			arrData[rowIndex] = data;
			
			// Column order must match the packed row layout (assets/config/schema.txt).
			data.m_id = id;
			data.m_exp = ba.Read_int();
			data.m_icon_ba_pos = ba.Read_int();
			data.m_is_effect = ba.Read_int();
			data.m_level = ba.Read_int();
			data.m_show_ba_pos = ba.Read_int();
			data.m_txt_ba_pos = ba.Read_int();
			data.m_rewards_raw = ba.Read_int_array_2d();
			data.m_powers_raw = ba.Read_int_array_2d();
			ba.position = savedPosition;
		}


		/// <summary>Every knight level, in table order.</summary>
		public static List<Cfgknighted_level> GetAllList()
		{
			Cfgknighted_level[] all = GetAll();
			List<Cfgknighted_level> list = new List<Cfgknighted_level>();
			if (all != null)
				for (int i = 0; i < all.Length; i++)
					if (all[i] != null) list.Add(all[i]);
			return list;
		}

		/// <summary>An item a knight level gives: item id and count.</summary>
		public class RewardItem
		{
			public int id;
			public int number;
		}

		private RewardItem[] m_rewards;

		/// <summary>The level's items, from rewards_raw: [item id, count] each.</summary>
		public RewardItem[] Rewards
		{
			get
			{
				if (m_rewards == null)
				{
					int n = rewards_raw == null ? 0 : rewards_raw.Length;
					m_rewards = new RewardItem[n];
					for (int i = 0; i < n; i++)
					{
						m_rewards[i] = new RewardItem();
						m_rewards[i].id = rewards_raw[i].Length > 0 ? rewards_raw[i][0] : 0;
						m_rewards[i].number = rewards_raw[i].Length > 1 ? rewards_raw[i][1] : 0;
					}
				}
				return m_rewards;
			}
		}

		/// <summary>A vip power a knight level grants: power id and its level.</summary>
		public class Power
		{
			public int id;
			public int level;
		}

		private Power[] m_powers;

		/// <summary>The powers of the level, from powers_raw: [power id, power level] each.</summary>
		public Power[] Powers
		{
			get
			{
				if (m_powers == null)
				{
					int n = powers_raw == null ? 0 : powers_raw.Length;
					m_powers = new Power[n];
					for (int i = 0; i < n; i++)
					{
						m_powers[i] = new Power();
						m_powers[i].id = powers_raw[i].Length > 0 ? powers_raw[i][0] : 0;
						m_powers[i].level = powers_raw[i].Length > 1 ? powers_raw[i][1] : 0;
					}
				}
				return m_powers;
			}
		}
	}
}
