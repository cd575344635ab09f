/*
 * Loads the task_obj table with a lazy row scheme. FillBinary records the string and row-data
 * offsets plus an id and row-offset index, and Get and CacheAll decode rows on demand through
 * ReadRow from ConfigManager.baAll. name and maps are read from the string table only when first
 * accessed, while the other columns are decoded with the row.
 */
namespace Database {
	 
 	//基础模版,视怪物表 任务表 npc表调用
	public class Cfgtask_obj {
	public const string fileName = "task_obj";

		/// <summary>
		/// A null slot means that row is unread; Get and CacheAll fill the slots lazily.
		/// </summary>
		private static Cfgtask_obj[] arrData;
		private static int readedRowCount = 0;
		private static int _rowCount;
		private static bool hasKeyColumn;
		private static int[] arrID;
		private static int[] arrRowDataPosition;
		private static int tableDataOffset = -1;
		private static int stringDataOffset = -1;
	
		// id
		private int m_id;
		
		private int m_type;
		
		private string m_belong;
		
		private string m_name;
		/// <summary>
		/// -1 means empty, -2 means already resolved into m_name, and any other value is an offset
		/// from stringDataOffset. m_maps_ba_pos follows the same rule.
		/// </summary>
		private int m_name_ba_pos;
		
		// 坐标
		private float[] m_location;
		
		private float[] m_rotate;
		
		private float[] m_scale;
		
		// 地图Id
		private string m_maps;
		private int m_maps_ba_pos;
		
		// 跟随对象挂点
		private int m_attach;
		
		// 跟随对象挂点偏移
		private float[] m_attachOffset;
#region prop

	//id
	public int id{get{ return m_id;}}

	public int type{get{ return m_type;}}

	public string belong{get{ return m_belong;}}

	public string name{get{ if(m_name_ba_pos != -2){
				                            if(m_name_ba_pos == -1){
				                                m_name = string.Empty;
				                            }
				                            else{
				                                ByteArray ba = ConfigManager.baAll;
				                                // Moves the shared buffer's position. Each string
				                                // getter then sets its position field to -2, so the
				                                // buffer is read once per field.
				                                ba.position = stringDataOffset + m_name_ba_pos;
				                                m_name = ba.Read_string();
				                            }
				                            m_name_ba_pos = -2;
				                        }
				                        return m_name;}}

	//坐标
	public float[] location{get{ return m_location;}}

	/// <summary>
	/// Like location and scale, this returns the stored array itself, so a caller that writes into
	/// it changes the cached row.
	/// </summary>
	public float[] rotate{get{ return m_rotate;}}

	public float[] scale{get{ return m_scale;}}

	//地图Id
	public string maps{get{ if(m_maps_ba_pos != -2){
				                            if(m_maps_ba_pos == -1){
				                                m_maps = string.Empty;
				                            }
				                            else{
				                                ByteArray ba = ConfigManager.baAll;
				                                ba.position = stringDataOffset + m_maps_ba_pos;
				                                m_maps = ba.Read_string();
				                            }
				                            m_maps_ba_pos = -2;
				                        }
				                        return m_maps;}}

	//跟随对象挂点
	public int attach{get{ return m_attach;}}

	//跟随对象挂点偏移
	public float[] attachOffset{get{ return m_attachOffset;}}



		
#endregion
#region method

		/// <summary>
		/// 根据id获取数据
		/// </summary>
		/// <param name="v">id</param>
		public static Cfgtask_obj Get( int v ){
			// Linear scan over the keys. The first match is decoded the first time it is
			// requested, and an unknown id gives null.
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
		public static Cfgtask_obj[] GetAll(){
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
			// Skips the scan once every row has been read. This method returns true on every path.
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
		/// Keeps _rowCount and the index, so FillBinary must run again before Get or CacheAll index
		/// arrData.
		/// </summary>
		internal static void Clear(){
			arrData = null;
			readedRowCount = 0;
		}

		/// <summary>
		/// Header order: row count, string table, key flag, row length, id and offset pairs, then
		/// row data. Both data blocks are recorded by offset and skipped, leaving ba just past this
		/// table.
		/// </summary>
		internal static void FillBinary(ByteArray ba){
			_rowCount = ba.Read_int();
			int stringTableLen = ba.Read_int();
			stringDataOffset = ba.position;
			ba.position += stringTableLen;
			hasKeyColumn = ( ba.Read_int() == 1 );
			int rowLen = ba.Read_int();
			arrID = new int[_rowCount];
			arrRowDataPosition = new int[_rowCount];
			arrData = new Cfgtask_obj[_rowCount];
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
			// There is no row data to read before FillBinary, so the slot stays null.
			if(tableDataOffset==-1)return;
			readedRowCount++;
			ByteArray ba = ConfigManager.baAll;
			ba.position = tableDataOffset + dataPosition;
			Cfgtask_obj data = new Cfgtask_obj();
			arrData[rowIndex] = data;
			data.m_id = id;
			// Reads must follow the binary column order. The float array columns vary in length,
			// so a misplaced read would corrupt every later column.
			data.m_type = ba.Read_int();
			data.m_belong = ba.Read_localize();
			data.m_name_ba_pos = ba.Read_int();
			data.m_location = ba.Read_float_array();
			data.m_rotate = ba.Read_float_array();
			data.m_scale = ba.Read_float_array();
			data.m_maps_ba_pos = ba.Read_int();
			data.m_attach = ba.Read_int();
			data.m_attachOffset = ba.Read_float_array();
		}


#endregion

	}
}
