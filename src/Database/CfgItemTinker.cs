/*
 * Holds the ItemTinker recipe rows of a packed config buffer and decodes each row only when it is
 * first requested. FillBinary runs first. It reads the row count and the id and row-offset index,
 * and records where the string block and the row data start. ReadRow later seeks into
 * ConfigManager.baAll at those offsets and converts the cost column into Materialcost entries.
 * GetDataIndexByType, GetMakeEquimentList and GetSuitList each call GetAll, so each decodes every
 * row before filtering. They then group the rows by type, group and sub_type.
 */
using System;
using System.Collections.Generic;

namespace Database
{
	/// <summary>
	/// One row of the ItemTinker table, keyed by id; rows are decoded from ConfigManager.baAll on first access.
	/// </summary>
	public class CfgItemTinker
	{
		public const string fileName = "ItemTinker";

		/// <summary>
		/// Row cache, parallel to arrID and arrRowDataPosition. A null entry is a row not yet
		/// decoded.
		/// </summary>
		private static CfgItemTinker[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		private static int[] arrID;
		private static int[] arrRowDataPosition;

		private int m_id;
		public int id{ get{ return m_id; } }
		
		/// <summary>
		/// Built once in ReadRow by TableConvert.ToMaterialcosts from the raw two-dimensional cost
		/// column.
		/// </summary>
		private Materialcost[] m_NeedItem;
		public Materialcost[] NeedItem{ get{ return m_NeedItem; } }
		
		private int m_Occupation;
		public int Occupation{ get{ return m_Occupation; } }
		
		private int m_Quality;
		public int Quality{ get{ return m_Quality; } }
		
		private string m_Sub_Groupname;
		public string Sub_Groupname{ get{ return m_Sub_Groupname; } }
		
		private int m_itemid;
		public int itemid{ get{ return m_itemid; } }
		
		private int m_level;
		public int level{ get{ return m_level; } }
		
		private int m_maxchange_day;
		public int maxchange_day{ get{ return m_maxchange_day; } }
		
		private string m_name;
		/// <summary>
		/// Holds an offset into the string block until the name getter reads the text and replaces
		/// it with -2.
		/// </summary>
		private int m_name_ba_pos;
		public string name
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_name_ba_pos != -2 )
				{
					if( m_name_ba_pos == -1 ) m_name = "";
					else
					{
						var ba = ConfigManager.baAll;
						int pos = ba.position;
						ba.position = stringDataOffset + m_name_ba_pos;
						m_name = ba.Read_string();
						ba.position = pos;
					}
					m_name_ba_pos = -2;
				}
				return m_name;
			}
		}
		
		private int m_openlv;
		public int openlv{ get{ return m_openlv; } }
		
		private int[][] m_payItem;
		public int[][] payItem{ get{ return m_payItem; } }
		
		private int m_sourceType;
		public int sourceType{ get{ return m_sourceType; } }
		
		private string m_subgroupname;
		public string subgroupname{ get{ return m_subgroupname; } }
		
		private int m_type;
		public int type{ get{ return m_type; } }
		
		private int m_sub_type;
		public int sub_type{ get{ return m_sub_type; } }
		
		private int m_group;
		public int group{ get{ return m_group; } }
		
		// on demand load properties
		public static CfgItemTinker Get( int v )
		{
			// Linear search by key; null when not present.
			for(int i=0;i<_rowCount;i++)
			{
				if( arrID[i] == v ) 
				{
					// Only the first lookup decodes the row; later calls reuse the cached object.
					if( arrData[i] == null ) ReadRow( arrID[i], i, arrRowDataPosition[i] );
					
					return arrData[i];
				}
			}
			return null;
		}

		public static CfgItemTinker[] GetAll()
		{
			CacheAll();
			return arrData;
		}

		public static int rowCount{ get{ return _rowCount; } }
		private static int readedRowCount = 0;

		public static bool CacheAll()
		{
			if( arrData == null ) return false;
			// When readedRowCount reaches the row count, every row has been read, so the scan is
			// skipped.
			if( (readedRowCount >= _rowCount) ) return true;

			for (int i = 0; i < _rowCount; i++)
			{
				if( arrData[i] == null ) ReadRow( arrID[i], i, arrRowDataPosition[i] );
			}
			return true;
		}

		internal static void Clear()
		{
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
			stringDataOffset = ba.position;
			ba.position += localStringArrayLength; // skip local string array
			hasKeyColumn = ba.Read_int() == 1; // has sys_id column
			ba.Read_int(); // primary key type: int,string
			
			arrID = new int[_rowCount];
			arrRowDataPosition = new int[_rowCount];
			
			arrData = new CfgItemTinker[_rowCount];
			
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
			ba.position = (tableDataOffset + dataPosition);
			CfgItemTinker data = new CfgItemTinker();
			arrData[rowIndex] = data;
			
			// Column order must match the packed row layout (assets/config/schema.txt).
			data.m_id = id;
			// The conversion runs at decode time, so NeedItem holds the converted entries rather
			// than the raw arrays.
			data.m_NeedItem = TableConvert.ToMaterialcosts(ba.Read_int_array_2d());
			data.m_Occupation = ba.Read_int();
			data.m_Quality = ba.Read_int();
			data.m_Sub_Groupname = ba.Read_localize();
			data.m_itemid = ba.Read_int();
			data.m_level = ba.Read_int();
			data.m_maxchange_day = ba.Read_int();
			// Only the offset is read here. The text comes from the string block when name is
			// first read.
			data.m_name_ba_pos = ba.Read_int();
			data.m_openlv = ba.Read_int();
			data.m_payItem = ba.Read_int_array_2d();
			data.m_sourceType = ba.Read_int();
			data.m_subgroupname = ba.Read_localize();
			data.m_type = ba.Read_int();
			data.m_sub_type = ba.Read_int();
			data.m_group = ba.Read_int();
			ba.position = savedPosition;
		}

		/// <summary>One suit of a category of equipment recipes: its index (sub_type) and rows.</summary>
		public class MakeEquimentInfo
		{
			/// <summary>
			/// Holds the sub_type shared by every row in m_equimentList.
			/// </summary>
			public int m_index;
			public List<CfgItemTinker> m_equimentList = new List<CfgItemTinker>();
		}

		/// <summary>The row ids of the recipes of a type, grouped by their group column.</summary>
		public static void GetDataIndexByType(int type, out Dictionary<int, List<int>> data)
		{
			// The dictionary is created before the null check, so callers get an empty dictionary
			// when no table is loaded.
			data = new Dictionary<int, List<int>>();
			CfgItemTinker[] all = GetAll();
			if (all == null)
				return;
			for (int i = 0; i < all.Length; i++)
			{
				CfgItemTinker r = all[i];
				// Rows of other types are skipped. A null entry is a row that ReadRow could not
				// decode because no table offset was set.
				if (r == null || r.type != type)
					continue;
				List<int> list;
				// For example, rows with ids 5, 9 and 7 of the requested type and groups 2, 2 and
				// 3 give {2: [5, 9], 3: [7]}, with ids kept in file order.
				if (!data.TryGetValue(r.group, out list))
					data[r.group] = list = new List<int>();
				list.Add(r.m_id);
			}
		}

		/// <summary>The equipment recipes of a type by group, each group split into suits by sub_type.</summary>
		public static void GetMakeEquimentList(int type, out Dictionary<int, List<MakeEquimentInfo>> dataGroup)
		{
			dataGroup = new Dictionary<int, List<MakeEquimentInfo>>();
			CfgItemTinker[] all = GetAll();
			if (all == null)
				return;
			for (int i = 0; i < all.Length; i++)
			{
				CfgItemTinker r = all[i];
				if (r == null || r.type != type)
					continue;
				List<MakeEquimentInfo> suits;
				if (!dataGroup.TryGetValue(r.group, out suits))
					dataGroup[r.group] = suits = new List<MakeEquimentInfo>();
				// Find scans the suits of this group linearly, and suits keep the order in which
				// their sub_type first appears.
				MakeEquimentInfo info = suits.Find(s => s.m_index == r.sub_type);
				if (info == null)
				{
					// For example, sub_types 1, 1 and 4 in one group give two suits: index 1 with
					// two rows and index 4 with one.
					info = new MakeEquimentInfo();
					info.m_index = r.sub_type;
					suits.Add(info);
				}
				info.m_equimentList.Add(r);
			}
		}

		/// <summary>The recipes of a suit (sub_type).</summary>
		public static List<CfgItemTinker> GetSuitList(int index)
		{
			List<CfgItemTinker> list = new List<CfgItemTinker>();
			CfgItemTinker[] all = GetAll();
			// Matches sub_type across every type and group, unlike the two grouping methods above.
			if (all != null)
				for (int i = 0; i < all.Length; i++)
					if (all[i] != null && all[i].sub_type == index) list.Add(all[i]);
			// The list is empty, not null, when nothing matches or no table is loaded.
			return list;
		}
	}
}
