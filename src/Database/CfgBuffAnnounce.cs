/*
 * Decodes the BuffAnnounce table lazily from the shared config buffer. FillBinary reads the table
 * header, records where the string block and the row data start, stores each row's id and data
 * offset, and moves the cursor past the table. Get, GetAll and CacheAll build a row object the
 * first time its index is asked for. The three message strings are decoded later still, on the
 * first read of their property. Clear drops the built rows and the decode count.
 */
using System;
using System.Collections.Generic;

namespace Database
{
	/// <summary>
	/// One row of the BuffAnnounce table, keyed by id; rows are decoded from ConfigManager.baAll on first access.
	/// </summary>
	public class CfgBuffAnnounce
	{
		public const string fileName = "BuffAnnounce";

		private static CfgBuffAnnounce[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		private static int[] arrID;
		private static int[] arrRowDataPosition;

		private int m_id;
		public int id{ get{ return m_id; } }
		
		/// <summary>
		/// Msg_1, Msg_2 and Msg_4 each hold an offset read from the row. For example, with
		/// stringDataOffset 200 and an offset of 12, the first read moves baAll to 212 and reads an
		/// int length followed by that many UTF-8 bytes.
		/// </summary>
		private string m_Msg_1;
		private int m_Msg_1_ba_pos;
		public string Msg_1
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_Msg_1_ba_pos != -2 )
				{
					if( m_Msg_1_ba_pos == -1 ) m_Msg_1 = "";
					else
					{
						// The cursor is saved and put back, so a lazy read does not move the
						// position of whatever else is reading baAll at that moment.
						var ba = ConfigManager.baAll;
						int pos = ba.position;
						ba.position = stringDataOffset + m_Msg_1_ba_pos;
						m_Msg_1 = ba.Read_string();
						ba.position = pos;
					}
					m_Msg_1_ba_pos = -2;
				}
				return m_Msg_1;
			}
		}
		
		private string m_Msg_2;
		private int m_Msg_2_ba_pos;
		public string Msg_2
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_Msg_2_ba_pos != -2 )
				{
					if( m_Msg_2_ba_pos == -1 ) m_Msg_2 = "";
					else
					{
						var ba = ConfigManager.baAll;
						int pos = ba.position;
						ba.position = stringDataOffset + m_Msg_2_ba_pos;
						m_Msg_2 = ba.Read_string();
						ba.position = pos;
					}
					m_Msg_2_ba_pos = -2;
				}
				return m_Msg_2;
			}
		}
		
		private string m_Msg_4;
		private int m_Msg_4_ba_pos;
		public string Msg_4
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_Msg_4_ba_pos != -2 )
				{
					if( m_Msg_4_ba_pos == -1 ) m_Msg_4 = "";
					else
					{
						var ba = ConfigManager.baAll;
						int pos = ba.position;
						ba.position = stringDataOffset + m_Msg_4_ba_pos;
						m_Msg_4 = ba.Read_string();
						ba.position = pos;
					}
					m_Msg_4_ba_pos = -2;
				}
				return m_Msg_4;
			}
		}
		
		private int m_Msg_time;
		public int Msg_time{ get{ return m_Msg_time; } }
		
		private float m_ShowTime_1;
		public float ShowTime_1{ get{ return m_ShowTime_1; } }
		
		private float m_ShowTime_2;
		public float ShowTime_2{ get{ return m_ShowTime_2; } }
		
		private float m_ShowTime_4;
		public float ShowTime_4{ get{ return m_ShowTime_4; } }
		
		private int m_msg_target;
		public int msg_target{ get{ return m_msg_target; } }
		
		// on demand load properties
		public static CfgBuffAnnounce Get( int v )
		{
			// Linear search by key; null when not present.
			for(int i=0;i<_rowCount;i++)
			{
				// Ids are compared in row order, so if an id appears twice the first row wins.
				// With arrID {5, 9}, Get(9) stops at index 1.
				if( arrID[i] == v ) 
				{
					if( arrData[i] == null ) ReadRow( arrID[i], i, arrRowDataPosition[i] );
					
					return arrData[i];
				}
			}
			return null;
		}

		public static CfgBuffAnnounce[] GetAll()
		{
			CacheAll();
			return arrData;
		}

		public static int rowCount{ get{ return _rowCount; } }
		private static int readedRowCount = 0;

		public static bool CacheAll()
		{
			if( arrData == null ) return false;
			// readedRowCount counts the rows built by ReadRow, which runs only for a null slot.
			// Reaching _rowCount therefore means every slot is filled, and the loop is skipped.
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
			// Header layout: row count, string block length, string block bytes, key-column flag,
			// key type, one id and data offset per row, then the row data length and the row data.
			_rowCount = ba.Read_int();
			
			int localStringArrayLength = ba.Read_int();
			// The offsets kept here are positions in ba, but the getters and ReadRow apply them to
			// ConfigManager.baAll, so ba must be that buffer or share its positions.
			stringDataOffset = ba.position;
			ba.position += localStringArrayLength; // skip local string array
			hasKeyColumn = ba.Read_int() == 1; // has sys_id column
			ba.Read_int(); // primary key type: int,string
			
			arrID = new int[_rowCount];
			arrRowDataPosition = new int[_rowCount];
			
			arrData = new CfgBuffAnnounce[_rowCount];
			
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
			// Before FillBinary has run, no row is built, so the slot stays null and Get returns
			// null.
			if(tableDataOffset == -1) return;
			++readedRowCount;
			ByteArray ba = ConfigManager.baAll;
			int savedPosition = ba.position;
			ba.position = (tableDataOffset + dataPosition);
			CfgBuffAnnounce data = new CfgBuffAnnounce();
			arrData[rowIndex] = data;
			
			// Column order must match the packed row layout (assets/config/schema.txt).
			data.m_id = id;
			// Each row takes 32 bytes: three string offsets, Msg_time, three floats and
			// msg_target, at 4 bytes each.
			data.m_Msg_1_ba_pos = ba.Read_int();
			data.m_Msg_2_ba_pos = ba.Read_int();
			data.m_Msg_4_ba_pos = ba.Read_int();
			data.m_Msg_time = ba.Read_int();
			data.m_ShowTime_1 = ba.Read_float();
			data.m_ShowTime_2 = ba.Read_float();
			data.m_ShowTime_4 = ba.Read_float();
			data.m_msg_target = ba.Read_int();
			ba.position = savedPosition;
		}
	}
}
