/*
 * Decodes the bussyItemTree table from the shared ConfigManager.baAll buffer, one row at a time
 * and only on first use. FillBinary reads the row count, the id index and the block offsets, and
 * must run before any lookup. Get finds a row by id; GetAll and CacheAll decode whatever rows are
 * still missing. GetSubItems builds on GetAll to list a row's children by parent_id. The icon
 * string is kept as an offset and read on its first access.
 */
using System;
using System.Collections.Generic;

namespace Database
{
	/// <summary>
	/// One row of the bussyItemTree table, keyed by id; rows are decoded from ConfigManager.baAll on first access.
	/// </summary>
	public class CfgbussyItemTree
	{
		public const string fileName = "bussyItemTree";

		/// <summary>
		/// Indexed by table position; a null entry is a row that has not been decoded yet.
		/// </summary>
		private static CfgbussyItemTree[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		private static int[] arrID;
		private static int[] arrRowDataPosition;

		private int m_id;
		public int id{ get{ return m_id; } }
		
		private string m_icon;
		private int m_icon_ba_pos;
		/// <summary>
		/// Resolves the stored offset against stringDataOffset once, then keeps the result and
		/// marks the offset -2 so later reads skip the buffer.
		/// </summary>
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
						// For example, a string block starting at 40 plus a stored offset of 12
						// reads the icon from position 52.
						ba.position = stringDataOffset + m_icon_ba_pos;
						m_icon = ba.Read_string();
						ba.position = pos;
					}
					m_icon_ba_pos = -2;
				}
				return m_icon;
			}
		}
		
		private int m_isFirst;
		public int isFirst{ get{ return m_isFirst; } }
		
		private int m_mainType;
		public int mainType{ get{ return m_mainType; } }
		
		private int m_order;
		public int order{ get{ return m_order; } }
		
		private int m_quality;
		public int quality{ get{ return m_quality; } }
		
		private int m_subType;
		public int subType{ get{ return m_subType; } }
		
		private string m_text;
		public string text{ get{ return m_text; } }
		
		private int[] m_type;
		public int[] type{ get{ return m_type; } }
		
		private int m_parent_id;
		public int parent_id{ get{ return m_parent_id; } }
		
		// on demand load properties
		public static CfgbussyItemTree Get( int v )
		{
			// Linear search by key; null when not present.
			for(int i=0;i<_rowCount;i++)
			{
				// A linear scan that stops at the first equal id; a missing id returns null
				// without decoding anything.
				if( arrID[i] == v ) 
				{
					if( arrData[i] == null ) ReadRow( arrID[i], i, arrRowDataPosition[i] );
					
					return arrData[i];
				}
			}
			return null;
		}

		public static CfgbussyItemTree[] GetAll()
		{
			CacheAll();
			return arrData;
		}

		public static int rowCount{ get{ return _rowCount; } }
		private static int readedRowCount = 0;

		public static bool CacheAll()
		{
			if( arrData == null ) return false;
			// Skips the scan once as many rows have been decoded as the table holds.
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
			// Resets the cache; the id index and the offsets stay as they are.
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
			// The string block starts here; the icon getter later adds its stored offset to this
			// position.
			stringDataOffset = ba.position;
			ba.position += localStringArrayLength; // skip local string array
			hasKeyColumn = ba.Read_int() == 1; // has sys_id column
			ba.Read_int(); // primary key type: int,string
			
			arrID = new int[_rowCount];
			arrRowDataPosition = new int[_rowCount];
			
			arrData = new CfgbussyItemTree[_rowCount];
			
			int i; for (i = 0; i < _rowCount; i++)
			{
				arrID[i] = ba.Read_int();
				arrRowDataPosition[i] = ba.Read_int();
			}
			int tableDataLength = ba.Read_int();
			tableDataOffset = ba.position;
			// Moves ba past this table's rows so the next data in the buffer lines up.
			ba.position += tableDataLength;
		}
		
		private static void ReadRow(int rowIndex)
		{
			ReadRow( arrID[rowIndex], rowIndex, arrRowDataPosition[rowIndex] );
		}

		private static void ReadRow(int id, int rowIndex, int dataPosition)
		{
			// Returns without decoding while tableDataOffset is still -1, meaning FillBinary has
			// not run.
			if(tableDataOffset == -1) return;
			++readedRowCount;
			ByteArray ba = ConfigManager.baAll;
			int savedPosition = ba.position;
			// Row offsets are relative to the start of the row block, so an offset of 0 is the
			// first row.
			ba.position = (tableDataOffset + dataPosition);
			CfgbussyItemTree data = new CfgbussyItemTree();
			arrData[rowIndex] = data;
			
			// Column order must match the packed row layout (assets/config/schema.txt).
			data.m_id = id;
			// Only the offset is read here; the icon text itself stays in the buffer until the
			// getter needs it.
			data.m_icon_ba_pos = ba.Read_int();
			data.m_isFirst = ba.Read_int();
			data.m_mainType = ba.Read_int();
			data.m_order = ba.Read_int();
			data.m_quality = ba.Read_int();
			data.m_subType = ba.Read_int();
			data.m_text = ba.Read_localize();
			data.m_type = ba.Read_int_array();
			data.m_parent_id = ba.Read_int();
			// Restoring the position keeps a lookup from moving the position that other readers of
			// the shared buffer rely on.
			ba.position = savedPosition;
		}


		/// <summary>The rows whose parent_id is parent, in table order.</summary>
		public static List<CfgbussyItemTree> GetSubItems(int parent)
		{
			List<CfgbussyItemTree> list = new List<CfgbussyItemTree>();
			// GetAll decodes every row first; before FillBinary it returns null, and the method
			// then returns an empty list.
			CfgbussyItemTree[] all = GetAll();
			if (all != null)
				for (int i = 0; i < all.Length; i++)
					if (all[i] != null && all[i].parent_id == parent) list.Add(all[i]);
			return list;
		}
	}
}
