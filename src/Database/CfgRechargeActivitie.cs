//----------------------------------------------------
//don't edit it if you don't know what you are doing!
//----------------------------------------------------


    namespace Database
    {
        /// <summary>
        /// Loads the RechargeActivitie table from a binary buffer and exposes each row's id, sort
        /// value, localized name and delete value. FillBinary reads the table header first, storing
        /// the row count, each row's id and byte position, and the offsets of the string and table
        /// sections. Get parses a single row on first request, and CacheAll parses every row still
        /// missing; both go through ReadRow, which reads from the shared ConfigManager.baAll
        /// buffer. Clear forgets the parsed rows so they are read again after the next FillBinary.
        /// </summary>
        public class CfgRechargeActivitie
        {
            public const string fileName = "RechargeActivitie";

            /// <summary>
            /// Parsed rows indexed like arrID; a null entry means the row is still unread.
            /// </summary>
            static CfgRechargeActivitie[] arrData;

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
    		int m_sort;
    		string m_name;
    		int m_delete;


    		public int id
    		{
    			get
    			{
    				return m_id;
    			}
    		}

    		public int sort
    		{
    			get
    			{
    				return m_sort;
    			}
    		}

    		public string name
    		{
    			get
    			{
    				return m_name;
    			}
    		}

    		public int delete
    		{
    			get
    			{
    				return m_delete;
    			}
    		}


            /// <summary>
            /// Linear search by id: the first matching row is returned, parsed on demand if needed,
            /// and null is returned when nothing matches.
            /// </summary>
            public static CfgRechargeActivitie Get(int v)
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

            public static CfgRechargeActivitie[] GetAll()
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
            /// readedRowCount lets repeated calls return at once after every row has been parsed;
            /// otherwise only null slots are read, so rows already fetched through Get are kept.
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
            /// Only the parsed objects and the counter are reset; row count, ids and offsets keep
            /// their values.
            /// </summary>
            internal static void Clear() {
                arrData = null;
                readedRowCount = 0;
            }

            /// <summary>
            /// The header must be read in exactly this order, and the buffer position is left after
            /// this table's data so the next table can follow.
            /// </summary>
            internal static void FillBinary(ByteArray ba)
            {
                _rowCount = ba.Read_int();
                int byteStringData = ba.Read_int();
                stringDataOffset = ba.position;
                ba.position += byteStringData;

                hasKeyColumn = ba.Read_int() == 1;
                // This int is read only to move past it.
                ba.Read_int();

                arrID = new int[_rowCount];
                arrRowDataPosition = new int[_rowCount];
                arrData = new CfgRechargeActivitie[_rowCount];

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
            /// Overload that takes the id and data position for a row index from the arrays filled
            /// by FillBinary.
            /// </summary>
            private static void ReadRow(int rowIndex)
            {
                ReadRow(arrID[rowIndex], rowIndex, arrRowDataPosition[rowIndex]);
            }

            private static void ReadRow(int id, int rowIndex, int dataPosition)
            {
                {
                    // Without a table offset from FillBinary there is nothing to seek to, so the
                    // row is left unread.
                    if (tableDataOffset == -1)
                        return;

                    // Counted before the fields are read, so CacheAll's early exit depends on each
                    // row being read only once.
                    readedRowCount++;

                    ByteArray tDataArray = ConfigManager.baAll;
                    // The data position is relative to the table section, which starts at
                    // tableDataOffset.
                    tDataArray.position = tableDataOffset + dataPosition;

                    CfgRechargeActivitie ret = new CfgRechargeActivitie();
                    arrData[rowIndex] = ret;

                    ret.m_id = id;
                		ret.m_sort = tDataArray.Read_int();
                		// The name goes through Read_localize, and the reads must keep the column
                		// order: sort, name, delete.
                		ret.m_name = tDataArray.Read_localize();
                		ret.m_delete = tDataArray.Read_int();
                }
            }

    	}
    }
