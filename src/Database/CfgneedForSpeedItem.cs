/*
 * Holds the needForSpeedItem table: for each ID, a logic group, an icon number, and localized
 * description and name texts. FillBinary copies the string and row sections into separate buffers
 * and records each row's key and offset. Rows are decoded on first use through Get, or all at once
 * through CacheAll, and cached in arrData. The row buffer is released once every row is decoded.
 */
namespace Database
{
	public class CfgneedForSpeedItem
	{
		public const string fileName = "needForSpeedItem";
		private static CfgneedForSpeedItem[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		private static int[] arrID;
		private static int[] arrRowDataPosition;
		private static ByteArray baTableData;
		private static ByteArray baStringData;
		private int m_id;
		private int m_logic_group_id;
		private int m_icon;
		private string m_text;
		private string m_name;
		
		/// <summary>
		/// ID(DATA,int,,,0,,)
		/// </summary>
		public int id
		{
			      get { return m_id; }
		}

		/// <summary>
		/// 逻辑内容(DATA,int,,,0,,)
		/// </summary>
		public int logic_group_id
		{
			      get { return m_logic_group_id; }
		}

		/// <summary>
		/// 道具图标(DATA,int,,,0,,)
		/// </summary>
		public int icon
		{
			      get { return m_icon; }
		}

		/// <summary>
		/// 道具说明(DATA,string,,,,,)
		/// </summary>
		public string text
		{
			      get { return m_text; }
		}

		/// <summary>
		/// 道具名字(DATA,string,,,,,)
		/// </summary>
		public string name
		{
			      get { return m_name; }
		}
		
		/// <summary>
		/// Linear search on the key column; decodes the matching row if needed and returns null
		/// when no key matches.
		/// </summary>
		public static CfgneedForSpeedItem Get(int v)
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
		
		public static CfgneedForSpeedItem[] GetAll()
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
		/// Decodes every row still missing. Returns true on both paths, whether or not any work was
		/// needed.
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
		
		/// <summary>
		/// Resets the cache and decode count but leaves the keys, offsets and buffers in place.
		/// </summary>
		internal static void Clear()
		{
			arrData = null;
			readedRowCount = 0;
		}
		
		static int readedRowCount = 0;
		
		/// <summary>
		/// Header order: row count, string section, key-column flag, one ignored int, rowCount
		/// (key, offset) pairs, row section.
		/// </summary>
		internal static void FillBinary(ByteArray ba)
		{
			_rowCount = ba.Read_int();
			baStringData = ba.ReadByteArray();
			hasKeyColumn = ba.Read_int() == 1;
			ba.Read_int();
			arrID = new int[_rowCount];
			arrRowDataPosition = new int[_rowCount];
			arrData = new CfgneedForSpeedItem[_rowCount];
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
		/// Field order in a row must match the table layout: two ints, then two localized strings.
		/// Any change to the layout must change these reads in step.
		/// </summary>
		private static void ReadRow(int id, int rowIndex, int dataPosition)
		{
			if(baTableData == null)
			{
				return;
			}
			readedRowCount++;
			baTableData.position = dataPosition;
			CfgneedForSpeedItem data = new CfgneedForSpeedItem();
			arrData[rowIndex] = data;
			data.m_id = id;
			data.m_logic_group_id = baTableData.Read_int();
			data.m_icon = baTableData.Read_int();
			data.m_text = baTableData.Read_localize();
			data.m_name = baTableData.Read_localize();
			// After the last row is decoded the buffer is dropped; later ReadRow calls return
			// early.
			if(readedRowCount >= _rowCount)
			{
				baTableData = null;
			}
		}
		
	} // CfgneedForSpeedItem
} // Database
