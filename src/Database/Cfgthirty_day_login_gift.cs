/*
 * Loads the thirty_day_login_gift table. FillBinary indexes the rows and records the data offsets,
 * and Get and CacheAll decode rows on demand from ConfigManager.baAll. name, title and text are
 * read from the string table only when first accessed, while the reward, model and icon arrays are
 * decoded with the row.
 */
namespace Database {
	 
 	//基础模版,视怪物表 任务表 npc表调用
	public class Cfgthirty_day_login_gift {
	public const string fileName = "thirty_day_login_gift";

		/// <summary>
		/// One slot per row in file order; null means the row has not been decoded yet.
		/// </summary>
		private static Cfgthirty_day_login_gift[] arrData;
		/// <summary>
		/// Incremented once per decoded row; CacheAll stops scanning once it reaches _rowCount.
		/// </summary>
		private static int readedRowCount = 0;
		private static int _rowCount;
		private static bool hasKeyColumn;
		private static int[] arrID;
		private static int[] arrRowDataPosition;
		private static int tableDataOffset = -1;
		private static int stringDataOffset = -1;
	
		private int m_id;
		
		private string m_name;
		/// <summary>
		/// -1 means empty, -2 means already resolved into m_name, and any other value is an offset
		/// from stringDataOffset. The title and text position fields follow the same rule.
		/// </summary>
		private int m_name_ba_pos;
		
		// None    1    2    3
		private int m_type;
		
		private int m_value;
		
		// 标题
		private string m_title;
		private int m_title_ba_pos;
		
		// 文本
		private string m_text;
		private int m_text_ba_pos;
		
		// 整走还是循环
		private int m_rewardstype;
		
		// 正常奖励
		private int[][] m_rewards;
		
		// 至尊奖励
		private int[][] m_extra_rewards;
		
		// 模型类型
		private int m_modelType;
		
		// 显示模式
		private int m_display;
		
		// tab图标
		private int[] m_tabIcon;
		
		// 模型
		private int[][] m_model;
#region prop

	//id列
	public int id{get{ return m_id;}}

	public string name{get{ if(m_name_ba_pos != -2){
				                            if(m_name_ba_pos == -1){
				                                m_name = string.Empty;
				                            }
				                            else{
				                                ByteArray ba = ConfigManager.baAll;
				                                // Moves the shared ConfigManager.baAll position. The
				                                // getter then stores -2, so the string table is read
				                                // only once per row.
				                                ba.position = stringDataOffset + m_name_ba_pos;
				                                m_name = ba.Read_string();
				                            }
				                            m_name_ba_pos = -2;
				                        }
				                        return m_name;}}

	//None    1    2    3
	public int type{get{ return m_type;}}

	public int value{get{ return m_value;}}

	//标题
	public string title{get{ if(m_title_ba_pos != -2){
				                            if(m_title_ba_pos == -1){
				                                m_title = string.Empty;
				                            }
				                            else{
				                                ByteArray ba = ConfigManager.baAll;
				                                ba.position = stringDataOffset + m_title_ba_pos;
				                                m_title = ba.Read_string();
				                            }
				                            m_title_ba_pos = -2;
				                        }
				                        return m_title;}}

	//文本
	public string text{get{ if(m_text_ba_pos != -2){
				                            if(m_text_ba_pos == -1){
				                                m_text = string.Empty;
				                            }
				                            else{
				                                ByteArray ba = ConfigManager.baAll;
				                                ba.position = stringDataOffset + m_text_ba_pos;
				                                m_text = ba.Read_string();
				                            }
				                            m_text_ba_pos = -2;
				                        }
				                        return m_text;}}

	//整走还是循环
	public int rewardstype{get{ return m_rewardstype;}}

	//正常奖励
	public int[][] rewards{get{ return m_rewards;}}

	//至尊奖励
	public int[][] extra_rewards{get{ return m_extra_rewards;}}

	//模型类型
	public int modelType{get{ return m_modelType;}}

	//显示模式
	public int display{get{ return m_display;}}

	//tab图标
	public int[] tabIcon{get{ return m_tabIcon;}}

	//模型
	public int[][] model{get{ return m_model;}}



		
#endregion
#region method

		/// <summary>
		/// 根据id获取数据
		/// </summary>
		/// <param name="v">id</param>
		public static Cfgthirty_day_login_gift Get( int v ){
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
		public static Cfgthirty_day_login_gift[] GetAll(){
			// Returns the internal array, with every row decoded once FillBinary has run.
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
			// Fast path when all rows have been read. This method returns true on every path.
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
		/// Drops the decoded rows but keeps _rowCount and the index, so FillBinary must run again
		/// before any row is read.
		/// </summary>
		internal static void Clear(){
			arrData = null;
			readedRowCount = 0;
		}

		/// <summary>
		/// Header order: row count, string table length and bytes, key flag, row length, one id and
		/// row-offset pair per row, then the row data. Both data blocks are recorded by offset and
		/// skipped, leaving ba just past this table.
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
			arrData = new Cfgthirty_day_login_gift[_rowCount];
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
			// Returns with the slot still null until FillBinary has set the row data offset.
			if(tableDataOffset==-1)return;
			readedRowCount++;
			ByteArray ba = ConfigManager.baAll;
			ba.position = tableDataOffset + dataPosition;
			Cfgthirty_day_login_gift data = new Cfgthirty_day_login_gift();
			arrData[rowIndex] = data;
			data.m_id = id;
			// Reads follow the binary column order. The 2D and array columns vary in length, so a
			// misplaced read would corrupt every column after it.
			data.m_name_ba_pos = ba.Read_int();
			data.m_type = ba.Read_int();
			data.m_value = ba.Read_int();
			data.m_title_ba_pos = ba.Read_int();
			data.m_text_ba_pos = ba.Read_int();
			data.m_rewardstype = ba.Read_int();
			data.m_rewards = ba.Read_int_array_2d();
			data.m_extra_rewards = ba.Read_int_array_2d();
			data.m_modelType = ba.Read_int();
			data.m_display = ba.Read_int();
			data.m_tabIcon = ba.Read_int_array();
			data.m_model = ba.Read_int_array_2d();
		}


#endregion

	}
}
