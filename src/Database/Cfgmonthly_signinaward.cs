/*
 * Decodes rows of a packed binary table from the shared ConfigManager.baAll buffer into
 * Cfgmonthly_signinaward objects on demand. FillBinary must run first to read the row count, build
 * the id and row-offset arrays and record where row data begins. ReadRow then seeks to one row,
 * reads its columns straight into fields and restores the buffer position. Every column here is an
 * int read at decode time, so no property touches the buffer afterwards. GetByMonth builds on
 * GetAll, which decodes every row still missing before filtering.
 */
using System;
using System.Collections.Generic;

namespace Database
{
	/// <summary>
	/// One row of the monthly_signinaward table, keyed by id; rows are decoded from ConfigManager.baAll on first access.
	/// </summary>
	public class Cfgmonthly_signinaward
	{
		public const string fileName = "monthly_signinaward";

		/// <summary>
		/// Null slots mark rows not yet decoded; Get and CacheAll fill them by index.
		/// </summary>
		private static Cfgmonthly_signinaward[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		private static int[] arrID;
		private static int[] arrRowDataPosition;

		private int m_id;
		public int id{ get{ return m_id; } }
		
		private int m_item1;
		public int item1{ get{ return m_item1; } }
		
		private int m_item2;
		public int item2{ get{ return m_item2; } }
		
		private int m_item3;
		public int item3{ get{ return m_item3; } }
		
		private int m_item4;
		public int item4{ get{ return m_item4; } }
		
		private int m_item5;
		public int item5{ get{ return m_item5; } }
		
		private int m_num1;
		public int num1{ get{ return m_num1; } }
		
		private int m_num2;
		public int num2{ get{ return m_num2; } }
		
		private int m_num3;
		public int num3{ get{ return m_num3; } }
		
		private int m_num4;
		public int num4{ get{ return m_num4; } }
		
		private int m_num5;
		public int num5{ get{ return m_num5; } }
		
		private int m_total;
		public int total{ get{ return m_total; } }
		
		private int m_tpye1;
		public int tpye1{ get{ return m_tpye1; } }
		
		private int m_tpye2;
		public int tpye2{ get{ return m_tpye2; } }
		
		private int m_tpye3;
		public int tpye3{ get{ return m_tpye3; } }
		
		private int m_tpye4;
		public int tpye4{ get{ return m_tpye4; } }
		
		private int m_tpye5;
		public int tpye5{ get{ return m_tpye5; } }
		
		private int m_month;
		public int month{ get{ return m_month; } }
		
		// on demand load properties
		public static Cfgmonthly_signinaward Get( int v )
		{
			// Linear search by key; null when not present.
			for(int i=0;i<_rowCount;i++)
			{
				if( arrID[i] == v ) 
				{
					// A row is decoded once; later calls with the same id return the same object.
					if( arrData[i] == null ) ReadRow( arrID[i], i, arrRowDataPosition[i] );
					
					return arrData[i];
				}
			}
			return null;
		}

		public static Cfgmonthly_signinaward[] GetAll()
		{
			CacheAll();
			return arrData;
		}

		public static int rowCount{ get{ return _rowCount; } }
		/// <summary>
		/// Compared with _rowCount in CacheAll to skip the scan once every row has been decoded.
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
			// The key type is read only to move past it; keys are always read as ints below.
			ba.Read_int(); // primary key type: int,string
			
			arrID = new int[_rowCount];
			arrRowDataPosition = new int[_rowCount];
			
			arrData = new Cfgmonthly_signinaward[_rowCount];
			
			int i; for (i = 0; i < _rowCount; i++)
			{
				arrID[i] = ba.Read_int();
				arrRowDataPosition[i] = ba.Read_int();
			}
			// The length is used only to step past the row data, leaving ba at whatever follows
			// this table.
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
			// Example: a row stored 20 past a tableDataOffset of 300 is read from 320.
			ba.position = (tableDataOffset + dataPosition);
			Cfgmonthly_signinaward data = new Cfgmonthly_signinaward();
			arrData[rowIndex] = data;
			
			// Column order must match the packed row layout (assets/config/schema.txt).
			data.m_id = id;
			data.m_item1 = ba.Read_int();
			data.m_item2 = ba.Read_int();
			data.m_item3 = ba.Read_int();
			data.m_item4 = ba.Read_int();
			data.m_item5 = ba.Read_int();
			data.m_num1 = ba.Read_int();
			data.m_num2 = ba.Read_int();
			data.m_num3 = ba.Read_int();
			data.m_num4 = ba.Read_int();
			data.m_num5 = ba.Read_int();
			// Columns must be read in exactly this order; reading one out of place shifts every
			// later field.
			data.m_total = ba.Read_int();
			data.m_tpye1 = ba.Read_int();
			data.m_tpye2 = ba.Read_int();
			data.m_tpye3 = ba.Read_int();
			data.m_tpye4 = ba.Read_int();
			data.m_tpye5 = ba.Read_int();
			data.m_month = ba.Read_int();
			// Restoring the saved position keeps a lookup from disturbing another read in progress
			// on the shared buffer.
			ba.position = savedPosition;
		}


		/// <summary>The rows whose month is month, in table order.</summary>
		public static List<Cfgmonthly_signinaward> GetByMonth(int month)
		{
			List<Cfgmonthly_signinaward> list = new List<Cfgmonthly_signinaward>();
			Cfgmonthly_signinaward[] all = GetAll();
			// GetAll returns null after Clear or before FillBinary, and the list is then empty
			// rather than null.
			if (all != null)
				for (int i = 0; i < all.Length; i++)
					if (all[i] != null && all[i].month == month) list.Add(all[i]);
			return list;
		}
	}
}
