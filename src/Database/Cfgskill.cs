/*
 * Gives read access to the skill table, which is packed into the shared config buffer
 * ConfigManager.baAll. FillBinary runs first. It records the row count, the start of the string
 * block, and each row's id and byte offset into the table data, then moves the cursor past the
 * table. Get and CacheAll decode a row into a Cfgskill only the first time it is needed. Most
 * sound, icon and info strings wait even longer and are decoded on the first read of their
 * property. ReadRow and the lazy getters save and restore the buffer position around every decode.
 */
using System;
using System.Collections.Generic;

namespace Database
{
	/// <summary>
	/// One row of the skill table, keyed by id; rows are decoded from ConfigManager.baAll on first access.
	/// </summary>
	public class Cfgskill
	{
		public const string fileName = "skill";

		private static Cfgskill[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		private static int[] arrID;
		private static int[] arrRowDataPosition;

		private int m_id;
		public int id{ get{ return m_id; } }
		
		private int m_BaseLevel;
		public int BaseLevel{ get{ return m_BaseLevel; } }
		
		private string m_ChargeSfx;
		/// <summary>
		/// Holds the string's offset from stringDataOffset as ReadRow read it, or a -2 or -1
		/// marker; for example, an offset of 24 with stringDataOffset at 100 makes the getter read
		/// from 124.
		/// </summary>
		private int m_ChargeSfx_ba_pos;
		public string ChargeSfx
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_ChargeSfx_ba_pos != -2 )
				{
					if( m_ChargeSfx_ba_pos == -1 ) m_ChargeSfx = "";
					else
					{
						var ba = ConfigManager.baAll;
						int pos = ba.position;
						ba.position = stringDataOffset + m_ChargeSfx_ba_pos;
						m_ChargeSfx = ba.Read_string();
						// Putting the cursor back matters because ReadRow and every lazy getter
						// seek in this same shared buffer, and a moved cursor would shift where
						// the next sequential read starts.
						ba.position = pos;
					}
					// Setting -2 after either branch means later reads return the cached string
					// without touching the buffer.
					m_ChargeSfx_ba_pos = -2;
				}
				return m_ChargeSfx;
			}
		}
		
		private int[] m_Effects;
		public int[] Effects{ get{ return m_Effects; } }
		
		private int m_MaxLevel;
		public int MaxLevel{ get{ return m_MaxLevel; } }
		
		private string m_SkillAttackSfx;
		private int m_SkillAttackSfx_ba_pos;
		public string SkillAttackSfx
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_SkillAttackSfx_ba_pos != -2 )
				{
					if( m_SkillAttackSfx_ba_pos == -1 ) m_SkillAttackSfx = "";
					else
					{
						var ba = ConfigManager.baAll;
						int pos = ba.position;
						ba.position = stringDataOffset + m_SkillAttackSfx_ba_pos;
						m_SkillAttackSfx = ba.Read_string();
						ba.position = pos;
					}
					m_SkillAttackSfx_ba_pos = -2;
				}
				return m_SkillAttackSfx;
			}
		}
		
		private string m_SkillBeAtkSfx;
		private int m_SkillBeAtkSfx_ba_pos;
		public string SkillBeAtkSfx
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_SkillBeAtkSfx_ba_pos != -2 )
				{
					if( m_SkillBeAtkSfx_ba_pos == -1 ) m_SkillBeAtkSfx = "";
					else
					{
						var ba = ConfigManager.baAll;
						int pos = ba.position;
						ba.position = stringDataOffset + m_SkillBeAtkSfx_ba_pos;
						m_SkillBeAtkSfx = ba.Read_string();
						ba.position = pos;
					}
					m_SkillBeAtkSfx_ba_pos = -2;
				}
				return m_SkillBeAtkSfx;
			}
		}
		
		private int m_SkillData;
		public int SkillData{ get{ return m_SkillData; } }
		
		private int m_SkillID;
		public int SkillID{ get{ return m_SkillID; } }
		
		private string m_SkillIcon;
		private int m_SkillIcon_ba_pos;
		public string SkillIcon
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_SkillIcon_ba_pos != -2 )
				{
					if( m_SkillIcon_ba_pos == -1 ) m_SkillIcon = "";
					else
					{
						var ba = ConfigManager.baAll;
						int pos = ba.position;
						ba.position = stringDataOffset + m_SkillIcon_ba_pos;
						m_SkillIcon = ba.Read_string();
						ba.position = pos;
					}
					m_SkillIcon_ba_pos = -2;
				}
				return m_SkillIcon;
			}
		}
		
		private string m_SkillInfo;
		private int m_SkillInfo_ba_pos;
		public string SkillInfo
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_SkillInfo_ba_pos != -2 )
				{
					if( m_SkillInfo_ba_pos == -1 ) m_SkillInfo = "";
					else
					{
						var ba = ConfigManager.baAll;
						int pos = ba.position;
						ba.position = stringDataOffset + m_SkillInfo_ba_pos;
						m_SkillInfo = ba.Read_string();
						ba.position = pos;
					}
					m_SkillInfo_ba_pos = -2;
				}
				return m_SkillInfo;
			}
		}
		
		private string m_SkillInfo_sp;
		private int m_SkillInfo_sp_ba_pos;
		public string SkillInfo_sp
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_SkillInfo_sp_ba_pos != -2 )
				{
					if( m_SkillInfo_sp_ba_pos == -1 ) m_SkillInfo_sp = "";
					else
					{
						var ba = ConfigManager.baAll;
						int pos = ba.position;
						ba.position = stringDataOffset + m_SkillInfo_sp_ba_pos;
						m_SkillInfo_sp = ba.Read_string();
						ba.position = pos;
					}
					m_SkillInfo_sp_ba_pos = -2;
				}
				return m_SkillInfo_sp;
			}
		}
		
		private string m_SkillMissileSfx;
		private int m_SkillMissileSfx_ba_pos;
		public string SkillMissileSfx
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_SkillMissileSfx_ba_pos != -2 )
				{
					if( m_SkillMissileSfx_ba_pos == -1 ) m_SkillMissileSfx = "";
					else
					{
						var ba = ConfigManager.baAll;
						int pos = ba.position;
						ba.position = stringDataOffset + m_SkillMissileSfx_ba_pos;
						m_SkillMissileSfx = ba.Read_string();
						ba.position = pos;
					}
					m_SkillMissileSfx_ba_pos = -2;
				}
				return m_SkillMissileSfx;
			}
		}
		
		/// <summary>
		/// SkillName is filled by Read_localize inside ReadRow rather than lazily, so it is decoded
		/// with the row even if it is never read.
		/// </summary>
		private string m_SkillName;
		public string SkillName{ get{ return m_SkillName; } }
		
		private string m_SkillPrepareSfx;
		private int m_SkillPrepareSfx_ba_pos;
		public string SkillPrepareSfx
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_SkillPrepareSfx_ba_pos != -2 )
				{
					if( m_SkillPrepareSfx_ba_pos == -1 ) m_SkillPrepareSfx = "";
					else
					{
						var ba = ConfigManager.baAll;
						int pos = ba.position;
						ba.position = stringDataOffset + m_SkillPrepareSfx_ba_pos;
						m_SkillPrepareSfx = ba.Read_string();
						ba.position = pos;
					}
					m_SkillPrepareSfx_ba_pos = -2;
				}
				return m_SkillPrepareSfx;
			}
		}
		
		private int m_SkillType;
		public int SkillType{ get{ return m_SkillType; } }
		
		private int m_Unnormal;
		public int Unnormal{ get{ return m_Unnormal; } }
		
		private int m_Career;
		public int Career{ get{ return m_Career; } }
		
		// on demand load properties
		public static Cfgskill Get( int v )
		{
			// Linear search by key; null when not present.
			for(int i=0;i<_rowCount;i++)
			{
				// Ids are compared in stored order, so a lookup is linear in the row count and a
				// duplicate id yields the first match; before FillBinary, _rowCount is 0 and the
				// result is null.
				if( arrID[i] == v ) 
				{
					// The row is decoded only on its first lookup, and the same cached instance is
					// returned on every later call.
					if( arrData[i] == null ) ReadRow( arrID[i], i, arrRowDataPosition[i] );
					
					return arrData[i];
				}
			}
			return null;
		}

		public static Cfgskill[] GetAll()
		{
			CacheAll();
			// This is the cache array itself, not a copy, so writing into it changes what Get
			// returns; it is null before FillBinary and after Clear.
			return arrData;
		}

		public static int rowCount{ get{ return _rowCount; } }
		private static int readedRowCount = 0;

		public static bool CacheAll()
		{
			// False means no table has been loaded, or Clear has run since.
			if( arrData == null ) return false;
			// ReadRow is only called for empty slots and raises readedRowCount once per row, so
			// reaching _rowCount means every row is decoded and the scan can be skipped.
			if( (readedRowCount >= _rowCount) ) return true;

			for (int i = 0; i < _rowCount; i++)
			{
				if( arrData[i] == null ) ReadRow( arrID[i], i, arrRowDataPosition[i] );
			}
			return true;
		}

		internal static void Clear()
		{
			// After this, GetAll returns null and CacheAll returns false until FillBinary builds a
			// new array; the id index and offsets are kept.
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
			// String offsets stored in rows are measured from here, the first byte of the string
			// block, which the next line skips over.
			stringDataOffset = ba.position;
			ba.position += localStringArrayLength; // skip local string array
			hasKeyColumn = ba.Read_int() == 1; // has sys_id column
			ba.Read_int(); // primary key type: int,string
			
			arrID = new int[_rowCount];
			arrRowDataPosition = new int[_rowCount];
			
			// Every slot starts null, and ReadRow fills each one when it is first needed.
			arrData = new Cfgskill[_rowCount];
			
			int i; for (i = 0; i < _rowCount; i++)
			{
				// Each index entry is an id followed by the byte offset of that row inside the
				// table data.
				arrID[i] = ba.Read_int();
				arrRowDataPosition[i] = ba.Read_int();
			}
			int tableDataLength = ba.Read_int();
			// Row offsets are relative to this position; for example, a row offset of 40 with
			// table data starting at 500 is read from 540. Skipping tableDataLength leaves the
			// cursor at the end of this table.
			tableDataOffset = ba.position;
			ba.position += tableDataLength;
		}
		
		private static void ReadRow(int rowIndex)
		{
			ReadRow( arrID[rowIndex], rowIndex, arrRowDataPosition[rowIndex] );
		}

		private static void ReadRow(int id, int rowIndex, int dataPosition)
		{
			// tableDataOffset stays -1 until FillBinary has run, so before that nothing is decoded
			// and the slot stays null.
			if(tableDataOffset == -1) return;
			++readedRowCount;
			ByteArray ba = ConfigManager.baAll;
			int savedPosition = ba.position;
			ba.position = (tableDataOffset + dataPosition);
			Cfgskill data = new Cfgskill();
			arrData[rowIndex] = data;
			
			// Column order must match the packed row layout (assets/config/schema.txt).
			data.m_id = id;
			data.m_BaseLevel = ba.Read_int();
			// Lazily read string columns store only an int offset here; the text is fetched later
			// by the property getter.
			data.m_ChargeSfx_ba_pos = ba.Read_int();
			data.m_Effects = ba.Read_int_array();
			data.m_MaxLevel = ba.Read_int();
			data.m_SkillAttackSfx_ba_pos = ba.Read_int();
			data.m_SkillBeAtkSfx_ba_pos = ba.Read_int();
			data.m_SkillData = ba.Read_int();
			data.m_SkillID = ba.Read_int();
			data.m_SkillIcon_ba_pos = ba.Read_int();
			data.m_SkillInfo_ba_pos = ba.Read_int();
			data.m_SkillInfo_sp_ba_pos = ba.Read_int();
			data.m_SkillMissileSfx_ba_pos = ba.Read_int();
			data.m_SkillName = ba.Read_localize();
			data.m_SkillPrepareSfx_ba_pos = ba.Read_int();
			data.m_SkillType = ba.Read_int();
			data.m_Unnormal = ba.Read_int();
			data.m_Career = ba.Read_int();
			// Restoring the cursor lets Get run while another reader is part-way through the same
			// buffer.
			ba.position = savedPosition;
		}
	}
}
