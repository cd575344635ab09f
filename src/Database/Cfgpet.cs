/*
 * Holds the pet config table and decodes each row lazily from ConfigManager.baAll. FillBinary
 * records where the string block starts, the id-to-offset index and where the row block starts.
 * ReadRow turns one row's bytes into a Cfgpet the first time Get, GetAll or CacheAll asks for it.
 * Most columns are read during ReadRow, but modelPath and mountModelPath keep only an offset into
 * the string block and read their text on first property access. GetPet and GetPetByMonsterID
 * search the decoded rows by item_id and monster_id instead of by key.
 */
using System;
using System.Collections.Generic;

namespace Database
{
	/// <summary>
	/// One row of the pet table, keyed by id; rows are decoded from ConfigManager.baAll on first access.
	/// </summary>
	public class Cfgpet
	{
		public const string fileName = "pet";

		private static Cfgpet[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		private static int[] arrID;
		private static int[] arrRowDataPosition;

		private int m_id;
		public int id{ get{ return m_id; } }
		
		private int[] m_BaseSkill;
		public int[] BaseSkill{ get{ return m_BaseSkill; } }
		
		private float m_CriticalLevel_Multi;
		public float CriticalLevel_Multi{ get{ return m_CriticalLevel_Multi; } }
		
		private int m_EnhCost;
		public int EnhCost{ get{ return m_EnhCost; } }
		
		private float m_HitLevel_Multi;
		public float HitLevel_Multi{ get{ return m_HitLevel_Multi; } }
		
		private float m_MagicAttack_Multi;
		public float MagicAttack_Multi{ get{ return m_MagicAttack_Multi; } }
		
		private float m_MagicDefence_Multi;
		public float MagicDefence_Multi{ get{ return m_MagicDefence_Multi; } }
		
		private int m_MasterAdd;
		public int MasterAdd{ get{ return m_MasterAdd; } }
		
		private float m_MaxHP_Multi;
		public float MaxHP_Multi{ get{ return m_MaxHP_Multi; } }
		
		private int m_MountModelID;
		public int MountModelID{ get{ return m_MountModelID; } }
		
		private int m_MountSpeed;
		public int MountSpeed{ get{ return m_MountSpeed; } }
		
		private int m_PetHeadIco;
		public int PetHeadIco{ get{ return m_PetHeadIco; } }
		
		private int m_PetID;
		public int PetID{ get{ return m_PetID; } }
		
		private int m_PetInfo;
		public int PetInfo{ get{ return m_PetInfo; } }
		
		private int m_PetModelID;
		public int PetModelID{ get{ return m_PetModelID; } }
		
		private string m_PetName;
		public string PetName{ get{ return m_PetName; } }
		
		private int m_PetToMaster;
		public int PetToMaster{ get{ return m_PetToMaster; } }
		
		private int m_Petquality;
		public int Petquality{ get{ return m_Petquality; } }
		
		private float m_PhysicalAttack_Multi;
		public float PhysicalAttack_Multi{ get{ return m_PhysicalAttack_Multi; } }
		
		private float m_PhysicalDefence_Multi;
		public float PhysicalDefence_Multi{ get{ return m_PhysicalDefence_Multi; } }
		
		private int m_PutoutInfo;
		public int PutoutInfo{ get{ return m_PutoutInfo; } }
		
		private int[] m_RandomSkill;
		public int[] RandomSkill{ get{ return m_RandomSkill; } }
		
		private float m_RunSpeed;
		public float RunSpeed{ get{ return m_RunSpeed; } }
		
		private int m_TalentSkill;
		public int TalentSkill{ get{ return m_TalentSkill; } }
		
		private int[] m_TalentSkill2;
		public int[] TalentSkill2{ get{ return m_TalentSkill2; } }
		
		private float m_UIModelScale;
		public float UIModelScale{ get{ return m_UIModelScale; } }
		
		private int[][] m_avatar;
		public int[][] avatar{ get{ return m_avatar; } }
		
		private float m_base_Multi;
		public float base_Multi{ get{ return m_base_Multi; } }
		
		private string m_modelPath;
		/// <summary>
		/// Holds -1 for an empty path, -2 once the text has been read, and otherwise an offset
		/// added to stringDataOffset.
		/// </summary>
		private int m_modelPath_ba_pos;
		public string modelPath
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_modelPath_ba_pos != -2 )
				{
					// An offset of -1 gives an empty string rather than null.
					if( m_modelPath_ba_pos == -1 ) m_modelPath = "";
					else
					{
						var ba = ConfigManager.baAll;
						int pos = ba.position;
						// For example, with stringDataOffset 120 and a stored offset of 35, the
						// text is read at position 155. The buffer position is put back afterwards
						// so other readers are not moved.
						ba.position = stringDataOffset + m_modelPath_ba_pos;
						m_modelPath = ba.Read_string();
						ba.position = pos;
					}
					// Setting -2 caches the text, so later gets skip the buffer entirely.
					m_modelPath_ba_pos = -2;
				}
				return m_modelPath;
			}
		}
		
		private string m_mountModelPath;
		/// <summary>
		/// Uses the same -1, -2 and offset encoding as m_modelPath_ba_pos.
		/// </summary>
		private int m_mountModelPath_ba_pos;
		public string mountModelPath
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_mountModelPath_ba_pos != -2 )
				{
					if( m_mountModelPath_ba_pos == -1 ) m_mountModelPath = "";
					else
					{
						var ba = ConfigManager.baAll;
						int pos = ba.position;
						ba.position = stringDataOffset + m_mountModelPath_ba_pos;
						m_mountModelPath = ba.Read_string();
						ba.position = pos;
					}
					// From here on the getter returns the cached string without touching the
					// buffer.
					m_mountModelPath_ba_pos = -2;
				}
				return m_mountModelPath;
			}
		}
		
		private int[] m_need_fragment;
		public int[] need_fragment{ get{ return m_need_fragment; } }
		
		private int m_petpanelDisplay;
		public int petpanelDisplay{ get{ return m_petpanelDisplay; } }
		
		private int m_prosType;
		public int prosType{ get{ return m_prosType; } }
		
		private float m_quality_Multi;
		public float quality_Multi{ get{ return m_quality_Multi; } }
		
		private int m_reborn_effect;
		public int reborn_effect{ get{ return m_reborn_effect; } }
		
		private int m_reborn_effect_bone;
		public int reborn_effect_bone{ get{ return m_reborn_effect_bone; } }
		
		private float m_reborn_effect_scale;
		public float reborn_effect_scale{ get{ return m_reborn_effect_scale; } }
		
		private int[] m_reborn_scale;
		public int[] reborn_scale{ get{ return m_reborn_scale; } }
		
		private int m_showmodel;
		public int showmodel{ get{ return m_showmodel; } }
		
		private int m_showpanel;
		public int showpanel{ get{ return m_showpanel; } }
		
		private int[] m_stronger;
		public int[] stronger{ get{ return m_stronger; } }
		
		private float m_strongervalue;
		public float strongervalue{ get{ return m_strongervalue; } }
		
		private int m_time;
		public int time{ get{ return m_time; } }
		
		private int m_item_id;
		public int item_id{ get{ return m_item_id; } }
		
		private int m_monster_id;
		public int monster_id{ get{ return m_monster_id; } }
		
		// on demand load properties
		public static Cfgpet Get( int v )
		{
			// Linear search by key; null when not present.
			for(int i=0;i<_rowCount;i++)
			{
				if( arrID[i] == v ) 
				{
					// A row is decoded only once, and later calls return the same object. If two
					// rows share an id, the first index wins.
					if( arrData[i] == null ) ReadRow( arrID[i], i, arrRowDataPosition[i] );
					
					return arrData[i];
				}
			}
			return null;
		}

		public static Cfgpet[] GetAll()
		{
			CacheAll();
			return arrData;
		}

		public static int rowCount{ get{ return _rowCount; } }
		private static int readedRowCount = 0;

		public static bool CacheAll()
		{
			// Returns false before FillBinary or after Clear, since there is no slot array to
			// fill.
			if( arrData == null ) return false;
			// readedRowCount counts successful ReadRow calls, so the full scan runs only while
			// some slot may still be empty.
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
			// The string block starts here. The stored offsets for modelPath and mountModelPath
			// are added to this value.
			stringDataOffset = ba.position;
			ba.position += localStringArrayLength; // skip local string array
			hasKeyColumn = ba.Read_int() == 1; // has sys_id column
			ba.Read_int(); // primary key type: int,string
			
			arrID = new int[_rowCount];
			arrRowDataPosition = new int[_rowCount];
			
			arrData = new Cfgpet[_rowCount];
			
			int i; for (i = 0; i < _rowCount; i++)
			{
				arrID[i] = ba.Read_int();
				arrRowDataPosition[i] = ba.Read_int();
			}
			int tableDataLength = ba.Read_int();
			// Row offsets are relative to this position: 500 plus a stored offset of 40 gives 540.
			// Skipping the block leaves ba at whatever follows the table.
			tableDataOffset = ba.position;
			ba.position += tableDataLength;
		}
		
		private static void ReadRow(int rowIndex)
		{
			ReadRow( arrID[rowIndex], rowIndex, arrRowDataPosition[rowIndex] );
		}

		private static void ReadRow(int id, int rowIndex, int dataPosition)
		{
			// Before FillBinary there are no offsets, so the slot stays null and is not counted.
			if(tableDataOffset == -1) return;
			++readedRowCount;
			ByteArray ba = ConfigManager.baAll;
			// The position is restored at the end so that decoding a row does not disturb other
			// reads of the shared buffer.
			int savedPosition = ba.position;
			ba.position = (tableDataOffset + dataPosition);
			Cfgpet data = new Cfgpet();
			// The slot is filled before the columns are read. The id comes from the index, not
			// from the row bytes.
			arrData[rowIndex] = data;
			
			// Column order must match the packed row layout (assets/config/schema.txt).
			data.m_id = id;
			// The reads are positional. A column moved, added or read with the wrong reader type
			// misaligns every column after it, including the arrays and avatar.
			data.m_BaseSkill = ba.Read_int_array();
			data.m_CriticalLevel_Multi = ba.Read_float();
			data.m_EnhCost = ba.Read_int();
			data.m_HitLevel_Multi = ba.Read_float();
			data.m_MagicAttack_Multi = ba.Read_float();
			data.m_MagicDefence_Multi = ba.Read_float();
			data.m_MasterAdd = ba.Read_int();
			data.m_MaxHP_Multi = ba.Read_float();
			data.m_MountModelID = ba.Read_int();
			data.m_MountSpeed = ba.Read_int();
			data.m_PetHeadIco = ba.Read_int();
			data.m_PetID = ba.Read_int();
			data.m_PetInfo = ba.Read_int();
			data.m_PetModelID = ba.Read_int();
			data.m_PetName = ba.Read_localize();
			data.m_PetToMaster = ba.Read_int();
			data.m_Petquality = ba.Read_int();
			data.m_PhysicalAttack_Multi = ba.Read_float();
			data.m_PhysicalDefence_Multi = ba.Read_float();
			data.m_PutoutInfo = ba.Read_int();
			data.m_RandomSkill = ba.Read_int_array();
			data.m_RunSpeed = ba.Read_float();
			data.m_TalentSkill = ba.Read_int();
			data.m_TalentSkill2 = ba.Read_int_array();
			data.m_UIModelScale = ba.Read_float();
			data.m_avatar = ba.Read_int_array_2d();
			data.m_base_Multi = ba.Read_float();
			// Only string-block offsets are kept for the two paths. Their text is read later by
			// the modelPath and mountModelPath getters.
			data.m_modelPath_ba_pos = ba.Read_int();
			data.m_mountModelPath_ba_pos = ba.Read_int();
			data.m_need_fragment = ba.Read_int_array();
			data.m_petpanelDisplay = ba.Read_int();
			data.m_prosType = ba.Read_int();
			data.m_quality_Multi = ba.Read_float();
			data.m_reborn_effect = ba.Read_int();
			data.m_reborn_effect_bone = ba.Read_int();
			data.m_reborn_effect_scale = ba.Read_float();
			data.m_reborn_scale = ba.Read_int_array();
			data.m_showmodel = ba.Read_int();
			data.m_showpanel = ba.Read_int();
			data.m_stronger = ba.Read_int_array();
			data.m_strongervalue = ba.Read_float();
			data.m_time = ba.Read_int();
			// item_id and monster_id are the fields searched by GetPet and GetPetByMonsterID.
			data.m_item_id = ba.Read_int();
			data.m_monster_id = ba.Read_int();
			ba.position = savedPosition;
		}


		/// <summary>The first row whose item_id is item_id; null when there is none.</summary>
		public static Cfgpet GetPet(int item_id)
		{
			// GetAll decodes every row first, so the first call pays for the whole table. Later
			// calls only scan cached objects.
			Cfgpet[] all = GetAll();
			if (all != null)
				for (int i = 0; i < all.Length; i++)
					if (all[i] != null && all[i].item_id == item_id) return all[i];
			// Also reached when GetAll returns null because FillBinary has not run.
			return null;
		}

		/// <summary>The first row whose monster_id is monster_id; null when there is none.</summary>
		public static Cfgpet GetPetByMonsterID(int monster_id)
		{
			// Like GetPet, this decodes the whole table on first use and then scans the cached
			// rows linearly.
			Cfgpet[] all = GetAll();
			if (all != null)
				for (int i = 0; i < all.Length; i++)
					if (all[i] != null && all[i].monster_id == monster_id) return all[i];
			return null;
		}
	}
}
