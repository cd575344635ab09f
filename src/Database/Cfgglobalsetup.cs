using System;
using System.Collections.Generic;

namespace Database
{
	/// <summary>
	/// One row of the globalsetup table, keyed by id; rows are decoded from ConfigManager.baAll on first access.
	/// </summary>
	public class Cfgglobalsetup
	{
		public const string fileName = "globalsetup";

		private static Cfgglobalsetup[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		private static int[] arrID;
		private static int[] arrRowDataPosition;

		private int m_id;
		public int id{ get{ return m_id; } }
		
		private string m_setpara;
		private int m_setpara_ba_pos;
		public string setpara
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_setpara_ba_pos != -2 )
				{
					if( m_setpara_ba_pos == -1 ) m_setpara = "";
					else
					{
						var ba = ConfigManager.baAll;
						int pos = ba.position;
						ba.position = stringDataOffset + m_setpara_ba_pos;
						m_setpara = ba.Read_string();
						ba.position = pos;
					}
					m_setpara_ba_pos = -2;
				}
				return m_setpara;
			}
		}
		
		private string m_key;
		private int m_key_ba_pos;
		public string key
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_key_ba_pos != -2 )
				{
					if( m_key_ba_pos == -1 ) m_key = "";
					else
					{
						var ba = ConfigManager.baAll;
						int pos = ba.position;
						ba.position = stringDataOffset + m_key_ba_pos;
						m_key = ba.Read_string();
						ba.position = pos;
					}
					m_key_ba_pos = -2;
				}
				return m_key;
			}
		}
		
		// on demand load properties
		public static Cfgglobalsetup Get( int v )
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

		public static Cfgglobalsetup[] GetAll()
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
			
			arrData = new Cfgglobalsetup[_rowCount];
			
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
			Cfgglobalsetup data = new Cfgglobalsetup();
			arrData[rowIndex] = data;
			
			// Column order must match the packed row layout (assets/config/schema.txt).
			data.m_id = id;
			data.m_setpara_ba_pos = ba.Read_int();
			data.m_key_ba_pos = ba.Read_int();
			ba.position = savedPosition;
		}

		// The setup table is a list of named settings: key (string) and value (text that each
		// getter parses: "1", "0.5", "[1,2]", "[[1,2],[3,4]]").
		private static Dictionary<string, Cfgglobalsetup> s_byKey;
		private static Cfgglobalsetup[] s_byKeySource;

		private static Cfgglobalsetup Find(string key)
		{
			if (s_byKey == null || s_byKeySource != arrData)
			{
				s_byKeySource = arrData;
				Dictionary<string, Cfgglobalsetup> dict = new Dictionary<string, Cfgglobalsetup>();
				Cfgglobalsetup[] all = GetAll();
				if (all != null)
				{
					for (int i = 0; i < all.Length; i++)
					{
						if (all[i] != null && !string.IsNullOrEmpty(all[i].key))
							dict[all[i].key] = all[i];
					}
				}
				s_byKey = dict;
			}
			Cfgglobalsetup row;
			if (key != null && s_byKey.TryGetValue(key, out row))
				return row;
			return null;
		}

		/// <summary>The text value of a setting; "" when the setting is not in the table.</summary>
		public static string GetString(string key)
		{
			Cfgglobalsetup row = Find(key);
			return row == null ? "" : row.setpara;
		}

		/// <summary>A setting as an int (0 when missing or not a number).</summary>
		public static int GetInt(string key)
		{
			return DataConvert.Convert_int(GetString(key), fileName, 1);
		}

		/// <summary>A setting as a float (0 when missing or not a number).</summary>
		public static float GetFloat(string key)
		{
			return DataConvert.Convert_float(GetString(key), fileName, 1);
		}

		/// <summary>A setting "[1,2,3]" as an int array (empty when missing).</summary>
		public static int[] GetIntArray(string key)
		{
			return DataConvert.Convert_int_array(GetString(key), fileName, 1);
		}

		/// <summary>A setting "[1.5,2]" as a float array (empty when missing).</summary>
		public static float[] GetFloatArray(string key)
		{
			return DataConvert.Convert_float_array(GetString(key), fileName, 1);
		}

		/// <summary>A setting "[[1,2],[3,4]]" as a 2d int array (empty when missing).</summary>
		public static int[][] GetIntArray_2d(string key)
		{
			return DataConvert.Convert_int_array_2d(GetString(key), fileName, 1);
		}

		/// <summary>A setting "[[1.5,2],[3,4]]" as a 2d float array (empty when missing).</summary>
		public static float[][] GetFloatArray_2d(string key)
		{
			return DataConvert.Convert_float_array_2d(GetString(key), fileName, 1);
		}

		/// <summary>Skill pairs that cancel each other on weapon-material maps.</summary>
		public static int[][] soulactivity_skillopposite
		{
			get { return GetIntArray_2d("soulactivity_skillopposite"); }
		}

		/// <summary>The row of a setting name; null when the setting is not in the table.</summary>
		public static Cfgglobalsetup Get(string key)
		{
			return Find(key);
		}
	}
}
