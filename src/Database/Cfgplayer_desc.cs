/*
 * Describes each career as a row of player_desc and decodes rows lazily from ConfigManager.baAll,
 * with the same FillBinary, Get, CacheAll and ReadRow cycle as the other tables. Besides plain
 * columns, a row holds Vector3 arrays built from float arrays, localized name text, string arrays
 * and transfer_music. For transfer_music, only a position is stored at decode time, and the text
 * is read from the string block on first access. Static helpers built on Get and GetAll walk the
 * career chain through pre_career and base_career. Other helpers pick model, weapon and
 * description strings, clamping indexes into the row's arrays.
 */
using System;
using System.Collections.Generic;

namespace Database
{
	/// <summary>
	/// One row of the player_desc table, keyed by id; rows are decoded from ConfigManager.baAll on first access.
	/// </summary>
	public class Cfgplayer_desc
	{
		public const string fileName = "player_desc";

		private static Cfgplayer_desc[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		private static int[] arrID;
		private static int[] arrRowDataPosition;

		private int m_id;
		public int id{ get{ return m_id; } }
		
		private int[][] m_DIYBody;
		public int[][] DIYBody{ get{ return m_DIYBody; } }
		
		private int[][] m_DIYWeapon;
		public int[][] DIYWeapon{ get{ return m_DIYWeapon; } }
		
		private int m_MoveSpeed;
		public int MoveSpeed{ get{ return m_MoveSpeed; } }
		
		private int m_WingLevel;
		public int WingLevel{ get{ return m_WingLevel; } }
		
		private int m_base_head;
		public int base_head{ get{ return m_base_head; } }
		
		/// <summary>
		/// Each Vector3 array comes from TableConvert.ToVector3s applied to a two-dimensional float
		/// array read from the row.
		/// </summary>
		private UnityEngine.Vector3[] m_cameraPos;
		public UnityEngine.Vector3[] cameraPos{ get{ return m_cameraPos; } }
		
		private UnityEngine.Vector3[] m_cameraRotation;
		public UnityEngine.Vector3[] cameraRotation{ get{ return m_cameraRotation; } }
		
		private string[] m_describles;
		public string[] describles{ get{ return m_describles; } }
		
		private int m_level_limit;
		public int level_limit{ get{ return m_level_limit; } }
		
		private string m_name;
		public string name{ get{ return m_name; } }
		
		private int[] m_showEquips;
		public int[] showEquips{ get{ return m_showEquips; } }
		
		private int m_showHead;
		public int showHead{ get{ return m_showHead; } }
		
		private UnityEngine.Vector3[] m_showModelPos;
		public UnityEngine.Vector3[] showModelPos{ get{ return m_showModelPos; } }
		
		private UnityEngine.Vector3[] m_showModelRotation;
		public UnityEngine.Vector3[] showModelRotation{ get{ return m_showModelRotation; } }
		
		private int[] m_showRace;
		public int[] showRace{ get{ return m_showRace; } }
		
		private float[] m_show_para;
		public float[] show_para{ get{ return m_show_para; } }
		
		private int m_task_need;
		public int task_need{ get{ return m_task_need; } }
		
		private string m_transfer_music;
		/// <summary>
		/// Set by ReadRow from the row bytes; the transfer_music getter overwrites it with -2 after
		/// the first read.
		/// </summary>
		private int m_transfer_music_ba_pos;
		public string transfer_music
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_transfer_music_ba_pos != -2 )
				{
					if( m_transfer_music_ba_pos == -1 ) m_transfer_music = "";
					else
					{
						var ba = ConfigManager.baAll;
						int pos = ba.position;
						// stringDataOffset is the start of the local string block saved by
						// FillBinary; an offset of 12 reads the string at stringDataOffset + 12.
						ba.position = stringDataOffset + m_transfer_music_ba_pos;
						m_transfer_music = ba.Read_string();
						// Restoring the cursor leaves any caller that is in the middle of reading
						// baAll unaffected by this lookup.
						ba.position = pos;
					}
					// Marking it decoded means later gets return the cached string without
					// touching the buffer.
					m_transfer_music_ba_pos = -2;
				}
				return m_transfer_music;
			}
		}
		
		private int m_weapon;
		public int weapon{ get{ return m_weapon; } }
		
		private int m_zhanli_limit;
		public int zhanli_limit{ get{ return m_zhanli_limit; } }
		
		private int m_base_career;
		public int base_career{ get{ return m_base_career; } }
		
		private int m_pre_career;
		public int pre_career{ get{ return m_pre_career; } }
		
		private string[] m_model_name;
		public string[] model_name{ get{ return m_model_name; } }
		
		private string[] m_weapon_name;
		public string[] weapon_name{ get{ return m_weapon_name; } }
		
		// on demand load properties
		public static Cfgplayer_desc Get( int v )
		{
			// Linear search by key; null when not present.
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

		public static Cfgplayer_desc[] GetAll()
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
			// The string block skipped here is what transfer_music reads from later, so this
			// offset has to stay valid as long as rows are read.
			stringDataOffset = ba.position;
			ba.position += localStringArrayLength; // skip local string array
			hasKeyColumn = ba.Read_int() == 1; // has sys_id column
			ba.Read_int(); // primary key type: int,string
			
			arrID = new int[_rowCount];
			arrRowDataPosition = new int[_rowCount];
			
			arrData = new Cfgplayer_desc[_rowCount];
			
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
			Cfgplayer_desc data = new Cfgplayer_desc();
			arrData[rowIndex] = data;
			
			// Column order must match the packed row layout (assets/config/schema.txt).
			data.m_id = id;
			data.m_DIYBody = ba.Read_int_array_2d();
			data.m_DIYWeapon = ba.Read_int_array_2d();
			data.m_MoveSpeed = ba.Read_int();
			data.m_WingLevel = ba.Read_int();
			data.m_base_head = ba.Read_int();
			data.m_cameraPos = TableConvert.ToVector3s(ba.Read_float_array_2d());
			data.m_cameraRotation = TableConvert.ToVector3s(ba.Read_float_array_2d());
			data.m_describles = ba.Read_string_array();
			data.m_level_limit = ba.Read_int();
			data.m_name = ba.Read_localize();
			data.m_showEquips = ba.Read_int_array();
			data.m_showHead = ba.Read_int();
			data.m_showModelPos = TableConvert.ToVector3s(ba.Read_float_array_2d());
			data.m_showModelRotation = TableConvert.ToVector3s(ba.Read_float_array_2d());
			data.m_showRace = ba.Read_int_array();
			data.m_show_para = ba.Read_float_array();
			data.m_task_need = ba.Read_int();
			// Only the position in the string block is stored here; the text is read on the first
			// transfer_music access.
			data.m_transfer_music_ba_pos = ba.Read_int();
			data.m_weapon = ba.Read_int();
			data.m_zhanli_limit = ba.Read_int();
			data.m_base_career = ba.Read_int();
			data.m_pre_career = ba.Read_int();
			data.m_model_name = ba.Read_string_array();
			data.m_weapon_name = ba.Read_string_array();
			ba.position = savedPosition;
		}

		/// <summary>The class (Career) of a career: its base_career, or the career itself when it has no row.</summary>
		public static int GetBaseCareer(int career)
		{
			Cfgplayer_desc row = Get(career);
			// A base_career of 0 is treated like a missing row and returns the input. For example,
			// GetBaseCareer(305) is 305 when row 305 has base_career 0, or 300 when it has
			// base_career 300.
			if (row == null || row.base_career == 0)
				return career;
			return row.base_career;
		}

		/// <summary>The class number (GetBaseCareer / 100) of the first-stage career a career grows from
		/// (following pre_career to its root): 1 for the first class, 2 for the second, ...</summary>
		public static int CalculateFirstCareer(int career)
		{
			int cur = career;
			// At most 16 pre_career steps are followed, so a chain that loops through several rows
			// still ends.
			for (int guard = 0; guard < 16; guard++)
			{
				Cfgplayer_desc row = Get(cur);
				// Stops at a missing row, a root (pre_career 0) or a row pointing to itself; cur
				// then holds the last career reached.
				if (row == null || row.pre_career == 0 || row.pre_career == cur)
					break;
				cur = row.pre_career;
			}
			// Example: 302 has pre_career 201, and 201 has pre_career 0 and base_career 200. cur
			// therefore ends at 201, and the result is 200 / 100 = 2.
			return GetBaseCareer(cur) / 100;
		}

		/// <summary>The careers whose previous stage is career, in table order.</summary>
		public static List<int> GetNextStageCareers(int career)
		{
			List<int> list = new List<int>();
			// GetAll decodes every row, so the first call pays for a full table decode.
			Cfgplayer_desc[] all = GetAll();
			if (all == null)
				return list;
			for (int i = 0; i < all.Length; i++)
			{
				// The id check keeps a row whose pre_career is itself from being listed as its own
				// next stage.
				if (all[i] != null && all[i].pre_career == career && all[i].m_id != career)
					list.Add(all[i].m_id);
			}
			return list;
		}

		/// <summary>The body model of a career for a sex (model_name[sex]); "" when unknown.</summary>
		public static string GetBaseModelName(int career, int sex)
		{
			Cfgplayer_desc row = Get(career);
			if (row == null || row.model_name == null || row.model_name.Length == 0)
				return "";
			// sex is clamped into the array: with two names, sex 5 gives index 1 and sex -1 gives
			// index 0.
			return row.model_name[Math.Max(0, Math.Min(sex, row.model_name.Length - 1))];
		}

		/// <summary>The default weapon model of a career: weapon_name[0] for the main hand, [1] for the other.</summary>
		public static string GetBaseWeaponName(int career, bool mainHand)
		{
			Cfgplayer_desc row = Get(career);
			if (row == null || row.weapon_name == null || row.weapon_name.Length == 0)
				return "";
			int index = mainHand ? 0 : 1;
			// An off-hand request on a single-entry weapon_name returns "" rather than the
			// main-hand model.
			return index < row.weapon_name.Length ? row.weapon_name[index] : "";
		}

		/// <summary>The career's description for a race: describles[race].</summary>
		public string GetCareerDesc(int race)
		{
			if (describles == null || describles.Length == 0)
				return "";
			// Same clamping as GetBaseModelName: race 4 with three descriptions reads
			// describles[2].
			int index = Math.Max(0, Math.Min(race, describles.Length - 1));
			return describles[index];
		}
	}
}
