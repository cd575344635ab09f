/*
 * Exposes petfairy_level rows as read-only objects decoded lazily from the shared
 * ConfigManager.baAll buffer. FillBinary must run first: it reads the row count and an
 * id-to-offset index and notes where the row block starts, without decoding any row. Get and
 * CacheAll then call ReadRow, which seeks to a row, fills one object and restores the buffer
 * cursor. Clear drops the decoded objects.
 */
using System;
using System.Collections.Generic;

namespace Database
{
	/// <summary>
	/// One row of the petfairy_level table, keyed by id; rows are decoded from ConfigManager.baAll on first access.
	/// </summary>
	public class Cfgpetfairy_level
	{
		public const string fileName = "petfairy_level";

		/// <summary>
		/// One slot per row in index order; a slot stays null until ReadRow decodes that row.
		/// </summary>
		private static Cfgpetfairy_level[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		/// <summary>
		/// Parallel to arrData: index i gives row i's key, and arrRowDataPosition gives its byte
		/// offset inside the row block.
		/// </summary>
		private static int[] arrID;
		private static int[] arrRowDataPosition;

		private int m_id;
		public int id{ get{ return m_id; } }
		
		private int[][] m_Bouns;
		public int[][] Bouns{ get{ return m_Bouns; } }
		
		private int m_Model_G;
		public int Model_G{ get{ return m_Model_G; } }
		
		private int m_effects_G;
		public int effects_G{ get{ return m_effects_G; } }
		
		private float m_modelY;
		public float modelY{ get{ return m_modelY; } }
		
		private int m_point;
		public int point{ get{ return m_point; } }
		
		private int[] m_skill;
		public int[] skill{ get{ return m_skill; } }
		
		private int[][] m_skill1;
		public int[][] skill1{ get{ return m_skill1; } }
		
		// on demand load properties
		public static Cfgpetfairy_level Get( int v )
		{
			// Linear search by key; null when not present.
			for(int i=0;i<_rowCount;i++)
			{
				// The first match wins, so with duplicate ids the later rows are never returned
				// here. Before FillBinary, _rowCount is 0 and null comes back at once.
				if( arrID[i] == v ) 
				{
					if( arrData[i] == null ) ReadRow( arrID[i], i, arrRowDataPosition[i] );
					
					return arrData[i];
				}
			}
			return null;
		}

		public static Cfgpetfairy_level[] GetAll()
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
			
			arrData = new Cfgpetfairy_level[_rowCount];
			
			// For _rowCount 3 this reads six ints, a key then an offset for each row, such as keys
			// 10, 11, 12 with offsets 0, 28, 61.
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
			// Saving and restoring the cursor lets a row be decoded in the middle of another read
			// of the shared buffer.
			int savedPosition = ba.position;
			ba.position = (tableDataOffset + dataPosition);
			Cfgpetfairy_level data = new Cfgpetfairy_level();
			arrData[rowIndex] = data;
			
			// Column order must match the packed row layout (assets/config/schema.txt).
			data.m_id = id;
			// Bouns and skill1 are jagged arrays of variable byte length, so every later column is
			// found only by reading them fully and in this order.
			data.m_Bouns = ba.Read_int_array_2d();
			data.m_Model_G = ba.Read_int();
			data.m_effects_G = ba.Read_int();
			data.m_modelY = ba.Read_float();
			data.m_point = ba.Read_int();
			data.m_skill = ba.Read_int_array();
			data.m_skill1 = ba.Read_int_array_2d();
			ba.position = savedPosition;
		}
	}
}
