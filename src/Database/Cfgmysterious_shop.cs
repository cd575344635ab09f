/*
 * Holds the rows of the mysterious_shop table, decoded from the shared blob ConfigManager.baAll.
 * FillBinary reads only the header: the row count, each row's key and byte offset, and the start
 * of the string and row sections, which it then skips. ReadRow decodes a row on demand and caches
 * it in arrData, driven by Get for one key or by CacheAll for every row. GetByLevel and
 * GetByLevelAndId cache all rows and then scan them in order. Until FillBinary runs, _rowCount is
 * 0, so lookups find nothing.
 */
using System.Collections.Generic;

namespace Database
{
	public class Cfgmysterious_shop
	{
		public const string fileName = "mysterious_shop";
		private static Cfgmysterious_shop[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		/// <summary>
		/// Key of each row, taken from the table's first column (lvl_phase) and kept in file order;
		/// Get compares against this, not against only_id.
		/// </summary>
		private static int[] arrID;
		/// <summary>
		/// Offset of each row's data, counted from tableDataOffset, not from the start of the blob.
		/// </summary>
		private static int[] arrRowDataPosition;
		private int m_lvl_phase;
		private int m_only_id;
		private int m_itemid;
		private int m_lvl_min;
		private int m_lvl_max;
		private int m_money_type;
		private int m_money;
		private int m_limit_number;
		private int m_weight1;
		private string m_Discount;
		private int m_mark;
		
		/// <summary>
		/// 阶段编号(DATA,冲突,NULL,NULL,,,唯一)
		/// </summary>
		public int lvl_phase
		{
			      get { return m_lvl_phase; }
		}

		/// <summary>
		/// 唯一ID(DATA,RAN,NULL,NULL,0,,唯一)
		/// </summary>
		public int only_id
		{
			      get { return m_only_id; }
		}

		/// <summary>
		/// 物品ID(DATA,冲突的先决条件:ITEM处有下限值必须要有,item,,0,监禁千里走急使用一个编号)
		/// </summary>
		public int itemid
		{
			      get { return m_itemid; }
		}

		/// <summary>
		/// 等级下限(DATA,RAN,NULL,NULL,0,,数字，无上限)
		/// </summary>
		public int lvl_min
		{
			      get { return m_lvl_min; }
		}

		/// <summary>
		/// 等级上限(DATA,RAN,NULL,NULL,0,,数字，无上限)
		/// </summary>
		public int lvl_max
		{
			      get { return m_lvl_max; }
		}

		/// <summary>
		/// 货币消耗类型(DATA,NULL,NULL,NULL,,,6/2/20)
		/// </summary>
		public int money_type
		{
			      get { return m_money_type; }
		}

		/// <summary>
		/// 货币消耗(DATA,数字,NULL,NULL,,,数字)
		/// </summary>
		public int money
		{
			      get { return m_money; }
		}

		/// <summary>
		/// 限购数量(DATA,数字,NULL,NULL,,,1/2/3/4/5)
		/// </summary>
		public int limit_number
		{
			      get { return m_limit_number; }
		}

		/// <summary>
		/// 权重(DATA,数字,NULL,NULL,,,数字，无上限)
		/// </summary>
		public int weight1
		{
			      get { return m_weight1; }
		}

		/// <summary>
		/// 折扣(DATA,数字,NULL,NULL,,,0.1~1.0)
		/// </summary>
		public string Discount
		{
			      get { return m_Discount; }
		}

		/// <summary>
		/// 标记(DATA,数字,NULL,NULL,1,,"1/2")
		/// </summary>
		public int mark
		{
			      get { return m_mark; }
		}
		
		/// <summary>
		/// Linear search that returns the first row whose key equals v, decoding it on first
		/// access; null when no row has that key.
		/// </summary>
		public static Cfgmysterious_shop Get(int v)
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
		
		public static Cfgmysterious_shop[] GetAll()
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
		/// Returns at once when the count of decoded rows has reached the row count; otherwise
		/// decodes every row still null. Both paths return true.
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
		/// Drops the cached rows and resets the decode count. The key and offset arrays and the
		/// section offsets are kept.
		/// </summary>
		internal static void Clear()
		{
			arrData = null;
			readedRowCount = 0;
		}
		
		/// <summary>
		/// Counts ReadRow calls since the last Clear; CacheAll compares it with _rowCount to skip
		/// work.
		/// </summary>
		static int readedRowCount = 0;
		static int tableDataOffset = -1;
		static int stringDataOffset = -1;
		/// <summary>
		/// Reads, in order: row count, string section length (skipped, start kept in
		/// stringDataOffset), key-column flag, one header int, then rowCount pairs of (key, row
		/// offset), and finally the row section length (skipped, start kept in tableDataOffset).
		/// Nothing in the row section is decoded here.
		/// </summary>
		internal static void FillBinary(ByteArray ba)
		{
			_rowCount = ba.Read_int();
			int stringBytesLength = ba.Read_int();
			stringDataOffset = ba.position;
			ba.position += stringBytesLength;
			hasKeyColumn = ba.Read_int() == 1;
			int headerOffset = ba.Read_int();
			arrID = new int[_rowCount];
			arrRowDataPosition = new int[_rowCount];
			arrData = new Cfgmysterious_shop[_rowCount];
			for(int i = 0; i < _rowCount; i++)
			{
				arrID[i] = ba.Read_int();
				arrRowDataPosition[i] = ba.Read_int();
			}
			int lengthBytesLength = ba.Read_int();
			tableDataOffset = ba.position;
			ba.position += lengthBytesLength;
		}
		
		private static void ReadRow(int rowIndex)
		{
			ReadRow(arrID[rowIndex],rowIndex,arrRowDataPosition[rowIndex]);
		}
		
		/// <summary>
		/// Moves the shared baAll cursor to the row's start, so any other reader of baAll must set
		/// its own position before reading.
		/// </summary>
		private static void ReadRow(int id, int rowIndex, int dataPosition)
		{
			if(tableDataOffset == -1)
			{
				return;
			}
			readedRowCount++;
			ByteArray ba = ConfigManager.baAll;
			ba.position = tableDataOffset + dataPosition;
			Cfgmysterious_shop data = new Cfgmysterious_shop();
			arrData[rowIndex] = data;
			// The key column is not stored in the row bytes; the first field read from the row is
			// only_id.
			data.m_lvl_phase = id;
			data.m_only_id = ba.Read_int();
			data.m_itemid = ba.Read_int();
			data.m_lvl_min = ba.Read_int();
			data.m_lvl_max = ba.Read_int();
			data.m_money_type = ba.Read_int();
			data.m_money = ba.Read_int();
			data.m_limit_number = ba.Read_int();
			data.m_weight1 = ba.Read_int();
			// Discount is read as a localized string, not as a number, so callers must parse it
			// themselves.
			data.m_Discount = ba.Read_localize();
			data.m_mark = ba.Read_int();
		}

		/// <summary>
		/// Returns every row whose phase equals id, in file order; an empty list if none match.
		/// </summary>
		public static List<Cfgmysterious_shop> GetByLevel(int id)
		{
			if(!CacheAll())
			{
				return null;
			}
			// A phase of 0 yields null rather than an empty list.
			if(id == 0)
			{
				return null;
			}
			List<Cfgmysterious_shop> list = new List<Cfgmysterious_shop>();
			for(int i = 0; i < _rowCount; i++)
			{
				if(arrData[i].m_lvl_phase == id)
				{
					list.Add(arrData[i]);
				}
			}
			return list;
		}

		/// <summary>
		/// Returns the first row matching both the phase and the item ID, or null. An item ID of 0
		/// returns null without scanning.
		/// </summary>
		public static Cfgmysterious_shop GetByLevelAndId(int level, int id)
		{
			if(!CacheAll())
			{
				return null;
			}
			if(id == 0)
			{
				return null;
			}
			for(int i = 0; i < _rowCount; i++)
			{
				if(arrData[i].m_lvl_phase == level && arrData[i].m_itemid == id)
				{
					return arrData[i];
				}
			}
			return null;
		}
		
} // Cfgmysterious_shop
} // Database
///阶段编号|唯一ID|物品ID|等级下限|等级上限|货币消耗类型|货币消耗|限购数量|权重|折扣|标记

///阶段编号(DATA,冲突,NULL,NULL,,,唯一)|唯一ID(DATA,RAN,NULL,NULL,0,,唯一)|物品ID(DATA,冲突的先决条件:ITEM处有下限值必须要有,item,,0,监禁千里走急使用一个编号)|等级下限(DATA,RAN,NULL,NULL,0,,数字，无上限)|等级上限(DATA,RAN,NULL,NULL,0,,数字，无上限)|货币消耗类型(DATA,NULL,NULL,NULL,,,6/2/20)|货币消耗(DATA,数字,NULL,NULL,,,数字)|限购数量(DATA,数字,NULL,NULL,,,1/2/3/4/5)|权重(DATA,数字,NULL,NULL,,,数字，无上限)|折扣(DATA,数字,NULL,NULL,,,0.1~1.0)|标记(DATA,数字,NULL,NULL,1,,"1/2")
