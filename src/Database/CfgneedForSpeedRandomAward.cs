/*
 * Holds the needForSpeedRandomAward table: for each ID, a 2D int array of reward rows. When a row
 * is decoded, ParseEx turns each inner array into a NeedForSpeedRandomAward, which is exposed
 * through AwardList. Loading follows the same pattern as the other tables: FillBinary indexes the
 * rows, Get or CacheAll decode them into arrData, and the row buffer is dropped after the last
 * row.
 */
using System.Collections.Generic;

namespace Database
{
	public class CfgneedForSpeedRandomAward
	{
		public const string fileName = "needForSpeedRandomAward";
		private static CfgneedForSpeedRandomAward[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		private static int[] arrID;
		private static int[] arrRowDataPosition;
		private static ByteArray baTableData;
		private static ByteArray baStringData;
		private int m_id;
		private int[][] m_reward;
		
		/// <summary>
		/// 随机累计金币(DATA,int,,,0,,)
		/// </summary>
		public int id
		{
			      get { return m_id; }
		}

		/// <summary>
		/// 等级 道具 数量 绑定(DATA,int,,,,,)
		/// </summary>
		public int[][] reward
		{
			      get { return m_reward; }
		}
		
		public static CfgneedForSpeedRandomAward Get(int v)
		{
			for(int i = 0; i < _rowCount; i++)
			{
				if(arrID[i] == v)
				{
					if(arrData[i] == null)
					{
						ReadRow(arrID[i],i,arrRowDataPosition[i]);
					}
					return arrData[i];
				}
			}
			return null;
		}
		
		public static CfgneedForSpeedRandomAward[] GetAll()
		{
			CacheAll();
			return arrData;
		}
		
		public static int rowCount
		{
			get
			{
				return _rowCount;
			}
		}
		
		public static bool CacheAll()
		{
			if(readedRowCount >= _rowCount)
			{
				return true;
			}
			for(int i = 0; i < _rowCount; i++)
			{
				if(arrData[i] == null)
				{
					ReadRow(arrID[i],i,arrRowDataPosition[i]);
				}
			}
			return true;
		}
		
		internal static void Clear()
		{
			arrData = null;
			readedRowCount = 0;
		}
		
		static int readedRowCount = 0;
		
		internal static void FillBinary(ByteArray ba)
		{
			_rowCount = ba.Read_int();
			baStringData = ba.ReadByteArray();
			hasKeyColumn = ba.Read_int() == 1;
			ba.Read_int();
			arrID = new int[_rowCount];
			arrRowDataPosition = new int[_rowCount];
			arrData = new CfgneedForSpeedRandomAward[_rowCount];
			for(int i = 0; i < _rowCount; i++)
			{
				arrID[i] = ba.Read_int();
				arrRowDataPosition[i] = ba.Read_int();
			}
			baTableData = ba.ReadByteArray();
		}
		
		private static void ReadRow(int rowIndex)
		{
			ReadRow(arrID[rowIndex],rowIndex,arrRowDataPosition[rowIndex]);
		}
		
		private static void ReadRow(int id, int rowIndex, int dataPosition)
		{
			if(baTableData == null)
			{
				return;
			}
			readedRowCount++;
			baTableData.position = dataPosition;
			CfgneedForSpeedRandomAward data = new CfgneedForSpeedRandomAward();
			arrData[rowIndex] = data;
			data.m_id = id;
			// The 2D array must be read before ParseEx runs, since ParseEx builds AwardList from
			// it.
			data.m_reward = baTableData.Read_int_array_2d();
			ParseEx(data);
			if(readedRowCount >= _rowCount)
			{
				baTableData = null;
			}
		}

		/// <summary>
		/// Each instance starts with its own empty list, which ParseEx fills once when the row is
		/// decoded.
		/// </summary>
		List<NeedForSpeedRandomAward > awardList = new List<NeedForSpeedRandomAward>();
		public List<NeedForSpeedRandomAward > AwardList
		{
			get{ return awardList; }
		}

		/// <summary>
		/// Maps each reward row by position: 0 min level, 1 max level, 2 count, 3 item ID, 4 bind
		/// flag. Every inner array needs at least five elements. Example: {10, 20, 5, 1001, 0}
		/// gives minLV 10, maxLV 20, count 5, itemID 1001, isBind true.
		/// </summary>
		private static void ParseEx(CfgneedForSpeedRandomAward data)
		{
			int[][] rewards=data.reward;
			for(int i=0;i<rewards.Length;i++)
			{
				NeedForSpeedRandomAward award=new NeedForSpeedRandomAward();
				award.minLV=rewards[i][0];
				award.maxLV=rewards[i][1];
				award.count=rewards[i][2];
				award.itemID=rewards[i][3];
				// Bound only when the stored value is 0; any other value, such as 1, gives false.
				award.isBind=rewards[i][4]==0;
				data.awardList.Add(award);
			}
		}
		
	} // CfgneedForSpeedRandomAward

	/// <summary>
	/// One reward entry built by ParseEx from a single row of the reward array.
	/// </summary>
	public class NeedForSpeedRandomAward
	{
		public int minLV;
		public int maxLV;
		public int count;
		public int itemID;
		public bool isBind;
	}
} // Database
