/*
 * Gives read access to the pet_rebirth table packed inside the shared buffer ConfigManager.baAll.
 * FillBinary must run first: it records the row count, each row's id and byte offset, and where
 * the row bytes begin, then moves the buffer past the table. Get finds a row by id and decodes it
 * on first use, while GetAll and GetRebirthByRebirthAndQuality decode every remaining row through
 * CacheAll. ReadRow seeks to a row, reads its columns in fixed order and restores the buffer
 * position, so lookups can happen between other reads of the buffer.
 */
using System;
using System.Collections.Generic;

namespace Database
{
	/// <summary>
	/// One row of the pet_rebirth table, keyed by id; rows are decoded from ConfigManager.baAll on first access.
	/// </summary>
	public class Cfgpet_rebirth
	{
		public const string fileName = "pet_rebirth";

		private static Cfgpet_rebirth[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		private static int[] arrID;
		/// <summary>
		/// arrID and arrRowDataPosition are parallel: index i holds row i's key and its offset
		/// relative to tableDataOffset.
		/// </summary>
		private static int[] arrRowDataPosition;

		private int m_id;
		public int id{ get{ return m_id; } }
		
		private int m_MagicAttack;
		public int MagicAttack{ get{ return m_MagicAttack; } }
		
		private float m_MagicAttackMultiply;
		public float MagicAttackMultiply{ get{ return m_MagicAttackMultiply; } }
		
		private int m_MagicDefence;
		public int MagicDefence{ get{ return m_MagicDefence; } }
		
		private float m_MagicDefenceMultiply;
		public float MagicDefenceMultiply{ get{ return m_MagicDefenceMultiply; } }
		
		private int m_MaxHP2;
		public int MaxHP2{ get{ return m_MaxHP2; } }
		
		private float m_MaxHP2Multiply;
		public float MaxHP2Multiply{ get{ return m_MaxHP2Multiply; } }
		
		private int m_PhysicalAttack;
		public int PhysicalAttack{ get{ return m_PhysicalAttack; } }
		
		private float m_PhysicalAttackMultiply;
		public float PhysicalAttackMultiply{ get{ return m_PhysicalAttackMultiply; } }
		
		private int m_PhysicalDefence;
		public int PhysicalDefence{ get{ return m_PhysicalDefence; } }
		
		private float m_PhysicalDefenceMultiply;
		public float PhysicalDefenceMultiply{ get{ return m_PhysicalDefenceMultiply; } }
		
		private int m_RebirthGrow;
		public int RebirthGrow{ get{ return m_RebirthGrow; } }
		
		private int m_rebirth;
		public int rebirth{ get{ return m_rebirth; } }
		
		private int m_quality;
		public int quality{ get{ return m_quality; } }
		
		// on demand load properties
		public static Cfgpet_rebirth Get( int v )
		{
			// Linear search by key; null when not present.
			for(int i=0;i<_rowCount;i++)
			{
				// If ids repeat, the lowest index with a matching id is returned.
				if( arrID[i] == v ) 
				{
					if( arrData[i] == null ) ReadRow( arrID[i], i, arrRowDataPosition[i] );
					
					return arrData[i];
				}
			}
			return null;
		}

		public static Cfgpet_rebirth[] GetAll()
		{
			CacheAll();
			return arrData;
		}

		public static int rowCount{ get{ return _rowCount; } }
		/// <summary>
		/// Counts rows decoded since the last Clear; CacheAll stops scanning once this reaches
		/// _rowCount.
		/// </summary>
		private static int readedRowCount = 0;

		public static bool CacheAll()
		{
			// Before FillBinary, or after Clear, there is no row array, so GetAll returns null.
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
			// Only recorded here; this table has no string columns to read from the string block.
			stringDataOffset = ba.position;
			ba.position += localStringArrayLength; // skip local string array
			hasKeyColumn = ba.Read_int() == 1; // has sys_id column
			ba.Read_int(); // primary key type: int,string
			
			arrID = new int[_rowCount];
			arrRowDataPosition = new int[_rowCount];
			
			arrData = new Cfgpet_rebirth[_rowCount];
			
			int i; for (i = 0; i < _rowCount; i++)
			{
				arrID[i] = ba.Read_int();
				arrRowDataPosition[i] = ba.Read_int();
			}
			int tableDataLength = ba.Read_int();
			// Row offsets read above are relative to this point, so they stay valid wherever the
			// table sits in the buffer.
			tableDataOffset = ba.position;
			// Skipping the row bytes leaves the buffer at whatever follows this table.
			ba.position += tableDataLength;
		}
		
		private static void ReadRow(int rowIndex)
		{
			ReadRow( arrID[rowIndex], rowIndex, arrRowDataPosition[rowIndex] );
		}

		private static void ReadRow(int id, int rowIndex, int dataPosition)
		{
			// -1 means FillBinary has not run, so the row slot stays null.
			if(tableDataOffset == -1) return;
			++readedRowCount;
			ByteArray ba = ConfigManager.baAll;
			int savedPosition = ba.position;
			// For example, a tableDataOffset of 500 and a row offset of 40 start reading at 540.
			ba.position = (tableDataOffset + dataPosition);
			Cfgpet_rebirth data = new Cfgpet_rebirth();
			// The slot is filled before the columns are read, so a non-null entry is what marks a
			// row as decoded.
			arrData[rowIndex] = data;
			
			// Column order must match the packed row layout (assets/config/schema.txt).
			data.m_id = id;
			data.m_MagicAttack = ba.Read_int();
			data.m_MagicAttackMultiply = ba.Read_float();
			data.m_MagicDefence = ba.Read_int();
			data.m_MagicDefenceMultiply = ba.Read_float();
			data.m_MaxHP2 = ba.Read_int();
			data.m_MaxHP2Multiply = ba.Read_float();
			data.m_PhysicalAttack = ba.Read_int();
			data.m_PhysicalAttackMultiply = ba.Read_float();
			data.m_PhysicalDefence = ba.Read_int();
			data.m_PhysicalDefenceMultiply = ba.Read_float();
			data.m_RebirthGrow = ba.Read_int();
			data.m_rebirth = ba.Read_int();
			data.m_quality = ba.Read_int();
			// Puts the shared buffer back where the caller left it.
			ba.position = savedPosition;
		}


		/// <summary>The row whose rebirth is rebirth and quality is quality; null when there is none.</summary>
		public static Cfgpet_rebirth GetRebirthByRebirthAndQuality(int rebirth, int quality)
		{
			// The first call decodes every row; a match then returns the lowest-index row with
			// both values equal.
			Cfgpet_rebirth[] all = GetAll();
			if (all != null)
				for (int i = 0; i < all.Length; i++)
					if (all[i] != null && all[i].rebirth == rebirth && all[i].quality == quality) return all[i];
			return null;
		}
	}
}
