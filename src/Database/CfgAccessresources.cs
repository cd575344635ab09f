using System;

namespace Database
{
/// <summary>
/// Channel 
/// </summary>
	public class CfgAccessresources
	{
		public const string fileName = "Accessresources";//file name
		private static CfgAccessresources[] arrData;

		private static int readedRowCount = 0;
		private static int _rowCount;
		private static int tableDataOffset = -1;
		private static int stringDataOffset = -1;
		private static bool hasKeyColumn = false;
		private static int[] arrID;
		private static int[] arrRowDataPosition;

		private int m_ID;
		/// <summary>
		/// Access channel name
		/// </summary>
		private string m_name;
		/// <summary>
		/// Module Type
		/// </summary>
		private int m_Type;
		/// <summary>
		/// Module type ID
		/// </summary>
		private int m_Type_id;
		/// <summary>
		/// Entrance instructions effect on 
		/// </summary>
		private string m_Description_1;
		/// <summary>
		/// Instructions effect off
		/// </summary>
		private string m_Description_2;
		/// <summary>
		/// 支援链路关联UI跳转ID
		/// </summary>
		private int[] m_Relation_UI;
		/// <summary>
		/// Is digit display
		/// </summary>
		private int m_Number_display;
		/// <summary>
		/// New layout rules
		/// </summary>
		private int m_new_rule;

		public int ID{
			get{ return m_ID; }
		}
		/// <summary>
		/// Access channel name
		/// </summary>
		public string name{
			get{ return m_name; }
		}
		/// <summary>
		/// Module Type
		/// </summary>
		public int Type{
			get{ return m_Type; }
		}
		/// <summary>
		/// Module type ID
		/// </summary>
		public int Type_id{
			get{ return m_Type_id; }
		}
		/// <summary>
		/// Entrance instructions effect on 
		/// </summary>
		public string Description_1{
			get{ return m_Description_1; }
		}
		/// <summary>
		/// Instructions effect off
		/// </summary>
		public string Description_2{
			get{ return m_Description_2; }
		}
		/// <summary>
		/// 支援链路关联UI跳转ID
		/// </summary>
		public int[] Relation_UI{
			get{ return m_Relation_UI; }
		}
		/// <summary>
		/// Is digit display
		/// </summary>
		public int Number_display{
			get{ return m_Number_display; }
		}
		/// <summary>
		/// New layout rules
		/// </summary>
		public int new_rule{
			get{ return m_new_rule; }
		}

		/// <summary>
		/// Linear scan by ID that returns null on a miss and decodes a row only the first time it
		/// is asked for. With duplicate IDs the first match wins.
		/// </summary>
		public static CfgAccessresources Get(int v)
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

		public static CfgAccessresources[] GetAll()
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
		/// Stops early once the number of decoded rows reaches the row count, so the table is
		/// walked at most once after it is fully loaded.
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

		/// <summary>
		/// Only the header and per-row offsets are read here; rows are decoded lazily from
		/// ConfigManager.baAll. The cursor is left after this table's data.
		/// </summary>
		internal static void FillBinary(ByteArray ba)
		{
			_rowCount = ba.Read_int();
			int stringTableSize = ba.Read_int();

			stringDataOffset = ba.position;
			ba.position += stringTableSize;
			hasKeyColumn = ba.Read_int() == 1;
			ba.Read_int();//skip the offset

			arrID          = new int[_rowCount];
			arrRowDataPosition = new int[_rowCount];
			arrData = new CfgAccessresources[_rowCount];

			int i;
			for(i = 0; i < _rowCount; i++)
			{
				arrID[i] = ba.Read_int();//row-id
				arrRowDataPosition[i] = ba.Read_int();//skip the row
			}

			int rowDataTableSize = ba.Read_int();
			tableDataOffset = ba.position;
			ba.position += rowDataTableSize;
		}

		private static void ReadRow(int rowIndex)
		{

			ReadRow(arrID[rowIndex],rowIndex,arrRowDataPosition[rowIndex]);

		}

		private static void ReadRow(int id, int rowIndex, int dataPosition)
		{
			if(tableDataOffset == -1)return;
			readedRowCount++;
			ByteArray ba = ConfigManager.baAll;
			// The cursor is moved on the shared ConfigManager.baAll, so any other read relying on
			// its position must restore it.
			ba.position = tableDataOffset + dataPosition;

			CfgAccessresources data = new CfgAccessresources();
			arrData[rowIndex] = data;

			data.m_ID = id;

			// The read order must match the written column order: name, Type, Type_id, two
			// descriptions, the UI array, Number_display, new_rule.
			data.m_name = ba.Read_localize();
			data.m_Type = ba.Read_int();
			data.m_Type_id = ba.Read_int();
			data.m_Description_1 = ba.Read_localize();
			data.m_Description_2 = ba.Read_localize();
			data.m_Relation_UI = ba.Read_int_array();
			data.m_Number_display = ba.Read_int();
			data.m_new_rule = ba.Read_int();
			// ParseEx runs after the fields are set because it reads Relation_UI.
			ParseEx(data);

		}
		private int                  m_ex_relation_UI;
		private int                  m_ex_relation_UI_Son;
		// getter
		public int exRelation_UI{ get{ return m_ex_relation_UI;} }
		public int exRelation_UI_Son{ get{ return m_ex_relation_UI_Son;} }
		// 扩展列 赋值
		private static  void ParseEx(CfgAccessresources data){
			// The first two Relation_UI entries become the ex pair only when the array has at
			// least two entries. With zero or one entry both stay 0, and entries past the second
			// are ignored.
			int length = data.Relation_UI.Length;
			if(length > 1) {
				data.m_ex_relation_UI = data.Relation_UI[0];
				data.m_ex_relation_UI_Son = data.Relation_UI[1];
			}
		}

	}
}
