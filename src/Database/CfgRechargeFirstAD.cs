using System;
using System.Collections.Generic;

namespace Database
{
	/// <summary>
	/// One row of the RechargeFirstAD table, keyed by id; rows are decoded from ConfigManager.baAll on first access.
	/// </summary>
	public class CfgRechargeFirstAD
	{
		public const string fileName = "RechargeFirstAD";

		private static CfgRechargeFirstAD[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		private static int[] arrID;
		private static int[] arrRowDataPosition;

		private int m_id;
		public int id{ get{ return m_id; } }
		
		private int m_showequipment;
		public int showequipment{ get{ return m_showequipment; } }
		
		private int[][] m_reward_raw;
		public int[][] reward_raw{ get{ return m_reward_raw; } }
		
		// on demand load properties
		public static CfgRechargeFirstAD Get( int v )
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

		public static CfgRechargeFirstAD[] GetAll()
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
			
			arrData = new CfgRechargeFirstAD[_rowCount];
			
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
			CfgRechargeFirstAD data = new CfgRechargeFirstAD();
			arrData[rowIndex] = data;
			
			// Column order must match the packed row layout (assets/config/schema.txt).
			data.m_id = id;
			data.m_showequipment = ba.Read_int();
			data.m_reward_raw = ba.Read_int_array_2d();
			ba.position = savedPosition;
		}

		/// <summary>A reward of the first recharge: item id, count, the career it is for (0: all), and whether it shows an effect.</summary>
		public class Reward
		{
			public int id;
			public int param;
			public int carrer;
			public bool effect;
		}

		private Reward[] m_rewards;

		/// <summary>The rewards, from reward_raw: [id, count, career, effect] each.</summary>
		public Reward[] reward
		{
			get
			{
				if (m_rewards == null)
				{
					Database.Reward[] raw = TableConvert.ToRewards(reward_raw);
					m_rewards = new Reward[raw.Length];
					for (int i = 0; i < raw.Length; i++)
					{
						m_rewards[i] = new Reward();
						m_rewards[i].id = raw[i].id;
						m_rewards[i].param = raw[i].param;
						m_rewards[i].carrer = raw[i].carrer;
						m_rewards[i].effect = raw[i].effect;
					}
				}
				return m_rewards;
			}
		}
	}
}
