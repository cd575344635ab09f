/*
 * Holds rune rows as a static table built from a packed binary buffer in two stages. FillBinary
 * reads the row count and an index of ids and row offsets, then moves past the row bytes. Get,
 * CacheAll and GetAll decode single rows from ConfigManager.baAll the first time they are needed
 * and keep them in arrData. All callers share these static fields, and FillBinary must run before
 * any lookup can yield rows.
 */
using System;
using System.Collections.Generic;

namespace Database
{
	/// <summary>
	/// One row of the rune table, keyed by ID; rows are decoded from ConfigManager.baAll on first access.
	/// </summary>
	public class Cfgrune
	{
		public const string fileName = "rune";

		private static Cfgrune[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		private static int[] arrID;
		private static int[] arrRowDataPosition;

		private int m_ID;
		public int ID{ get{ return m_ID; } }
		
		private string m_Description;
		public string Description{ get{ return m_Description; } }
		
		private int m_Icon;
		public int Icon{ get{ return m_Icon; } }
		
		private string m_Name;
		public string Name{ get{ return m_Name; } }
		
		private int m_Subtype;
		public int Subtype{ get{ return m_Subtype; } }
		
		private int m_Type;
		public int Type{ get{ return m_Type; } }
		
		private int m_exp_group_id;
		public int exp_group_id{ get{ return m_exp_group_id; } }
		
		private int m_property_suite_id;
		public int property_suite_id{ get{ return m_property_suite_id; } }
		
		private int m_quality;
		public int quality{ get{ return m_quality; } }
		
		// on demand load properties
		public static Cfgrune Get( int v )
		{
			// Linear search by key; null when not present.
			for(int i=0;i<_rowCount;i++)
			{
				if( arrID[i] == v ) 
				{
					// A row is decoded only the first time its id is asked for, so later calls
					// return the same object.
					if( arrData[i] == null ) ReadRow( arrID[i], i, arrRowDataPosition[i] );
					
					return arrData[i];
				}
			}
			return null;
		}

		public static Cfgrune[] GetAll()
		{
			CacheAll();
			return arrData;
		}

		public static int rowCount{ get{ return _rowCount; } }
		private static int readedRowCount = 0;

		public static bool CacheAll()
		{
			if( arrData == null ) return false;
			// readedRowCount grows by one per decoded row, so reaching _rowCount means every slot
			// is filled and the scan is skipped. For example, with 3 rows and one already read by
			// Get, the loop decodes the other 2.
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
			stringDataOffset = ba.position;
			ba.position += localStringArrayLength; // skip local string array
			hasKeyColumn = ba.Read_int() == 1; // has sys_id column
			ba.Read_int(); // primary key type: int,string
			
			arrID = new int[_rowCount];
			arrRowDataPosition = new int[_rowCount];
			
			arrData = new Cfgrune[_rowCount];
			
			int i; for (i = 0; i < _rowCount; i++)
			{
				arrID[i] = ba.Read_int();
				arrRowDataPosition[i] = ba.Read_int();
			}
			int tableDataLength = ba.Read_int();
			// Row offsets from the index are relative to this position: with row data starting at
			// 500, a row with offset 36 is read at 536.
			tableDataOffset = ba.position;
			// Moving past the row bytes leaves ba just after this table's data for whatever the
			// caller reads next.
			ba.position += tableDataLength;
		}
		
		private static void ReadRow(int rowIndex)
		{
			ReadRow( arrID[rowIndex], rowIndex, arrRowDataPosition[rowIndex] );
		}

		private static void ReadRow(int id, int rowIndex, int dataPosition)
		{
			// Until FillBinary has set the data offset no row can be located, so the slot stays
			// null.
			if(tableDataOffset == -1) return;
			++readedRowCount;
			ByteArray ba = ConfigManager.baAll;
			// The buffer's cursor is saved here and restored at the end, so decoding a row does
			// not move the position of any other reader of the shared buffer.
			int savedPosition = ba.position;
			ba.position = (tableDataOffset + dataPosition);
			Cfgrune data = new Cfgrune();
			arrData[rowIndex] = data;
			
			// Column order must match the packed row layout (assets/config/schema.txt).
			data.m_ID = id;
			data.m_Description = ba.Read_localize();
			data.m_Icon = ba.Read_int();
			data.m_Name = ba.Read_localize();
			data.m_Subtype = ba.Read_int();
			data.m_Type = ba.Read_int();
			data.m_exp_group_id = ba.Read_int();
			data.m_property_suite_id = ba.Read_int();
			data.m_quality = ba.Read_int();
			ba.position = savedPosition;
		}
	}
}
