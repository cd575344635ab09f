/*
 * Holds the equipNewInten rows, each a career, a type and a 2D int array infos, decoded lazily
 * from ConfigManager.baAll after FillBinary has indexed the table. Get reads a single row by key.
 * GetEquipImproInfoByCareerType goes through GetAll to decode all rows, then turns the infos of
 * the first row matching a career and type into ImproInfo objects. Each call builds new ImproInfo
 * objects, so callers may change them without altering the cached rows.
 */
using System;
using System.Collections.Generic;

namespace Database
{
	/// <summary>
	/// One row of the equipNewInten table, keyed by id; rows are decoded from ConfigManager.baAll on first access.
	/// </summary>
	public class CfgequipNewInten
	{
		public const string fileName = "equipNewInten";

		private static CfgequipNewInten[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		private static int[] arrID;
		private static int[] arrRowDataPosition;

		private int m_id;
		public int id{ get{ return m_id; } }
		
		private int m_career;
		public int career{ get{ return m_career; } }
		
		private int m_type;
		public int type{ get{ return m_type; } }
		
		/// <summary>
		/// Each inner array holds one property entry; GetEquipImproInfoByCareerType fills any of
		/// the three values an inner array lacks with 0.
		/// </summary>
		private int[][] m_infos;
		public int[][] infos{ get{ return m_infos; } }
		
		// on demand load properties
		public static CfgequipNewInten Get( int v )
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

		public static CfgequipNewInten[] GetAll()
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
			stringDataOffset = ba.position;
			ba.position += localStringArrayLength; // skip local string array
			hasKeyColumn = ba.Read_int() == 1; // has sys_id column
			ba.Read_int(); // primary key type: int,string
			
			arrID = new int[_rowCount];
			arrRowDataPosition = new int[_rowCount];
			
			arrData = new CfgequipNewInten[_rowCount];
			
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
			// Row offsets are relative to tableDataOffset, the start of the row data recorded by
			// FillBinary.
			ba.position = (tableDataOffset + dataPosition);
			CfgequipNewInten data = new CfgequipNewInten();
			arrData[rowIndex] = data;
			
			// Column order must match the packed row layout (assets/config/schema.txt).
			data.m_id = id;
			data.m_career = ba.Read_int();
			data.m_type = ba.Read_int();
			data.m_infos = ba.Read_int_array_2d();
			ba.position = savedPosition;
		}

		/// <summary>One property an improvement raises: value = base * valueOne + valueTwo * level.</summary>
		public class ImproInfo
		{
			public int key;
			public float valueOne;
			public float valueTwo;
		}

		/// <summary>The improvement properties of a career and part type (infos: [key, valueOne, valueTwo] each).</summary>
		public static ImproInfo[] GetEquipImproInfoByCareerType(int career, int type)
		{
			CfgequipNewInten[] all = GetAll();
			if (all != null)
			{
				for (int i = 0; i < all.Length; i++)
				{
					CfgequipNewInten r = all[i];
					// Rows with null infos are skipped, so a later row with the same career and
					// type can still match.
					if (r == null || r.career != career || r.type != type || r.infos == null)
						continue;
					ImproInfo[] arr = new ImproInfo[r.infos.Length];
					for (int j = 0; j < arr.Length; j++)
					{
						int[] e = r.infos[j];
						arr[j] = new ImproInfo();
						// Missing positions default to 0: infos [[3, 2, 5], [7]] gives {3, 2, 5}
						// and {7, 0, 0}, with the int values widened to float.
						arr[j].key = e.Length > 0 ? e[0] : 0;
						arr[j].valueOne = e.Length > 1 ? e[1] : 0;
						arr[j].valueTwo = e.Length > 2 ? e[2] : 0;
					}
					return arr;
				}
			}
			// No match, or no loaded table, yields an empty array rather than null, so callers can
			// loop over the result without a null check.
			return new ImproInfo[0];
		}
	}
}
