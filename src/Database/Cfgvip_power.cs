/*
 * Decodes the vip_power table from the shared ConfigManager.baAll buffer and answers lookups on
 * it. FillBinary must run first to index the row ids and offsets. Get by id decodes just the
 * matching row. GetAll, GetAllList and Get by power and level decode every row through CacheAll
 * and then scan. Each row is decoded at most once, and the txt getter reads its text from the
 * string block only on first use; each read restores baAll's position.
 */
using System;
using System.Collections.Generic;

namespace Database
{
	/// <summary>
	/// One row of the vip_power table, keyed by id; rows are decoded from ConfigManager.baAll on first access.
	/// </summary>
	public class Cfgvip_power
	{
		public const string fileName = "vip_power";

		private static Cfgvip_power[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		private static int[] arrID;
		private static int[] arrRowDataPosition;

		private int m_id;
		public int id{ get{ return m_id; } }
		
		private int m_level;
		public int level{ get{ return m_level; } }
		
		private int m_param1;
		public int param1{ get{ return m_param1; } }
		
		private int m_param2;
		public int param2{ get{ return m_param2; } }
		
		private int m_powerid;
		public int powerid{ get{ return m_powerid; } }
		
		private string m_txt;
		private int m_txt_ba_pos;
		public string txt
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_txt_ba_pos != -2 )
				{
					if( m_txt_ba_pos == -1 ) m_txt = "";
					else
					{
						var ba = ConfigManager.baAll;
						int pos = ba.position;
						// For example, stringDataOffset 300 and m_txt_ba_pos 40 give a read at
						// byte 340.
						ba.position = stringDataOffset + m_txt_ba_pos;
						m_txt = ba.Read_string();
						ba.position = pos;
					}
					m_txt_ba_pos = -2;
				}
				return m_txt;
			}
		}
		
		// on demand load properties
		public static Cfgvip_power Get( int v )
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

		public static Cfgvip_power[] GetAll()
		{
			CacheAll();
			return arrData;
		}

		public static int rowCount{ get{ return _rowCount; } }
		/// <summary>
		/// Reset to 0 by Clear; it counts the rows decoded since the last reset.
		/// </summary>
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
			// The header is read strictly in stream order: row count, string block length and
			// bytes, key flag, key type, the index pairs, then the row block length.
			_rowCount = ba.Read_int();
			
			int localStringArrayLength = ba.Read_int();
			stringDataOffset = ba.position;
			ba.position += localStringArrayLength; // skip local string array
			hasKeyColumn = ba.Read_int() == 1; // has sys_id column
			ba.Read_int(); // primary key type: int,string
			
			arrID = new int[_rowCount];
			arrRowDataPosition = new int[_rowCount];
			
			arrData = new Cfgvip_power[_rowCount];
			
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
			// Row offsets are relative to the row block, so tableDataOffset 500 and offset 12
			// start this row at byte 512.
			ba.position = (tableDataOffset + dataPosition);
			Cfgvip_power data = new Cfgvip_power();
			arrData[rowIndex] = data;
			
			// Column order must match the packed row layout (assets/config/schema.txt).
			data.m_id = id;
			data.m_level = ba.Read_int();
			data.m_param1 = ba.Read_int();
			data.m_param2 = ba.Read_int();
			data.m_powerid = ba.Read_int();
			data.m_txt_ba_pos = ba.Read_int();
			ba.position = savedPosition;
		}


		/// <summary>Every vip power row, in table order.</summary>
		public static List<Cfgvip_power> GetAllList()
		{
			// GetAll decodes every row first; null slots are left out, so the list can be shorter
			// than rowCount.
			Cfgvip_power[] all = GetAll();
			List<Cfgvip_power> list = new List<Cfgvip_power>();
			if (all != null)
				for (int i = 0; i < all.Length; i++)
					if (all[i] != null) list.Add(all[i]);
			return list;
		}

		/// <summary>The row of a power at a vip level.</summary>
		public static Cfgvip_power Get(int powerId, int vipLevel)
		{
			// A linear scan over all rows that matches on both powerid and level. It returns the
			// first match in table order, or null when none matches or the table is not loaded.
			Cfgvip_power[] all = GetAll();
			if (all != null)
				for (int i = 0; i < all.Length; i++)
					if (all[i] != null && all[i].powerid == powerId && all[i].level == vipLevel) return all[i];
			return null;
		}
	}
}
