using System;

namespace Database
{
/// <summary>
/// BUDDY-daily tasks 
/// </summary>
	public class Cfgbuddy_dailytask
	{
		public const string fileName = "buddy_dailytask";//file name
		private int                  m_clientSortId;
		// getter
		public int clientSortId{ get{ return m_clientSortId;} }
		public void SetClienSortId(int value){ m_clientSortId = value;}

		/// <summary>
		/// Slot i holds row i once read, and stays null until Get or CacheAll decodes it;
		/// FillBinary resets every slot to null.
		/// </summary>
		private static Cfgbuddy_dailytask[] arrData;

		private static int readedRowCount = 0;
		private static int _rowCount;
		private static int tableDataOffset = -1;
		private static int stringDataOffset = -1;
		private static bool hasKeyColumn = false;
		private static int[] arrID;
		private static int[] arrRowDataPosition;

		private int m_id;
		/// <summary>
		/// order
		/// </summary>
		private int m_sort;
		/// <summary>
		/// Description ("special characters \"#\" on : color; replace;\" \"Newline; \"^ \"Pop-up switch\", Here is a number \"[-x-]\"")
		/// </summary>
		private string m_describe;
		/// <summary>
		/// Daily element type
		/// </summary>
		private int m_useType;
		/// <summary>
		/// type parameter
		/// </summary>
		private int m_useParam1;
		/// <summary>
		/// Type parameter 2
		/// </summary>
		private int m_useParam2;
		/// <summary>
		/// quantity
		/// </summary>
		private int m_num;
		/// <summary>
		/// Is there activity
		/// </summary>
		private int m_active;

		public int id{
			get{ return m_id; }
		}
		/// <summary>
		/// order
		/// </summary>
		public int sort{
			get{ return m_sort; }
		}
		/// <summary>
		/// Description ("special characters \"#\" on : color; replace;\" \"Newline; \"^ \"Pop-up switch\", Here is a number \"[-x-]\"")
		/// </summary>
		public string describe{
			get{ return m_describe; }
		}
		/// <summary>
		/// Daily element type
		/// </summary>
		public int useType{
			get{ return m_useType; }
		}
		/// <summary>
		/// type parameter
		/// </summary>
		public int useParam1{
			get{ return m_useParam1; }
		}
		/// <summary>
		/// Type parameter 2
		/// </summary>
		public int useParam2{
			get{ return m_useParam2; }
		}
		/// <summary>
		/// quantity
		/// </summary>
		public int num{
			get{ return m_num; }
		}
		/// <summary>
		/// Is there activity
		/// </summary>
		public int active{
			get{ return m_active; }
		}



		/// <summary>
		/// Linear scan over row ids, so cost grows with row count. A miss returns null. A hit
		/// decodes that row on first access only. With duplicate ids the first match wins.
		/// </summary>
		public static Cfgbuddy_dailytask Get(int v)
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

		public static Cfgbuddy_dailytask[] GetAll()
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
			// readedRowCount counts decoded rows, so once it reaches the row count no slot can
			// still be null. Before FillBinary runs, both are zero and this returns at once.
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
		/// Layout: row count, string table size, string table, key flag, an unused int, then per
		/// row an id and a byte offset, then the row data size and the row data. The cursor ends
		/// past this table, which lets the next table follow on.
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
			arrData = new Cfgbuddy_dailytask[_rowCount];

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
			// With no FillBinary yet, the row is left null.
			if(tableDataOffset == -1)return;
			readedRowCount++;
			ByteArray ba = ConfigManager.baAll;
			// Row offsets are relative to the start of the row data. For example, tableDataOffset
			// 1000 and offset 24 put the cursor at 1024.
			ba.position = tableDataOffset + dataPosition;

			Cfgbuddy_dailytask data = new Cfgbuddy_dailytask();
			arrData[rowIndex] = data;

			data.m_id = id;

			// Fields must be read in the exact order they were written; reordering shifts every
			// later value.
			data.m_sort = ba.Read_int();
			data.m_describe = ba.Read_localize();
			data.m_useType = ba.Read_int();
			data.m_useParam1 = ba.Read_int();
			data.m_useParam2 = ba.Read_int();
			data.m_num = ba.Read_int();
			data.m_active = ba.Read_int();


		}
	}
}
