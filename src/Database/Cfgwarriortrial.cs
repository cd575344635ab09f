/*
 * Decodes warriortrial rows lazily from a packed binary table. FillBinary must run first: it reads
 * the header and a per-row key and offset index, then skips the table. Get, CacheAll and GetAll go
 * through ReadRow, which decodes one row from ConfigManager.baAll into a static array shared by
 * all callers.
 */
using System;
using System.Collections.Generic;

namespace Database
{
	/// <summary>
	/// One row of the warriortrial table, keyed by id; rows are decoded from ConfigManager.baAll on first access.
	/// </summary>
	public class Cfgwarriortrial
	{
		public const string fileName = "warriortrial";

		private static Cfgwarriortrial[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		private static int[] arrID;
		private static int[] arrRowDataPosition;

		private int m_id;
		public int id{ get{ return m_id; } }
		
		private int m_attack;
		public int attack{ get{ return m_attack; } }
		
		private int m_bossid;
		public int bossid{ get{ return m_bossid; } }
		
		private int[][] m_dailykillaward;
		public int[][] dailykillaward{ get{ return m_dailykillaward; } }
		
		private int m_mapid;
		public int mapid{ get{ return m_mapid; } }
		
		private int m_maxTime;
		public int maxTime{ get{ return m_maxTime; } }
		
		private int[][] m_firstkillaward;
		public int[][] firstkillaward{ get{ return m_firstkillaward; } }
		
		// on demand load properties
		public static Cfgwarriortrial Get( int v )
		{
			// Linear search by key; null when not present.
			for(int i=0;i<_rowCount;i++)
			{
				// Keys are compared in index order, so with duplicate ids the first row wins.
				// Before FillBinary, _rowCount is 0 and the result is null.
				if( arrID[i] == v ) 
				{
					if( arrData[i] == null ) ReadRow( arrID[i], i, arrRowDataPosition[i] );
					
					return arrData[i];
				}
			}
			return null;
		}

		public static Cfgwarriortrial[] GetAll()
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
			// Header layout in read order: row count, string block length and block, key-column
			// flag, key type, then one id and offset pair per row.
			_rowCount = ba.Read_int();
			
			int localStringArrayLength = ba.Read_int();
			stringDataOffset = ba.position;
			ba.position += localStringArrayLength; // skip local string array
			hasKeyColumn = ba.Read_int() == 1; // has sys_id column
			ba.Read_int(); // primary key type: int,string
			
			arrID = new int[_rowCount];
			arrRowDataPosition = new int[_rowCount];
			
			arrData = new Cfgwarriortrial[_rowCount];
			
			int i; for (i = 0; i < _rowCount; i++)
			{
				arrID[i] = ba.Read_int();
				arrRowDataPosition[i] = ba.Read_int();
			}
			int tableDataLength = ba.Read_int();
			// Row offsets are relative to this base. For example, base 400 and row offset 24 put
			// that row at byte 424. Skipping tableDataLength leaves the buffer at whatever follows
			// this table.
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
			// Offsets were taken from the buffer given to FillBinary, but the reads use
			// ConfigManager.baAll, so both must hold the same bytes.
			ByteArray ba = ConfigManager.baAll;
			// Restored at the end so a caller mid-read on the shared buffer is unaffected.
			int savedPosition = ba.position;
			ba.position = (tableDataOffset + dataPosition);
			Cfgwarriortrial data = new Cfgwarriortrial();
			arrData[rowIndex] = data;
			
			// Column order must match the packed row layout (assets/config/schema.txt).
			data.m_id = id;
			data.m_attack = ba.Read_int();
			data.m_bossid = ba.Read_int();
			data.m_dailykillaward = ba.Read_int_array_2d();
			data.m_mapid = ba.Read_int();
			data.m_maxTime = ba.Read_int();
			data.m_firstkillaward = ba.Read_int_array_2d();
			ba.position = savedPosition;
		}

		/// <summary>An item of the first-kill award: item id and count.</summary>
		public class Firstkillaward
		{
			public int m_id;
			public int m_num;
		}

		private Firstkillaward[] m_firstKillAwards;

		/// <summary>The first-kill award, from firstkillaward: [item id, count] each.</summary>
		public Firstkillaward[] arrFirstkillaward
		{
			get
			{
				// Built once from firstkillaward and cached on the row; a null column yields an
				// empty array. Entry [1001, 5] gives m_id 1001 and m_num 5, while [1001] gives
				// m_num 0.
				if (m_firstKillAwards == null)
				{
					int n = firstkillaward == null ? 0 : firstkillaward.Length;
					m_firstKillAwards = new Firstkillaward[n];
					for (int i = 0; i < n; i++)
					{
						m_firstKillAwards[i] = new Firstkillaward();
						m_firstKillAwards[i].m_id = firstkillaward[i].Length > 0 ? firstkillaward[i][0] : 0;
						m_firstKillAwards[i].m_num = firstkillaward[i].Length > 1 ? firstkillaward[i][1] : 0;
					}
				}
				return m_firstKillAwards;
			}
		}
	}
}
