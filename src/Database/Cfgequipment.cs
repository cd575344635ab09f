/*
 * Decodes equipment rows lazily from ConfigManager.baAll, keyed by ID, and adds lookups and
 * model-name helpers on top. FillBinary records where the string block, the id index and the row
 * block lie; ReadRow decodes the numeric, array and localized columns on first access. Explain
 * keeps only an offset into the string block and reads its text when the property is first read.
 * GetFromDict builds a dictionary over all decoded rows for repeated lookups, and GetBodyName and
 * GetWeaponName pick an entry from the string arrays with fallbacks for short arrays.
 */
using System;
using System.Collections.Generic;

namespace Database
{
	/// <summary>
	/// One row of the equipment table, keyed by ID; rows are decoded from ConfigManager.baAll on first access.
	/// </summary>
	public class Cfgequipment
	{
		public const string fileName = "equipment";

		private static Cfgequipment[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		private static int[] arrID;
		private static int[] arrRowDataPosition;

		private int m_ID;
		public int ID{ get{ return m_ID; } }
		
		private int m_Class;
		public int Class{ get{ return m_Class; } }
		
		private int m_EquipLevel;
		public int EquipLevel{ get{ return m_EquipLevel; } }
		
		private string m_Explain;
		/// <summary>
		/// Offset of the Explain text from stringDataOffset, or -1 for empty, or -2 once m_Explain
		/// holds the decoded text.
		/// </summary>
		private int m_Explain_ba_pos;
		public string Explain
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_Explain_ba_pos != -2 )
				{
					if( m_Explain_ba_pos == -1 ) m_Explain = "";
					else
					{
						var ba = ConfigManager.baAll;
						int pos = ba.position;
						// Example: with the string block at byte 500 and an offset of 36, the text
						// is read from byte 536; the position is then restored so other readers of
						// the shared buffer are not disturbed.
						ba.position = stringDataOffset + m_Explain_ba_pos;
						m_Explain = ba.Read_string();
						ba.position = pos;
					}
					// With -2 set, later reads return the cached string without touching the
					// buffer.
					m_Explain_ba_pos = -2;
				}
				return m_Explain;
			}
		}
		
		private int m_Icon;
		public int Icon{ get{ return m_Icon; } }
		
		private int[,] m_ItemJump;
		public int[,] ItemJump{ get{ return m_ItemJump; } }
		
		private int m_ItemLevel;
		public int ItemLevel{ get{ return m_ItemLevel; } }
		
		private int m_Min1;
		public int Min1{ get{ return m_Min1; } }
		
		private int m_Min2;
		public int Min2{ get{ return m_Min2; } }
		
		private int m_Min3;
		public int Min3{ get{ return m_Min3; } }
		
		private int m_Min4;
		public int Min4{ get{ return m_Min4; } }
		
		private int m_Min5;
		public int Min5{ get{ return m_Min5; } }
		
		private string m_Name;
		/// <summary>
		/// Unlike Explain, Name is read with Read_localize while the row is decoded, so it needs no
		/// later buffer access.
		/// </summary>
		public string Name{ get{ return m_Name; } }
		
		private int m_PropType1;
		public int PropType1{ get{ return m_PropType1; } }
		
		private int m_PropType2;
		public int PropType2{ get{ return m_PropType2; } }
		
		private int m_PropType3;
		public int PropType3{ get{ return m_PropType3; } }
		
		private int m_PropType4;
		public int PropType4{ get{ return m_PropType4; } }
		
		private int m_PropType5;
		public int PropType5{ get{ return m_PropType5; } }
		
		private int m_QualityType;
		public int QualityType{ get{ return m_QualityType; } }
		
		private int[] m_Randomprop;
		public int[] Randomprop{ get{ return m_Randomprop; } }
		
		private int m_Skill1;
		public int Skill1{ get{ return m_Skill1; } }
		
		private int m_Skill2;
		public int Skill2{ get{ return m_Skill2; } }
		
		private int m_SubType;
		public int SubType{ get{ return m_SubType; } }
		
		private int m_TierBonusID;
		public int TierBonusID{ get{ return m_TierBonusID; } }
		
		private int m_Type;
		public int Type{ get{ return m_Type; } }
		
		private int m_UniqTierID;
		public int UniqTierID{ get{ return m_UniqTierID; } }
		
		private int m_iconclass;
		public int iconclass{ get{ return m_iconclass; } }
		
		private int m_propsCount;
		public int propsCount{ get{ return m_propsCount; } }
		
		private int m_usefulLife;
		public int usefulLife{ get{ return m_usefulLife; } }
		
		private string[] m_body_name;
		public string[] body_name{ get{ return m_body_name; } }
		
		private string[] m_weapon_name;
		public string[] weapon_name{ get{ return m_weapon_name; } }
		
		// on demand load properties
		public static Cfgequipment Get( int v )
		{
			// Linear search by key; null when not present.
			for(int i=0;i<_rowCount;i++)
			{
				// The first matching index wins; the row is decoded here if no earlier call has
				// done it.
				if( arrID[i] == v ) 
				{
					if( arrData[i] == null ) ReadRow( arrID[i], i, arrRowDataPosition[i] );
					
					return arrData[i];
				}
			}
			return null;
		}

		public static Cfgequipment[] GetAll()
		{
			CacheAll();
			return arrData;
		}

		public static int rowCount{ get{ return _rowCount; } }
		private static int readedRowCount = 0;

		public static bool CacheAll()
		{
			if( arrData == null ) return false;
			// Skips the scan once as many rows have been decoded as the table holds.
			if( (readedRowCount >= _rowCount) ) return true;

			for (int i = 0; i < _rowCount; i++)
			{
				if( arrData[i] == null ) ReadRow( arrID[i], i, arrRowDataPosition[i] );
			}
			return true;
		}

		internal static void Clear()
		{
			// s_dict is not cleared here; GetFromDict notices the change because arrData no longer
			// matches s_dictSource.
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
			// Explain offsets stored in the rows count from this position, so it must be saved
			// before the block is skipped.
			stringDataOffset = ba.position;
			ba.position += localStringArrayLength; // skip local string array
			hasKeyColumn = ba.Read_int() == 1; // has sys_id column
			ba.Read_int(); // primary key type: int,string
			
			arrID = new int[_rowCount];
			arrRowDataPosition = new int[_rowCount];
			
			arrData = new Cfgequipment[_rowCount];
			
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
			Cfgequipment data = new Cfgequipment();
			arrData[rowIndex] = data;
			
			// Column order must match the packed row layout (assets/config/schema.txt).
			data.m_ID = id;
			data.m_Class = ba.Read_int();
			data.m_EquipLevel = ba.Read_int();
			// Only the string offset is stored; the text is decoded later by the Explain getter.
			data.m_Explain_ba_pos = ba.Read_int();
			data.m_Icon = ba.Read_int();
			// The jagged array read from the buffer is passed through TableConvert.ToRect to get
			// the rectangular int[,].
			data.m_ItemJump = TableConvert.ToRect(ba.Read_int_array_2d());
			data.m_ItemLevel = ba.Read_int();
			data.m_Min1 = ba.Read_int();
			data.m_Min2 = ba.Read_int();
			data.m_Min3 = ba.Read_int();
			data.m_Min4 = ba.Read_int();
			data.m_Min5 = ba.Read_int();
			data.m_Name = ba.Read_localize();
			data.m_PropType1 = ba.Read_int();
			data.m_PropType2 = ba.Read_int();
			data.m_PropType3 = ba.Read_int();
			data.m_PropType4 = ba.Read_int();
			data.m_PropType5 = ba.Read_int();
			data.m_QualityType = ba.Read_int();
			data.m_Randomprop = ba.Read_int_array();
			data.m_Skill1 = ba.Read_int();
			data.m_Skill2 = ba.Read_int();
			data.m_SubType = ba.Read_int();
			data.m_TierBonusID = ba.Read_int();
			data.m_Type = ba.Read_int();
			data.m_UniqTierID = ba.Read_int();
			data.m_iconclass = ba.Read_int();
			data.m_propsCount = ba.Read_int();
			data.m_usefulLife = ba.Read_int();
			data.m_body_name = ba.Read_string_array();
			data.m_weapon_name = ba.Read_string_array();
			ba.position = savedPosition;
		}

		private static Dictionary<int, Cfgequipment> s_dict;
		private static Cfgequipment[] s_dictSource;

		/// <summary>The row of an item id, found through a dictionary built on first use.</summary>
		public static Cfgequipment GetFromDict(int id)
		{
			// Comparing the array reference makes the dictionary rebuild after Clear and a new
			// FillBinary, which allocate a fresh arrData, instead of keeping rows of the old
			// table.
			if (s_dict == null || s_dictSource != arrData)
			{
				s_dictSource = arrData;
				s_dict = new Dictionary<int, Cfgequipment>();
				// GetAll decodes all rows, so the first call costs a full table read and later
				// calls cost one hash lookup.
				Cfgequipment[] all = GetAll();
				// Keys come from arrID; with a duplicate id the later row overwrites the earlier
				// one, while Get returns the first.
				if (all != null)
					for (int i = 0; i < all.Length; i++)
						if (all[i] != null) s_dict[arrID[i]] = all[i];
			}
			Cfgequipment row;
			// Missing ids give null, as they do in Get.
			return s_dict.TryGetValue(id, out row) ? row : null;
		}

		/// <summary>The body model of this equipment for a sex (body_name[sex]).</summary>
		public string GetBodyName(int sex)
		{
			if (body_name == null || body_name.Length == 0)
				return "";
			// sex is clamped into the array: with two names, sex 5 gives body_name[1] and sex -1
			// gives body_name[0].
			return body_name[Math.Max(0, Math.Min(sex, body_name.Length - 1))];
		}

		/// <summary>The weapon model: weapon_name[0] for the main hand, [1] for the other.</summary>
		public string GetWeaponName(bool mainHand)
		{
			if (weapon_name == null || weapon_name.Length == 0)
				return "";
			int index = mainHand ? 0 : 1;
			// An off-hand request on a one-entry array falls back to weapon_name[0].
			return index < weapon_name.Length ? weapon_name[index] : weapon_name[0];
		}
	}
}
