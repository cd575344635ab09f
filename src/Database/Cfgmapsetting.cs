/*
 * Holds the map settings table, decoded lazily from the shared config buffer ConfigManager.baAll.
 * FillBinary must run first: it records the row count, each row's id and byte offset, and where
 * the string block and the row block start, then moves past both blocks. Get, CacheAll and GetAll
 * call ReadRow to decode a row the first time it is needed, and several string columns wait even
 * longer, until their property is first read. The instance helpers turn raw columns into defaults,
 * lists and key-value pairs, and Get(string) scans every row for a name.
 */
using System;
using System.Collections.Generic;

namespace Database
{
	/// <summary>
	/// One row of the mapsetting table, keyed by id; rows are decoded from ConfigManager.baAll on first access.
	/// </summary>
	public class Cfgmapsetting
	{
		public const string fileName = "mapsetting";

		/// <summary>
		/// One slot per row in file order, null until ReadRow decodes it; slot i belongs with
		/// arrID[i] and arrRowDataPosition[i]. Clear sets the whole array to null.
		/// </summary>
		private static Cfgmapsetting[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		/// <summary>
		/// Row keys in file order, filled by FillBinary; Get compares against these without
		/// decoding any row.
		/// </summary>
		private static int[] arrID;
		/// <summary>
		/// Start of each row relative to tableDataOffset, not an absolute position in baAll.
		/// </summary>
		private static int[] arrRowDataPosition;

		private int m_id;
		public int id{ get{ return m_id; } }
		
		private int m_Belongto;
		public int Belongto{ get{ return m_Belongto; } }
		
		private int m_ImprovePower_open;
		public int ImprovePower_open{ get{ return m_ImprovePower_open; } }
		
		private int m_Instance_group;
		public int Instance_group{ get{ return m_Instance_group; } }
		
		private int m_WorldMapx;
		public int WorldMapx{ get{ return m_WorldMapx; } }
		
		private int m_WorldMapy;
		public int WorldMapy{ get{ return m_WorldMapy; } }
		
		private int m_all_time;
		public int all_time{ get{ return m_all_time; } }
		
		private string m_ambient;
		/// <summary>
		/// Holds the offset of ambient's text relative to stringDataOffset as ReadRow found it,
		/// then the -2 marker once the getter has read it, so the text is read from baAll at most
		/// once per row.
		/// </summary>
		private int m_ambient_ba_pos;
		public string ambient
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_ambient_ba_pos != -2 )
				{
					if( m_ambient_ba_pos == -1 ) m_ambient = "";
					else
					{
						var ba = ConfigManager.baAll;
						int pos = ba.position;
						ba.position = stringDataOffset + m_ambient_ba_pos;
						m_ambient = ba.Read_string();
						// Restoring the cursor keeps whatever else is reading baAll at its own
						// place.
						ba.position = pos;
					}
					m_ambient_ba_pos = -2;
				}
				return m_ambient;
			}
		}
		
		private int m_animation;
		public int animation{ get{ return m_animation; } }
		
		private int m_attack;
		public int attack{ get{ return m_attack; } }
		
		private int m_auto_battle;
		public int auto_battle{ get{ return m_auto_battle; } }
		
		/// <summary>
		/// Read whole when the row is decoded; the getter hands out the same array, so a caller
		/// that changes it changes the cached row.
		/// </summary>
		private int[][] m_buycost;
		public int[][] buycost{ get{ return m_buycost; } }
		
		private int m_buytime;
		public int buytime{ get{ return m_buytime; } }
		
		private int m_cam_yaw;
		public int cam_yaw{ get{ return m_cam_yaw; } }
		
		private int m_cam_yawmove;
		public int cam_yawmove{ get{ return m_cam_yawmove; } }
		
		private int m_checkpoint_information;
		public int checkpoint_information{ get{ return m_checkpoint_information; } }
		
		private int m_copyrand;
		public int copyrand{ get{ return m_copyrand; } }
		
		private int m_daily_effectivecount;
		public int daily_effectivecount{ get{ return m_daily_effectivecount; } }
		
		private int m_daily_entercount;
		public int daily_entercount{ get{ return m_daily_entercount; } }
		
		private int m_daily_entercount_group;
		public int daily_entercount_group{ get{ return m_daily_entercount_group; } }
		
		private int m_daynight;
		public int daynight{ get{ return m_daynight; } }
		
		/// <summary>
		/// Localized text is read in ReadRow through Read_localize, unlike the offset-based strings
		/// such as ambient that wait for first access.
		/// </summary>
		private string m_desc;
		public string desc{ get{ return m_desc; } }
		
		private int m_difficulty;
		public int difficulty{ get{ return m_difficulty; } }
		
		private int[][] m_drop_show;
		public int[][] drop_show{ get{ return m_drop_show; } }
		
		private int m_finish_time;
		public int finish_time{ get{ return m_finish_time; } }
		
		private int m_guidmonsterAndgroundPosition;
		public int guidmonsterAndgroundPosition{ get{ return m_guidmonsterAndgroundPosition; } }
		
		private int m_maxnum;
		public int maxnum{ get{ return m_maxnum; } }
		
		private int[][] m_monster_collect;
		public int[][] monster_collect{ get{ return m_monster_collect; } }
		
		private string m_music;
		private int m_music_ba_pos;
		public string music
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_music_ba_pos != -2 )
				{
					if( m_music_ba_pos == -1 ) m_music = "";
					else
					{
						var ba = ConfigManager.baAll;
						int pos = ba.position;
						ba.position = stringDataOffset + m_music_ba_pos;
						m_music = ba.Read_string();
						ba.position = pos;
					}
					m_music_ba_pos = -2;
				}
				return m_music;
			}
		}
		
		private string m_name;
		public string name{ get{ return m_name; } }
		
		private int m_pkflag;
		public int pkflag{ get{ return m_pkflag; } }
		
		private int m_playerEnter_MaxLevel;
		public int playerEnter_MaxLevel{ get{ return m_playerEnter_MaxLevel; } }
		
		private int m_playerEnter_MinLevel;
		public int playerEnter_MinLevel{ get{ return m_playerEnter_MinLevel; } }
		
		private int m_rank;
		public int rank{ get{ return m_rank; } }
		
		private string m_res1;
		private int m_res1_ba_pos;
		public string res1
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_res1_ba_pos != -2 )
				{
					if( m_res1_ba_pos == -1 ) m_res1 = "";
					else
					{
						var ba = ConfigManager.baAll;
						int pos = ba.position;
						ba.position = stringDataOffset + m_res1_ba_pos;
						m_res1 = ba.Read_string();
						ba.position = pos;
					}
					m_res1_ba_pos = -2;
				}
				return m_res1;
			}
		}
		
		private string m_res2;
		private int m_res2_ba_pos;
		public string res2
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_res2_ba_pos != -2 )
				{
					if( m_res2_ba_pos == -1 ) m_res2 = "";
					else
					{
						var ba = ConfigManager.baAll;
						int pos = ba.position;
						ba.position = stringDataOffset + m_res2_ba_pos;
						m_res2 = ba.Read_string();
						ba.position = pos;
					}
					m_res2_ba_pos = -2;
				}
				return m_res2;
			}
		}
		
		private int m_role_direction;
		public int role_direction{ get{ return m_role_direction; } }
		
		private int[][] m_scheduleConf;
		public int[][] scheduleConf{ get{ return m_scheduleConf; } }
		
		private string m_show_name;
		public string show_name{ get{ return m_show_name; } }
		
		private int m_subtype;
		public int subtype{ get{ return m_subtype; } }
		
		private int m_teamtype;
		public int teamtype{ get{ return m_teamtype; } }
		
		private int m_type;
		public int type{ get{ return m_type; } }
		
		private int m_useVitality;
		public int useVitality{ get{ return m_useVitality; } }
		
		private string m_useminimap;
		private int m_useminimap_ba_pos;
		public string useminimap
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_useminimap_ba_pos != -2 )
				{
					if( m_useminimap_ba_pos == -1 ) m_useminimap = "";
					else
					{
						var ba = ConfigManager.baAll;
						int pos = ba.position;
						ba.position = stringDataOffset + m_useminimap_ba_pos;
						m_useminimap = ba.Read_string();
						ba.position = pos;
					}
					m_useminimap_ba_pos = -2;
				}
				return m_useminimap;
			}
		}
		
		private int[] m_worldMapHighlight;
		public int[] worldMapHighlight{ get{ return m_worldMapHighlight; } }
		
		private string m_level_name;
		private int m_level_name_ba_pos;
		public string level_name
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_level_name_ba_pos != -2 )
				{
					if( m_level_name_ba_pos == -1 ) m_level_name = "";
					else
					{
						var ba = ConfigManager.baAll;
						int pos = ba.position;
						ba.position = stringDataOffset + m_level_name_ba_pos;
						m_level_name = ba.Read_string();
						ba.position = pos;
					}
					m_level_name_ba_pos = -2;
				}
				return m_level_name;
			}
		}
		
		private string m_pathgrid_suffix;
		private int m_pathgrid_suffix_ba_pos;
		public string pathgrid_suffix
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_pathgrid_suffix_ba_pos != -2 )
				{
					if( m_pathgrid_suffix_ba_pos == -1 ) m_pathgrid_suffix = "";
					else
					{
						var ba = ConfigManager.baAll;
						int pos = ba.position;
						ba.position = stringDataOffset + m_pathgrid_suffix_ba_pos;
						m_pathgrid_suffix = ba.Read_string();
						ba.position = pos;
					}
					m_pathgrid_suffix_ba_pos = -2;
				}
				return m_pathgrid_suffix;
			}
		}
		
		private string m_mapinfo_suffix;
		private int m_mapinfo_suffix_ba_pos;
		public string mapinfo_suffix
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_mapinfo_suffix_ba_pos != -2 )
				{
					if( m_mapinfo_suffix_ba_pos == -1 ) m_mapinfo_suffix = "";
					else
					{
						var ba = ConfigManager.baAll;
						int pos = ba.position;
						ba.position = stringDataOffset + m_mapinfo_suffix_ba_pos;
						m_mapinfo_suffix = ba.Read_string();
						ba.position = pos;
					}
					m_mapinfo_suffix_ba_pos = -2;
				}
				return m_mapinfo_suffix;
			}
		}
		
		private int[] m_additional_monsters;
		public int[] additional_monsters{ get{ return m_additional_monsters; } }
		
		private int[] m_additional_objs;
		public int[] additional_objs{ get{ return m_additional_objs; } }
		
		private int m_cross;
		public int cross{ get{ return m_cross; } }
		
		private int[][] m_copy_sub_condition;
		public int[][] copy_sub_condition{ get{ return m_copy_sub_condition; } }
		
		private int[][] m_unlock_condition;
		public int[][] unlock_condition{ get{ return m_unlock_condition; } }
		
		// on demand load properties
		public static Cfgmapsetting Get( int v )
		{
			// Linear search by key; null when not present.
			for(int i=0;i<_rowCount;i++)
			{
				if( arrID[i] == v ) 
				{
					// Decodes on the first hit; later calls return the same cached instance.
					// Example: ids [5, 9, 12], Get(9) matches at i = 1 and decodes from
					// arrRowDataPosition[1] if slot 1 is still empty.
					if( arrData[i] == null ) ReadRow( arrID[i], i, arrRowDataPosition[i] );
					
					// If ReadRow returned early because no table data was set up, the slot is
					// still null and null is returned.
					return arrData[i];
				}
			}
			// Reached for an id not in arrID, and at once when _rowCount is 0.
			return null;
		}

		public static Cfgmapsetting[] GetAll()
		{
			// Returns the live array, not a copy; after Clear it is null because CacheAll returns
			// false without filling anything.
			CacheAll();
			return arrData;
		}

		public static int rowCount{ get{ return _rowCount; } }
		/// <summary>
		/// Counts rows decoded since the last Clear; CacheAll uses it to skip the scan once every
		/// row is in.
		/// </summary>
		private static int readedRowCount = 0;

		public static bool CacheAll()
		{
			// False when no table has been loaded or it has been cleared.
			if( arrData == null ) return false;
			// Example: with 3 rows all decoded by earlier Get calls it returns at once; with 2
			// decoded, the loop decodes only the empty slot.
			if( (readedRowCount >= _rowCount) ) return true;

			for (int i = 0; i < _rowCount; i++)
			{
				if( arrData[i] == null ) ReadRow( arrID[i], i, arrRowDataPosition[i] );
			}
			return true;
		}

		internal static void Clear()
		{
			// Only the row cache and its counter are reset; _rowCount, arrID and the offsets stay,
			// so FillBinary has to run again before rows are read.
			arrData = null;
			readedRowCount = 0;
		}

		/// <summary>
		/// Absolute positions of the row block and the string block in the buffer, -1 until
		/// FillBinary runs; ReadRow does nothing while tableDataOffset is -1.
		/// </summary>
		private static int tableDataOffset = -1;
		private static int stringDataOffset = -1;
		
		/// <summary>
		/// Reads the header and id-to-offset index; row bytes are decoded on demand.
		/// </summary>
		internal static void FillBinary(ByteArray ba)
		{
			_rowCount = ba.Read_int();
			
			int localStringArrayLength = ba.Read_int();
			// String offsets stored in rows are relative to this point. Example: with the cursor
			// at 8 after reading a length of 40, stringDataOffset becomes 8 and the cursor moves
			// to 48.
			stringDataOffset = ba.position;
			ba.position += localStringArrayLength; // skip local string array
			// Both header values must be read, even where the result is dropped, so that the
			// cursor reaches the id index.
			hasKeyColumn = ba.Read_int() == 1; // has sys_id column
			ba.Read_int(); // primary key type: int,string
			
			arrID = new int[_rowCount];
			arrRowDataPosition = new int[_rowCount];
			
			// Every slot starts null; no row is decoded here.
			arrData = new Cfgmapsetting[_rowCount];
			
			// The index holds _rowCount pairs, each an id followed by its row offset, in that
			// order.
			int i; for (i = 0; i < _rowCount; i++)
			{
				arrID[i] = ba.Read_int();
				arrRowDataPosition[i] = ba.Read_int();
			}
			int tableDataLength = ba.Read_int();
			tableDataOffset = ba.position;
			// Skips the row bytes, leaving the cursor just past this table; rows are later read
			// from ConfigManager.baAll at tableDataOffset plus their offset.
			ba.position += tableDataLength;
		}
		
		private static void ReadRow(int rowIndex)
		{
			ReadRow( arrID[rowIndex], rowIndex, arrRowDataPosition[rowIndex] );
		}

		private static void ReadRow(int id, int rowIndex, int dataPosition)
		{
			// With no table data set up, the slot stays null and the counter is untouched.
			if(tableDataOffset == -1) return;
			// Counted before decoding; callers only reach here for an empty slot, so each row adds
			// one.
			++readedRowCount;
			ByteArray ba = ConfigManager.baAll;
			// The cursor is saved and restored so that decoding a row in the middle of other reads
			// of baAll leaves them in place.
			int savedPosition = ba.position;
			ba.position = (tableDataOffset + dataPosition);
			Cfgmapsetting data = new Cfgmapsetting();
			// The slot is filled before the fields are read, so the cached instance is the one
			// completed below.
			arrData[rowIndex] = data;
			
			// Column order must match the packed row layout (assets/config/schema.txt).
			data.m_id = id;
			// Fields are read back to back with no per-column offsets, so a wrong reader for one
			// column, such as Read_int where the data holds a 2D array, misreads every field after
			// it.
			data.m_Belongto = ba.Read_int();
			data.m_ImprovePower_open = ba.Read_int();
			data.m_Instance_group = ba.Read_int();
			data.m_WorldMapx = ba.Read_int();
			data.m_WorldMapy = ba.Read_int();
			data.m_all_time = ba.Read_int();
			// Only the offset of ambient is read now; its getter fetches the text from the string
			// block.
			data.m_ambient_ba_pos = ba.Read_int();
			data.m_animation = ba.Read_int();
			data.m_attack = ba.Read_int();
			data.m_auto_battle = ba.Read_int();
			data.m_buycost = ba.Read_int_array_2d();
			data.m_buytime = ba.Read_int();
			data.m_cam_yaw = ba.Read_int();
			data.m_cam_yawmove = ba.Read_int();
			data.m_checkpoint_information = ba.Read_int();
			data.m_copyrand = ba.Read_int();
			data.m_daily_effectivecount = ba.Read_int();
			data.m_daily_entercount = ba.Read_int();
			data.m_daily_entercount_group = ba.Read_int();
			data.m_daynight = ba.Read_int();
			data.m_desc = ba.Read_localize();
			data.m_difficulty = ba.Read_int();
			data.m_drop_show = ba.Read_int_array_2d();
			data.m_finish_time = ba.Read_int();
			data.m_guidmonsterAndgroundPosition = ba.Read_int();
			data.m_maxnum = ba.Read_int();
			data.m_monster_collect = ba.Read_int_array_2d();
			data.m_music_ba_pos = ba.Read_int();
			data.m_name = ba.Read_localize();
			data.m_pkflag = ba.Read_int();
			data.m_playerEnter_MaxLevel = ba.Read_int();
			data.m_playerEnter_MinLevel = ba.Read_int();
			data.m_rank = ba.Read_int();
			data.m_res1_ba_pos = ba.Read_int();
			data.m_res2_ba_pos = ba.Read_int();
			data.m_role_direction = ba.Read_int();
			data.m_scheduleConf = ba.Read_int_array_2d();
			data.m_show_name = ba.Read_localize();
			data.m_subtype = ba.Read_int();
			data.m_teamtype = ba.Read_int();
			data.m_type = ba.Read_int();
			data.m_useVitality = ba.Read_int();
			data.m_useminimap_ba_pos = ba.Read_int();
			data.m_worldMapHighlight = ba.Read_int_array();
			data.m_level_name_ba_pos = ba.Read_int();
			data.m_pathgrid_suffix_ba_pos = ba.Read_int();
			data.m_mapinfo_suffix_ba_pos = ba.Read_int();
			data.m_additional_monsters = ba.Read_int_array();
			data.m_additional_objs = ba.Read_int_array();
			data.m_cross = ba.Read_int();
			data.m_copy_sub_condition = ba.Read_int_array_2d();
			data.m_unlock_condition = ba.Read_int_array_2d();
			ba.position = savedPosition;
		}

		/// <summary>The kind of the map (its type column).</summary>
		public TMapType GetMapType()
		{
			// An enum cast does not check the value: a type number with no TMapType member still
			// casts without error.
			return (TMapType)m_type;
		}

		/// <summary>The scene (level) file of the map: level_name, or "map" + id when empty.</summary>
		public string GetLevelName()
		{
			// Example: id 12 with an empty level_name gives "map12"; a non-empty level_name is
			// returned unchanged.
			return string.IsNullOrEmpty(level_name) ? "map" + m_id : level_name;
		}

		/// <summary>Suffix of the map's path grid file; "" for the default grid.</summary>
		public string GetPathGridSuffix()
		{
			// The getter already maps -1 to "", so this fallback only matters if Read_string
			// yields null.
			return pathgrid_suffix ?? "";
		}

		/// <summary>Suffix of the map's info file; "" for the default.</summary>
		public string GetMapInfoSuffix()
		{
			return mapinfo_suffix ?? "";
		}

		/// <summary>Monster ids placed on the map beside those of its map info (additional_monsters).</summary>
		public List<int> GetAdditionalMonsterIds()
		{
			// Builds a new list on each call, so callers may change it without touching the row's
			// array; a null column gives an empty list.
			return new List<int>(additional_monsters ?? new int[0]);
		}

		/// <summary>Object ids placed on the map beside those of its map info (additional_objs).</summary>
		public List<int> GetAdditionalObjIds()
		{
			return new List<int>(additional_objs ?? new int[0]);
		}

		/// <summary>
		/// Built once per row by m_lstCopySubCondition and then shared by every caller.
		/// </summary>
		private List<KeyValuePair<int, int>> m_subConditions;

		/// <summary>The copy's schedule steps in order: [schedule init id, count] each (copy_sub_condition).</summary>
		public List<KeyValuePair<int, int>> m_lstCopySubCondition
		{
			get
			{
				if (m_subConditions == null)
				{
					m_subConditions = new List<KeyValuePair<int, int>>();
					// A null column leaves the list empty but still cached, so the check is not
					// repeated.
					if (copy_sub_condition != null)
						for (int i = 0; i < copy_sub_condition.Length; i++)
						{
							int[] e = copy_sub_condition[i];
							// Short entries are padded with 0 and values past the second are
							// dropped. Example: [[3001, 2], [3002]] gives (3001, 2) then (3002,
							// 0); an empty entry gives (0, 0).
							m_subConditions.Add(new KeyValuePair<int, int>(e.Length > 0 ? e[0] : 0, e.Length > 1 ? e[1] : 0));
						}
				}
				// The same list instance comes back every time, so changes made by one caller are
				// seen by the next.
				return m_subConditions;
			}
		}

		/// <summary>The first map of a scene name (the name column, as Scene.name and the tasks' maps hold it), or null.</summary>
		public static Cfgmapsetting Get(string name)
		{
			// Scans in file order and decodes each row it passes through Get(int), so a name with
			// no match decodes the whole table.
			for (int i = 0; i < _rowCount; i++)
			{
				Cfgmapsetting row = Get(arrID[i]);
				// The string == comparison is exact and case-sensitive; when names repeat, the
				// earliest row wins.
				if (row != null && row.name == name) return row;
			}
			// Also returned for an empty table.
			return null;
		}
	}
}
