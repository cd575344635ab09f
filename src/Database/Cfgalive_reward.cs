using System;
using System.Collections.Generic;

namespace Database
{
	/// <summary>
	/// One row of the alive_reward table, keyed by id; rows are decoded from ConfigManager.baAll on first access.
	/// </summary>
	public class Cfgalive_reward
	{
		public const string fileName = "alive_reward";

		private static Cfgalive_reward[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		private static int[] arrID;
		private static int[] arrRowDataPosition;

		private int m_id;
		public int id{ get{ return m_id; } }
		
		private int m_rank;
		public int rank{ get{ return m_rank; } }
		
		private int[][] m_rewards_raw;
		public int[][] rewards_raw{ get{ return m_rewards_raw; } }
		
		// on demand load properties
		public static Cfgalive_reward Get( int v )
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

		public static Cfgalive_reward[] GetAll()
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
			
			arrData = new Cfgalive_reward[_rowCount];
			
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
			Cfgalive_reward data = new Cfgalive_reward();
			arrData[rowIndex] = data;
			
			// Column order must match the packed row layout (assets/config/schema.txt).
			data.m_id = id;
			data.m_rank = ba.Read_int();
			data.m_rewards_raw = ba.Read_int_array_2d();
			ba.position = savedPosition;
		}


		/// <summary>The first row whose rank is rank; null when there is none.</summary>
		public static Cfgalive_reward GetCfgalive_reward(int rank)
		{
			Cfgalive_reward[] all = GetAll();
			if (all != null)
				for (int i = 0; i < all.Length; i++)
					if (all[i] != null && all[i].rank == rank) return all[i];
			return null;
		}

		/// <summary>An item a rank gets: item id and count.</summary>
		public class RewardItem
		{
			public int id;
			public int num;
		}

		private List<RewardItem> m_rewards;

		/// <summary>The rank's items, from rewards_raw: [item id, count] each.</summary>
		public List<RewardItem> Rewards
		{
			get
			{
				if (m_rewards == null)
				{
					m_rewards = new List<RewardItem>();
					if (rewards_raw != null)
						for (int i = 0; i < rewards_raw.Length; i++)
						{
							RewardItem r = new RewardItem();
							r.id = rewards_raw[i].Length > 0 ? rewards_raw[i][0] : 0;
							r.num = rewards_raw[i].Length > 1 ? rewards_raw[i][1] : 0;
							m_rewards.Add(r);
						}
				}
				return m_rewards;
			}
		}
	}
}
