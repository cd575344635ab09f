using System;
using System.Collections.Generic;

namespace Database
{
	/// <summary>
	/// One row of the PanelHelp table, keyed by id; rows are decoded from ConfigManager.baAll on first access.
	/// </summary>
	public class CfgPanelHelp
	{
		public const string fileName = "PanelHelp";

		private static CfgPanelHelp[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		private static int[] arrID;
		private static int[] arrRowDataPosition;

		private int m_id;
		public int id{ get{ return m_id; } }
		
		private string m_panelName;
		private int m_panelName_ba_pos;
		public string panelName
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_panelName_ba_pos != -2 )
				{
					if( m_panelName_ba_pos == -1 ) m_panelName = "";
					else
					{
						var ba = ConfigManager.baAll;
						int pos = ba.position;
						ba.position = stringDataOffset + m_panelName_ba_pos;
						m_panelName = ba.Read_string();
						ba.position = pos;
					}
					m_panelName_ba_pos = -2;
				}
				return m_panelName;
			}
		}
		
		// on demand load properties
		public static CfgPanelHelp Get( int v )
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

		public static CfgPanelHelp[] GetAll()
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
			
			arrData = new CfgPanelHelp[_rowCount];
			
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
			CfgPanelHelp data = new CfgPanelHelp();
			arrData[rowIndex] = data;
			
			// Column order must match the packed row layout (assets/config/schema.txt).
			data.m_id = id;
			data.m_panelName_ba_pos = ba.Read_int();
			ba.position = savedPosition;
		}

		/// <summary>The help of a panel, by the panel's name; null when the panel has no help.</summary>
		public static CfgPanelHelp Get(string panelName)
		{
			if (string.IsNullOrEmpty(panelName))
				return null;
			CfgPanelHelp[] all = GetAll();
			if (all != null)
				for (int i = 0; i < all.Length; i++)
					if (all[i] != null && all[i].panelName == panelName) return all[i];
			return null;
		}
	}
}
