using System;
using System.Collections.Generic;

namespace Database
{
	/// <summary>
	/// One row of the sourceshop table, keyed by id; rows are decoded from ConfigManager.baAll on first access.
	/// </summary>
	public class Cfgsourceshop
	{
		public const string fileName = "sourceshop";

		private static Cfgsourceshop[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		private static int[] arrID;
		private static int[] arrRowDataPosition;

		private int m_id;
		public int id{ get{ return m_id; } }
		
		private int m_Quality;
		public int Quality{ get{ return m_Quality; } }
		
		private int m_itemNumber;
		public int itemNumber{ get{ return m_itemNumber; } }
		
		private int m_itemid;
		public int itemid{ get{ return m_itemid; } }
		
		private int m_openlv;
		public int openlv{ get{ return m_openlv; } }
		
		private int[][] m_payItem;
		public int[][] payItem{ get{ return m_payItem; } }
		
		private int m_item_id;
		public int item_id{ get{ return m_item_id; } }
		
		private int[] m_career;
		public int[] career{ get{ return m_career; } }
		
		// on demand load properties
		public static Cfgsourceshop Get( int v )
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

		public static Cfgsourceshop[] GetAll()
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
			
			arrData = new Cfgsourceshop[_rowCount];
			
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
			ba.position = (tableDataOffset + dataPosition);
			Cfgsourceshop data = new Cfgsourceshop();
			arrData[rowIndex] = data;
			
			// Column order must match the packed row layout (assets/config/schema.txt).
			data.m_id = id;
			data.m_Quality = ba.Read_int();
			data.m_itemNumber = ba.Read_int();
			data.m_itemid = ba.Read_int();
			data.m_openlv = ba.Read_int();
			data.m_payItem = ba.Read_int_array_2d();
			data.m_item_id = ba.Read_int();
			data.m_career = ba.Read_int_array();
			ba.position = savedPosition;
		}


		/// <summary>The first row whose item_id is item_id; null when there is none.</summary>
		public static Cfgsourceshop GetPetExchangeSourceshop(int item_id)
		{
			Cfgsourceshop[] all = GetAll();
			if (all != null)
				for (int i = 0; i < all.Length; i++)
					if (all[i] != null && all[i].item_id == item_id) return all[i];
			return null;
		}

		/// <summary>True when the goods are for the career (an empty career list means every career).</summary>
		public bool CheckCareer(int career)
		{
			return career == 0 || this.career == null || this.career.Length == 0 || Array.IndexOf(this.career, career) >= 0;
		}
	}
}
