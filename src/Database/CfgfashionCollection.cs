/*
 * Gives lazy, cached access to the fashionCollection table in ConfigManager.baAll. It uses the
 * same layout and call order as the other config tables: FillBinary indexes ids and row offsets,
 * and Get, GetAll and CacheAll decode each row the first time it is needed. Rows hold four
 * two-dimensional float columns plus gender, a localized name and suitPoint.
 */
using System;
using System.Collections.Generic;

namespace Database
{
	/// <summary>
	/// One row of the fashionCollection table, keyed by id; rows are decoded from ConfigManager.baAll on first access.
	/// </summary>
	public class CfgfashionCollection
	{
		public const string fileName = "fashionCollection";

		/// <summary>
		/// Null slots are rows not yet decoded; the whole array is null before FillBinary and after
		/// Clear.
		/// </summary>
		private static CfgfashionCollection[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		private static int[] arrID;
		private static int[] arrRowDataPosition;

		private int m_id;
		public int id{ get{ return m_id; } }
		
		private float[][] m_Assassin;
		public float[][] Assassin{ get{ return m_Assassin; } }
		
		private float[][] m_Extra_gain;
		public float[][] Extra_gain{ get{ return m_Extra_gain; } }
		
		private float[][] m_Paladin;
		public float[][] Paladin{ get{ return m_Paladin; } }
		
		private float[][] m_Wizard;
		public float[][] Wizard{ get{ return m_Wizard; } }
		
		private int m_gender;
		public int gender{ get{ return m_gender; } }
		
		private string m_name;
		public string name{ get{ return m_name; } }
		
		private int m_suitPoint;
		public int suitPoint{ get{ return m_suitPoint; } }
		
		// on demand load properties
		public static CfgfashionCollection Get( int v )
		{
			// Linear search by key; null when not present.
			for(int i=0;i<_rowCount;i++)
			{
				// First match wins on duplicate ids; before FillBinary the row count is zero and
				// the result is null.
				if( arrID[i] == v ) 
				{
					if( arrData[i] == null ) ReadRow( arrID[i], i, arrRowDataPosition[i] );
					
					return arrData[i];
				}
			}
			return null;
		}

		public static CfgfashionCollection[] GetAll()
		{
			CacheAll();
			return arrData;
		}

		public static int rowCount{ get{ return _rowCount; } }
		private static int readedRowCount = 0;

		public static bool CacheAll()
		{
			if( arrData == null ) return false;
			// Skips the scan once every row has been decoded, as counted by ReadRow.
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
			// These offsets are applied to ConfigManager.baAll when rows are decoded, so ba has to
			// be that buffer.
			stringDataOffset = ba.position;
			ba.position += localStringArrayLength; // skip local string array
			hasKeyColumn = ba.Read_int() == 1; // has sys_id column
			ba.Read_int(); // primary key type: int,string
			
			arrID = new int[_rowCount];
			arrRowDataPosition = new int[_rowCount];
			
			arrData = new CfgfashionCollection[_rowCount];
			
			int i; for (i = 0; i < _rowCount; i++)
			{
				arrID[i] = ba.Read_int();
				arrRowDataPosition[i] = ba.Read_int();
			}
			int tableDataLength = ba.Read_int();
			tableDataOffset = ba.position;
			// Leaves ba past this table so the next section can be read.
			ba.position += tableDataLength;
		}
		
		private static void ReadRow(int rowIndex)
		{
			ReadRow( arrID[rowIndex], rowIndex, arrRowDataPosition[rowIndex] );
		}

		private static void ReadRow(int id, int rowIndex, int dataPosition)
		{
			// Until FillBinary has run, no row is decoded and Get returns null.
			if(tableDataOffset == -1) return;
			++readedRowCount;
			ByteArray ba = ConfigManager.baAll;
			int savedPosition = ba.position;
			// Example: tableDataOffset 500 and dataPosition 24 place the row at 524.
			ba.position = (tableDataOffset + dataPosition);
			CfgfashionCollection data = new CfgfashionCollection();
			arrData[rowIndex] = data;
			
			// Column order must match the packed row layout (assets/config/schema.txt).
			data.m_id = id;
			// Column reads are sequential, so their order must stay in step with the packed row.
			data.m_Assassin = ba.Read_float_array_2d();
			data.m_Extra_gain = ba.Read_float_array_2d();
			data.m_Paladin = ba.Read_float_array_2d();
			data.m_Wizard = ba.Read_float_array_2d();
			data.m_gender = ba.Read_int();
			data.m_name = ba.Read_localize();
			data.m_suitPoint = ba.Read_int();
			// Restores the shared buffer's position for whichever read was under way.
			ba.position = savedPosition;
		}
	}
}
