//----------------------------------------------------
//don't edit it if you don't know what you are doing!
//----------------------------------------------------


    namespace Database
    {
        /// <summary>
        /// Loads the race_item table from a binary buffer: each row has an id, a type, two int
        /// arrays, a rand value, a localized name, an icon, a localized text and an array of
        /// strings. FillBinary must be called first to store the row count, each row's id and data
        /// position, and the section offsets. Get returns one row, parsing it on first use, and
        /// CacheAll parses all rows still missing; both rely on ReadRow reading from the shared
        /// ConfigManager.baAll buffer. Clear throws away the parsed rows.
        /// </summary>
        public class Cfgrace_item
        {
            public const string fileName = "race_item";

            /// <summary>
            /// Parsed rows stored at the same index as their ids in arrID; null means not yet read.
            /// </summary>
            static Cfgrace_item[] arrData;

            //-----------------总行数----------------------------
            static int _rowCount;
            //-----------------是否有主关键列--------------------
            static bool hasKeyColumn;
            //-----------------主关键列(id)----------------------
            static int[] arrID;
            //-----------------每一行在数据区的位置---------------
            static int[] arrRowDataPosition;
            //-----------------是否已经被读过--------------------
            static int readedRowCount = 0;
            //-----------------表格数据在byteArray中的偏移位置-----
            static int tableDataOffset = -1;
            //-----------------字符串数据在byteArray中的偏移位置----
            static int stringDataOffset = -1;

    		int m_id;
    		int m_type;
    		/// <summary>
    		/// param1 and param2 are read with Read_int_array, one after the other.
    		/// </summary>
    		int[] m_param1;
    		int[] m_param2;
    		int m_rand;
    		string m_name;
    		int m_icon;
    		string m_text;
    		/// <summary>
    		/// Filled by Read_string_array as the last column of the row.
    		/// </summary>
    		string[] m_cast_vfx;


    		public int id
    		{
    			get
    			{
    				return m_id;
    			}
    		}

    		public int type
    		{
    			get
    			{
    				return m_type;
    			}
    		}

    		public int[] param1
    		{
    			get
    			{
    				return m_param1;
    			}
    		}

    		public int[] param2
    		{
    			get
    			{
    				return m_param2;
    			}
    		}

    		public int rand
    		{
    			get
    			{
    				return m_rand;
    			}
    		}

    		public string name
    		{
    			get
    			{
    				return m_name;
    			}
    		}

    		public int icon
    		{
    			get
    			{
    				return m_icon;
    			}
    		}

    		public string text
    		{
    			get
    			{
    				return m_text;
    			}
    		}

    		public string[] cast_vfx
    		{
    			get
    			{
    				return m_cast_vfx;
    			}
    		}


            /// <summary>
            /// Compares v with each id in order and returns the first match, reading it from the
            /// buffer if its slot is empty; null when no id matches.
            /// </summary>
            public static Cfgrace_item Get(int v)
            {
                for (int i = 0; i < _rowCount; i++)
                {
                    if (arrID[i] == v)
                    {
                        if (arrData[i] == null)
                        {
                            ReadRow(arrID[i], i, arrRowDataPosition[i]);
                        }
                        return arrData[i];
                    }
                }
                return null;
            }

            /// <summary>
            /// Calls CacheAll so the array has no unread slots that ReadRow could fill.
            /// </summary>
            public static Cfgrace_item[] GetAll()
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

            /// <summary>
            /// Parses the missing rows in index order; when readedRowCount already equals _rowCount
            /// it returns true at once.
            /// </summary>
            public static bool CacheAll()
            {
                if (readedRowCount >= _rowCount)
                {
                    return true;
                }
                else
                {
                    for (int i = 0; i < _rowCount; i++)
                    {
                        if (arrData[i] == null)
                        {
                            ReadRow(arrID[i], i, arrRowDataPosition[i]);
                        }
                    }
                    return true;
                }
            }

            /// <summary>
            /// Clears the parsed objects and counter but keeps the ids, positions and offsets.
            /// </summary>
            internal static void Clear() {
                arrData = null;
                readedRowCount = 0;
            }

            /// <summary>
            /// The header is read strictly in order, and the table bytes are skipped after their
            /// start offset is saved in tableDataOffset.
            /// </summary>
            internal static void FillBinary(ByteArray ba)
            {
                _rowCount = ba.Read_int();
                int byteStringData = ba.Read_int();
                stringDataOffset = ba.position;
                ba.position += byteStringData;

                hasKeyColumn = ba.Read_int() == 1;
                // One header int is read and discarded so the row entries that follow line up.
                ba.Read_int();

                arrID = new int[_rowCount];
                arrRowDataPosition = new int[_rowCount];
                arrData = new Cfgrace_item[_rowCount];

                for (int i = 0; i < _rowCount; i++)
                {
                    arrID[i] = ba.Read_int();
                    arrRowDataPosition[i] = ba.Read_int();
                    
                }

                int byteTableData = ba.Read_int();
                tableDataOffset = ba.position;
                ba.position += byteTableData;
            }

            /// <summary>
            /// Fetches the id and data position for the row index and calls the three-argument
            /// ReadRow.
            /// </summary>
            private static void ReadRow(int rowIndex)
            {
                ReadRow(arrID[rowIndex], rowIndex, arrRowDataPosition[rowIndex]);
            }

            private static void ReadRow(int id, int rowIndex, int dataPosition)
            {
                {
                    // Returns without parsing while FillBinary has not set the table offset.
                    if (tableDataOffset == -1)
                        return;

                    readedRowCount++;

                    ByteArray tDataArray = ConfigManager.baAll;
                    // Row positions are relative to the table section, e.g. table offset 64 and
                    // position 16 give byte 80.
                    tDataArray.position = tableDataOffset + dataPosition;

                    Cfgrace_item ret = new Cfgrace_item();
                    // Stored in the cache before the columns are parsed.
                    arrData[rowIndex] = ret;

                    ret.m_id = id;
                		// Columns must be read in the stored order, since every read advances the
                		// shared cursor: type, param1, param2, rand, name, icon, text, cast_vfx.
                		ret.m_type = tDataArray.Read_int();
                		ret.m_param1 = tDataArray.Read_int_array();
                		ret.m_param2 = tDataArray.Read_int_array();
                		ret.m_rand = tDataArray.Read_int();
                		ret.m_name = tDataArray.Read_localize();
                		ret.m_icon = tDataArray.Read_int();
                		ret.m_text = tDataArray.Read_localize();
                		ret.m_cast_vfx = tDataArray.Read_string_array();
                }
            }

    	}
    }
