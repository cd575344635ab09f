/*
 * Decodes the transformspell table from the shared ConfigManager.baAll buffer. FillBinary must run
 * first: it indexes each row's id and relative offset, and records where the string block and the
 * row block start. Get and CacheAll then decode each row at most once into arrData through
 * ReadRow. The mainWeapon and vfx text is read from the string block only when its getter is first
 * used. GetDataByCareerAndLevel copies the first row that matches a career and level into a
 * DataInfo, or returns defaults when none matches.
 */
using System;
using System.Collections.Generic;

namespace Database
{
	/// <summary>
	/// One row of the transformspell table, keyed by id; rows are decoded from ConfigManager.baAll on first access.
	/// </summary>
	public class Cfgtransformspell
	{
		public const string fileName = "transformspell";

		/// <summary>
		/// One slot per row, in the same order as arrID; a null slot is a row that has not been
		/// decoded yet.
		/// </summary>
		private static Cfgtransformspell[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		private static int[] arrID;
		private static int[] arrRowDataPosition;

		private int m_id;
		public int id{ get{ return m_id; } }
		
		private int m_career;
		public int career{ get{ return m_career; } }
		
		private int m_level;
		public int level{ get{ return m_level; } }
		
		private UnityEngine.Vector3 m_ASP;
		public UnityEngine.Vector3 ASP{ get{ return m_ASP; } }
		
		private string m_mainWeapon;
		private int m_mainWeapon_ba_pos;
		public string mainWeapon
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_mainWeapon_ba_pos != -2 )
				{
					if( m_mainWeapon_ba_pos == -1 ) m_mainWeapon = "";
					else
					{
						var ba = ConfigManager.baAll;
						int pos = ba.position;
						ba.position = stringDataOffset + m_mainWeapon_ba_pos;
						m_mainWeapon = ba.Read_string();
						ba.position = pos;
					}
					m_mainWeapon_ba_pos = -2;
				}
				return m_mainWeapon;
			}
		}
		
		private int m_startLevel;
		public int startLevel{ get{ return m_startLevel; } }
		
		private int m_transformId;
		public int transformId{ get{ return m_transformId; } }
		
		private string m_vfx;
		private int m_vfx_ba_pos;
		public string vfx
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_vfx_ba_pos != -2 )
				{
					if( m_vfx_ba_pos == -1 ) m_vfx = "";
					else
					{
						var ba = ConfigManager.baAll;
						int pos = ba.position;
						ba.position = stringDataOffset + m_vfx_ba_pos;
						m_vfx = ba.Read_string();
						ba.position = pos;
					}
					m_vfx_ba_pos = -2;
				}
				return m_vfx;
			}
		}
		
		private Materialcost[] m_NeedItem;
		public Materialcost[] NeedItem{ get{ return m_NeedItem; } }
		
		private Materialcost[] m_NeedMoney;
		public Materialcost[] NeedMoney{ get{ return m_NeedMoney; } }
		
		private int m_exp;
		public int exp{ get{ return m_exp; } }
		
		// on demand load properties
		public static Cfgtransformspell Get( int v )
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

		public static Cfgtransformspell[] GetAll()
		{
			CacheAll();
			return arrData;
		}

		public static int rowCount{ get{ return _rowCount; } }
		/// <summary>
		/// Counts ReadRow calls; once it reaches _rowCount, CacheAll skips its scan.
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
			// After Clear, GetAll returns null until FillBinary runs again, because CacheAll
			// returns false on a null arrData.
			arrData = null;
			readedRowCount = 0;
		}

		/// <summary>
		/// Start of the row block in baAll; while it is -1, ReadRow returns without decoding
		/// anything.
		/// </summary>
		private static int tableDataOffset = -1;
		private static int stringDataOffset = -1;
		
		internal static void FillBinary(ByteArray ba)
		{
			_rowCount = ba.Read_int();
			
			int localStringArrayLength = ba.Read_int();
			// String offsets stored in each row are measured from here, the first byte after the
			// length.
			stringDataOffset = ba.position;
			ba.position += localStringArrayLength; // skip local string array
			hasKeyColumn = ba.Read_int() == 1; // has sys_id column
			ba.Read_int(); // primary key type: int,string
			
			arrID = new int[_rowCount];
			arrRowDataPosition = new int[_rowCount];
			
			arrData = new Cfgtransformspell[_rowCount];
			
			int i; for (i = 0; i < _rowCount; i++)
			{
				arrID[i] = ba.Read_int();
				arrRowDataPosition[i] = ba.Read_int();
			}
			int tableDataLength = ba.Read_int();
			tableDataOffset = ba.position;
			// Skips the row block, so ba ends after this table; rows are read later by absolute
			// position.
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
			// The position is saved and restored so that decoding a row does not move the shared
			// buffer under another reader.
			int savedPosition = ba.position;
			// For example, with tableDataOffset 1000 and a row offset of 24, decoding starts at
			// byte 1024.
			ba.position = (tableDataOffset + dataPosition);
			Cfgtransformspell data = new Cfgtransformspell();
			arrData[rowIndex] = data;
			
			// Column order must match the packed row layout (assets/config/schema.txt).
			data.m_id = id;
			data.m_career = ba.Read_int();
			data.m_level = ba.Read_int();
			data.m_ASP = TableConvert.ToVector3(ba.Read_float_array());
			// Only the offset is kept here; the mainWeapon and vfx getters read the text later.
			data.m_mainWeapon_ba_pos = ba.Read_int();
			data.m_startLevel = ba.Read_int();
			data.m_transformId = ba.Read_int();
			data.m_vfx_ba_pos = ba.Read_int();
			// Each cost column is packed as a two-dimensional int array and turned into
			// Materialcost entries.
			data.m_NeedItem = TableConvert.ToMaterialcosts(ba.Read_int_array_2d());
			data.m_NeedMoney = TableConvert.ToMaterialcosts(ba.Read_int_array_2d());
			data.m_exp = ba.Read_int();
			ba.position = savedPosition;
		}

		/// <summary>How a weapon model is adjusted in the preview: its scale.</summary>
		public class WeaponModleAdjustSP
		{
			public UnityEngine.Vector3 s = UnityEngine.Vector3.one;
		}

		/// <summary>The transform skill data of one career at one level.</summary>
		public class DataInfo
		{
			public int career;
			public int level;
			public WeaponModleAdjustSP ASP;
			public string mainWeapon;
			public int startLevel;
			public int transformId;
			public string vfx;
			public Materialcost[] NeedItem;
			public Materialcost[] NeedMoney;
			public int exp;
		}

		/// <summary>The data of the row for career and level; an empty DataInfo when there is none.</summary>
		public static DataInfo GetDataByCareerAndLevel(int career, int level)
		{
			// These are the defaults when no row matches: ASP scale Vector3.one, empty cost
			// arrays, null mainWeapon and vfx, and zero for the ints.
			DataInfo info = new DataInfo();
			info.career = career;
			info.level = level;
			info.ASP = new WeaponModleAdjustSP();
			info.NeedItem = new Materialcost[0];
			info.NeedMoney = new Materialcost[0];
			// GetAll decodes every row before the scan, and the first row whose career and level
			// both match wins.
			Cfgtransformspell[] all = GetAll();
			if (all == null)
				return info;
			for (int i = 0; i < all.Length; i++)
			{
				Cfgtransformspell r = all[i];
				if (r == null || r.m_career != career || r.m_level != level)
					continue;
				info.ASP.s = r.m_ASP;
				// The getters are used so that the strings are decoded from the string block
				// rather than copied as raw offsets.
				info.mainWeapon = r.mainWeapon;
				info.startLevel = r.m_startLevel;
				info.transformId = r.m_transformId;
				info.vfx = r.vfx;
				// These are the row's own arrays, so changing their elements changes the cached
				// row.
				info.NeedItem = r.m_NeedItem;
				info.NeedMoney = r.m_NeedMoney;
				info.exp = r.m_exp;
				break;
			}
			return info;
		}
	}
}
