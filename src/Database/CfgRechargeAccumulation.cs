//----------------------------------------------------
//don't edit it if you don't know what you are doing!
//----------------------------------------------------


    namespace Database
    {
        /// <summary>
        /// Loads the RechargeAccumulation table from a binary buffer and hands out one object per
        /// row, each with its id, a diamond value, a two-dimensional int list and Reward objects
        /// built from that list. FillBinary must run first: it records the row count, each row's id
        /// and byte position, and the start offsets of the string and table sections, while
        /// skipping over their bytes. Get and CacheAll then call ReadRow, which seeks the shared
        /// ConfigManager.baAll buffer to a row and parses it, and ParseEx turns each inner list of
        /// item_1 into a Reward. Parsed rows stay cached in arrData until Clear drops them.
        /// </summary>
        public class CfgRechargeAccumulation
        {
            public const string fileName = "RechargeAccumulation";

            /// <summary>
            /// One slot per row, filled by ReadRow; a null slot means that row has not been parsed
            /// yet.
            /// </summary>
            static CfgRechargeAccumulation[] arrData;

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
    		int m_diamond;
    		int[][] m_item_1;
    		/// <summary>
    		/// Built by ParseEx from m_item_1 with one slot per inner list; a slot stays null when
    		/// its list has fewer than four ints.
    		/// </summary>
    		Reward[] m_reward;

    		public int id
    		{
    			get
    			{
    				return m_id;
    			}
    		}

    		public int diamond
    		{
    			get
    			{
    				return m_diamond;
    			}
    		}

    		public int[][] item_1
    		{
    			get
    			{
    				return m_item_1;
    			}
    		}

            /// <summary>
            /// Scans arrID from the start, so the cost grows with rowCount and the first row wins
            /// if an id repeats; the matching row is parsed on first access and later calls return
            /// the cached object, while an unknown id gives null.
            /// </summary>
            public static CfgRechargeAccumulation Get(int v)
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

            public static CfgRechargeAccumulation[] GetAll()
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
            /// Parses every row whose slot is still null, so with 5 rows of which 2 were fetched by
            /// Get it parses the other 3. Once readedRowCount reaches _rowCount the loop is
            /// skipped, and both branches return true.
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
            /// Drops the parsed rows and the read count but keeps ids, positions and offsets;
            /// arrData is allocated again only by FillBinary.
            /// </summary>
            internal static void Clear() {
                arrData = null;
                readedRowCount = 0;
            }

            /// <summary>
            /// Reads this table's header in a fixed order: row count, string section length, the
            /// string bytes, the key column flag, one int that is read and dropped, an id and data
            /// position for each row, then the table section length and its bytes. Both sections
            /// are skipped with only their start offsets kept, so the buffer ends just past this
            /// table.
            /// </summary>
            internal static void FillBinary(ByteArray ba)
            {
                _rowCount = ba.Read_int();
                int byteStringData = ba.Read_int();
                // Example: if the two ints end at byte 8 and the string section is 40 bytes long,
                // stringDataOffset is 8 and the position jumps to 48.
                stringDataOffset = ba.position;
                ba.position += byteStringData;

                hasKeyColumn = ba.Read_int() == 1;
                ba.Read_int();

                arrID = new int[_rowCount];
                arrRowDataPosition = new int[_rowCount];
                arrData = new CfgRechargeAccumulation[_rowCount];

                for (int i = 0; i < _rowCount; i++)
                {
                    arrID[i] = ba.Read_int();
                    arrRowDataPosition[i] = ba.Read_int();
                    
                }

                int byteTableData = ba.Read_int();
                tableDataOffset = ba.position;
                ba.position += byteTableData;
            }

            private static void ReadRow(int rowIndex)
            {
                ReadRow(arrID[rowIndex], rowIndex, arrRowDataPosition[rowIndex]);
            }

            private static void ReadRow(int id, int rowIndex, int dataPosition)
            {
                {
                    // Before FillBinary sets the table offset, no row is parsed and the slot stays
                    // null.
                    if (tableDataOffset == -1)
                        return;

                    readedRowCount++;

                    ByteArray tDataArray = ConfigManager.baAll;
                    // Row positions count from the table section start, e.g. offset 100 and
                    // position 24 seek to byte 124; this moves the cursor of the shared buffer.
                    tDataArray.position = tableDataOffset + dataPosition;

                    CfgRechargeAccumulation ret = new CfgRechargeAccumulation();
                    // The row is stored in its slot before its fields are read.
                    arrData[rowIndex] = ret;

                    ret.m_id = id;
                		// Columns must be read in the order they were written to the row bytes,
                		// because each read advances the cursor.
                		ret.m_diamond = tDataArray.Read_int();
                		ret.m_item_1 = tDataArray.Read_int_array_2d();

                    // ParseEx runs after item_1 is filled, since it builds the rewards from it.
                    ParseEx(ret);
                }
            }

            public Reward[] reward
            {
                get
                {
                    return m_reward;
                }
            }

            private static void ParseEx(CfgRechargeAccumulation data)
            {
                // Example: item_1 of {{5,1,0,1},{7}} gives a Reward with id 5, param 1, carrer 0
                // and effect true in slot 0, and leaves slot 1 null.
                data.m_reward = new Reward[data.item_1.Length];
                for (int i = 0; i < data.item_1.Length; i++)
                {
                    int[] tmp = data.item_1[i];
                    if (tmp.Length < 4)
                        continue;

                    data.m_reward[i] = new Reward();
                    data.m_reward[i].id = tmp[0];
                    data.m_reward[i].param = tmp[1];
                    data.m_reward[i].carrer = tmp[2];
                    data.m_reward[i].effect = tmp[3] != 0;
                }
            }

    	}
    }
