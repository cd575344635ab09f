//----------------------------------------------------
//don't edit it if you don't know what you are doing!
//----------------------------------------------------


    namespace Database
    {
        /// <summary>
        /// Loads the race_waypoint table from a binary buffer, with each row holding an id and an
        /// int array of waypoints. FillBinary records the row count, each row's id and byte
        /// position, and the start of the table section. Get and CacheAll parse rows lazily through
        /// ReadRow from the shared ConfigManager.baAll buffer. Clear drops the rows parsed so far.
        /// </summary>
        public class Cfgrace_waypoint
        {
            public const string fileName = "race_waypoint";

            /// <summary>
            /// Holds parsed rows at the same indexes as arrID; null slots are still unread.
            /// </summary>
            static Cfgrace_waypoint[] arrData;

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
    		int[] m_waypoint;


    		public int id
    		{
    			get
    			{
    				return m_id;
    			}
    		}

    		public int[] waypoint
    		{
    			get
    			{
    				return m_waypoint;
    			}
    		}


            /// <summary>
            /// Returns the first row whose id matches, parsing it on first access; null if the id
            /// is not present.
            /// </summary>
            public static Cfgrace_waypoint Get(int v)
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
            /// CacheAll runs first, so the returned array holds every row that could be parsed.
            /// </summary>
            public static Cfgrace_waypoint[] GetAll()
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
            /// Reads only the null slots, so rows already returned by Get keep their objects, and
            /// stops early once readedRowCount reaches _rowCount.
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
            /// Resets the parsed rows and the counter; FillBinary must run again before rows can be
            /// cached.
            /// </summary>
            internal static void Clear() {
                arrData = null;
                readedRowCount = 0;
            }

            /// <summary>
            /// Reads row count and string section, the key flag, one skipped int, the id and
            /// position pair of each row, then the table section, and leaves the buffer past this
            /// table.
            /// </summary>
            internal static void FillBinary(ByteArray ba)
            {
                _rowCount = ba.Read_int();
                int byteStringData = ba.Read_int();
                stringDataOffset = ba.position;
                ba.position += byteStringData;

                hasKeyColumn = ba.Read_int() == 1;
                ba.Read_int();

                arrID = new int[_rowCount];
                arrRowDataPosition = new int[_rowCount];
                arrData = new Cfgrace_waypoint[_rowCount];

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
            /// Delegates to the full ReadRow with the id and position stored for the index.
            /// </summary>
            private static void ReadRow(int rowIndex)
            {
                ReadRow(arrID[rowIndex], rowIndex, arrRowDataPosition[rowIndex]);
            }

            private static void ReadRow(int id, int rowIndex, int dataPosition)
            {
                {
                    // Nothing is parsed until the table offset is known.
                    if (tableDataOffset == -1)
                        return;

                    readedRowCount++;

                    ByteArray tDataArray = ConfigManager.baAll;
                    // Seeks to the row using its position relative to the table start.
                    tDataArray.position = tableDataOffset + dataPosition;

                    Cfgrace_waypoint ret = new Cfgrace_waypoint();
                    arrData[rowIndex] = ret;

                    ret.m_id = id;
                		// The waypoint list is the only column after the id.
                		ret.m_waypoint = tDataArray.Read_int_array();
                }
            }

    	}
    }
