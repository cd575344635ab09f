/*
 * Decodes a configuration table keyed by level: FillBinary indexes the rows, and Get or CacheAll
 * decode them from ConfigManager.baAll on first use. Each row also offers two derived views.
 * ShowItemList is built once from the seven show item columns. ItemDic is a fresh dictionary of
 * experience, currency and guild rewards, built on every read.
 */
using System.Collections.Generic;

namespace Database
{
	public class CfgDailytask
	{
		public const string fileName = "Dailytask";

		private static CfgDailytask[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		private static int[] arrID;
		private static int[] arrRowDataPosition;

		private int m_level;
		public int level{ get{ return m_level; } }
		
		private int m_group;
		public int group{ get{ return m_group; } }
		
		private int[][] m_tasksub_weight;
		public int[][] tasksub_weight{ get{ return m_tasksub_weight; } }
		
		private int[][] m_taskstar_weight;
		public int[][] taskstar_weight{ get{ return m_taskstar_weight; } }
		
		private int m_reward_exp;
		public int reward_exp{ get{ return m_reward_exp; } }
		
		private int[][] m_reward_item1;
		public int[][] reward_item1{ get{ return m_reward_item1; } }
		
		private int[][] m_reward_money;
		public int[][] reward_money{ get{ return m_reward_money; } }
		
		private int[] m_reward_guild;
		public int[] reward_guild{ get{ return m_reward_guild; } }
		
		private int m_show_item1;
		public int show_item1{ get{ return m_show_item1; } }
		
		private int m_show_item2;
		public int show_item2{ get{ return m_show_item2; } }
		
		private int m_show_item3;
		public int show_item3{ get{ return m_show_item3; } }
		
		private int m_show_item4;
		public int show_item4{ get{ return m_show_item4; } }
		
		private int m_show_item5;
		public int show_item5{ get{ return m_show_item5; } }
		
		private int m_show_item6;
		public int show_item6{ get{ return m_show_item6; } }
		
		private int m_show_item7;
		public int show_item7{ get{ return m_show_item7; } }

		/// <summary>
		/// Built on the first ShowItemList read and kept for the life of the row.
		/// </summary>
		private List<int> m_show_itemList;
        private List<int> m_itemCountList;

		// on demand load properties
		public static CfgDailytask Get( int v )
		{
			for(int i=0;i<_rowCount;i++)
			{
				if( arrID[i] == v ) 
				{
					if( arrData[i] == null ) ReadRow( arrID[i], i, arrRowDataPosition[i] );
					
					return arrData[i];
				}
			}
			return null;
		}

		public static CfgDailytask[] GetAll()
		{
			CacheAll();
			return arrData;
		}

		public static int rowCount{ get{ return _rowCount; } }
		private static int readedRowCount = 0;

		public static bool CacheAll()
		{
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
			
			arrData = new CfgDailytask[_rowCount];
			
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
			// Until FillBinary has run there is no table to read, so the slot stays null.
			if(tableDataOffset == -1) return;
			++readedRowCount;
			ByteArray ba = ConfigManager.baAll;
			ba.position = (tableDataOffset + dataPosition);
			CfgDailytask data = new CfgDailytask();
			arrData[rowIndex] = data;
			
			// The row's key is stored as its level; this table has no separate id column.
			data.m_level = id;
			data.m_group = ba.Read_int();
			data.m_tasksub_weight = ba.Read_int_array_2d();
			data.m_taskstar_weight = ba.Read_int_array_2d();
			data.m_reward_exp = ba.Read_int();
			data.m_reward_item1 = ba.Read_int_array_2d();
			data.m_reward_money = ba.Read_int_array_2d();
			data.m_reward_guild = ba.Read_int_array();
			data.m_show_item1 = ba.Read_int();
			data.m_show_item2 = ba.Read_int();
			data.m_show_item3 = ba.Read_int();
			data.m_show_item4 = ba.Read_int();
			data.m_show_item5 = ba.Read_int();
			data.m_show_item6 = ba.Read_int();
			data.m_show_item7 = ba.Read_int();
		}

        public List<int> ShowItemList
        {
            get
            {
                // Built once, so later reads return the same list and any change a caller makes to
                // it persists.
                if (m_show_itemList == null)
                {
                    m_show_itemList = new List<int>();

                    // Items keep the column order from item1 to item7, and zero entries are
                    // dropped; for example, 201, 0, 305 and four zeros give [201, 305].
                    Add2ItemList(m_show_item1);
                    Add2ItemList(m_show_item2);
                    Add2ItemList(m_show_item3);
                    Add2ItemList(m_show_item4);
                    Add2ItemList(m_show_item5);
                    Add2ItemList(m_show_item6);
                    Add2ItemList(m_show_item7);
                }
                return m_show_itemList;
            }
        }

        public Dictionary<int, int> ItemDic
        {
            get
            {
                // A new dictionary is built on every read, so callers may change it, but each read
                // repeats the work.
                Dictionary<int, int> dic = new Dictionary<int,int>();
                if (reward_exp > 0)
                {
                    // Dictionary.Add throws on a repeated key, so the keys added below must differ
                    // from each other and from this one.
                    dic.Add((int)ResType.exp, reward_exp);
                }
                // Only the first money row's length is checked. Each row is read as a wealth type
                // then an amount, and ItemSet turns the type into an item id.
                if (reward_money.Length > 0 && reward_money[0].Length >= 2)
                {
                    for (int i = 0; i < reward_money.Length; i++)
                    {
                        dic.Add(ItemSet.GetWealthyItemId((WealthType)reward_money[i][0]), reward_money[i][1]);
                    }
                }
                // Enters for two or more guild values, or for a single positive one. [3] adds
                // Contribution 3, [0] adds nothing, and [0, 5] adds Contribution 0 and
                // SpecialContribution 5.
                if (reward_guild.Length > 1 || (reward_guild.Length > 0 && reward_guild[0] > 0))
                {
                    for (int i = 0; i < reward_guild.Length; i++)
                    {
                        // Only the first two positions carry meaning; values past index 1 are
                        // ignored.
                        if (i == 0)
                        {
                            dic.Add((int)ResType.Contribution, reward_guild[i]);
                        }
                        else if (i == 1)
                        {
                            dic.Add((int)ResType.SpecialContribution, reward_guild[i]);
                        }
                    }
                }
                return dic;
            }
        }

        public void Add2ItemList(int item)
        {
            // Zero marks an unused show slot. This writes to m_show_itemList, which must already
            // exist, as it does inside ShowItemList.
            if (item != 0)
            {
                m_show_itemList.Add(item);
            }
        }
	}
}
