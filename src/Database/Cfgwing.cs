using System;
using System.Collections.Generic;

namespace Database
{
	/// <summary>
	/// One row of the wing table, keyed by id; rows are decoded from ConfigManager.baAll on first access.
	/// </summary>
	public class Cfgwing
	{
		public const string fileName = "wing";

		private static Cfgwing[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		private static int[] arrID;
		private static int[] arrRowDataPosition;

		private int m_id;
		public int id{ get{ return m_id; } }
		
		private int[][] m_Property;
		public int[][] Property{ get{ return m_Property; } }
		
		private int m_cast_money;
		public int cast_money{ get{ return m_cast_money; } }
		
		private int m_exp;
		public int exp{ get{ return m_exp; } }
		
		private int m_level;
		public int level{ get{ return m_level; } }
		
		private int m_shownumber;
		public int shownumber{ get{ return m_shownumber; } }
		
		private int[] m_use_itemID;
		public int[] use_itemID{ get{ return m_use_itemID; } }
		
		private int[] m_wing_skillID;
		public int[] wing_skillID{ get{ return m_wing_skillID; } }
		
		private int m_stage;
		public int stage{ get{ return m_stage; } }
		
		private int[] m_model_id;
		public int[] model_id{ get{ return m_model_id; } }
		
		private float[] m_model_scale;
		public float[] model_scale{ get{ return m_model_scale; } }
		
		private int[][] m_show_model;
		public int[][] show_model{ get{ return m_show_model; } }
		
		// on demand load properties
		public static Cfgwing Get( int v )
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

		public static Cfgwing[] GetAll()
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
			
			arrData = new Cfgwing[_rowCount];
			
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
			Cfgwing data = new Cfgwing();
			arrData[rowIndex] = data;
			
			// Column order must match the packed row layout (assets/config/schema.txt).
			data.m_id = id;
			data.m_Property = ba.Read_int_array_2d();
			data.m_cast_money = ba.Read_int();
			data.m_exp = ba.Read_int();
			data.m_level = ba.Read_int();
			data.m_shownumber = ba.Read_int();
			data.m_use_itemID = ba.Read_int_array();
			data.m_wing_skillID = ba.Read_int_array();
			data.m_stage = ba.Read_int();
			data.m_model_id = ba.Read_int_array();
			data.m_model_scale = ba.Read_float_array();
			data.m_show_model = ba.Read_int_array_2d();
			ba.position = savedPosition;
		}

		/// <summary>The wing row of a stage.</summary>
		public static Cfgwing GetByStage(int stage)
		{
			Cfgwing[] all = GetAll();
			if (all == null)
				return null;
			for (int i = 0; i < all.Length; i++)
				if (all[i] != null && all[i].stage == stage) return all[i];
			return null;
		}

		/// <summary>The wing models a race can show: show_model entries [race, model id, closet level needed].</summary>
		public static List<int[]> GetAllModelByRace(int race)
		{
			List<int[]> list = new List<int[]>();
			Cfgwing[] all = GetAll();
			if (all == null)
				return list;
			for (int i = 0; i < all.Length; i++)
			{
				if (all[i] == null || all[i].show_model == null)
					continue;
				for (int j = 0; j < all[i].show_model.Length; j++)
				{
					int[] e = all[i].show_model[j];
					if (e.Length >= 3 && e[0] == race)
						list.Add(e);
				}
			}
			return list;
		}

		/// <summary>True when itemId is one of the items that raise this wing (use_itemID).</summary>
		public bool ContainUseItem(int itemId)
		{
			return use_itemID != null && Array.IndexOf(use_itemID, itemId) >= 0;
		}

		/// <summary>The wing model for a race: model_id[race] (the first one when missing).</summary>
		public int GetWingModelIDByRace(int race)
		{
			if (model_id == null || model_id.Length == 0)
				return 0;
			return model_id[race >= 0 && race < model_id.Length ? race : 0];
		}

		/// <summary>The wing model scale for a race: model_scale[race] (1 when missing).</summary>
		public float GetWingModelScaleByRace(int race)
		{
			if (model_scale == null || model_scale.Length == 0)
				return 1f;
			return model_scale[race >= 0 && race < model_scale.Length ? race : 0];
		}
	}
}
