/*
 * Decodes cost rows from a binary config buffer on demand. FillBinary reads the header and the
 * ID-to-offset index into static arrays, and Get, GetAll and CacheAll decode each row's integer
 * columns from ConfigManager.baAll once and cache the row in arrData.
 */
namespace Database
{
	public class Cfgcost
	{
		internal static void Clear()
		{
			arrData = null;
			readedRowCount = 0;
		}

		internal static void FillBinary(ByteArray ba)
		{
			// Fields must be read in this order: count, string block length and block, key flag,
			// one skipped int, the index pairs, then the row block length and block.
			_rowCount = ba.Read_int();
			int _stringDataLength = ba.Read_int();
			stringDataOffset = ba.position;
			ba.position += _stringDataLength;
			hasKeyColumn = (ba.Read_int() == 1);
			ba.Read_int();
			arrID = new int[_rowCount];
			arrRowDataPosition = new int[_rowCount];
			arrData = new Cfgcost[_rowCount];

			for (int i = 0; i < _rowCount; i++)
			{
				arrID[i] = ba.Read_int();
				arrRowDataPosition[i] = ba.Read_int();
			}

			int _tableDataLength = ba.Read_int();
			tableDataOffset = ba.position;
			ba.position += _tableDataLength;
		}

		/// <summary>
		/// Linear lookup by ID that decodes the matching row on first use; if no ID matches it
		/// returns null.
		/// </summary>
		public static Cfgcost Get(int v)
		{
			for (int i = 0; i < _rowCount; i++)
			{
				if (arrID[i] == v)
				{
					if (arrData[i] == null)
					{
						ReadRow(arrID[i], i, arrRowDataPosition[i]);
					}
					return arrData[i];
				}
			}
			return null;
		}

		public static Cfgcost[] GetAll()
		{
			CacheAll();
			return arrData;
		}

		public static int rowCount
		{
			get { return _rowCount; }
		}

		public static bool CacheAll()
		{
			// Returns true on every path; the counter only lets the loop be skipped after all rows
			// are decoded.
			if (readedRowCount >= _rowCount)
				return true;
			
			for (int i = 0; i < _rowCount; i++)
			{
				if (arrData[i] == null)
				{
					ReadRow(arrID[i], i, arrRowDataPosition[i]);
				}
			}
			return true;
		}

		public const string fileName = "cost";
		static Cfgcost[] arrData;
		static int _rowCount;
		static bool hasKeyColumn;
		static int[] arrID;
		static int[] arrRowDataPosition;
		static int readedRowCount = 0;
		static int tableDataOffset = -1;
		static int stringDataOffset = -1;

		/// <summary>
		/// Looks up the row's ID and data offset by index and decodes the row.
		/// </summary>
		static void ReadRow(int rowIndex)
		{
			ReadRow(arrID[rowIndex], rowIndex, arrRowDataPosition[rowIndex]);
		}

		static void ReadRow(int id, int rowIndex, int dataPosition)
		{
			// A -1 offset means FillBinary has not run, so nothing is read and the slot stays
			// null.
			if(tableDataOffset == -1) return;
			readedRowCount++;

			ByteArray ba = ConfigManager.baAll;
			// This moves the shared buffer's position. The reads below must match the column order
			// of each row, ending with ItemSourceCode.
			ba.position = tableDataOffset + dataPosition;
			Cfgcost data = new Cfgcost();
			arrData[rowIndex] = data;
			data.m_id = id;
			data.m_itemid = ba.Read_int();
			data.m_number = ba.Read_int();
			data.m_InternalPurchase = ba.Read_int();
			data.m_diamond = ba.Read_int();
			data.m_bind_diamond = ba.Read_int();
			data.m_use_integral = ba.Read_int();
			data.m_limit_buy = ba.Read_int();
			data.m_buy_reset = ba.Read_int();
			data.m_coinUseCode = ba.Read_int();
            data.m_ItemSourceCode = ba.Read_int();
        }

//--#field

        int m_id;
        public int id{get{return m_id;}}
        
        int m_itemid;
        public int itemid{get{return m_itemid;}}
        
        int m_number;
        public int number{get{return m_number;}}
        
        int m_InternalPurchase;
        public int InternalPurchase{get{return m_InternalPurchase;}}
        
        int m_diamond;
        public int diamond{get{return m_diamond;}}
        
        int m_bind_diamond;
        public int bind_diamond{get{return m_bind_diamond;}}
        
        int m_use_integral;
        public int use_integral{get{return m_use_integral;}}
        
        int m_limit_buy;
        public int limit_buy{get{return m_limit_buy;}}
        
        int m_buy_reset;
        public int buy_reset{get{return m_buy_reset;}}

        int m_coinUseCode;
        public int coinUseCode { get { return m_coinUseCode; } }
        

        int m_ItemSourceCode;
        public int ItemSourceCode { get { return m_ItemSourceCode; } }

    }
}
