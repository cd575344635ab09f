using System;
using System.Collections.Generic;

namespace Database
{
	/// <summary>
	/// One row of the ride table, keyed by id; rows are decoded from ConfigManager.baAll on first access.
	/// </summary>
	public class Cfgride
	{
		public const string fileName = "ride";

		private static Cfgride[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		private static int[] arrID;
		private static int[] arrRowDataPosition;

		private int m_id;
		public int id{ get{ return m_id; } }
		
		private int m_maxTimes;
		public int maxTimes{ get{ return m_maxTimes; } }
		
		private int m_open;
		public int open{ get{ return m_open; } }
		
		private int m_ride_distance;
		public int ride_distance{ get{ return m_ride_distance; } }
		
		private int m_ride_id;
		public int ride_id{ get{ return m_ride_id; } }
		
		private int m_admin_npc_id;
		public int admin_npc_id{ get{ return m_admin_npc_id; } }
		
		// on demand load properties
		public static Cfgride Get( int v )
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

		public static Cfgride[] GetAll()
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
			
			arrData = new Cfgride[_rowCount];
			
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
			Cfgride data = new Cfgride();
			arrData[rowIndex] = data;
			
			// Column order must match the packed row layout (assets/config/schema.txt).
			data.m_id = id;
			data.m_maxTimes = ba.Read_int();
			data.m_open = ba.Read_int();
			data.m_ride_distance = ba.Read_int();
			data.m_ride_id = ba.Read_int();
			data.m_admin_npc_id = ba.Read_int();
			ba.position = savedPosition;
		}


		/// <summary>The first row whose ride_id is ride_id; null when there is none.</summary>
		public static Cfgride GetCfgride(int ride_id)
		{
			Cfgride[] all = GetAll();
			if (all != null)
				for (int i = 0; i < all.Length; i++)
					if (all[i] != null && all[i].ride_id == ride_id) return all[i];
			return null;
		}

		/// <summary>The first row whose admin_npc_id is admin_npc_id; null when there is none.</summary>
		public static Cfgride GetCfgrideByAdiminNPCID(int admin_npc_id)
		{
			Cfgride[] all = GetAll();
			if (all != null)
				for (int i = 0; i < all.Length; i++)
					if (all[i] != null && all[i].admin_npc_id == admin_npc_id) return all[i];
			return null;
		}
	}
}
