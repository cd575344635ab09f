/*
 * Loads the guild_boss config table: each row has an id, BossClass and background strings, an
 * activityreward int array, a boss_describe value and a monsterID. FillBinary indexes the rows,
 * and ReadRow decodes them one at a time from ConfigManager.baAll on first use. The two string
 * columns are decoded later still: ReadRow stores only an offset into the table's string block,
 * and each property getter reads the text on first access and caches it.
 */
using System;
using System.Collections.Generic;

namespace Database
{
	/// <summary>
	/// One row of the guild_boss table, keyed by id; rows are decoded from ConfigManager.baAll on first access.
	/// </summary>
	public class Cfgguild_boss
	{
		public const string fileName = "guild_boss";

		private static Cfgguild_boss[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		private static int[] arrID;
		private static int[] arrRowDataPosition;

		private int m_id;
		public int id{ get{ return m_id; } }
		
		private string m_BossClass;
		private int m_BossClass_ba_pos;
		public string BossClass
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_BossClass_ba_pos != -2 )
				{
					if( m_BossClass_ba_pos == -1 ) m_BossClass = "";
					else
					{
						var ba = ConfigManager.baAll;
						// The buffer position is saved and restored around the string read, so the
						// getter can run at any time without moving other reads.
						int pos = ba.position;
						// Example: with stringDataOffset 200 and an offset of 16, the text is read
						// from 216; the field then becomes -2, so later calls skip the buffer.
						ba.position = stringDataOffset + m_BossClass_ba_pos;
						m_BossClass = ba.Read_string();
						ba.position = pos;
					}
					m_BossClass_ba_pos = -2;
				}
				return m_BossClass;
			}
		}
		
		private int[] m_activityreward;
		public int[] activityreward{ get{ return m_activityreward; } }
		
		private string m_background;
		private int m_background_ba_pos;
		public string background
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_background_ba_pos != -2 )
				{
					if( m_background_ba_pos == -1 ) m_background = "";
					else
					{
						var ba = ConfigManager.baAll;
						int pos = ba.position;
						ba.position = stringDataOffset + m_background_ba_pos;
						m_background = ba.Read_string();
						ba.position = pos;
					}
					m_background_ba_pos = -2;
				}
				return m_background;
			}
		}
		
		/// <summary>
		/// boss_describe is read eagerly by Read_localize in ReadRow, unlike the two lazy string
		/// columns.
		/// </summary>
		private string m_boss_describe;
		public string boss_describe{ get{ return m_boss_describe; } }
		
		private int m_monsterID;
		public int monsterID{ get{ return m_monsterID; } }
		
		// on demand load properties
		public static Cfgguild_boss Get( int v )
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

		public static Cfgguild_boss[] GetAll()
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
			// This marks the start of the string block that the BossClass and background getters
			// read from; the block itself is skipped here.
			stringDataOffset = ba.position;
			ba.position += localStringArrayLength; // skip local string array
			hasKeyColumn = ba.Read_int() == 1; // has sys_id column
			ba.Read_int(); // primary key type: int,string
			
			arrID = new int[_rowCount];
			arrRowDataPosition = new int[_rowCount];
			
			arrData = new Cfgguild_boss[_rowCount];
			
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
			Cfgguild_boss data = new Cfgguild_boss();
			arrData[rowIndex] = data;
			
			// Column order must match the packed row layout (assets/config/schema.txt).
			data.m_id = id;
			// Only offsets are stored for BossClass and background; their text is read later by
			// the getters.
			data.m_BossClass_ba_pos = ba.Read_int();
			data.m_activityreward = ba.Read_int_array();
			data.m_background_ba_pos = ba.Read_int();
			data.m_boss_describe = ba.Read_localize();
			data.m_monsterID = ba.Read_int();
			ba.position = savedPosition;
		}
	}
}
