/*
 * Holds the needForSpeedCollideRoadBox table: for each ID, an X/Z position and the half-width of a
 * collision area. FillBinary copies the string and row sections into their own ByteArrays and
 * stores each row's key and offset. Get and CacheAll decode rows lazily through ReadRow into
 * arrData. Once every row has been decoded, the row buffer is released.
 */
namespace Database
{
	public class CfgneedForSpeedCollideRoadBox
	{
		public const string fileName = "needForSpeedCollideRoadBox";
		private static CfgneedForSpeedCollideRoadBox[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		private static int[] arrID;
		private static int[] arrRowDataPosition;
		/// <summary>
		/// Row bytes for this table alone; row offsets are relative to its start. Set to null after
		/// the last row is decoded.
		/// </summary>
		private static ByteArray baTableData;
		private static ByteArray baStringData;
		private int m_id;
		private int m_born_x;
		private int m_born_z;
		private int m_check_area_range;
		
		/// <summary>
		/// ID(DATA,int,,,0,,)
		/// </summary>
		public int id
		{
			      get { return m_id; }
		}

		/// <summary>
		/// X(DATA,int,,,0,,)
		/// </summary>
		public int born_x
		{
			      get { return m_born_x; }
		}

		/// <summary>
		/// Z(DATA,int,,,0,,)
		/// </summary>
		public int born_z
		{
			      get { return m_born_z; }
		}

		/// <summary>
		/// 碰撞区域的半宽(DATA,int,,,0,,)
		/// </summary>
		public int check_area_range
		{
			      get { return m_check_area_range; }
		}
		
		public static CfgneedForSpeedCollideRoadBox Get(int v)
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
		
		public static CfgneedForSpeedCollideRoadBox[] GetAll()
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
		/// Skips all work once the number of decoded rows reaches _rowCount; otherwise decodes each
		/// row not yet cached. Always returns true.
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
		/// The int after the key-column flag is read and discarded, so the cursor reaches the (key,
		/// offset) pairs that follow.
		/// </summary>
		internal static void FillBinary(ByteArray ba)
		{
			_rowCount = ba.Read_int();
			baStringData = ba.ReadByteArray();
			hasKeyColumn = ba.Read_int() == 1;
			ba.Read_int();
			arrID = new int[_rowCount];
			arrRowDataPosition = new int[_rowCount];
			arrData = new CfgneedForSpeedCollideRoadBox[_rowCount];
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
		/// When baTableData is null (not yet filled, or released), the call returns without
		/// creating a row.
		/// </summary>
		private static void ReadRow(int id, int rowIndex, int dataPosition)
		{
			if(baTableData == null)
			{
				return;
			}
			readedRowCount++;
			baTableData.position = dataPosition;
			CfgneedForSpeedCollideRoadBox data = new CfgneedForSpeedCollideRoadBox();
			arrData[rowIndex] = data;
			data.m_id = id;
			data.m_born_x = baTableData.Read_int();
			data.m_born_z = baTableData.Read_int();
			data.m_check_area_range = baTableData.Read_int();
			// With 3 rows, the third distinct decode brings readedRowCount to 3, and the buffer is
			// dropped, since every row is then cached.
			if(readedRowCount >= _rowCount)
			{
				baTableData = null;
			}
		}
		
	} // CfgneedForSpeedCollideRoadBox
} // Database
