using System;
using System.Collections.Generic;

namespace Database
{
	/// <summary>
	/// One row of the MonthCard table, keyed by id; rows are decoded from ConfigManager.baAll on first access.
	/// </summary>
	public class CfgMonthCard
	{
		public const string fileName = "MonthCard";

		private static CfgMonthCard[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		private static int[] arrID;
		private static int[] arrRowDataPosition;

		private int m_id;
		public int id{ get{ return m_id; } }
		
		private int[][] m_reward1;
		public int[][] reward1{ get{ return m_reward1; } }
		
		private int[][] m_reward2;
		public int[][] reward2{ get{ return m_reward2; } }
		
		// on demand load properties
		public static CfgMonthCard Get( int v )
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

		public static CfgMonthCard[] GetAll()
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
			
			arrData = new CfgMonthCard[_rowCount];
			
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
			CfgMonthCard data = new CfgMonthCard();
			arrData[rowIndex] = data;
			
			// Column order must match the packed row layout (assets/config/schema.txt).
			data.m_id = id;
			data.m_reward1 = ba.Read_int_array_2d();
			data.m_reward2 = ba.Read_int_array_2d();
			ba.position = savedPosition;
		}

		/// <summary>An item a month card gives: item id, count and the career it is for (0: all).</summary>
		public class Reward
		{
			public int id;
			public int param;
			public int carrer;
		}

		/// <summary>The rewards of a day of the card: day 1 gets reward1, every later day reward2
		/// ([item id, count, career] each).</summary>
		public Reward[] GetReward(int day)
		{
			int[][] raw = day <= 1 ? reward1 : reward2;
			if (raw == null)
				return new Reward[0];
			Reward[] arr = new Reward[raw.Length];
			for (int i = 0; i < raw.Length; i++)
			{
				arr[i] = new Reward();
				arr[i].id = raw[i].Length > 0 ? raw[i][0] : 0;
				arr[i].param = raw[i].Length > 1 ? raw[i][1] : 0;
				arr[i].carrer = raw[i].Length > 2 ? raw[i][2] : 0;
			}
			return arr;
		}
	}
}
