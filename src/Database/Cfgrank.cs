//----------------------------------------------------
//don't edit it if you don't know what you are doing!
//----------------------------------------------------


    namespace Database
    {
        /// <summary>
        /// Loads the rank table from a binary buffer. Each row has an id, localized names, several
        /// int settings, a lazily read fresh_time string, a two-dimensional rank_reward list, a
        /// rewardType, and rank-range rewards built from that list. FillBinary records the header
        /// and section offsets first. Get and CacheAll parse rows through ReadRow, which reads the
        /// columns in stored order and then calls ParseEx to turn each rank_reward entry into a
        /// Reward with a from and to range. GetReward then looks up the reward whose inclusive
        /// range contains a given rank.
        /// </summary>
        public class Cfgrank
        {
            public const string fileName = "rank";

            /// <summary>
            /// Parsed rows in arrID order; null until ReadRow fills them.
            /// </summary>
            static Cfgrank[] arrData;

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
    		string m_show_name;
    		string m_dec;
    		int m_show_id;
    		int m_show_client;
    		int m_fresh_cycle;
    		string m_fresh_time;
    		/// <summary>
    		/// Offset of fresh_time inside the string section; -1 stands for an empty string and -2
    		/// means the value is already cached.
    		/// </summary>
    		int m_fresh_time_ba_pos;
    		int m_player_number;
    		int[][] m_rank_reward;

    		int m_rewardType;
    		/// <summary>
    		/// Built by ParseEx, one slot per rank_reward entry, with null where an entry has fewer
    		/// than four ints.
    		/// </summary>
    		Reward[] m_reward;
    		/// <summary>
    		/// One rank range and its item: from and to bound the range inclusively, and itemID and
    		/// num come from the third and fourth ints.
    		/// </summary>
    		public class Reward
    		{
    			public int from;
    			public int to;
    			public int itemID;
    			public int num;
    		}

    		public int id
    		{
    			get
    			{
    				return m_id;
    			}
    		}

    		public string show_name
    		{
    			get
    			{
    				return m_show_name;
    			}
    		}

    		public string dec
    		{
    			get
    			{
    				return m_dec;
    			}
    		}

    		public int show_id
    		{
    			get
    			{
    				return m_show_id;
    			}
    		}

    		public int show_client
    		{
    			get
    			{
    				return m_show_client;
    			}
    		}

    		public int fresh_cycle
    		{
    			get
    			{
    				return m_fresh_cycle;
    			}
    		}

    		/// <summary>
    		/// The first access reads the string at stringDataOffset plus the stored offset, or
    		/// uses "" for -1, then sets the offset to -2 so later calls return the cached value.
    		/// </summary>
    		public string fresh_time
    		{
    			get
    			{
    				if (m_fresh_time_ba_pos != -2)
    				{
    					if (m_fresh_time_ba_pos == -1)
    					{
    						m_fresh_time = "";
    					}
    					else
    					{
    						ByteArray ba = ConfigManager.baAll;
    						ba.position = stringDataOffset + m_fresh_time_ba_pos;
    						m_fresh_time = ba.Read_string();
    					}
    					m_fresh_time_ba_pos = -2;
    				}
    				return m_fresh_time;
    			}
    		}

    		public int player_number
    		{
    			get
    			{
    				return m_player_number;
    			}
    		}

    		public int[][] rank_reward
    		{
    			get
    			{
    				return m_rank_reward;
    			}
    		}

    		public int rewardType
    		{
    			get
    			{
    				return m_rewardType;
    			}
    		}

            /// <summary>
            /// Returns the first row with a matching id, parsing it on demand; null when absent.
            /// </summary>
            public static Cfgrank Get(int v)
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
            /// Makes sure every row is parsed before returning the array.
            /// </summary>
            public static Cfgrank[] GetAll()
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
            /// Once readedRowCount equals _rowCount, rows are not checked again; the result is true
            /// either way.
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
            /// Drops parsed rows, including their rewards and cached strings, and resets the
            /// counter.
            /// </summary>
            internal static void Clear() {
                arrData = null;
                readedRowCount = 0;
            }

            /// <summary>
            /// Reads the header in fixed order and keeps both section offsets; stringDataOffset is
            /// needed later by fresh_time.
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
                arrData = new Cfgrank[_rowCount];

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
            /// Takes the id and row position from the arrays and calls the full ReadRow.
            /// </summary>
            private static void ReadRow(int rowIndex)
            {
                ReadRow(arrID[rowIndex], rowIndex, arrRowDataPosition[rowIndex]);
            }

            private static void ReadRow(int id, int rowIndex, int dataPosition)
            {
                {
                    // The row cannot be located before FillBinary sets the table offset.
                    if (tableDataOffset == -1)
                        return;

                    readedRowCount++;

                    ByteArray tDataArray = ConfigManager.baAll;
                    // Positions the shared buffer at the row, relative to the table section start.
                    tDataArray.position = tableDataOffset + dataPosition;

                    Cfgrank ret = new Cfgrank();
                    arrData[rowIndex] = ret;

                    ret.m_id = id;
                		ret.m_show_name = tDataArray.Read_localize();
                		ret.m_dec = tDataArray.Read_localize();
                		ret.m_show_id = tDataArray.Read_int();
                		ret.m_show_client = tDataArray.Read_int();
                		ret.m_fresh_cycle = tDataArray.Read_int();
                		{
                			// Only the string-section offset is stored; the text is read later by
                			// the fresh_time getter.
                			ret.m_fresh_time_ba_pos = tDataArray.Read_int();
                		}
                		ret.m_player_number = tDataArray.Read_int();
                		ret.m_rank_reward = tDataArray.Read_int_array_2d();

                    // rewardType follows rank_reward in the row bytes, so this read must stay
                    // after it.
                    ret.m_rewardType = tDataArray.Read_int();

                    // Runs after rank_reward is read, because the rewards are built from it.
                    ParseEx(ret);
                }
            }

            /// <summary>
            /// Returns the first non-null reward whose range includes rank, checking from index 0.
            /// Example: ranges 1 to 3 and 4 to 10 give the second reward for rank 5, while rank 11
            /// gives null.
            /// </summary>
            public Reward GetReward(int rank)
            {
                if (m_reward != null)
                {
                    for (int i = 0; i < m_reward.Length; i++)
                    {
                        if (m_reward[i] != null && rank >= m_reward[i].from && rank <= m_reward[i].to)
                            return m_reward[i];
                    }
                }
                return null;
            }

            private static void ParseEx(Cfgrank data)
            {
                // Example: rank_reward {{1,3,1001,2},{4}} gives slot 0 from 1, to 3, itemID 1001,
                // num 2, and leaves slot 1 null, which GetReward skips.
                data.m_reward = new Reward[data.rank_reward.Length];
                for (int i = 0; i < data.rank_reward.Length; i++)
                {
                    int[] tmp = data.rank_reward[i];
                    if (tmp.Length < 4)
                        continue;

                    data.m_reward[i] = new Reward();
                    data.m_reward[i].from = tmp[0];
                    data.m_reward[i].to = tmp[1];
                    data.m_reward[i].itemID = tmp[2];
                    data.m_reward[i].num = tmp[3];
                }
            }

    	}
    }
