/*
 * Gives lazy, cached access to the rows of the fashion table held in the shared buffer
 * ConfigManager.baAll. FillBinary must run first: it records the row count, the id and offset of
 * each row, and where the string block and row data start, then moves past the table. Get, GetAll
 * and CacheAll decode a row into an instance only when it is first asked for. The DescriptionGain
 * and fashion columns wait further, until their getter is read. Every decode saves and restores
 * the buffer position, so it can happen in the middle of other reads of the same buffer.
 */
using System;
using System.Collections.Generic;

namespace Database
{
	/// <summary>
	/// One row of the fashion table, keyed by Id; rows are decoded from ConfigManager.baAll on first access.
	/// </summary>
	public class Cfgfashion
	{
		public const string fileName = "fashion";

		/// <summary>
		/// Static decode cache with one slot per row, in the order FillBinary read the ids; a null
		/// slot means that row has not been decoded yet.
		/// </summary>
		private static Cfgfashion[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		private static int[] arrID;
		/// <summary>
		/// Offset of each row relative to tableDataOffset, parallel to arrID.
		/// </summary>
		private static int[] arrRowDataPosition;

		private int m_Id;
		public int Id{ get{ return m_Id; } }
		
		private int m_Battlepower2;
		public int Battlepower2{ get{ return m_Battlepower2; } }
		
		private string m_DescriptionGain;
		/// <summary>
		/// Holds a string-block offset until the first DescriptionGain read, then becomes -2.
		/// </summary>
		private int m_DescriptionGain_ba_pos;
		public string DescriptionGain
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_DescriptionGain_ba_pos != -2 )
				{
					if( m_DescriptionGain_ba_pos == -1 ) m_DescriptionGain = "";
					else
					{
						var ba = ConfigManager.baAll;
						int pos = ba.position;
						// stringDataOffset is the absolute start of the string block recorded by
						// FillBinary, so an offset of 12 reads the string 12 positions past that
						// start.
						ba.position = stringDataOffset + m_DescriptionGain_ba_pos;
						m_DescriptionGain = ba.Read_string();
						// Restoring the position keeps this lazy read from disturbing any
						// sequential read in progress on the shared buffer.
						ba.position = pos;
					}
					m_DescriptionGain_ba_pos = -2;
				}
				return m_DescriptionGain;
			}
		}
		
		private int[] m_Icon;
		public int[] Icon{ get{ return m_Icon; } }
		
		private int m_Quality;
		public int Quality{ get{ return m_Quality; } }
		
		private int m_SubType;
		public int SubType{ get{ return m_SubType; } }
		
		private int[] m_career;
		public int[] career{ get{ return m_career; } }
		
		private int[][] m_condition;
		public int[][] condition{ get{ return m_condition; } }
		
		private int m_cost;
		public int cost{ get{ return m_cost; } }
		
		private int[] m_costItem;
		public int[] costItem{ get{ return m_costItem; } }
		
		private int[] m_costItemForever;
		public int[] costItemForever{ get{ return m_costItemForever; } }
		
		private string m_fashion;
		private int m_fashion_ba_pos;
		public string fashion
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_fashion_ba_pos != -2 )
				{
					if( m_fashion_ba_pos == -1 ) m_fashion = "";
					else
					{
						var ba = ConfigManager.baAll;
						int pos = ba.position;
						ba.position = stringDataOffset + m_fashion_ba_pos;
						m_fashion = ba.Read_string();
						ba.position = pos;
					}
					m_fashion_ba_pos = -2;
				}
				return m_fashion;
			}
		}
		
		private int m_fashionPoint;
		public int fashionPoint{ get{ return m_fashionPoint; } }
		
		private int m_fieldtype;
		public int fieldtype{ get{ return m_fieldtype; } }
		
		private int m_limitTime;
		public int limitTime{ get{ return m_limitTime; } }
		
		private string m_name;
		public string name{ get{ return m_name; } }
		
		private int[][] m_race;
		public int[][] race{ get{ return m_race; } }
		
		private int m_set;
		public int set{ get{ return m_set; } }
		
		private int m_sort;
		public int sort{ get{ return m_sort; } }
		
		private int m_sourceshop_id;
		public int sourceshop_id{ get{ return m_sourceshop_id; } }
		
		private int[] m_suits;
		public int[] suits{ get{ return m_suits; } }
		
		private int[] m_timeLimit;
		public int[] timeLimit{ get{ return m_timeLimit; } }
		
		private int m_type;
		public int type{ get{ return m_type; } }
		
		private int m_item_id;
		public int item_id{ get{ return m_item_id; } }
		
		private string[] m_model_name;
		public string[] model_name{ get{ return m_model_name; } }
		
		// on demand load properties
		public static Cfgfashion Get( int v )
		{
			// Linear search by key; null when not present.
			for(int i=0;i<_rowCount;i++)
			{
				// With duplicate ids the first match wins, and the scan is linear in the row
				// count; before FillBinary _rowCount is 0, so the loop never runs and Get returns
				// null.
				if( arrID[i] == v ) 
				{
					// Decodes the row once; later calls return the cached instance.
					if( arrData[i] == null ) ReadRow( arrID[i], i, arrRowDataPosition[i] );
					
					return arrData[i];
				}
			}
			return null;
		}

		public static Cfgfashion[] GetAll()
		{
			CacheAll();
			return arrData;
		}

		public static int rowCount{ get{ return _rowCount; } }
		private static int readedRowCount = 0;

		public static bool CacheAll()
		{
			// Returns false before FillBinary has run or after Clear.
			if( arrData == null ) return false;
			// readedRowCount counts decoded rows, so once it reaches the row count the scan is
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
			// CacheAll reports false from here until FillBinary allocates the cache again.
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
			// The header is read in a fixed order: row count, string block length and bytes, a
			// key-column flag, a key type, then one id and row offset per row, then the row data
			// length and bytes.
			_rowCount = ba.Read_int();
			
			int localStringArrayLength = ba.Read_int();
			// Offsets taken here are later applied to ConfigManager.baAll, so they line up only
			// when ba is that same buffer.
			stringDataOffset = ba.position;
			ba.position += localStringArrayLength; // skip local string array
			hasKeyColumn = ba.Read_int() == 1; // has sys_id column
			ba.Read_int(); // primary key type: int,string
			
			arrID = new int[_rowCount];
			arrRowDataPosition = new int[_rowCount];
			
			arrData = new Cfgfashion[_rowCount];
			
			int i; for (i = 0; i < _rowCount; i++)
			{
				arrID[i] = ba.Read_int();
				arrRowDataPosition[i] = ba.Read_int();
			}
			int tableDataLength = ba.Read_int();
			tableDataOffset = ba.position;
			// Leaves ba just past this table so the caller can read whatever follows it.
			ba.position += tableDataLength;
		}
		
		private static void ReadRow(int rowIndex)
		{
			ReadRow( arrID[rowIndex], rowIndex, arrRowDataPosition[rowIndex] );
		}

		private static void ReadRow(int id, int rowIndex, int dataPosition)
		{
			// Without FillBinary no row can be located, so the slot stays null and Get returns
			// null.
			if(tableDataOffset == -1) return;
			++readedRowCount;
			ByteArray ba = ConfigManager.baAll;
			int savedPosition = ba.position;
			// Example: tableDataOffset 1000 and dataPosition 40 start the row at 1000 + 40 = 1040.
			ba.position = (tableDataOffset + dataPosition);
			Cfgfashion data = new Cfgfashion();
			// The instance goes into the cache before its columns are read.
			arrData[rowIndex] = data;
			
			// Column order must match the packed row layout (assets/config/schema.txt).
			data.m_Id = id;
			// Each read advances the position, so reordering or skipping a column misaligns every
			// later one.
			data.m_Battlepower2 = ba.Read_int();
			// Only the string-block offset is stored here; the text is read in the DescriptionGain
			// getter.
			data.m_DescriptionGain_ba_pos = ba.Read_int();
			data.m_Icon = ba.Read_int_array();
			data.m_Quality = ba.Read_int();
			data.m_SubType = ba.Read_int();
			data.m_career = ba.Read_int_array();
			data.m_condition = ba.Read_int_array_2d();
			data.m_cost = ba.Read_int();
			data.m_costItem = ba.Read_int_array();
			data.m_costItemForever = ba.Read_int_array();
			data.m_fashion_ba_pos = ba.Read_int();
			data.m_fashionPoint = ba.Read_int();
			data.m_fieldtype = ba.Read_int();
			data.m_limitTime = ba.Read_int();
			data.m_name = ba.Read_localize();
			data.m_race = ba.Read_int_array_2d();
			data.m_set = ba.Read_int();
			data.m_sort = ba.Read_int();
			data.m_sourceshop_id = ba.Read_int();
			data.m_suits = ba.Read_int_array();
			data.m_timeLimit = ba.Read_int_array();
			data.m_type = ba.Read_int();
			data.m_item_id = ba.Read_int();
			data.m_model_name = ba.Read_string_array();
			// Puts the shared buffer back where the caller left it.
			ba.position = savedPosition;
		}

		/// <summary>The item that gives a fashion (item_id of its row); 0 when none.</summary>
		public static int GetItemIDByFashion(int fashionId)
		{
			// Goes through Get, so this is a linear scan that also decodes the row if needed.
			Cfgfashion row = Get(fashionId);
			return row == null ? 0 : row.item_id;
		}

		/// <summary>How many days the fashion lasts (limitTime); 0 for a permanent one.</summary>
		public int GetLimitDays()
		{
			return limitTime;
		}

		/// <summary>The model of this fashion for a race and sex: model_name[race * 2 + sex]
		/// (the first one when the row has fewer); career-specific models are not kept apart.</summary>
		public string GetModelName(int race, int sex, int career, bool isUI)
		{
			if (model_name == null || model_name.Length == 0)
				return fashion ?? "";
			// Two entries per race, with sex choosing between them: race 1 and sex 1 give index 3.
			// With only two names, index 3 is out of range and falls back to 0.
			int index = race * 2 + sex;
			if (index < 0 || index >= model_name.Length)
				index = 0;
			return model_name[index];
		}
	}
}
