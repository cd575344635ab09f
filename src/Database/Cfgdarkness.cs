/*
 * Decodes a configuration table lazily. FillBinary reads the header and the id-to-offset index.
 * Get, CacheAll or GetAll decode each row from ConfigManager.baAll on first use and cache it in
 * arrData. Rows hold only raw columns, with no derived data.
 */
namespace Database
{
	public class Cfgdarkness
	{
		public const string fileName = "darkness";

		/// <summary>
		/// One slot per row, aligned with arrID; a slot stays null until its row is decoded.
		/// </summary>
		private static Cfgdarkness[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		private static int[] arrID;
		private static int[] arrRowDataPosition;

		private int m_id;
		public int id{ get{ return m_id; } }
		
		private int[][] m_drop;
		public int[][] drop{ get{ return m_drop; } }
		
		private int[][] m_elite_coordinate;
		public int[][] elite_coordinate{ get{ return m_elite_coordinate; } }
		
		private float[][] m_relive;
		public float[][] relive{ get{ return m_relive; } }
		
		private int[] m_boss_id;
		public int[] boss_id{ get{ return m_boss_id; } }
		
		private int[][] m_boss_coordinate;
		public int[][] boss_coordinate{ get{ return m_boss_coordinate; } }
		
		private int[] m_bossfreshtime;
		public int[] bossfreshtime{ get{ return m_bossfreshtime; } }
		

		
		// on demand load properties
		public static Cfgdarkness Get( int v )
		{
			// Linear search in which the first matching id wins; returns null when there is no
			// match.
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

		public static Cfgdarkness[] GetAll()
		{
			CacheAll();
			return arrData;
		}

		public static int rowCount{ get{ return _rowCount; } }
		private static int readedRowCount = 0;

		public static bool CacheAll()
		{
			// Skips the scan once the counter of decoded rows reaches the row count.
			if( (readedRowCount >= _rowCount) ) return true;

			for (int i = 0; i < _rowCount; i++)
			{
				if( arrData[i] == null ) ReadRow( arrID[i], i, arrRowDataPosition[i] );
			}
			return true;
		}

		internal static void Clear()
		{
			// Drops the decoded rows and resets the counter; _rowCount, arrID and the row offsets
			// are kept.
			arrData = null;
			readedRowCount = 0;
		}

		private static int tableDataOffset = -1;
		private static int stringDataOffset = -1;
		
		/// <summary>
		/// Reads the row count, skips the local string block, then reads a key flag, a key type,
		/// and the id and offset of each row. It records where the table data starts, and ba ends
		/// just past the table.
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
			
			arrData = new Cfgdarkness[_rowCount];
			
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
			// When no table has been filled, the slot stays null.
			if(tableDataOffset == -1) return;
			++readedRowCount;
			ByteArray ba = ConfigManager.baAll;
			ba.position = (tableDataOffset + dataPosition);
			Cfgdarkness data = new Cfgdarkness();
			arrData[rowIndex] = data;
			
			// Reads follow the column order in the binary; relive is the only float column.
			data.m_id = id;
			data.m_drop = ba.Read_int_array_2d();
			data.m_elite_coordinate = ba.Read_int_array_2d();
			data.m_relive = ba.Read_float_array_2d();
			data.m_boss_id = ba.Read_int_array();
			data.m_boss_coordinate = ba.Read_int_array_2d();
			data.m_bossfreshtime = ba.Read_int_array();
		}
	}
}
