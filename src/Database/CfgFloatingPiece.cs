/*
 * Holds the FloatingPiece rows of a packed config buffer and decodes each row only when it is
 * first requested. FillBinary must run first. It reads the row count, records where the string
 * block starts, reads the id and row-offset index, and records where row data begins, leaving the
 * buffer past the table. Get, GetAll and CacheAll then call ReadRow, which seeks into
 * ConfigManager.baAll at those recorded offsets, so that buffer must hold the same bytes
 * FillBinary read. The icon, story and texturepath getters read their text from the string block
 * on first use, and each read puts back the buffer position it found.
 */
using System;
using System.Collections.Generic;

namespace Database
{
	/// <summary>
	/// One row of the FloatingPiece table, keyed by id; rows are decoded from ConfigManager.baAll on first access.
	/// </summary>
	public class CfgFloatingPiece
	{
		public const string fileName = "FloatingPiece";

		/// <summary>
		/// Decoded rows, parallel to arrID and arrRowDataPosition. A null entry is a row not yet
		/// read. The whole array is null before FillBinary runs or after Clear.
		/// </summary>
		private static CfgFloatingPiece[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		/// <summary>
		/// Ids in file order. Get scans them front to back, so when an id appears twice the first
		/// row wins.
		/// </summary>
		private static int[] arrID;
		/// <summary>
		/// Each offset is relative to tableDataOffset, not to the start of the buffer.
		/// </summary>
		private static int[] arrRowDataPosition;

		private int m_id;
		public int id{ get{ return m_id; } }
		
		private string m_desc;
		public string desc{ get{ return m_desc; } }
		
		private string m_icon;
		/// <summary>
		/// ReadRow sets this from the row bytes, and the icon getter overwrites it with -2 once the
		/// text is read.
		/// </summary>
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
						// The position is saved and put back so a getter called during another
						// read on the shared buffer does not move that read.
						int pos = ba.position;
						// For example, with stringDataOffset 120 and an icon offset of 8, the text
						// is read at position 128.
						ba.position = stringDataOffset + m_icon_ba_pos;
						m_icon = ba.Read_string();
						ba.position = pos;
					}
					m_icon_ba_pos = -2;
				}
				return m_icon;
			}
		}
		
		private int m_isusing;
		public int isusing{ get{ return m_isusing; } }
		
		private int m_openfunction;
		public int openfunction{ get{ return m_openfunction; } }
		
		private int[][] m_piecereward;
		public int[][] piecereward{ get{ return m_piecereward; } }
		
		private int m_stoneid;
		public int stoneid{ get{ return m_stoneid; } }
		
		private string m_stonename;
		public string stonename{ get{ return m_stonename; } }
		
		private string m_story;
		private int m_story_ba_pos;
		public string story
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_story_ba_pos != -2 )
				{
					if( m_story_ba_pos == -1 ) m_story = "";
					else
					{
						var ba = ConfigManager.baAll;
						int pos = ba.position;
						ba.position = stringDataOffset + m_story_ba_pos;
						m_story = ba.Read_string();
						ba.position = pos;
					}
					m_story_ba_pos = -2;
				}
				return m_story;
			}
		}
		
		private string m_texturepath;
		private int m_texturepath_ba_pos;
		public string texturepath
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_texturepath_ba_pos != -2 )
				{
					if( m_texturepath_ba_pos == -1 ) m_texturepath = "";
					else
					{
						var ba = ConfigManager.baAll;
						int pos = ba.position;
						ba.position = stringDataOffset + m_texturepath_ba_pos;
						m_texturepath = ba.Read_string();
						ba.position = pos;
					}
					m_texturepath_ba_pos = -2;
				}
				return m_texturepath;
			}
		}
		
		// on demand load properties
		public static CfgFloatingPiece Get( int v )
		{
			// Linear search by key; null when not present.
			for(int i=0;i<_rowCount;i++)
			{
				if( arrID[i] == v ) 
				{
					// Only the first hit decodes the row; later calls return the same cached
					// object.
					if( arrData[i] == null ) ReadRow( arrID[i], i, arrRowDataPosition[i] );
					
					return arrData[i];
				}
			}
			return null;
		}

		public static CfgFloatingPiece[] GetAll()
		{
			CacheAll();
			// The cache array itself is returned, not a copy, so its entries are the same objects
			// Get hands out.
			return arrData;
		}

		public static int rowCount{ get{ return _rowCount; } }
		private static int readedRowCount = 0;

		public static bool CacheAll()
		{
			if( arrData == null ) return false;
			// readedRowCount counts ReadRow calls, so once it reaches the row count the scan below
			// is skipped.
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
			// Only the decoded rows and the counter are dropped; the index arrays and offsets stay
			// until FillBinary runs again.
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
			// Absolute position of the string block; string getters add their per-row offset to
			// it.
			stringDataOffset = ba.position;
			ba.position += localStringArrayLength; // skip local string array
			hasKeyColumn = ba.Read_int() == 1; // has sys_id column
			// This value is read only to move the position past it.
			ba.Read_int(); // primary key type: int,string
			
			arrID = new int[_rowCount];
			arrRowDataPosition = new int[_rowCount];
			
			arrData = new CfgFloatingPiece[_rowCount];
			
			int i; for (i = 0; i < _rowCount; i++)
			{
				arrID[i] = ba.Read_int();
				arrRowDataPosition[i] = ba.Read_int();
			}
			int tableDataLength = ba.Read_int();
			// ReadRow adds each entry of arrRowDataPosition to this position.
			tableDataOffset = ba.position;
			// Skipping the row bytes leaves ba at the start of whatever follows this table.
			ba.position += tableDataLength;
		}
		
		private static void ReadRow(int rowIndex)
		{
			ReadRow( arrID[rowIndex], rowIndex, arrRowDataPosition[rowIndex] );
		}

		private static void ReadRow(int id, int rowIndex, int dataPosition)
		{
			// Until FillBinary runs, no row offsets exist, so nothing is read.
			if(tableDataOffset == -1) return;
			++readedRowCount;
			ByteArray ba = ConfigManager.baAll;
			int savedPosition = ba.position;
			ba.position = (tableDataOffset + dataPosition);
			CfgFloatingPiece data = new CfgFloatingPiece();
			arrData[rowIndex] = data;
			
			// Column order must match the packed row layout (assets/config/schema.txt).
			data.m_id = id;
			// Localized text is decoded here, while icon, story and texturepath keep only an
			// offset until their getter runs.
			data.m_desc = ba.Read_localize();
			data.m_icon_ba_pos = ba.Read_int();
			data.m_isusing = ba.Read_int();
			data.m_openfunction = ba.Read_int();
			data.m_piecereward = ba.Read_int_array_2d();
			data.m_stoneid = ba.Read_int();
			data.m_stonename = ba.Read_localize();
			data.m_story_ba_pos = ba.Read_int();
			data.m_texturepath_ba_pos = ba.Read_int();
			// Puts the shared buffer back where the caller left it.
			ba.position = savedPosition;
		}
	}
}
