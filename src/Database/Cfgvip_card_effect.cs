/*
 * Decodes the vip_card_effect table from the shared ConfigManager.baAll buffer in lazy steps.
 * FillBinary indexes the ids and row offsets. ReadRow builds a row object the first time Get or
 * CacheAll needs it. The des getter reads its text from the string block only on first use. Both
 * ReadRow and the getter move baAll's position and restore it afterward, and FillBinary must run
 * before any lookup.
 */
using System;
using System.Collections.Generic;

namespace Database
{
	/// <summary>
	/// One row of the vip_card_effect table, keyed by id; rows are decoded from ConfigManager.baAll on first access.
	/// </summary>
	public class Cfgvip_card_effect
	{
		public const string fileName = "vip_card_effect";

		private static Cfgvip_card_effect[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		private static int[] arrID;
		private static int[] arrRowDataPosition;

		private int m_id;
		public int id{ get{ return m_id; } }
		
		private int m_Param1;
		public int Param1{ get{ return m_Param1; } }
		
		private int m_Param2;
		public int Param2{ get{ return m_Param2; } }
		
		private string m_des;
		/// <summary>
		/// Taken from the row as an offset into the string block; the getter overwrites it with -2
		/// once des is decoded.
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
						// For example, with stringDataOffset 200 and m_des_ba_pos 16, the text is
						// read at byte 216.
						ba.position = stringDataOffset + m_des_ba_pos;
						m_des = ba.Read_string();
						ba.position = pos;
					}
					m_des_ba_pos = -2;
				}
				return m_des;
			}
		}
		
		private int m_effect_id;
		public int effect_id{ get{ return m_effect_id; } }
		
		private int m_is_num_show;
		public int is_num_show{ get{ return m_is_num_show; } }
		
		private int m_vip_card_id;
		public int vip_card_id{ get{ return m_vip_card_id; } }
		
		// on demand load properties
		public static Cfgvip_card_effect Get( int v )
		{
			// Linear search by key; null when not present.
			for(int i=0;i<_rowCount;i++)
			{
				if( arrID[i] == v ) 
				{
					// The row is decoded only on the first lookup of this id; later calls return
					// the same object.
					if( arrData[i] == null ) ReadRow( arrID[i], i, arrRowDataPosition[i] );
					
					return arrData[i];
				}
			}
			return null;
		}

		public static Cfgvip_card_effect[] GetAll()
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
			// After Clear, GetAll returns null, because CacheAll sees a null arrData.
			arrData = null;
			readedRowCount = 0;
		}

		private static int tableDataOffset = -1;
		private static int stringDataOffset = -1;
		
		internal static void FillBinary(ByteArray ba)
		{
			_rowCount = ba.Read_int();
			
			int localStringArrayLength = ba.Read_int();
			// The string offsets stored in rows, such as m_des_ba_pos, are measured from here.
			stringDataOffset = ba.position;
			ba.position += localStringArrayLength; // skip local string array
			hasKeyColumn = ba.Read_int() == 1; // has sys_id column
			ba.Read_int(); // primary key type: int,string
			
			arrID = new int[_rowCount];
			arrRowDataPosition = new int[_rowCount];
			
			arrData = new Cfgvip_card_effect[_rowCount];
			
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
			// The count is raised before decoding, and CacheAll compares it with _rowCount to skip
			// work.
			++readedRowCount;
			ByteArray ba = ConfigManager.baAll;
			int savedPosition = ba.position;
			ba.position = (tableDataOffset + dataPosition);
			Cfgvip_card_effect data = new Cfgvip_card_effect();
			arrData[rowIndex] = data;
			
			// Column order must match the packed row layout (assets/config/schema.txt).
			data.m_id = id;
			data.m_Param1 = ba.Read_int();
			data.m_Param2 = ba.Read_int();
			// des is kept only as an offset; its text is read later by the des getter.
			data.m_des_ba_pos = ba.Read_int();
			data.m_effect_id = ba.Read_int();
			data.m_is_num_show = ba.Read_int();
			data.m_vip_card_id = ba.Read_int();
			ba.position = savedPosition;
		}
	}
}
