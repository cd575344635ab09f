using System;
using System.Collections.Generic;

namespace Database
{
	/// <summary>
	/// One row of the player_desc table, keyed by id; rows are decoded from ConfigManager.baAll on first access.
	/// </summary>
	public class Cfgplayer_desc
	{
		public const string fileName = "player_desc";

		private static Cfgplayer_desc[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		private static int[] arrID;
		private static int[] arrRowDataPosition;

		private int m_id;
		public int id{ get{ return m_id; } }
		
		private int[] m_DIYBody;
		public int[] DIYBody{ get{ return m_DIYBody; } }
		
		private int[] m_DIYWeapon;
		public int[] DIYWeapon{ get{ return m_DIYWeapon; } }
		
		private int m_MoveSpeed;
		public int MoveSpeed{ get{ return m_MoveSpeed; } }
		
		private int m_WingLevel;
		public int WingLevel{ get{ return m_WingLevel; } }
		
		private int m_base_head;
		public int base_head{ get{ return m_base_head; } }
		
		private int[] m_cameraPos;
		public int[] cameraPos{ get{ return m_cameraPos; } }
		
		private int[] m_cameraRotation;
		public int[] cameraRotation{ get{ return m_cameraRotation; } }
		
		private int[] m_describles;
		public int[] describles{ get{ return m_describles; } }
		
		private int m_level_limit;
		public int level_limit{ get{ return m_level_limit; } }
		
		private string m_name;
		public string name{ get{ return m_name; } }
		
		private int[] m_showEquips;
		public int[] showEquips{ get{ return m_showEquips; } }
		
		private int m_showHead;
		public int showHead{ get{ return m_showHead; } }
		
		private int[] m_showModelPos;
		public int[] showModelPos{ get{ return m_showModelPos; } }
		
		private int[] m_showModelRotation;
		public int[] showModelRotation{ get{ return m_showModelRotation; } }
		
		private int[] m_showRace;
		public int[] showRace{ get{ return m_showRace; } }
		
		private int[] m_show_para;
		public int[] show_para{ get{ return m_show_para; } }
		
		private int m_task_need;
		public int task_need{ get{ return m_task_need; } }
		
		private int m_transfer_music;
		public int transfer_music{ get{ return m_transfer_music; } }
		
		private int m_weapon;
		public int weapon{ get{ return m_weapon; } }
		
		private int m_zhanli_limit;
		public int zhanli_limit{ get{ return m_zhanli_limit; } }
		
		// on demand load properties
		public static Cfgplayer_desc Get( int v )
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

		public static Cfgplayer_desc[] GetAll()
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
			
			arrData = new Cfgplayer_desc[_rowCount];
			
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
			Cfgplayer_desc data = new Cfgplayer_desc();
			arrData[rowIndex] = data;
			
			// Column order must match the packed row layout (assets/config/schema.txt).
			data.m_id = id;
			data.m_DIYBody = ba.Read_int_array();
			data.m_DIYWeapon = ba.Read_int_array();
			data.m_MoveSpeed = ba.Read_int();
			data.m_WingLevel = ba.Read_int();
			data.m_base_head = ba.Read_int();
			data.m_cameraPos = ba.Read_int_array();
			data.m_cameraRotation = ba.Read_int_array();
			data.m_describles = ba.Read_int_array();
			data.m_level_limit = ba.Read_int();
			data.m_name = ba.Read_localize();
			data.m_showEquips = ba.Read_int_array();
			data.m_showHead = ba.Read_int();
			data.m_showModelPos = ba.Read_int_array();
			data.m_showModelRotation = ba.Read_int_array();
			data.m_showRace = ba.Read_int_array();
			data.m_show_para = ba.Read_int_array();
			data.m_task_need = ba.Read_int();
			data.m_transfer_music = ba.Read_int();
			data.m_weapon = ba.Read_int();
			data.m_zhanli_limit = ba.Read_int();
			ba.position = savedPosition;
		}
	}
}
