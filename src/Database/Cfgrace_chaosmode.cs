//----------------------------------------------------
//don't edit it if you don't know what you are doing!
//----------------------------------------------------


    namespace Database
    {
        /// <summary>
        /// Loads the race_chaosmode table from a binary buffer, giving each row an id, an icon
        /// number and three localized texts: name, text and text2. FillBinary reads the header
        /// first, recording the row count, each row's id and data position, and the offset of the
        /// table section. Get and CacheAll parse rows lazily through ReadRow from the shared
        /// ConfigManager.baAll buffer and cache them in arrData. All fields are filled while the
        /// row is parsed, and Clear discards the parsed rows.
        /// </summary>
        public class Cfgrace_chaosmode
        {
            public const string fileName = "race_chaosmode";

            /// <summary>
            /// Per-row cache in arrID order; a slot is null until its row has been parsed.
            /// </summary>
            static Cfgrace_chaosmode[] arrData;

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
    		int m_icon;
    		string m_name;
    		string m_text;
    		string m_text2;


    		public int id
    		{
    			get
    			{
    				return m_id;
    			}
    		}

    		public int icon
    		{
    			get
    			{
    				return m_icon;
    			}
    		}

    		public string name
    		{
    			get
    			{
    				return m_name;
    			}
    		}

    		public string text
    		{
    			get
    			{
    				return m_text;
    			}
    		}

    		public string text2
    		{
    			get
    			{
    				return m_text2;
    			}
    		}


            /// <summary>
            /// Finds the first row with the given id by linear scan, parses it on first use and
            /// returns it; null when no id matches.
            /// </summary>
            public static Cfgrace_chaosmode Get(int v)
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
            /// Every row is parsed before the array is returned, so callers see all rows that
            /// ReadRow could read.
            /// </summary>
            public static Cfgrace_chaosmode[] GetAll()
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
            /// readedRowCount counts parsed rows; once it equals _rowCount the method returns true
            /// without scanning.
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
            /// Drops parsed rows and resets the counter; the header data read by FillBinary is
            /// kept.
            /// </summary>
            internal static void Clear() {
                arrData = null;
                readedRowCount = 0;
            }

            /// <summary>
            /// Reads row count, string section size and bytes, key flag, one skipped int, the id
            /// and position pairs, then table size and bytes, leaving the buffer after this table.
            /// </summary>
            internal static void FillBinary(ByteArray ba)
            {
                _rowCount = ba.Read_int();
                int byteStringData = ba.Read_int();
                // Only the start of the string bytes is remembered; the bytes themselves are
                // skipped.
                stringDataOffset = ba.position;
                ba.position += byteStringData;

                hasKeyColumn = ba.Read_int() == 1;
                ba.Read_int();

                arrID = new int[_rowCount];
                arrRowDataPosition = new int[_rowCount];
                arrData = new Cfgrace_chaosmode[_rowCount];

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
            /// Resolves the id and row position for an index and forwards to the full ReadRow.
            /// </summary>
            private static void ReadRow(int rowIndex)
            {
                ReadRow(arrID[rowIndex], rowIndex, arrRowDataPosition[rowIndex]);
            }

            private static void ReadRow(int id, int rowIndex, int dataPosition)
            {
                {
                    // Rows cannot be located before FillBinary sets the table offset, so the
                    // method returns early.
                    if (tableDataOffset == -1)
                        return;

                    readedRowCount++;

                    ByteArray tDataArray = ConfigManager.baAll;
                    // Moves the shared buffer's cursor to the row: the table start plus this row's
                    // relative position.
                    tDataArray.position = tableDataOffset + dataPosition;

                    Cfgrace_chaosmode ret = new Cfgrace_chaosmode();
                    // The row is cached before parsing, and the counter above has already counted
                    // it.
                    arrData[rowIndex] = ret;

                    ret.m_id = id;
                		ret.m_icon = tDataArray.Read_int();
                		// The three texts use Read_localize and are read in column order after the
                		// icon.
                		ret.m_name = tDataArray.Read_localize();
                		ret.m_text = tDataArray.Read_localize();
                		ret.m_text2 = tDataArray.Read_localize();
                }
            }

    	}
    }
