/*
 * Lazily decodes guide action rows from the shared config buffer. FillBinary runs once per load
 * and indexes each row's id and byte offset. Get, GetAll and GetNextGuide then decode a row only
 * the first time it is asked for. Most fields are read when the row is decoded, but resControl and
 * triggerParam_UI keep an offset into the table's string block and read their text on first
 * access. Each decode moves ConfigManager.baAll and then restores its position, so lookups can
 * interleave with other readers of that buffer.
 */
using System;
using System.Collections.Generic;

namespace Database
{
	/// <summary>
	/// One row of the guideAction table, keyed by id; rows are decoded from ConfigManager.baAll on first access.
	/// </summary>
	public class CfgguideAction
	{
		public const string fileName = "guideAction";

		private static CfgguideAction[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		private static int[] arrID;
		private static int[] arrRowDataPosition;

		private int m_id;
		public int id{ get{ return m_id; } }
		
		private int[] m_box_modification;
		public int[] box_modification{ get{ return m_box_modification; } }
		
		private int[] m_box_offset;
		public int[] box_offset{ get{ return m_box_offset; } }
		
		private int m_condition;
		public int condition{ get{ return m_condition; } }
		
		private string m_content;
		public string content{ get{ return m_content; } }
		
		private int m_is_Speacial;
		public int is_Speacial{ get{ return m_is_Speacial; } }
		
		private int m_mainStep;
		public int mainStep{ get{ return m_mainStep; } }
		
		private int m_module;
		public int module{ get{ return m_module; } }
		
		private string m_resControl;
		private int m_resControl_ba_pos;
		/// <summary>
		/// Reads through ConfigManager.baAll at stringDataOffset plus the stored offset. For
		/// example, offset 12 with a string block starting at 500 reads from 512. The result is
		/// cached, so later calls do not touch the buffer.
		/// </summary>
		public string resControl
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_resControl_ba_pos != -2 )
				{
					if( m_resControl_ba_pos == -1 ) m_resControl = "";
					else
					{
						var ba = ConfigManager.baAll;
						int pos = ba.position;
						ba.position = stringDataOffset + m_resControl_ba_pos;
						m_resControl = ba.Read_string();
						ba.position = pos;
					}
					m_resControl_ba_pos = -2;
				}
				return m_resControl;
			}
		}
		
		private int m_trigger;
		public int trigger{ get{ return m_trigger; } }
		
		private int m_triggerParam;
		public int triggerParam{ get{ return m_triggerParam; } }
		
		private string m_triggerParam_UI;
		private int m_triggerParam_UI_ba_pos;
		public string triggerParam_UI
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_triggerParam_UI_ba_pos != -2 )
				{
					if( m_triggerParam_UI_ba_pos == -1 ) m_triggerParam_UI = "";
					else
					{
						var ba = ConfigManager.baAll;
						int pos = ba.position;
						ba.position = stringDataOffset + m_triggerParam_UI_ba_pos;
						m_triggerParam_UI = ba.Read_string();
						ba.position = pos;
					}
					m_triggerParam_UI_ba_pos = -2;
				}
				return m_triggerParam_UI;
			}
		}
		
		private int m_pre_guide;
		public int pre_guide{ get{ return m_pre_guide; } }
		
		// on demand load properties
		public static CfgguideAction Get( int v )
		{
			// Linear search by key; null when not present.
			for(int i=0;i<_rowCount;i++)
			{
				// If two rows share an id, the one with the lower index always wins.
				if( arrID[i] == v ) 
				{
					if( arrData[i] == null ) ReadRow( arrID[i], i, arrRowDataPosition[i] );
					
					return arrData[i];
				}
			}
			return null;
		}

		public static CfgguideAction[] GetAll()
		{
			CacheAll();
			return arrData;
		}

		public static int rowCount{ get{ return _rowCount; } }
		/// <summary>
		/// Counts decoded rows. CacheAll uses it to skip the scan once every row has been decoded,
		/// which is exact because ReadRow is only reached for empty slots.
		/// </summary>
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
			// After this, FillBinary has to run again before the table is read, because Get and
			// CacheAll index arrData.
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
			// The start is recorded against the buffer passed in but is later applied to
			// ConfigManager.baAll, so the two must be the same buffer.
			stringDataOffset = ba.position;
			ba.position += localStringArrayLength; // skip local string array
			hasKeyColumn = ba.Read_int() == 1; // has sys_id column
			ba.Read_int(); // primary key type: int,string
			
			arrID = new int[_rowCount];
			arrRowDataPosition = new int[_rowCount];
			
			arrData = new CfgguideAction[_rowCount];
			
			int i; for (i = 0; i < _rowCount; i++)
			{
				arrID[i] = ba.Read_int();
				arrRowDataPosition[i] = ba.Read_int();
			}
			int tableDataLength = ba.Read_int();
			tableDataOffset = ba.position;
			// Skipping the row bytes leaves ba just past this table's data block.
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
			// For example, tableDataOffset 2000 and dataPosition 64 put the cursor at 2064, where
			// the first column begins. The id comes from the index, not from the row bytes.
			ba.position = (tableDataOffset + dataPosition);
			CfgguideAction data = new CfgguideAction();
			arrData[rowIndex] = data;
			
			// Column order must match the packed row layout (assets/config/schema.txt).
			data.m_id = id;
			// Each Read_* call advances the cursor, so reordering or dropping one of these lines
			// shifts every later column.
			data.m_box_modification = ba.Read_int_array();
			data.m_box_offset = ba.Read_int_array();
			data.m_condition = ba.Read_int();
			data.m_content = ba.Read_localize();
			data.m_is_Speacial = ba.Read_int();
			data.m_mainStep = ba.Read_int();
			data.m_module = ba.Read_int();
			data.m_resControl_ba_pos = ba.Read_int();
			data.m_trigger = ba.Read_int();
			data.m_triggerParam = ba.Read_int();
			data.m_triggerParam_UI_ba_pos = ba.Read_int();
			data.m_pre_guide = ba.Read_int();
			// Restoring the position keeps a caller that is partway through its own read, such as
			// a FillBinary pass, at its own offset.
			ba.position = savedPosition;
		}


		/// <summary>The first row whose pre_guide is pre_guide; null when there is none.</summary>
		public static CfgguideAction GetNextGuide(int pre_guide)
		{
			// GetAll decodes every row first, so the first call costs a full table decode. The
			// match returned is the lowest index whose pre_guide equals the argument.
			CfgguideAction[] all = GetAll();
			if (all != null)
				for (int i = 0; i < all.Length; i++)
					if (all[i] != null && all[i].pre_guide == pre_guide) return all[i];
			return null;
		}
	}
}
