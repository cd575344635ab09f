using System;
using System.Collections.Generic;

namespace Database
{
	/// <summary>
	/// One row of the basic_head table, keyed by id; rows are decoded from ConfigManager.baAll on first access.
	/// </summary>
	public class Cfgbasic_head
	{
		public const string fileName = "basic_head";

		private static Cfgbasic_head[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		private static int[] arrID;
		private static int[] arrRowDataPosition;

		private int m_id;
		public int id{ get{ return m_id; } }
		
		private string m_model;
		private int m_model_ba_pos;
		public string model
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_model_ba_pos != -2 )
				{
					if( m_model_ba_pos == -1 ) m_model = "";
					else
					{
						var ba = ConfigManager.baAll;
						int pos = ba.position;
						ba.position = stringDataOffset + m_model_ba_pos;
						m_model = ba.Read_string();
						ba.position = pos;
					}
					m_model_ba_pos = -2;
				}
				return m_model;
			}
		}
		
		private int[][] m_head_icon;
		public int[][] head_icon{ get{ return m_head_icon; } }
		
		private int[][] m_head_icon_server;
		public int[][] head_icon_server{ get{ return m_head_icon_server; } }
		
		private string[] m_head_model;
		public string[] head_model{ get{ return m_head_model; } }
		
		// on demand load properties
		public static Cfgbasic_head Get( int v )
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

		public static Cfgbasic_head[] GetAll()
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
			
			arrData = new Cfgbasic_head[_rowCount];
			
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
			Cfgbasic_head data = new Cfgbasic_head();
			arrData[rowIndex] = data;
			
			// Column order must match the packed row layout (assets/config/schema.txt).
			data.m_id = id;
			data.m_model_ba_pos = ba.Read_int();
			data.m_head_icon = ba.Read_int_array_2d();
			data.m_head_icon_server = ba.Read_int_array_2d();
			data.m_head_model = ba.Read_string_array();
			ba.position = savedPosition;
		}

		private static int Pick(int[][] table, int race, int sex)
		{
			if (table == null || table.Length == 0)
				return 0;
			int[] row = table[Math.Max(0, Math.Min(race, table.Length - 1))];
			if (row == null || row.Length == 0)
				return 0;
			return row[Math.Max(0, Math.Min(sex, row.Length - 1))];
		}

		/// <summary>The head icon for a race and sex: head_icon[race][sex].</summary>
		public int GetHeadIcon(int race, int sex)
		{
			return Pick(head_icon, race, sex);
		}

		/// <summary>The head icon the server-side lists use: head_icon_server[race][sex].</summary>
		public int GetHeadIconServer(int race, int sex)
		{
			return Pick(head_icon_server, race, sex);
		}

		/// <summary>The head model for a race and sex: head_model[race * 2 + sex], else model.</summary>
		public string GetHeadModelName(int race, int sex)
		{
			int index = race * 2 + sex;
			if (head_model != null && index >= 0 && index < head_model.Length && !string.IsNullOrEmpty(head_model[index]))
				return head_model[index];
			return model;
		}
	}
}
