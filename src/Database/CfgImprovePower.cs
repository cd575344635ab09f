using System;
using System.Collections.Generic;

namespace Database
{
	/// <summary>
	/// One row of the ImprovePower table, keyed by ID; rows are decoded from ConfigManager.baAll on first access.
	/// </summary>
	public class CfgImprovePower
	{
		public const string fileName = "ImprovePower";

		private static CfgImprovePower[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		private static int[] arrID;
		private static int[] arrRowDataPosition;

		private int m_ID;
		public int ID{ get{ return m_ID; } }
		
		private string m_Description;
		public string Description{ get{ return m_Description; } }
		
		private int[] m_Relation_UI;
		public int[] Relation_UI{ get{ return m_Relation_UI; } }
		
		private int m_Type;
		public int Type{ get{ return m_Type; } }
		
		private int[] m_allParameter;
		public int[] allParameter{ get{ return m_allParameter; } }
		
		private string m_icon;
		private int m_icon_ba_pos;
		public string icon
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_icon_ba_pos != -2 )
				{
					if( m_icon_ba_pos == -1 ) m_icon = "";
					else
					{
						var ba = ConfigManager.baAll;
						int pos = ba.position;
						ba.position = stringDataOffset + m_icon_ba_pos;
						m_icon = ba.Read_string();
						ba.position = pos;
					}
					m_icon_ba_pos = -2;
				}
				return m_icon;
			}
		}
		
		private string m_name;
		public string name{ get{ return m_name; } }
		
		// on demand load properties
		public static CfgImprovePower Get( int v )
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

		public static CfgImprovePower[] GetAll()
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
			
			arrData = new CfgImprovePower[_rowCount];
			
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
			CfgImprovePower data = new CfgImprovePower();
			arrData[rowIndex] = data;
			
			// Column order must match the packed row layout (assets/config/schema.txt).
			data.m_ID = id;
			data.m_Description = ba.Read_localize();
			data.m_Relation_UI = ba.Read_int_array();
			data.m_Type = ba.Read_int();
			data.m_allParameter = ba.Read_int_array();
			data.m_icon_ba_pos = ba.Read_int();
			data.m_name = ba.Read_localize();
			ba.position = savedPosition;
		}

		/// <summary>The first parameter (the level the advice starts at).</summary>
		public int GetStartParameter()
		{
			return allParameter == null || allParameter.Length == 0 ? 0 : allParameter[0];
		}

		/// <summary>The largest parameter not above value (the first one when all are above).</summary>
		public int GetMaxParameter(int value)
		{
			int best = GetStartParameter();
			if (allParameter != null)
				for (int i = 0; i < allParameter.Length; i++)
					if (allParameter[i] <= value && allParameter[i] > best) best = allParameter[i];
			return best;
		}

		/// <summary>The smallest parameter not below value (the last one when all are below).</summary>
		public int GetMinParameter(int value)
		{
			if (allParameter == null || allParameter.Length == 0)
				return 0;
			int best = int.MaxValue;
			for (int i = 0; i < allParameter.Length; i++)
				if (allParameter[i] >= value && allParameter[i] < best) best = allParameter[i];
			return best == int.MaxValue ? allParameter[allParameter.Length - 1] : best;
		}
	}
}
