using System;
using System.Collections.Generic;

namespace Database
{
	/// <summary>
	/// One row of the transform table, keyed by id; rows are decoded from ConfigManager.baAll on first access.
	/// </summary>
	public class Cfgtransform
	{
		public const string fileName = "transform";

		private static Cfgtransform[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		private static int[] arrID;
		private static int[] arrRowDataPosition;

		private int m_id;
		public int id{ get{ return m_id; } }
		
		private int m_CardID;
		public int CardID{ get{ return m_CardID; } }
		
		private string m_Des1;
		private int m_Des1_ba_pos;
		public string Des1
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_Des1_ba_pos != -2 )
				{
					if( m_Des1_ba_pos == -1 ) m_Des1 = "";
					else
					{
						var ba = ConfigManager.baAll;
						int pos = ba.position;
						ba.position = stringDataOffset + m_Des1_ba_pos;
						m_Des1 = ba.Read_string();
						ba.position = pos;
					}
					m_Des1_ba_pos = -2;
				}
				return m_Des1;
			}
		}
		
		private int[] m_Fragment;
		public int[] Fragment{ get{ return m_Fragment; } }
		
		private int m_Level;
		public int Level{ get{ return m_Level; } }
		
		private int[] m_Model;
		public int[] Model{ get{ return m_Model; } }
		
		private string m_Name;
		public string Name{ get{ return m_Name; } }
		
		private int[][] m_Property;
		public int[][] Property{ get{ return m_Property; } }
		
		private int[] m_activeSkills;
		public int[] activeSkills{ get{ return m_activeSkills; } }
		
		private int[] m_activeTaskList;
		public int[] activeTaskList{ get{ return m_activeTaskList; } }
		
		private int[] m_passiveSkills;
		public int[] passiveSkills{ get{ return m_passiveSkills; } }
		
		private int m_stateMax;
		public int stateMax{ get{ return m_stateMax; } }
		
		private int m_career;
		public int career{ get{ return m_career; } }
		
		private int m_card_type;
		public int card_type{ get{ return m_card_type; } }
		
		private int m_slot;
		public int slot{ get{ return m_slot; } }
		
		private string m_Icon;
		private int m_Icon_ba_pos;
		public string Icon
		{
			get
			{
				// -2: already decoded, -1: empty, else an offset into the string block.
				if( m_Icon_ba_pos != -2 )
				{
					if( m_Icon_ba_pos == -1 ) m_Icon = "";
					else
					{
						var ba = ConfigManager.baAll;
						int pos = ba.position;
						ba.position = stringDataOffset + m_Icon_ba_pos;
						m_Icon = ba.Read_string();
						ba.position = pos;
					}
					m_Icon_ba_pos = -2;
				}
				return m_Icon;
			}
		}
		
		// on demand load properties
		public static Cfgtransform Get( int v )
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

		public static Cfgtransform[] GetAll()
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
			
			arrData = new Cfgtransform[_rowCount];
			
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
			Cfgtransform data = new Cfgtransform();
			arrData[rowIndex] = data;
			
			// Column order must match the packed row layout (assets/config/schema.txt).
			data.m_id = id;
			data.m_CardID = ba.Read_int();
			data.m_Des1_ba_pos = ba.Read_int();
			data.m_Fragment = ba.Read_int_array();
			data.m_Level = ba.Read_int();
			data.m_Model = ba.Read_int_array();
			data.m_Name = ba.Read_localize();
			data.m_Property = ba.Read_int_array_2d();
			data.m_activeSkills = ba.Read_int_array();
			data.m_activeTaskList = ba.Read_int_array();
			data.m_passiveSkills = ba.Read_int_array();
			data.m_stateMax = ba.Read_int();
			data.m_career = ba.Read_int();
			data.m_card_type = ba.Read_int();
			data.m_slot = ba.Read_int();
			data.m_Icon_ba_pos = ba.Read_int();
			ba.position = savedPosition;
		}

		/// <summary>The cards of a career in table order, each at the level of the server's wake info
		/// (a level below 1, or a card the server sent none for, as level 1).</summary>
		public static List<Cfgtransform> GetCareerCard(int career, System.Collections.IEnumerable wakeInfos)
		{
			List<Cfgtransform> list = new List<Cfgtransform>();
			Cfgtransform[] all = GetAll();
			if (all != null)
				for (int i = 0; i < all.Length; i++)
					if (all[i] != null && all[i].career == career && all[i].Level == 1)
					{
						int level = 1;
						if (wakeInfos != null)
							foreach (Network.Messages.WakeInfo w in wakeInfos)
								if (w.m_cardID == all[i].CardID)
									level = Math.Max(1, w.m_level);
						list.Add(Get(career, all[i].CardID, level) ?? all[i]);
					}
			return list;
		}

		/// <summary>The next level of a card (same card and slot, level + 1); null at the top.</summary>
		public static Cfgtransform GetNextLevelGoddessCfg(Cfgtransform cur, bool active, int slot)
		{
			if (cur == null)
				return null;
			Cfgtransform[] all = GetAll();
			if (all != null)
				for (int i = 0; i < all.Length; i++)
				{
					Cfgtransform r = all[i];
					if (r != null && r.CardID == cur.CardID && r.Level == cur.Level + 1 && (active || r.slot == slot || slot < 0))
						return r;
				}
			return null;
		}

		/// <summary>The row of a card at a level.</summary>
		public static Cfgtransform Get(int cardId, int level)
		{
			Cfgtransform[] all = GetAll();
			if (all != null)
				for (int i = 0; i < all.Length; i++)
					if (all[i] != null && all[i].CardID == cardId && all[i].Level == level) return all[i];
			return null;
		}

		/// <summary>The row of a career's card at a level.</summary>
		public static Cfgtransform Get(int career, int cardId, int level)
		{
			Cfgtransform[] all = GetAll();
			if (all != null)
				for (int i = 0; i < all.Length; i++)
					if (all[i] != null && all[i].career == career && all[i].CardID == cardId && all[i].Level == level) return all[i];
			return null;
		}

		/// <summary>The card's level, as TransformManager names it (the Level column).</summary>
		public int level
		{
			get { return Level; }
		}
	}
}
