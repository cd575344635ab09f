/*
 * Gives lazy, read-only access to the buff table packed in the shared ConfigManager.baAll buffer.
 * FillBinary must run first: it reads the row count and the id-to-offset index, and records where
 * the string block and the row block start. Get, GetAll and CacheAll decode a row into arrData
 * only when it is first asked for. The BuffSfx string is fetched later still, on its first read.
 * Every read seeks within the shared buffer and then puts its position back.
 */
using System;
using System.Collections.Generic;

namespace Database
{
	/// <summary>
	/// One row of the buff table, keyed by id; rows are decoded from ConfigManager.baAll on first access.
	/// </summary>
	public class Cfgbuff
	{
		public const string fileName = "buff";

		/// <summary>
		/// Slot i holds the decoded row at table index i, or null until that row is decoded, so the
		/// array fills in any order.
		/// </summary>
		private static Cfgbuff[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		/// <summary>
		/// Parallel to arrRowDataPosition: index i pairs a row id with its byte offset, counted
		/// from tableDataOffset.
		/// </summary>
		private static int[] arrID;
		private static int[] arrRowDataPosition;

		private int m_id;
		public int id{ get{ return m_id; } }
		
		private int m_Announce;
		public int Announce{ get{ return m_Announce; } }
		
		private int m_BuffDeathdel;
		public int BuffDeathdel{ get{ return m_BuffDeathdel; } }
		
		private int m_BuffDelay;
		public int BuffDelay{ get{ return m_BuffDelay; } }
		
		private string m_BuffDescribe;
		public string BuffDescribe{ get{ return m_BuffDescribe; } }
		
		private int[] m_BuffDuration;
		public int[] BuffDuration{ get{ return m_BuffDuration; } }
		
		private int m_BuffEffect;
		public int BuffEffect{ get{ return m_BuffEffect; } }
		
		private int m_BuffICON;
		public int BuffICON{ get{ return m_BuffICON; } }
		
		private string m_BuffName;
		public string BuffName{ get{ return m_BuffName; } }
		
		private int m_BuffParam1;
		public int BuffParam1{ get{ return m_BuffParam1; } }
		
		private int m_BuffParam2;
		public int BuffParam2{ get{ return m_BuffParam2; } }
		
		private int m_BuffParam3;
		public int BuffParam3{ get{ return m_BuffParam3; } }
		
		private int m_BuffParam4;
		public int BuffParam4{ get{ return m_BuffParam4; } }
		
		private string m_BuffSfx;
		/// <summary>
		/// Stores only the row's offset into the string block, so a row that never reads BuffSfx
		/// never decodes that string.
		/// </summary>
		private int m_BuffSfx_ba_pos;
		public string BuffSfx
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_BuffSfx_ba_pos != -2 )
				{
					if( m_BuffSfx_ba_pos == -1 ) m_BuffSfx = "";
					else
					{
						var ba = ConfigManager.baAll;
						// Saving and restoring the position lets this getter run in the middle of
						// other reads of the shared buffer without moving them.
						int pos = ba.position;
						// For example, if the string block starts at 8 and the stored offset is 5,
						// the string is read from position 13.
						ba.position = stringDataOffset + m_BuffSfx_ba_pos;
						m_BuffSfx = ba.Read_string();
						ba.position = pos;
					}
					m_BuffSfx_ba_pos = -2;
				}
				return m_BuffSfx;
			}
		}
		
		private int m_BuffSfxSlots;
		public int BuffSfxSlots{ get{ return m_BuffSfxSlots; } }
		
		private int m_BuffType;
		public int BuffType{ get{ return m_BuffType; } }
		
		private int m_DurationDisplay;
		public int DurationDisplay{ get{ return m_DurationDisplay; } }
		
		private float[][] m_Property;
		public float[][] Property{ get{ return m_Property; } }
		
		private int m_SfxScal;
		public int SfxScal{ get{ return m_SfxScal; } }
		
		private int m_isdisplay;
		public int isdisplay{ get{ return m_isdisplay; } }
		
		private int m_ishaloed;
		public int ishaloed{ get{ return m_ishaloed; } }
		
		// on demand load properties
		public static Cfgbuff Get( int v )
		{
			// Linear search by key; null when not present.
			for(int i=0;i<_rowCount;i++)
			{
				// The first matching id wins, so a duplicate id later in the index is never
				// returned by Get; lookup time grows with the row count.
				if( arrID[i] == v ) 
				{
					if( arrData[i] == null ) ReadRow( arrID[i], i, arrRowDataPosition[i] );
					
					return arrData[i];
				}
			}
			return null;
		}

		public static Cfgbuff[] GetAll()
		{
			CacheAll();
			return arrData;
		}

		public static int rowCount{ get{ return _rowCount; } }
		private static int readedRowCount = 0;

		public static bool CacheAll()
		{
			if( arrData == null ) return false;
			// readedRowCount counts decoded rows, so once it reaches _rowCount the whole scan is
			// skipped.
			if( (readedRowCount >= _rowCount) ) return true;

			for (int i = 0; i < _rowCount; i++)
			{
				if( arrData[i] == null ) ReadRow( arrID[i], i, arrRowDataPosition[i] );
			}
			return true;
		}

		internal static void Clear()
		{
			// Drops every decoded row; until FillBinary runs again, CacheAll returns false and
			// GetAll returns null.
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
			// The positions recorded here are later used to seek in ConfigManager.baAll.
			stringDataOffset = ba.position;
			ba.position += localStringArrayLength; // skip local string array
			hasKeyColumn = ba.Read_int() == 1; // has sys_id column
			ba.Read_int(); // primary key type: int,string
			
			arrID = new int[_rowCount];
			arrRowDataPosition = new int[_rowCount];
			
			arrData = new Cfgbuff[_rowCount];
			
			int i; for (i = 0; i < _rowCount; i++)
			{
				arrID[i] = ba.Read_int();
				arrRowDataPosition[i] = ba.Read_int();
			}
			int tableDataLength = ba.Read_int();
			tableDataOffset = ba.position;
			// Skipping past the row bytes leaves ba at the end of this table, so whatever follows
			// in the buffer can be read next.
			ba.position += tableDataLength;
		}
		
		private static void ReadRow(int rowIndex)
		{
			ReadRow( arrID[rowIndex], rowIndex, arrRowDataPosition[rowIndex] );
		}

		private static void ReadRow(int id, int rowIndex, int dataPosition)
		{
			if(tableDataOffset == -1) return;
			// Callers only reach here for a null slot, which keeps this count equal to the number
			// of decoded rows.
			++readedRowCount;
			ByteArray ba = ConfigManager.baAll;
			int savedPosition = ba.position;
			// With tableDataOffset 100 and dataPosition 24, decoding starts at position 124.
			ba.position = (tableDataOffset + dataPosition);
			Cfgbuff data = new Cfgbuff();
			arrData[rowIndex] = data;
			
			// Column order must match the packed row layout (assets/config/schema.txt).
			data.m_id = id;
			data.m_Announce = ba.Read_int();
			data.m_BuffDeathdel = ba.Read_int();
			data.m_BuffDelay = ba.Read_int();
			data.m_BuffDescribe = ba.Read_localize();
			data.m_BuffDuration = ba.Read_int_array();
			data.m_BuffEffect = ba.Read_int();
			data.m_BuffICON = ba.Read_int();
			data.m_BuffName = ba.Read_localize();
			data.m_BuffParam1 = ba.Read_int();
			data.m_BuffParam2 = ba.Read_int();
			data.m_BuffParam3 = ba.Read_int();
			data.m_BuffParam4 = ba.Read_int();
			// The offset is decoded later by the BuffSfx getter.
			data.m_BuffSfx_ba_pos = ba.Read_int();
			data.m_BuffSfxSlots = ba.Read_int();
			data.m_BuffType = ba.Read_int();
			data.m_DurationDisplay = ba.Read_int();
			data.m_Property = ba.Read_float_array_2d();
			data.m_SfxScal = ba.Read_int();
			data.m_isdisplay = ba.Read_int();
			data.m_ishaloed = ba.Read_int();
			ba.position = savedPosition;
		}
	}
}
