/*
 * Holds the newplayer_Story table: for each type key, a section ID, a picture string and a
 * localized story text, all read from the shared blob ConfigManager.baAll. FillBinary records the
 * offsets of the string and row sections without copying them. ReadRow decodes a row when Get or
 * CacheAll asks for it. The picture string is decoded on first access to the property.
 */
namespace Database
{
	public class Cfgnewplayer_Story
	{
		public const string fileName = "newplayer_Story";
		private static Cfgnewplayer_Story[] arrData;
		private static int _rowCount;
		private static bool hasKeyColumn;
		private static int[] arrID;
		private static int[] arrRowDataPosition;
		private int m_type;
		private int m_ID;
		private string m_picture;
		/// <summary>
		/// Offset of the picture text in the string section: -1 means empty, and -2 means it has
		/// already been decoded into m_picture.
		/// </summary>
		private int m_picture_ba_pos;
		private string m_story;
		
		/// <summary>
		/// 教学过程 故事(DATA,int,,,0,,)
		/// </summary>
		public int type
		{
			      get { return m_type; }
		}

		/// <summary>
		/// 分节序号 故事(DATA,int,,,0,,)
		/// </summary>
		public int ID
		{
			      get { return m_ID; }
		}

		/// <summary>
		/// 图片 故事(DATA,string,,,,,)
		/// </summary>
		public string picture
		{
			      get { 
				// Example: a stored offset of 40 reads the string at stringDataOffset + 40. The
				// offset is then set to -2, so later reads return the cached value without
				// touching baAll.
				if(m_picture_ba_pos != -2)
				{
					if(m_picture_ba_pos == -1)
					{
						m_picture = "";
					}
					else
					{
						// Moves the shared cursor of baAll; other readers must set their own
						// position first.
						ByteArray ba = ConfigManager.baAll;
						ba.position = stringDataOffset + m_picture_ba_pos;
						m_picture = ba.Read_string();
					}
					m_picture_ba_pos = -2;
				}
				return m_picture; 
			}
		}

		/// <summary>
		/// 故事(DATA,string,,,,,)
		/// </summary>
		public string story
		{
			      get { return m_story; }
		}
		
		public static Cfgnewplayer_Story Get(int v)
		{
			for(int i = 0; i < _rowCount; i++)
			{
				if(arrID[i] == v)
				{
					if(arrData[i] == null)
					{
						ReadRow(arrID[i],i,arrRowDataPosition[i]);
					}
					return arrData[i];
				}
			}
			return null;
		}
		
		public static Cfgnewplayer_Story[] GetAll()
		{
			CacheAll();
			return arrData;
		}
		
		public static int rowCount
		{
			get
			{
				return _rowCount;
			}
		}
		
		public static bool CacheAll()
		{
			if(readedRowCount >= _rowCount)
			{
				return true;
			}
			for(int i = 0; i < _rowCount; i++)
			{
				if(arrData[i] == null)
				{
					ReadRow(arrID[i],i,arrRowDataPosition[i]);
				}
			}
			return true;
		}
		
		internal static void Clear()
		{
			arrData = null;
			readedRowCount = 0;
		}
		
		static int readedRowCount = 0;
		static int tableDataOffset = -1;
		static int stringDataOffset = -1;
		/// <summary>
		/// Skips over the string and row sections, keeping only their start offsets; later reads
		/// seek back into baAll.
		/// </summary>
		internal static void FillBinary(ByteArray ba)
		{
			_rowCount = ba.Read_int();
			int stringBytesLength = ba.Read_int();
			stringDataOffset = ba.position;
			ba.position += stringBytesLength;
			hasKeyColumn = ba.Read_int() == 1;
			int headerOffset = ba.Read_int();
			arrID = new int[_rowCount];
			arrRowDataPosition = new int[_rowCount];
			arrData = new Cfgnewplayer_Story[_rowCount];
			for(int i = 0; i < _rowCount; i++)
			{
				arrID[i] = ba.Read_int();
				arrRowDataPosition[i] = ba.Read_int();
			}
			int lengthBytesLength = ba.Read_int();
			tableDataOffset = ba.position;
			ba.position += lengthBytesLength;
		}
		
		private static void ReadRow(int rowIndex)
		{
			ReadRow(arrID[rowIndex],rowIndex,arrRowDataPosition[rowIndex]);
		}
		
		/// <summary>
		/// Returns early if FillBinary has not set tableDataOffset. No row buffer is released here,
		/// since the rows live in the shared blob.
		/// </summary>
		private static void ReadRow(int id, int rowIndex, int dataPosition)
		{
			if(tableDataOffset == -1)
			{
				return;
			}
			readedRowCount++;
			ByteArray ba = ConfigManager.baAll;
			ba.position = tableDataOffset + dataPosition;
			Cfgnewplayer_Story data = new Cfgnewplayer_Story();
			arrData[rowIndex] = data;
			// The key column fills type; ID is the first value stored in the row bytes.
			data.m_type = id;
			data.m_ID = ba.Read_int();
			// Stores only the picture's offset; the text is read later by the picture property.
			data.m_picture_ba_pos = ba.Read_int();
			data.m_story = ba.Read_localize();
		}
		
	} // Cfgnewplayer_Story
} // Database
