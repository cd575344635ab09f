/*
 * Holds the offstringingame table of words, decoded through Read_localize from ConfigManager.baAll
 * when a row is first needed. FillBinary reads the header and id/offset index and must run before
 * any lookup. Get and CacheAll decode rows through ReadRow. The two helpers call GetAll, so the
 * first call decodes the whole table. IsContainsSensitiveWord reports whether any word occurs in a
 * text. ReplaceKeyWords masks every occurrence of each word with asterisks.
 */
using System;
using System.Collections.Generic;

namespace Database
{
	/// <summary>
	/// One row of the offstringingame table, keyed by id; rows are decoded from ConfigManager.baAll on first access.
	/// </summary>
	public class Cfgoffstringingame
	{
		public const string fileName = "offstringingame";

		private static Cfgoffstringingame[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		private static int[] arrID;
		private static int[] arrRowDataPosition;

		private int m_id;
		public int id{ get{ return m_id; } }
		
		/// <summary>
		/// Decoded eagerly in ReadRow, unlike the lazily read string columns of other tables.
		/// </summary>
		private string m_word;
		public string word{ get{ return m_word; } }
		
		// on demand load properties
		public static Cfgoffstringingame Get( int v )
		{
			// Linear search by key; null when not present.
			for(int i=0;i<_rowCount;i++)
			{
				if( arrID[i] == v ) 
				{
					if( arrData[i] == null ) ReadRow( arrID[i], i, arrRowDataPosition[i] );
					
					// Example: for ids {4,9}, Get(9) decodes only index 1, leaving index 0 null.
					return arrData[i];
				}
			}
			return null;
		}

		public static Cfgoffstringingame[] GetAll()
		{
			CacheAll();
			return arrData;
		}

		public static int rowCount{ get{ return _rowCount; } }
		private static int readedRowCount = 0;

		public static bool CacheAll()
		{
			if( arrData == null ) return false;
			// Skips the scan once readedRowCount has reached the row count.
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
			
			arrData = new Cfgoffstringingame[_rowCount];
			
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
			Cfgoffstringingame data = new Cfgoffstringingame();
			arrData[rowIndex] = data;
			
			// Column order must match the packed row layout (assets/config/schema.txt).
			data.m_id = id;
			data.m_word = ba.Read_localize();
			ba.position = savedPosition;
		}

		/// <summary>True when text holds any of the table's words (case-insensitive).</summary>
		public static bool IsContainsSensitiveWord(string text)
		{
			// Null or empty input matches nothing, so the table is not even loaded.
			if (string.IsNullOrEmpty(text))
				return false;
			Cfgoffstringingame[] all = GetAll();
			// GetAll is null when FillBinary has not run or after Clear.
			if (all == null)
				return false;
			for (int i = 0; i < all.Length; i++)
			{
				// Empty words are skipped because IndexOf with an empty string returns 0 and would
				// match every text. The loop returns at the first word found.
				if (all[i] != null && !string.IsNullOrEmpty(all[i].word) && text.IndexOf(all[i].word, StringComparison.OrdinalIgnoreCase) >= 0)
					return true;
			}
			return false;
		}

		/// <summary>text with each of the table's words replaced by as many '*'.</summary>
		public static string ReplaceKeyWords(string text)
		{
			if (string.IsNullOrEmpty(text))
				return text;
			Cfgoffstringingame[] all = GetAll();
			if (all == null)
				return text;
			for (int i = 0; i < all.Length; i++)
			{
				// Null rows and empty words are skipped for the same reason as in
				// IsContainsSensitiveWord.
				string w = all[i] == null ? null : all[i].word;
				if (string.IsNullOrEmpty(w))
					continue;
				int at;
				// The replacement has the same length as the word, so the text length never
				// changes. Each pass searches again from the start. Example: "Bad bad" with word
				// "bad" becomes "*** bad" and then "*** ***".
				while ((at = text.IndexOf(w, StringComparison.OrdinalIgnoreCase)) >= 0)
					text = text.Substring(0, at) + new string('*', w.Length) + text.Substring(at + w.Length);
			}
			// Words are applied in table order, so a later word is matched against text that may
			// already contain asterisks.
			return text;
		}
	}
}
