/*
 * Gives access to the item configuration table stored in the shared ConfigManager.baAll buffer.
 * FillBinary must run first to read the row count, the id-to-offset index and the positions of the
 * string and row blocks. Get, GetAll and CacheAll then decode rows into the static arrData cache
 * as they are needed. A decoded row reads its ints, its localized desc and name and its ItemJump
 * grid at once, but keeps product and txt as string-block offsets until those properties are read.
 * GetFromDict and GetByType both work over all rows obtained from GetAll.
 */
using System;
using System.Collections.Generic;

namespace Database
{
	/// <summary>
	/// One row of the item table, keyed by id; rows are decoded from ConfigManager.baAll on first access.
	/// </summary>
	public class Cfgitem
	{
		public const string fileName = "item";

		private static Cfgitem[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		private static int[] arrID;
		private static int[] arrRowDataPosition;

		private int m_id;
		public int id{ get{ return m_id; } }
		
		private int[,] m_ItemJump;
		public int[,] ItemJump{ get{ return m_ItemJump; } }
		
		private int m_UseJumpPage;
		public int UseJumpPage{ get{ return m_UseJumpPage; } }
		
		private int m_cdGroup;
		public int cdGroup{ get{ return m_cdGroup; } }
		
		private string m_desc;
		public string desc{ get{ return m_desc; } }
		
		private int m_iconPath;
		public int iconPath{ get{ return m_iconPath; } }
		
		private int m_itemType;
		public int itemType{ get{ return m_itemType; } }
		
		private int m_level;
		public int level{ get{ return m_level; } }
		
		private int m_maxAmount;
		public int maxAmount{ get{ return m_maxAmount; } }
		
		private string m_name;
		public string name{ get{ return m_name; } }
		
		private int m_operate;
		public int operate{ get{ return m_operate; } }
		
		private int m_price;
		public int price{ get{ return m_price; } }
		
		private string m_product;
		private int m_product_ba_pos;
		public string product
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_product_ba_pos != -2 )
				{
					if( m_product_ba_pos == -1 ) m_product = "";
					else
					{
						var ba = ConfigManager.baAll;
						int pos = ba.position;
						// The offset counts from the string block start recorded in FillBinary.
						// Once the text is decoded the offset becomes -2, so each row reads the
						// buffer for this string at most once.
						ba.position = stringDataOffset + m_product_ba_pos;
						m_product = ba.Read_string();
						ba.position = pos;
					}
					m_product_ba_pos = -2;
				}
				return m_product;
			}
		}
		
		private int m_quality;
		public int quality{ get{ return m_quality; } }
		
		private string m_txt;
		private int m_txt_ba_pos;
		public string txt
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_txt_ba_pos != -2 )
				{
					if( m_txt_ba_pos == -1 ) m_txt = "";
					else
					{
						var ba = ConfigManager.baAll;
						int pos = ba.position;
						ba.position = stringDataOffset + m_txt_ba_pos;
						m_txt = ba.Read_string();
						ba.position = pos;
					}
					m_txt_ba_pos = -2;
				}
				return m_txt;
			}
		}
		
		private int m_useMaxCount;
		public int useMaxCount{ get{ return m_useMaxCount; } }
		
		private int m_useParam1;
		public int useParam1{ get{ return m_useParam1; } }
		
		private int m_useParam2;
		public int useParam2{ get{ return m_useParam2; } }
		
		private int m_useParam3;
		public int useParam3{ get{ return m_useParam3; } }
		
		private int m_useParam4;
		public int useParam4{ get{ return m_useParam4; } }
		
		private int m_usePlayerClass;
		public int usePlayerClass{ get{ return m_usePlayerClass; } }
		
		private int m_useType;
		public int useType{ get{ return m_useType; } }
		
		private int m_usefulLife;
		public int usefulLife{ get{ return m_usefulLife; } }
		
		// on demand load properties
		public static Cfgitem Get( int v )
		{
			// Linear search by key; null when not present.
			for(int i=0;i<_rowCount;i++)
			{
				// Ids are scanned in table order, so for a repeated id this returns the first row,
				// while GetFromDict keeps the last.
				if( arrID[i] == v ) 
				{
					if( arrData[i] == null ) ReadRow( arrID[i], i, arrRowDataPosition[i] );
					
					return arrData[i];
				}
			}
			return null;
		}

		public static Cfgitem[] GetAll()
		{
			CacheAll();
			return arrData;
		}

		public static int rowCount{ get{ return _rowCount; } }
		private static int readedRowCount = 0;

		public static bool CacheAll()
		{
			if( arrData == null ) return false;
			if( (readedRowCount >= _rowCount) ) return true;

			for (int i = 0; i < _rowCount; i++)
			{
				if( arrData[i] == null ) ReadRow( arrID[i], i, arrRowDataPosition[i] );
			}
			return true;
		}

		internal static void Clear()
		{
			// arrID and the row offsets survive Clear. GetFromDict sees the null arrData as a
			// changed source and rebuilds its dictionary.
			arrData = null;
			readedRowCount = 0;
		}

		private static int tableDataOffset = -1;
		private static int stringDataOffset = -1;
		
		/// <summary>
		/// Reads the header and id-to-offset index; row bytes are decoded on demand.
		/// </summary>
		internal static void FillBinary(ByteArray ba)
		{
			_rowCount = ba.Read_int();
			
			int localStringArrayLength = ba.Read_int();
			// This records the start of the string block that the lazy product and txt getters
			// later add their offsets to.
			stringDataOffset = ba.position;
			ba.position += localStringArrayLength; // skip local string array
			hasKeyColumn = ba.Read_int() == 1; // has sys_id column
			ba.Read_int(); // primary key type: int,string
			
			arrID = new int[_rowCount];
			arrRowDataPosition = new int[_rowCount];
			
			arrData = new Cfgitem[_rowCount];
			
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
			if(tableDataOffset == -1) return;
			++readedRowCount;
			ByteArray ba = ConfigManager.baAll;
			int savedPosition = ba.position;
			// Row offsets are relative to the row block, so tableDataOffset 500 and dataPosition
			// 40 start decoding at byte 540.
			ba.position = (tableDataOffset + dataPosition);
			Cfgitem data = new Cfgitem();
			arrData[rowIndex] = data;
			
			// Column order must match the packed row layout (assets/config/schema.txt).
			data.m_id = id;
			// TableConvert.ToRect turns the two-dimensional data read here into the int[,] that
			// ItemJump returns.
			data.m_ItemJump = TableConvert.ToRect(ba.Read_int_array_2d());
			data.m_UseJumpPage = ba.Read_int();
			data.m_cdGroup = ba.Read_int();
			data.m_desc = ba.Read_localize();
			data.m_iconPath = ba.Read_int();
			data.m_itemType = ba.Read_int();
			data.m_level = ba.Read_int();
			data.m_maxAmount = ba.Read_int();
			data.m_name = ba.Read_localize();
			data.m_operate = ba.Read_int();
			data.m_price = ba.Read_int();
			// Only the offsets of product and txt are read here; their text stays in the string
			// block until those properties are used.
			data.m_product_ba_pos = ba.Read_int();
			data.m_quality = ba.Read_int();
			data.m_txt_ba_pos = ba.Read_int();
			data.m_useMaxCount = ba.Read_int();
			data.m_useParam1 = ba.Read_int();
			data.m_useParam2 = ba.Read_int();
			data.m_useParam3 = ba.Read_int();
			data.m_useParam4 = ba.Read_int();
			data.m_usePlayerClass = ba.Read_int();
			data.m_useType = ba.Read_int();
			data.m_usefulLife = ba.Read_int();
			ba.position = savedPosition;
		}

		/// <summary>
		/// Built by GetFromDict; s_dictSource records which arrData array the dictionary was built
		/// from.
		/// </summary>
		private static Dictionary<int, Cfgitem> s_dict;
		private static Cfgitem[] s_dictSource;

		/// <summary>The row of an item id, found through a dictionary built on first use.</summary>
		public static Cfgitem GetFromDict(int id)
		{
			// The dictionary is rebuilt on first use and whenever arrData is a different array.
			// After Clear, GetAll returns null, the new dictionary stays empty and lookups give
			// null until FillBinary allocates a new array, which triggers another rebuild.
			if (s_dict == null || s_dictSource != arrData)
			{
				s_dictSource = arrData;
				s_dict = new Dictionary<int, Cfgitem>();
				Cfgitem[] all = GetAll();
				// Keys come from arrID at the same index. A repeated id overwrites its earlier
				// entry, so the last row with that id is kept.
				if (all != null)
					for (int i = 0; i < all.Length; i++)
						if (all[i] != null) s_dict[arrID[i]] = all[i];
			}
			Cfgitem row;
			// An id missing from the table yields null rather than an exception.
			return s_dict.TryGetValue(id, out row) ? row : null;
		}

		/// <summary>The items of an item type, in table order.</summary>
		public static List<Cfgitem> GetByType(int type)
		{
			List<Cfgitem> list = new List<Cfgitem>();
			Cfgitem[] all = GetAll();
			if (all != null)
				for (int i = 0; i < all.Length; i++)
					if (all[i] != null && all[i].itemType == type) list.Add(all[i]);
			// A new list is built on each call, after every row has been decoded. It is empty when
			// no row has the type or no table is loaded.
			return list;
		}
	}
}
