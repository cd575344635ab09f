/*
 * Reads one config table out of a shared binary buffer and decodes its rows only when asked for.
 * FillBinary must run first: it reads the row count, skips the string table, stores each row's id
 * and data offset, and notes where the row data starts before moving past it. Get finds a row by
 * id and decodes it on first use through ReadRow, which seeks ConfigManager.baAll to the row's
 * data. GetAll decodes every row still missing through CacheAll.
 */
namespace Database
{
/// <summary>
/// Access _List configuration 
/// </summary>
	public class CfgAccessresources_exp
	{
		public const string fileName = "Accessresources_exp";//file name
		/// <summary>
		/// A null entry is a row not yet decoded; ReadRow fills entries one at a time.
		/// </summary>
		private static CfgAccessresources_exp[] arrData;

		/// <summary>
		/// Counts decoded rows so CacheAll can return at once when it reaches _rowCount.
		/// </summary>
		private static int readedRowCount = 0;
		private static int _rowCount;
		/// <summary>
		/// Stays -1 until FillBinary runs, and while it is -1 ReadRow decodes nothing.
		/// </summary>
		private static int tableDataOffset = -1;
		private static int stringDataOffset = -1;
		private static bool hasKeyColumn = false;
		private static int[] arrID;
		private static int[] arrRowDataPosition;

		private int m_id;
		/// <summary>
		/// Channel picture
		/// </summary>
		private int m_icon;
		/// <summary>
		/// Name 
		/// </summary>
		private string m_name;
		/// <summary>
		/// Description 
		/// </summary>
		private string m_desc;
		/// <summary>
		/// Star 
		/// </summary>
		private int m_star;
		private int[] m_ralation_ui;

		public int id{
			get{ return m_id; }
		}
		/// <summary>
		/// Channel picture
		/// </summary>
		public int icon{
			get{ return m_icon; }
		}
		/// <summary>
		/// Name 
		/// </summary>
		public string name{
			get{ return m_name; }
		}
		/// <summary>
		/// Description 
		/// </summary>
		public string desc{
			get{ return m_desc; }
		}
		/// <summary>
		/// Star 
		/// </summary>
		public int star{
			get{ return m_star; }
		}
		public int[] ralation_ui{
			get{ return m_ralation_ui; }
		}



		public static CfgAccessresources_exp Get(int v)
		{

			// Linear scan of the ids; returns null when no row has id v.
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

		public static CfgAccessresources_exp[] GetAll()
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
			// With 3 rows all decoded, 3 >= 3 skips the loop.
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

		internal static void FillBinary(ByteArray ba)
		{
			_rowCount = ba.Read_int();
			int stringTableSize = ba.Read_int();

			stringDataOffset = ba.position;
			// Only the string table's start is kept; its bytes are skipped.
			ba.position += stringTableSize;
			hasKeyColumn = ba.Read_int() == 1;
			ba.Read_int();//skip the offset

			arrID          = new int[_rowCount];
			arrRowDataPosition = new int[_rowCount];
			arrData = new CfgAccessresources_exp[_rowCount];

			int i;
			for(i = 0; i < _rowCount; i++)
			{
				arrID[i] = ba.Read_int();//row-id
				// Offsets are relative to tableDataOffset: offset 40 with a table start of 1000
				// reads at 1040.
				arrRowDataPosition[i] = ba.Read_int();//skip the row
			}

			int rowDataTableSize = ba.Read_int();
			tableDataOffset = ba.position;
			// Leaves ba at the end of this table, ready for whatever follows.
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
			// Moves the position of the shared buffer.
			ba.position = tableDataOffset + dataPosition;

			CfgAccessresources_exp data = new CfgAccessresources_exp();
			arrData[rowIndex] = data;

			data.m_id = id;

			// Fields must be read in the binary's column order: icon, name, desc, star,
			// ralation_ui.
			data.m_icon = ba.Read_int();
			data.m_name = ba.Read_localize();
			data.m_desc = ba.Read_localize();
			data.m_star = ba.Read_int();
			data.m_ralation_ui = ba.Read_int_array();

		}
	}
}
