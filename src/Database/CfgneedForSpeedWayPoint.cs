/*
 * Holds the needForSpeedWayPoint table: for each ID, a waypoint stored as an int array of X and Z.
 * FillBinary indexes the row keys and offsets and copies the string and row sections into their
 * own buffers. Get or CacheAll decode rows lazily into arrData. The row buffer is released once
 * all rows are read.
 */
namespace Database
{
	public class CfgneedForSpeedWayPoint
	{
		public const string fileName = "needForSpeedWayPoint";
		private static CfgneedForSpeedWayPoint[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		private static int[] arrID;
		private static int[] arrRowDataPosition;
		private static ByteArray baTableData;
		private static ByteArray baStringData;
		private int m_id;
		private int[] m_waypoint;
		
		/// <summary>
		/// ID(DATA,int,,,0,,)
		/// </summary>
		public int id
		{
			      get { return m_id; }
		}

		/// <summary>
		/// 坐标XZ(DATA,int,,,0,,)
		/// </summary>
		public int[] waypoint
		{
			      get { return m_waypoint; }
		}
		
		/// <summary>
		/// Linear scan over the keys in file order; decodes the found row on first access; returns
		/// null when none matches.
		/// </summary>
		public static CfgneedForSpeedWayPoint Get(int v)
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
		
		public static CfgneedForSpeedWayPoint[] GetAll()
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
		/// Returns true without reading once the decode count reaches the row count; otherwise
		/// decodes each null entry.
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
		/// The row section is copied into its own buffer, so row offsets are relative to that
		/// buffer's start.
		/// </summary>
		internal static void FillBinary(ByteArray ba)
		{
			_rowCount = ba.Read_int();
			baStringData = ba.ReadByteArray();
			hasKeyColumn = ba.Read_int() == 1;
			ba.Read_int();
			arrID = new int[_rowCount];
			arrRowDataPosition = new int[_rowCount];
			arrData = new CfgneedForSpeedWayPoint[_rowCount];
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
			CfgneedForSpeedWayPoint data = new CfgneedForSpeedWayPoint();
			arrData[rowIndex] = data;
			data.m_id = id;
			// Read as a plain int array; the table note gives the order as X then Z.
			data.m_waypoint = baTableData.Read_int_array();
			// After the final row the buffer is released, and further ReadRow calls do nothing.
			if(readedRowCount >= _rowCount)
			{
				baTableData = null;
			}
		}
		
	} // CfgneedForSpeedWayPoint
} // Database
