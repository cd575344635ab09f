//----------------------------------------------------
//don't edit it if you don't know what you are doing!
//----------------------------------------------------


    namespace Database
    {
        /// <summary>
        /// Loads the price table from a binary buffer, and each row gives an id and three int
        /// columns: coinType, coinBuy and guild_boss_buffprice. FillBinary must be called first to
        /// record the row count, the id and data position of each row, and where the table section
        /// begins. Get and CacheAll parse rows lazily through ReadRow from the shared
        /// ConfigManager.baAll buffer and cache them in arrData. Clear discards the parsed rows and
        /// the count of rows read.
        /// </summary>
        public class Cfgprice
        {
            public const string fileName = "price";

            /// <summary>
            /// Cache of parsed rows in the same order as arrID; null until ReadRow fills a slot.
            /// </summary>
            static Cfgprice[] arrData;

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
    		int m_coinType;
    		int m_coinBuy;
    		int m_guild_boss_buffprice;


    		public int id
    		{
    			get
    			{
    				return m_id;
    			}
    		}

    		public int coinType
    		{
    			get
    			{
    				return m_coinType;
    			}
    		}

    		public int coinBuy
    		{
    			get
    			{
    				return m_coinBuy;
    			}
    		}

    		public int guild_boss_buffprice
    		{
    			get
    			{
    				return m_guild_boss_buffprice;
    			}
    		}


            /// <summary>
            /// Walks arrID until the id matches, parses that row if its slot is empty, and returns
            /// it; with no match the result is null.
            /// </summary>
            public static Cfgprice Get(int v)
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
            /// Parses any unread rows first, so the returned array holds every row that ReadRow
            /// could read.
            /// </summary>
            public static Cfgprice[] GetAll()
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
            /// Skips work once readedRowCount has reached _rowCount, e.g. after a full pass; in all
            /// cases it returns true.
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
            /// Resets only the parsed data; a later FillBinary is what allocates arrData again.
            /// </summary>
            internal static void Clear() {
                arrData = null;
                readedRowCount = 0;
            }

            /// <summary>
            /// Header layout: row count, string byte count and string bytes, key flag, one ignored
            /// int, then an (id, position) pair per row, and finally the table byte count and table
            /// bytes. The bytes of both sections are skipped here and only their start offsets are
            /// kept.
            /// </summary>
            internal static void FillBinary(ByteArray ba)
            {
                _rowCount = ba.Read_int();
                int byteStringData = ba.Read_int();
                stringDataOffset = ba.position;
                ba.position += byteStringData;

                // The key column flag is true only when the stored int equals 1.
                hasKeyColumn = ba.Read_int() == 1;
                ba.Read_int();

                arrID = new int[_rowCount];
                arrRowDataPosition = new int[_rowCount];
                arrData = new Cfgprice[_rowCount];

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
            /// Looks up the id and row position for the given index, then delegates to the full
            /// ReadRow.
            /// </summary>
            private static void ReadRow(int rowIndex)
            {
                ReadRow(arrID[rowIndex], rowIndex, arrRowDataPosition[rowIndex]);
            }

            private static void ReadRow(int id, int rowIndex, int dataPosition)
            {
                {
                    // Stops when FillBinary has not yet set the table offset.
                    if (tableDataOffset == -1)
                        return;

                    readedRowCount++;

                    ByteArray tDataArray = ConfigManager.baAll;
                    // Seeks the shared buffer to the row, e.g. table offset 200 plus position 12
                    // gives byte 212.
                    tDataArray.position = tableDataOffset + dataPosition;

                    Cfgprice ret = new Cfgprice();
                    arrData[rowIndex] = ret;

                    ret.m_id = id;
                		// Each Read_int advances the cursor, so the three columns are read in
                		// stored order: coinType, coinBuy, guild_boss_buffprice.
                		ret.m_coinType = tDataArray.Read_int();
                		ret.m_coinBuy = tDataArray.Read_int();
                		ret.m_guild_boss_buffprice = tDataArray.Read_int();
                }
            }

    	}
    }
