using System;
using System.Collections.Generic;

namespace Database
{
	/// <summary>
	/// One row of the serverstrings table, keyed by id; rows are decoded from ConfigManager.baAll on first access.
	/// </summary>
	public class Cfgserverstrings
	{
		public const string fileName = "serverstrings";

		private static Cfgserverstrings[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		private static int[] arrID;
		private static int[] arrRowDataPosition;

		private int m_id;
		public int id{ get{ return m_id; } }
		
		private string m_chs;
		private int m_chs_ba_pos;
		public string chs
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_chs_ba_pos != -2 )
				{
					if( m_chs_ba_pos == -1 ) m_chs = "";
					else
					{
						var ba = ConfigManager.baAll;
						int pos = ba.position;
						ba.position = stringDataOffset + m_chs_ba_pos;
						m_chs = ba.Read_string();
						ba.position = pos;
					}
					m_chs_ba_pos = -2;
				}
				return m_chs;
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
		public static Cfgserverstrings Get( int v )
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

		public static Cfgserverstrings[] GetAll()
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
			
			arrData = new Cfgserverstrings[_rowCount];
			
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
			Cfgserverstrings data = new Cfgserverstrings();
			arrData[rowIndex] = data;
			
			// Column order must match the packed row layout (assets/config/schema.txt).
			data.m_id = id;
			data.m_chs_ba_pos = ba.Read_int();
			data.m_key_ba_pos = ba.Read_int();
			ba.position = savedPosition;
		}

		/// <summary>
		/// Replaces every "{@key}" (a server string by key) or "{#id}" (by id) in text with the
		/// text of that server string; other text is kept.
		/// </summary>
		public static string Localize(string text)
		{
			if (string.IsNullOrEmpty(text) || text.IndexOf('{') < 0)
				return text;
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			int i = 0;
			while (i < text.Length)
			{
				int open = text.IndexOf('{', i);
				int close = open < 0 ? -1 : text.IndexOf('}', open);
				if (open < 0 || close < 0 || open + 1 >= text.Length || (text[open + 1] != '@' && text[open + 1] != '#'))
				{
					int end = open < 0 ? text.Length : open + 1;
					sb.Append(text, i, end - i);
					i = end;
					continue;
				}
				sb.Append(text, i, open - i);
				string inner = text.Substring(open + 2, close - open - 2);
				Cfgserverstrings row = text[open + 1] == '#' ? GetById(inner) : GetByKey(inner);
				sb.Append(row != null ? row.chs : text.Substring(open, close - open + 1));
				i = close + 1;
			}
			return sb.ToString();
		}

		/// <summary>
		/// A notice the server sends as "id|param|param..." becomes the server string id with
		/// {0}, {1}... filled from the params; any other text is returned as it is.
		/// </summary>
		public static string ParseNotice(string notice)
		{
			if (string.IsNullOrEmpty(notice))
				return notice;
			string[] parts = notice.Split('|');
			int id;
			if (!int.TryParse(parts[0], out id))
				return notice;
			Cfgserverstrings row = Get(id);
			if (row == null)
				return notice;
			string text = row.chs ?? "";
			for (int p = 1; p < parts.Length; p++)
				text = text.Replace("{" + (p - 1) + "}", parts[p]);
			return text;
		}

		private static Cfgserverstrings GetById(string id)
		{
			int v;
			return int.TryParse(id, out v) ? Get(v) : null;
		}

		private static Cfgserverstrings GetByKey(string key)
		{
			Cfgserverstrings[] all = GetAll();
			if (all == null)
				return null;
			for (int i = 0; i < all.Length; i++)
				if (all[i] != null && all[i].key == key) return all[i];
			return null;
		}
	}
}
