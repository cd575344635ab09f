/*
 * Holds the pet_skills_upgrading table, one row per skill level with costs, limits and a
 * description, decoded lazily from the shared config buffer. FillBinary must run first. It notes
 * where the string block and the row data start, reads each row's id and offset, and leaves the
 * buffer past the table. ReadRow decodes the numeric and array columns at once but stores only an
 * offset for des, which the des getter turns into a string on first read.
 * GetPetSkillGradeByIDAndLv decodes every row and scans for a skill_id and level pair.
 */
using System;
using System.Collections.Generic;

namespace Database
{
	/// <summary>
	/// One row of the pet_skills_upgrading table, keyed by id; rows are decoded from ConfigManager.baAll on first access.
	/// </summary>
	public class Cfgpet_skills_upgrading
	{
		public const string fileName = "pet_skills_upgrading";

		private static Cfgpet_skills_upgrading[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		private static int[] arrID;
		private static int[] arrRowDataPosition;

		private int m_id;
		public int id{ get{ return m_id; } }
		
		private int[] m_coin_cost;
		public int[] coin_cost{ get{ return m_coin_cost; } }
		
		private string m_des;
		/// <summary>
		/// Set by ReadRow from the row data and consulted by the des getter, which fills m_des
		/// lazily.
		/// </summary>
		private int m_des_ba_pos;
		public string des
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_des_ba_pos != -2 )
				{
					if( m_des_ba_pos == -1 ) m_des = "";
					else
					{
						var ba = ConfigManager.baAll;
						int pos = ba.position;
						// Offsets are relative to the string block recorded by FillBinary:
						// stringDataOffset 200 and m_des_ba_pos 16 read the string at 216.
						ba.position = stringDataOffset + m_des_ba_pos;
						m_des = ba.Read_string();
						// Restoring the position keeps a lazy string read from disturbing any
						// reader in the middle of baAll.
						ba.position = pos;
					}
					m_des_ba_pos = -2;
				}
				return m_des;
			}
		}
		
		private int m_fightForce;
		public int fightForce{ get{ return m_fightForce; } }
		
		private int[] m_item_cost;
		public int[] item_cost{ get{ return m_item_cost; } }
		
		private int m_level_limit;
		public int level_limit{ get{ return m_level_limit; } }
		
		private int m_reborn_limit;
		public int reborn_limit{ get{ return m_reborn_limit; } }
		
		private int m_star_limit;
		public int star_limit{ get{ return m_star_limit; } }
		
		private int m_skill_id;
		public int skill_id{ get{ return m_skill_id; } }
		
		private int m_level;
		public int level{ get{ return m_level; } }
		
		// on demand load properties
		public static Cfgpet_skills_upgrading Get( int v )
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

		public static Cfgpet_skills_upgrading[] GetAll()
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
		
		internal static void FillBinary(ByteArray ba)
		{
			_rowCount = ba.Read_int();
			
			int localStringArrayLength = ba.Read_int();
			// The string block sits just after its length. Its start is kept for des lookups and
			// then skipped, so rows hold offsets into it rather than text.
			stringDataOffset = ba.position;
			ba.position += localStringArrayLength; // skip local string array
			hasKeyColumn = ba.Read_int() == 1; // has sys_id column
			ba.Read_int(); // primary key type: int,string
			
			arrID = new int[_rowCount];
			arrRowDataPosition = new int[_rowCount];
			
			arrData = new Cfgpet_skills_upgrading[_rowCount];
			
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
			Cfgpet_skills_upgrading data = new Cfgpet_skills_upgrading();
			arrData[rowIndex] = data;
			
			// Column order must match the packed row layout (assets/config/schema.txt).
			data.m_id = id;
			data.m_coin_cost = ba.Read_int_array();
			// Only the offset is read here; the text is decoded by the des getter on first access.
			data.m_des_ba_pos = ba.Read_int();
			data.m_fightForce = ba.Read_int();
			data.m_item_cost = ba.Read_int_array();
			data.m_level_limit = ba.Read_int();
			data.m_reborn_limit = ba.Read_int();
			data.m_star_limit = ba.Read_int();
			data.m_skill_id = ba.Read_int();
			data.m_level = ba.Read_int();
			ba.position = savedPosition;
		}


		/// <summary>The row whose skill_id is skill_id and level is level; null when there is none.</summary>
		public static Cfgpet_skills_upgrading GetPetSkillGradeByIDAndLv(int skill_id, int level)
		{
			// Calling GetAll decodes every remaining row before the scan. If more than one row
			// matches the pair, the lowest index wins. The method returns null before FillBinary
			// or after Clear.
			Cfgpet_skills_upgrading[] all = GetAll();
			if (all != null)
				for (int i = 0; i < all.Length; i++)
					if (all[i] != null && all[i].skill_id == skill_id && all[i].level == level) return all[i];
			return null;
		}
	}
}
