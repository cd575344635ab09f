/*
 * Builds Cfgnpc objects from a packed binary table in the shared ConfigManager.baAll buffer,
 * decoding each row only when asked for. FillBinary must run first: it records the start of the
 * string block and of the row data and fills parallel arrays of ids and row offsets. Get, CacheAll
 * and GetAll hand a row index to ReadRow, which seeks there, reads the columns in a fixed order
 * and restores the buffer position. The dialogue and name columns are resolved through
 * Read_localize during that read. The model, modelPath, refname and title columns are kept as
 * string-block offsets and read only on first access.
 */
using System;
using System.Collections.Generic;

namespace Database
{
	/// <summary>
	/// One row of the npc table, keyed by id; rows are decoded from ConfigManager.baAll on first access.
	/// </summary>
	public class Cfgnpc
	{
		public const string fileName = "npc";

		/// <summary>
		/// Index-aligned with arrID and arrRowDataPosition; a null entry is a row not yet decoded.
		/// </summary>
		private static Cfgnpc[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		private static int[] arrID;
		private static int[] arrRowDataPosition;

		private int m_id;
		public int id{ get{ return m_id; } }
		
		private int m_button_type;
		public int button_type{ get{ return m_button_type; } }

		private string m_dialogue;
		public string dialogue{ get{ return m_dialogue; } }
		
		private int m_istalk;
		public int istalk{ get{ return m_istalk; } }
		
		private string m_model;
		private int m_model_ba_pos;
		public string model
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_model_ba_pos != -2 )
				{
					// An offset of -1 yields an empty string without reading the buffer.
					if( m_model_ba_pos == -1 ) m_model = "";
					else
					{
						var ba = ConfigManager.baAll;
						int pos = ba.position;
						// With stringDataOffset 150 and an offset of 30, the string is read from
						// 180.
						ba.position = stringDataOffset + m_model_ba_pos;
						m_model = ba.Read_string();
						ba.position = pos;
					}
					// Once set to -2, later reads return the cached value and never touch the
					// buffer again.
					m_model_ba_pos = -2;
				}
				return m_model;
			}
		}
		
		private string m_modelPath;
		private int m_modelPath_ba_pos;
		public string modelPath
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_modelPath_ba_pos != -2 )
				{
					if( m_modelPath_ba_pos == -1 ) m_modelPath = "";
					else
					{
						var ba = ConfigManager.baAll;
						int pos = ba.position;
						ba.position = stringDataOffset + m_modelPath_ba_pos;
						m_modelPath = ba.Read_string();
						ba.position = pos;
					}
					m_modelPath_ba_pos = -2;
				}
				return m_modelPath;
			}
		}
		
		private float m_modelUIScale;
		public float modelUIScale{ get{ return m_modelUIScale; } }
		
		private string m_name;
		public string name{ get{ return m_name; } }
		
		private int m_ncp_miniicon;
		public int ncp_miniicon{ get{ return m_ncp_miniicon; } }
		
		private int m_npc_head;
		public int npc_head{ get{ return m_npc_head; } }
		
		private int m_npc_level;
		public int npc_level{ get{ return m_npc_level; } }
		
		private string m_refname;
		private int m_refname_ba_pos;
		public string refname
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_refname_ba_pos != -2 )
				{
					if( m_refname_ba_pos == -1 ) m_refname = "";
					else
					{
						var ba = ConfigManager.baAll;
						int pos = ba.position;
						ba.position = stringDataOffset + m_refname_ba_pos;
						m_refname = ba.Read_string();
						ba.position = pos;
					}
					m_refname_ba_pos = -2;
				}
				return m_refname;
			}
		}
		
		private string m_title;
		private int m_title_ba_pos;
		public string title
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_title_ba_pos != -2 )
				{
					if( m_title_ba_pos == -1 ) m_title = "";
					else
					{
						var ba = ConfigManager.baAll;
						int pos = ba.position;
						ba.position = stringDataOffset + m_title_ba_pos;
						m_title = ba.Read_string();
						ba.position = pos;
					}
					m_title_ba_pos = -2;
				}
				return m_title;
			}
		}
		
		private int m_type;
		public int type{ get{ return m_type; } }
		
		// on demand load properties
		public static Cfgnpc Get( int v )
		{
			// Linear search by key; null when not present.
			for(int i=0;i<_rowCount;i++)
			{
				if( arrID[i] == v ) 
				{
					// Decoding stores the object in arrData, so a second Get for this id skips
					// ReadRow.
					if( arrData[i] == null ) ReadRow( arrID[i], i, arrRowDataPosition[i] );
					
					return arrData[i];
				}
			}
			return null;
		}

		public static Cfgnpc[] GetAll()
		{
			CacheAll();
			return arrData;
		}

		public static int rowCount{ get{ return _rowCount; } }
		private static int readedRowCount = 0;

		public static bool CacheAll()
		{
			if( arrData == null ) return false;
			// Example: with 4 rows all fetched by Get, readedRowCount is 4 and CacheAll returns at
			// once.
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
			// The string block begins right after its length field; lazy properties add their
			// stored offsets to this value.
			stringDataOffset = ba.position;
			ba.position += localStringArrayLength; // skip local string array
			hasKeyColumn = ba.Read_int() == 1; // has sys_id column
			ba.Read_int(); // primary key type: int,string
			
			arrID = new int[_rowCount];
			arrRowDataPosition = new int[_rowCount];
			
			arrData = new Cfgnpc[_rowCount];
			
			int i; for (i = 0; i < _rowCount; i++)
			{
				arrID[i] = ba.Read_int();
				arrRowDataPosition[i] = ba.Read_int();
			}
			int tableDataLength = ba.Read_int();
			tableDataOffset = ba.position;
			// Leaves ba positioned just past this table's row data.
			ba.position += tableDataLength;
		}
		
		private static void ReadRow(int rowIndex)
		{
			ReadRow( arrID[rowIndex], rowIndex, arrRowDataPosition[rowIndex] );
		}

		private static void ReadRow(int id, int rowIndex, int dataPosition)
		{
			// Without a FillBinary call the offset stays -1, so nothing is decoded and
			// readedRowCount is unchanged.
			if(tableDataOffset == -1) return;
			++readedRowCount;
			ByteArray ba = ConfigManager.baAll;
			int savedPosition = ba.position;
			// Row offsets are relative to the row data, so an offset of 0 means the position right
			// after the table-length field.
			ba.position = (tableDataOffset + dataPosition);
			Cfgnpc data = new Cfgnpc();
			arrData[rowIndex] = data;
			
			// Column order must match the packed row layout (assets/config/schema.txt).
			data.m_id = id;
			data.m_button_type = ba.Read_int();
			data.m_dialogue = ba.Read_localize();
			data.m_istalk = ba.Read_int();
			data.m_model_ba_pos = ba.Read_int();
			data.m_modelPath_ba_pos = ba.Read_int();
			// modelUIScale is the only float column, so it alone uses Read_float.
			data.m_modelUIScale = ba.Read_float();
			data.m_name = ba.Read_localize();
			data.m_ncp_miniicon = ba.Read_int();
			data.m_npc_head = ba.Read_int();
			data.m_npc_level = ba.Read_int();
			data.m_refname_ba_pos = ba.Read_int();
			data.m_title_ba_pos = ba.Read_int();
			data.m_type = ba.Read_int();
			// Restoring the position means a lazy read never moves the shared buffer out from
			// under another reader.
			ba.position = savedPosition;
		}
	}
}
