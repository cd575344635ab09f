/*
 * Loads the task_other table with the same lazy row scheme as the other config tables. FillBinary
 * indexes the rows, and Get or CacheAll decode them from ConfigManager.baAll on demand. The table
 * key is stored in m_type, and each row also carries an id, a level, a loop count and an int array
 * of task ids.
 */
namespace Database {
 	//基础模版,视怪物表 任务表 npc表调用
	public class Cfgtask_other {
	public const string fileName = "task_other";

		private static Cfgtask_other[] arrData;
		private static int readedRowCount = 0;
		private static int _rowCount;
		private static bool hasKeyColumn;
		private static int[] arrID;
		private static int[] arrRowDataPosition;
		private static int tableDataOffset = -1;
		private static int stringDataOffset = -1;
	
		// type = 1   主线任务
		private int m_type;
		
		/// <summary>
		/// This id is read from the row data rather than taken from the key, so Get looks rows up
		/// by type, not by this value.
		/// </summary>
		private int m_id;
		
		// 等级开始
		private int m_level;
		
		// 回环次数
		private int m_loop;
		
		// taskid
		private int[] m_taskid;
#region prop

	//type = 1 主线任务
	public int type{get{ return m_type;}}

	public int id{get{ return m_id;}}

	public int level{get{ return m_level;}}

	public int loop{get{ return m_loop;}}

	public int[] taskid{get{ return m_taskid;}}



		
#endregion
#region method

		/// <summary>
		/// 根据id获取数据
		/// </summary>
		/// <param name="v">id</param>
		public static Cfgtask_other Get( int v ){
			// Matches v against the key column, which ReadRow stores in m_type. The first matching
			// row is returned, and it is decoded the first time it is requested.
			for(int i=0; i<_rowCount; i++)
			{
			    if(arrID[i] == v)
			    {
			        if(arrData[i] == null)
			        {
                    ReadRow(arrID[i], i, arrRowDataPosition[i]);
			        }
			        return arrData[i];
			    }
			}
			return null;
		}

		/// <summary>
		/// 获取该表中所有的数据
		/// </summary>
		public static Cfgtask_other[] GetAll(){
			CacheAll();
			return arrData;
		}

		/// <summary>
		/// 该表总行数
		/// </summary>
		public static int rowCount{
			get{ return _rowCount; }
		}


		/// <summary>
		/// 加载并缓存该表中所有的数据
		/// </summary>
		/// <returns>是否成功</returns>
		public static bool CacheAll(){
			// Skips the scan once each row has been read.
			if(readedRowCount >= _rowCount)return true;
			for(int i=0; i<_rowCount; i++)
			{
			    if(arrData[i] == null)
			    {
			        ReadRow(arrID[i], i, arrRowDataPosition[i]);
			    }
			}
			return true;
		}

		/// <summary>
		/// Keeps _rowCount and the index, so FillBinary must run again before any row is read.
		/// </summary>
		internal static void Clear(){
			arrData = null;
			readedRowCount = 0;
		}

		internal static void FillBinary(ByteArray ba){
			_rowCount = ba.Read_int();
			int stringTableLen = ba.Read_int();
			stringDataOffset = ba.position;
			ba.position += stringTableLen;
			hasKeyColumn = ( ba.Read_int() == 1 );
			int rowLen = ba.Read_int();
			arrID = new int[_rowCount];
			arrRowDataPosition = new int[_rowCount];
			arrData = new Cfgtask_other[_rowCount];
			for(int row=0; row<_rowCount; row++){
				arrID[row] = ba.Read_int();
				arrRowDataPosition[row] = ba.Read_int();
			}
			int tableDataLen = ba.Read_int();
			tableDataOffset = ba.position;
			ba.position += tableDataLen;
		}

		/// <summary>
		/// 每个字段的位置、长度已经确定以后，调用此方法来读取指定位置的数据
		/// </summary>
		private static void ReadRow(int rowIndex)
		{
			ReadRow(arrID[rowIndex], rowIndex, arrRowDataPosition[rowIndex]);
		}

		/// <summary>
		/// 每个字段的位置、长度已经确定以后，调用此方法来读取指定位置的数据
		/// </summary>
		/// <param name="id">主键ID</param>
		private static void ReadRow(int id, int rowIndex, int dataPosition)
		{
			if(tableDataOffset==-1)return;
			readedRowCount++;
			ByteArray ba = ConfigManager.baAll;
			ba.position = tableDataOffset + dataPosition;
			Cfgtask_other data = new Cfgtask_other();
			arrData[rowIndex] = data;
			// The key goes into m_type. The row data starts with id, then level, loop and the task
			// id array, and must be read in exactly this order.
			data.m_type = id;
			data.m_id = ba.Read_int();
			data.m_level = ba.Read_int();
			data.m_loop = ba.Read_int();
			data.m_taskid = ba.Read_int_array();
		}


#endregion

	}
}
