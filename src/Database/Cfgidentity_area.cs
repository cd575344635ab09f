/*
 * Loads the identity_area configuration table on demand from the shared ConfigManager.baAll
 * buffer. FillBinary must run first: it records the row count, each row's id and byte offset, and
 * where the string and row blocks start. After that, Get, GetAll and CacheAll decode rows into the
 * static arrData cache on first access. A decoded row holds its two area strings only as offsets
 * until those properties are read. GetKeys, GetById and GetByProvinceAndCityID decode every row
 * through GetAll and then filter by province and city ids in table order.
 */
using System;
using System.Collections.Generic;

namespace Database
{
	/// <summary>
	/// One row of the identity_area table, keyed by id; rows are decoded from ConfigManager.baAll on first access.
	/// </summary>
	public class Cfgidentity_area
	{
		public const string fileName = "identity_area";

		private static Cfgidentity_area[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		private static int[] arrID;
		private static int[] arrRowDataPosition;

		private int m_id;
		public int id{ get{ return m_id; } }
		
		private string m_area1;
		private int m_area1_ba_pos;
		public string area1
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_area1_ba_pos != -2 )
				{
					if( m_area1_ba_pos == -1 ) m_area1 = "";
					else
					{
						var ba = ConfigManager.baAll;
						int pos = ba.position;
						// The stored offset is relative to the string block start captured in
						// FillBinary, so with stringDataOffset 8 and an offset of 12 the read
						// starts at byte 20. The shared position is put back afterwards, so a
						// caller in the middle of a read is unaffected.
						ba.position = stringDataOffset + m_area1_ba_pos;
						m_area1 = ba.Read_string();
						ba.position = pos;
					}
					m_area1_ba_pos = -2;
				}
				return m_area1;
			}
		}
		
		private string m_area2;
		private int m_area2_ba_pos;
		public string area2
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_area2_ba_pos != -2 )
				{
					if( m_area2_ba_pos == -1 ) m_area2 = "";
					else
					{
						var ba = ConfigManager.baAll;
						int pos = ba.position;
						ba.position = stringDataOffset + m_area2_ba_pos;
						m_area2 = ba.Read_string();
						ba.position = pos;
					}
					m_area2_ba_pos = -2;
				}
				return m_area2;
			}
		}
		
		private int m_id1;
		public int id1{ get{ return m_id1; } }
		
		private int m_id2;
		public int id2{ get{ return m_id2; } }
		
		private int m_province_id;
		public int province_id{ get{ return m_province_id; } }
		
		private int m_city_id;
		public int city_id{ get{ return m_city_id; } }
		
		// on demand load properties
		public static Cfgidentity_area Get( int v )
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

		public static Cfgidentity_area[] GetAll()
		{
			CacheAll();
			return arrData;
		}

		public static int rowCount{ get{ return _rowCount; } }
		/// <summary>
		/// Grows by one per ReadRow call, so CacheAll can skip its scan once every row has been
		/// decoded; Clear resets it together with the cache.
		/// </summary>
		private static int readedRowCount = 0;

		public static bool CacheAll()
		{
			// False while no table is loaded, either before FillBinary or after Clear; GetAll then
			// hands back null.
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
			// The block starts are captured before the blocks are skipped, so when FillBinary ends
			// the buffer sits just past this table's row block, ready for the next read.
			stringDataOffset = ba.position;
			ba.position += localStringArrayLength; // skip local string array
			hasKeyColumn = ba.Read_int() == 1; // has sys_id column
			ba.Read_int(); // primary key type: int,string
			
			arrID = new int[_rowCount];
			arrRowDataPosition = new int[_rowCount];
			
			arrData = new Cfgidentity_area[_rowCount];
			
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
			// While tableDataOffset still holds its initial -1 the row block start is unknown, so
			// the slot stays null.
			if(tableDataOffset == -1) return;
			++readedRowCount;
			ByteArray ba = ConfigManager.baAll;
			int savedPosition = ba.position;
			ba.position = (tableDataOffset + dataPosition);
			Cfgidentity_area data = new Cfgidentity_area();
			// The row enters the cache before its fields are read. Its offset is relative to the
			// row block, so offset 24 with tableDataOffset 200 reads from byte 224.
			arrData[rowIndex] = data;
			
			// Column order must match the packed row layout (assets/config/schema.txt).
			data.m_id = id;
			data.m_area1_ba_pos = ba.Read_int();
			data.m_area2_ba_pos = ba.Read_int();
			data.m_id1 = ba.Read_int();
			data.m_id2 = ba.Read_int();
			data.m_province_id = ba.Read_int();
			data.m_city_id = ba.Read_int();
			ba.position = savedPosition;
		}

		/// <summary>The province ids, in table order, each once.</summary>
		public static List<int> GetKeys()
		{
			List<int> keys = new List<int>();
			Cfgidentity_area[] all = GetAll();
			// With no table loaded the list stays empty. List.Contains rescans the ids found so
			// far for each row, which keeps the first occurrence of each province id.
			if (all != null)
				for (int i = 0; i < all.Length; i++)
					if (all[i] != null && !keys.Contains(all[i].province_id)) keys.Add(all[i].province_id);
			return keys;
		}

		/// <summary>The cities of a province.</summary>
		public static Cfgidentity_area[] GetById(int provinceId)
		{
			List<Cfgidentity_area> list = new List<Cfgidentity_area>();
			Cfgidentity_area[] all = GetAll();
			if (all != null)
				for (int i = 0; i < all.Length; i++)
					if (all[i] != null && all[i].province_id == provinceId) list.Add(all[i]);
			// Never null: an unknown province or an unloaded table yields an empty array.
			return list.ToArray();
		}

		public static Cfgidentity_area GetByProvinceAndCityID(int provinceId, int cityId)
		{
			Cfgidentity_area[] all = GetAll();
			// Both ids must match, so a city id repeated under another province is not confused
			// with this one; the first match in table order wins, and null means no match.
			if (all != null)
				for (int i = 0; i < all.Length; i++)
					if (all[i] != null && all[i].province_id == provinceId && all[i].city_id == cityId) return all[i];
			return null;
		}
	}
}
