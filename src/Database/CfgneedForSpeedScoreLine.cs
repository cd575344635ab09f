/*
 * Holds the needForSpeedScoreLine table: for each ID, four corner points (X, Z) of a check area
 * and an end-line flag. On decode, ParseEx reduces the four corners to an axis-aligned bounding
 * box exposed as MinX, MaxX, MinZ and MaxZ. Rows are indexed by FillBinary, decoded lazily by Get
 * or CacheAll, and cached in arrData. The row buffer is released after the last row.
 */
using System.Linq;

namespace Database
{
	public class CfgneedForSpeedScoreLine
	{
		public const string fileName = "needForSpeedScoreLine";
		private static CfgneedForSpeedScoreLine[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		private static int[] arrID;
		private static int[] arrRowDataPosition;
		private static ByteArray baTableData;
		private static ByteArray baStringData;
		private int m_id;
		private int[] m_check_area_left_top;
		private int[] m_check_area_right_top;
		private int[] m_check_area_right_bottom;
		private int[] m_check_area_left_bottom;
		private int m_isEndLine;
		
		/// <summary>
		/// ID(DATA,int,,,0,,)
		/// </summary>
		public int id
		{
			      get { return m_id; }
		}

		/// <summary>
		/// 左上X Z(DATA,int,,,0,,)
		/// </summary>
		public int[] check_area_left_top
		{
			      get { return m_check_area_left_top; }
		}

		/// <summary>
		/// 右上X Z(DATA,int,,,0,,)
		/// </summary>
		public int[] check_area_right_top
		{
			      get { return m_check_area_right_top; }
		}

		/// <summary>
		/// 右下X Z(DATA,int,,,0,,)
		/// </summary>
		public int[] check_area_right_bottom
		{
			      get { return m_check_area_right_bottom; }
		}

		/// <summary>
		/// 左下X Z(DATA,int,,,0,,)
		/// </summary>
		public int[] check_area_left_bottom
		{
			      get { return m_check_area_left_bottom; }
		}

		/// <summary>
		/// 是否是一个终点线（0：否 1：是）(DATA,int,,,0,,)
		/// </summary>
		public int isEndLine
		{
			      get { return m_isEndLine; }
		}
		
		public static CfgneedForSpeedScoreLine Get(int v)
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
		
		public static CfgneedForSpeedScoreLine[] GetAll()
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
			arrData = new CfgneedForSpeedScoreLine[_rowCount];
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
			CfgneedForSpeedScoreLine data = new CfgneedForSpeedScoreLine();
			arrData[rowIndex] = data;
			data.m_id = id;
			// Each corner is an int array read as [X, Z]; ParseEx reads indices 0 and 1, so each
			// needs at least two elements.
			data.m_check_area_left_top = baTableData.Read_int_array();
			data.m_check_area_right_top = baTableData.Read_int_array();
			data.m_check_area_right_bottom = baTableData.Read_int_array();
			data.m_check_area_left_bottom = baTableData.Read_int_array();
			// 0 or 1 per the table note; stored as an int and not converted to bool.
			data.m_isEndLine = baTableData.Read_int();
			// ParseEx runs only after all four corners are read, because it takes the bounds from
			// them.
			ParseEx(data);
			if(readedRowCount >= _rowCount)
			{
				baTableData = null;
			}
		}

		/// <summary>
		/// Bounding box computed by ParseEx; zero until the row has been decoded.
		/// </summary>
		private float minX;
		private float maxX;
		private float minZ;
		private float maxZ;
		public float MinX
		{
			get{ return minX;}
		}
		public float MaxX
		{
			get{ return maxX;}
		}
		public float MinZ
		{
			get{ return minZ;}
		}
		public float MaxZ
		{
			get{ return maxZ;}
		}

		/// <summary>
		/// Takes the smallest and largest X and Z over the four corners, so corner order does not
		/// matter. Example: corners (0,10), (0,0), (5,10), (5,0) give MinX 0, MaxX 5, MinZ 0, MaxZ
		/// 10. For a rotated quad, the box covers more area than the quad.
		/// </summary>
		private static void ParseEx(CfgneedForSpeedScoreLine data)
		{
			float x0=data.check_area_left_top[0];
			float z0=data.check_area_left_top[1];
			float x1=data.check_area_left_bottom[0];
			float z1=data.check_area_left_bottom[1];
			float x2=data.check_area_right_top[0];
			float z2=data.check_area_right_top[1];
			float x3=data.check_area_right_bottom[0];
			float z3=data.check_area_right_bottom[1];
			float[] array1={x0,x1,x2,x3};
			float[] array2={z0,z1,z2,z3};
			data.minX=Enumerable.Min(array1);
			data.maxX=Enumerable.Max(array1);
			data.minZ=Enumerable.Min(array2);
			data.maxZ=Enumerable.Max(array2);
		}
		
	} // CfgneedForSpeedScoreLine
} // Database
