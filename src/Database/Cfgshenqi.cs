/*
 * Holds shenqi rows as a static table read from a packed binary buffer. FillBinary records each
 * row's id and byte offset, and rows are decoded from ConfigManager.baAll on first use and kept in
 * arrData. Attribute columns are read as 2D float arrays and turned into TProperty arrays by
 * TableConvert.ToProperties. Cost columns are read as 2D int arrays and turned into Materialcost
 * arrays by TableConvert.ToMaterialcosts. Lookups by shenqi_id and level, or by level alone, first
 * decode every row through GetAll and then scan the rows in table order.
 */
using System;
using System.Collections.Generic;

namespace Database
{
	/// <summary>
	/// One row of the shenqi table, keyed by id; rows are decoded from ConfigManager.baAll on first access.
	/// </summary>
	public class Cfgshenqi
	{
		public const string fileName = "shenqi";

		private static Cfgshenqi[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		private static int[] arrID;
		private static int[] arrRowDataPosition;

		private int m_id;
		public int id{ get{ return m_id; } }
		
		private TProperty[] m_AssassinAttribute;
		public TProperty[] AssassinAttribute{ get{ return m_AssassinAttribute; } }
		
		private TProperty[] m_MechanicAttribute;
		public TProperty[] MechanicAttribute{ get{ return m_MechanicAttribute; } }
		
		private Materialcost[] m_NeedItem;
		public Materialcost[] NeedItem{ get{ return m_NeedItem; } }
		
		private Materialcost[] m_NeedMoney;
		public Materialcost[] NeedMoney{ get{ return m_NeedMoney; } }
		
		private TProperty[] m_PaladinAttribute;
		public TProperty[] PaladinAttribute{ get{ return m_PaladinAttribute; } }
		
		private TProperty[] m_SoulReaperAttribute;
		public TProperty[] SoulReaperAttribute{ get{ return m_SoulReaperAttribute; } }
		
		private TProperty[] m_WizardAttribute;
		public TProperty[] WizardAttribute{ get{ return m_WizardAttribute; } }
		
		private int m_level;
		public int level{ get{ return m_level; } }
		
		private string m_name;
		public string name{ get{ return m_name; } }
		
		private int[] m_skill;
		public int[] skill{ get{ return m_skill; } }
		
		private int m_shenqi_id;
		public int shenqi_id{ get{ return m_shenqi_id; } }
		
		// on demand load properties
		public static Cfgshenqi Get( int v )
		{
			// Linear search by key; null when not present.
			for(int i=0;i<_rowCount;i++)
			{
				if( arrID[i] == v ) 
				{
					// The first lookup of an id decodes that row, and later lookups return the
					// same object.
					if( arrData[i] == null ) ReadRow( arrID[i], i, arrRowDataPosition[i] );
					
					return arrData[i];
				}
			}
			return null;
		}

		public static Cfgshenqi[] GetAll()
		{
			CacheAll();
			return arrData;
		}

		public static int rowCount{ get{ return _rowCount; } }
		private static int readedRowCount = 0;

		public static bool CacheAll()
		{
			if( arrData == null ) return false;
			// Once as many rows have been decoded as the table holds, every slot is filled and the
			// loop is skipped.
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
			
			arrData = new Cfgshenqi[_rowCount];
			
			int i; for (i = 0; i < _rowCount; i++)
			{
				arrID[i] = ba.Read_int();
				arrRowDataPosition[i] = ba.Read_int();
			}
			int tableDataLength = ba.Read_int();
			// Row offsets from the index are relative to this position; for example, data starting
			// at 500 and a row offset of 36 means that row is read at 536.
			tableDataOffset = ba.position;
			ba.position += tableDataLength;
		}
		
		private static void ReadRow(int rowIndex)
		{
			ReadRow( arrID[rowIndex], rowIndex, arrRowDataPosition[rowIndex] );
		}

		private static void ReadRow(int id, int rowIndex, int dataPosition)
		{
			// Until FillBinary has run no row can be located, so the slot stays null.
			if(tableDataOffset == -1) return;
			++readedRowCount;
			ByteArray ba = ConfigManager.baAll;
			// The shared buffer's cursor is saved and restored at the end, so decoding a row
			// leaves other readers where they were.
			int savedPosition = ba.position;
			ba.position = (tableDataOffset + dataPosition);
			Cfgshenqi data = new Cfgshenqi();
			arrData[rowIndex] = data;
			
			// Column order must match the packed row layout (assets/config/schema.txt).
			data.m_id = id;
			// Each read advances the cursor, so reordering these lines would decode every later
			// column from the wrong bytes.
			data.m_AssassinAttribute = TableConvert.ToProperties(ba.Read_float_array_2d());
			data.m_MechanicAttribute = TableConvert.ToProperties(ba.Read_float_array_2d());
			data.m_NeedItem = TableConvert.ToMaterialcosts(ba.Read_int_array_2d());
			data.m_NeedMoney = TableConvert.ToMaterialcosts(ba.Read_int_array_2d());
			data.m_PaladinAttribute = TableConvert.ToProperties(ba.Read_float_array_2d());
			data.m_SoulReaperAttribute = TableConvert.ToProperties(ba.Read_float_array_2d());
			data.m_WizardAttribute = TableConvert.ToProperties(ba.Read_float_array_2d());
			data.m_level = ba.Read_int();
			data.m_name = ba.Read_localize();
			data.m_skill = ba.Read_int_array();
			data.m_shenqi_id = ba.Read_int();
			ba.position = savedPosition;
		}


		/// <summary>The row whose shenqi_id is shenqi_id and level is level; null when there is none.</summary>
		public static Cfgshenqi GetByIdAndLevel(int shenqi_id, int level)
		{
			// GetAll decodes every row the first time it is called, so the first lookup pays for
			// the whole table.
			Cfgshenqi[] all = GetAll();
			// all is null before FillBinary and after Clear, and a slot can still be null if
			// ReadRow returned early; that is why each row is checked.
			if (all != null)
				for (int i = 0; i < all.Length; i++)
					if (all[i] != null && all[i].shenqi_id == shenqi_id && all[i].level == level) return all[i];
			// The first match in table order wins, so a repeated shenqi_id and level pair hides
			// any later row.
			return null;
		}

		/// <summary>The rows whose level is lv, in table order.</summary>
		public static List<Cfgshenqi> GetByLevel(int lv)
		{
			// A new list is built on each call, so callers may change it. It is empty when no row
			// has level lv or the table is not loaded.
			List<Cfgshenqi> list = new List<Cfgshenqi>();
			Cfgshenqi[] all = GetAll();
			if (all != null)
				for (int i = 0; i < all.Length; i++)
					if (all[i] != null && all[i].level == lv) list.Add(all[i]);
			return list;
		}
	}
}
