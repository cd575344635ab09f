/*
 * Holds the needForSpeedRandomItem table: for each ID, a 2D int array of item and weight entries,
 * returned as read with no further parsing. FillBinary indexes row keys and offsets and copies the
 * row bytes into baTableData. Get and CacheAll decode rows lazily into arrData. The buffer is
 * released once every row is decoded.
 */
namespace Database
{
	public class CfgneedForSpeedRandomItem
	{
		public const string fileName = "needForSpeedRandomItem";
		private static CfgneedForSpeedRandomItem[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		private static int[] arrID;
		private static int[] arrRowDataPosition;
		private static ByteArray baTableData;
		private static ByteArray baStringData;
		private int m_id;
		private int[][] m_item_weight_list;
		
		/// <summary>
		/// 随机道具(DATA,int,,,0,,)
		/// </summary>
		public int id
		{
			      get { return m_id; }
		}

		/// <summary>
		/// 道具 权重(DATA,int,,,,,)
		/// </summary>
		public int[][] item_weight_list
		{
			      get { return m_item_weight_list; }
		}
		
		/// <summary>
		/// Returns the first row whose key is v, decoding it on first access, or null if the key is
		/// absent.
		/// </summary>
		public static CfgneedForSpeedRandomItem Get(int v)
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
		
		public static CfgneedForSpeedRandomItem[] GetAll()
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
		
		/// <summary>
		/// Short-circuits once all rows are decoded; otherwise fills in each missing row. Returns
		/// true either way.
		/// </summary>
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
		
		/// <summary>
		/// Reads the header in a fixed order; the unlabeled int after the key-column flag is
		/// consumed and ignored.
		/// </summary>
		internal static void FillBinary(ByteArray ba)
		{
			_rowCount = ba.Read_int();
			baStringData = ba.ReadByteArray();
			hasKeyColumn = ba.Read_int() == 1;
			ba.Read_int();
			arrID = new int[_rowCount];
			arrRowDataPosition = new int[_rowCount];
			arrData = new CfgneedForSpeedRandomItem[_rowCount];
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
		
		/// <summary>
		/// Returns without effect when the row buffer is null. This happens before FillBinary and
		/// after every row has been read.
		/// </summary>
		private static void ReadRow(int id, int rowIndex, int dataPosition)
		{
			if(baTableData == null)
			{
				return;
			}
			readedRowCount++;
			baTableData.position = dataPosition;
			CfgneedForSpeedRandomItem data = new CfgneedForSpeedRandomItem();
			arrData[rowIndex] = data;
			data.m_id = id;
			// The inner arrays are stored exactly as read; their length and meaning are left to
			// callers.
			data.m_item_weight_list = baTableData.Read_int_array_2d();
			if(readedRowCount >= _rowCount)
			{
				baTableData = null;
			}
		}
		
	} // CfgneedForSpeedRandomItem
} // Database
