/*
 * Holds the monster table decoded lazily from ConfigManager.baAll. FillBinary records ids, row
 * offsets and the starts of the string and row blocks; Get, CacheAll or GetAll then decode a row
 * through ReadRow on first need, and Icon and modelPath are read from the string block only when
 * first asked for. GetFromDict adds a dictionary lookup built from a full decode of the table and
 * rebuilt whenever the row array is replaced.
 */
using System;
using System.Collections.Generic;

namespace Database
{
	/// <summary>
	/// One row of the monster table, keyed by ID; rows are decoded from ConfigManager.baAll on first access.
	/// </summary>
	public class Cfgmonster
	{
		public const string fileName = "monster";

		private static Cfgmonster[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		private static int[] arrID;
		private static int[] arrRowDataPosition;

		private int m_ID;
		public int ID{ get{ return m_ID; } }
		
		/// <summary>
		/// The array read in ReadRow is handed out as is, so changes by a caller alter the cached
		/// row.
		/// </summary>
		private int[] m_Animation;
		public int[] Animation{ get{ return m_Animation; } }
		
		private string m_Icon;
		/// <summary>
		/// Offset of the icon text relative to stringDataOffset until the getter reads it and sets
		/// the -2 marker.
		/// </summary>
		private int m_Icon_ba_pos;
		public string Icon
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_Icon_ba_pos != -2 )
				{
					if( m_Icon_ba_pos == -1 ) m_Icon = "";
					else
					{
						var ba = ConfigManager.baAll;
						int pos = ba.position;
						ba.position = stringDataOffset + m_Icon_ba_pos;
						m_Icon = ba.Read_string();
						ba.position = pos;
					}
					m_Icon_ba_pos = -2;
				}
				return m_Icon;
			}
		}
		
		private int m_Level;
		public int Level{ get{ return m_Level; } }
		
		private int m_MagicAttack;
		public int MagicAttack{ get{ return m_MagicAttack; } }
		
		private int m_MagicDefence;
		public int MagicDefence{ get{ return m_MagicDefence; } }
		
		private int m_MaxHP;
		public int MaxHP{ get{ return m_MaxHP; } }
		
		private int m_MonsterType;
		public int MonsterType{ get{ return m_MonsterType; } }
		
		private int m_PhysicalAttack;
		public int PhysicalAttack{ get{ return m_PhysicalAttack; } }
		
		private int m_PhysicalDefence;
		public int PhysicalDefence{ get{ return m_PhysicalDefence; } }
		
		private string m_ShowName;
		public string ShowName{ get{ return m_ShowName; } }
		
		private float m_UIScale;
		/// <summary>
		/// The one float column, read with Read_float, so its place among the int columns must
		/// match the row data.
		/// </summary>
		public float UIScale{ get{ return m_UIScale; } }
		
		private int m_body;
		public int body{ get{ return m_body; } }
		
		private int m_career;
		public int career{ get{ return m_career; } }
		
		private int m_head;
		public int head{ get{ return m_head; } }
		
		private string m_modelPath;
		private int m_modelPath_ba_pos;
		public string modelPath
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_modelPath_ba_pos != -2 )
				{
					if( m_modelPath_ba_pos == -1 ) m_modelPath = "";
					else
					{
						var ba = ConfigManager.baAll;
						int pos = ba.position;
						ba.position = stringDataOffset + m_modelPath_ba_pos;
						m_modelPath = ba.Read_string();
						ba.position = pos;
					}
					m_modelPath_ba_pos = -2;
				}
				return m_modelPath;
			}
		}
		
		private int m_multiblood;
		public int multiblood{ get{ return m_multiblood; } }
		
		private int m_race;
		public int race{ get{ return m_race; } }
		
		private int m_sex;
		public int sex{ get{ return m_sex; } }
		
		private int m_weapon;
		public int weapon{ get{ return m_weapon; } }
		
		private int m_wingLv;
		public int wingLv{ get{ return m_wingLv; } }
		
		private int m_boss;
		public int boss{ get{ return m_boss; } }
		
		private string m_name;
		public string name{ get{ return m_name; } }
		
		// on demand load properties
		public static Cfgmonster Get( int v )
		{
			// Linear search by key; null when not present.
			for(int i=0;i<_rowCount;i++)
			{
				if( arrID[i] == v ) 
				{
					// First hit decodes the row; later calls return the cached instance.
					if( arrData[i] == null ) ReadRow( arrID[i], i, arrRowDataPosition[i] );
					
					// Null if ReadRow returned early because no table data was set up.
					return arrData[i];
				}
			}
			// Returned for an unknown id or an empty table.
			return null;
		}

		public static Cfgmonster[] GetAll()
		{
			CacheAll();
			return arrData;
		}

		public static int rowCount{ get{ return _rowCount; } }
		private static int readedRowCount = 0;

		public static bool CacheAll()
		{
			if( arrData == null ) return false;
			// Rows already decoded by Get count here, so a table fully read through Get needs no
			// further scan.
			if( (readedRowCount >= _rowCount) ) return true;

			for (int i = 0; i < _rowCount; i++)
			{
				if( arrData[i] == null ) ReadRow( arrID[i], i, arrRowDataPosition[i] );
			}
			return true;
		}

		internal static void Clear()
		{
			// s_dict is left as is; GetFromDict notices the replaced array and rebuilds.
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
			// Icon and modelPath offsets count from here.
			stringDataOffset = ba.position;
			ba.position += localStringArrayLength; // skip local string array
			hasKeyColumn = ba.Read_int() == 1; // has sys_id column
			ba.Read_int(); // primary key type: int,string
			
			arrID = new int[_rowCount];
			arrRowDataPosition = new int[_rowCount];
			
			arrData = new Cfgmonster[_rowCount];
			
			int i; for (i = 0; i < _rowCount; i++)
			{
				arrID[i] = ba.Read_int();
				arrRowDataPosition[i] = ba.Read_int();
			}
			int tableDataLength = ba.Read_int();
			// Row offsets in arrRowDataPosition count from here.
			tableDataOffset = ba.position;
			ba.position += tableDataLength;
		}
		
		private static void ReadRow(int rowIndex)
		{
			ReadRow( arrID[rowIndex], rowIndex, arrRowDataPosition[rowIndex] );
		}

		private static void ReadRow(int id, int rowIndex, int dataPosition)
		{
			// Leaves the slot null when no table data has been set up.
			if(tableDataOffset == -1) return;
			++readedRowCount;
			ByteArray ba = ConfigManager.baAll;
			// Saved and restored so decoding a row does not move the cursor for other readers of
			// baAll.
			int savedPosition = ba.position;
			ba.position = (tableDataOffset + dataPosition);
			Cfgmonster data = new Cfgmonster();
			arrData[rowIndex] = data;
			
			// Column order must match the packed row layout (assets/config/schema.txt).
			data.m_ID = id;
			// The read order below must follow the row data exactly; one misplaced reader shifts
			// every later field.
			data.m_Animation = ba.Read_int_array();
			data.m_Icon_ba_pos = ba.Read_int();
			data.m_Level = ba.Read_int();
			data.m_MagicAttack = ba.Read_int();
			data.m_MagicDefence = ba.Read_int();
			data.m_MaxHP = ba.Read_int();
			data.m_MonsterType = ba.Read_int();
			data.m_PhysicalAttack = ba.Read_int();
			data.m_PhysicalDefence = ba.Read_int();
			data.m_ShowName = ba.Read_localize();
			data.m_UIScale = ba.Read_float();
			data.m_body = ba.Read_int();
			data.m_career = ba.Read_int();
			data.m_head = ba.Read_int();
			data.m_modelPath_ba_pos = ba.Read_int();
			data.m_multiblood = ba.Read_int();
			data.m_race = ba.Read_int();
			data.m_sex = ba.Read_int();
			data.m_weapon = ba.Read_int();
			data.m_wingLv = ba.Read_int();
			data.m_boss = ba.Read_int();
			data.m_name = ba.Read_localize();
			ba.position = savedPosition;
		}

		/// <summary>
		/// Id-to-row map for GetFromDict; s_dictSource remembers which arrData it was built from.
		/// </summary>
		private static Dictionary<int, Cfgmonster> s_dict;
		private static Cfgmonster[] s_dictSource;

		/// <summary>The row of an item id, found through a dictionary built on first use.</summary>
		public static Cfgmonster GetFromDict(int id)
		{
			// Rebuilt on first use or when arrData is no longer the array it was built from, as
			// after Clear and a new FillBinary. After Clear alone arrData is null, so the map is
			// rebuilt empty and reused, still empty, until a new array appears.
			if (s_dict == null || s_dictSource != arrData)
			{
				s_dictSource = arrData;
				s_dict = new Dictionary<int, Cfgmonster>();
				// GetAll decodes every row first, so the first call costs a full table read.
				Cfgmonster[] all = GetAll();
				// Keys come from arrID; when an id repeats, the later row replaces the earlier,
				// whereas Get(int) returns the first. Slots left null by ReadRow are skipped.
				if (all != null)
					for (int i = 0; i < all.Length; i++)
						if (all[i] != null) s_dict[arrID[i]] = all[i];
			}
			Cfgmonster row;
			// Null for an id not in the map.
			return s_dict.TryGetValue(id, out row) ? row : null;
		}

		/// <summary>True for a boss (boss column set), which shows the boss name bar.</summary>
		public bool IsBoss()
		{
			// Any nonzero value counts, negative ones included.
			return boss != 0;
		}
	}
}
