//----------------------------------------------------
//don't edit it if you don't know what you are doing!
//----------------------------------------------------


    namespace Database
    {
        /// <summary>
        /// Loads the question table from a binary buffer: each row has an id, a type, a question
        /// text and four answer texts. FillBinary must run first and records the row count, each
        /// row's id and data position, and the start of the string and table sections. ReadRow
        /// parses a row on demand but stores only the offsets of its five strings. Each text
        /// property reads its string from the string section the first time it is used and then
        /// caches it. Get and CacheAll decide when rows are parsed, and Clear drops them.
        /// </summary>
        public class Cfgquestion
        {
            public const string fileName = "question";

            /// <summary>
            /// Parsed rows in arrID order; null slots are filled lazily by ReadRow.
            /// </summary>
            static Cfgquestion[] arrData;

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
    		string m_question;
    		/// <summary>
    		/// Offset of the question string inside the string section; -1 means an empty string
    		/// and -2 means m_question already holds the value.
    		/// </summary>
    		int m_question_ba_pos;
    		string m_answer1;
    		/// <summary>
    		/// The four answer offsets follow the same rule as the question offset: -1 for empty,
    		/// -2 once read.
    		/// </summary>
    		int m_answer1_ba_pos;
    		string m_answer2;
    		int m_answer2_ba_pos;
    		string m_answer3;
    		int m_answer3_ba_pos;
    		string m_answer4;
    		int m_answer4_ba_pos;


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

    		/// <summary>
    		/// The first access resolves the text and sets the offset to -2, so later calls return
    		/// the cached string without touching the buffer.
    		/// </summary>
    		public string question
    		{
    			get
    			{
    				if (m_question_ba_pos != -2)
    				{
    					if (m_question_ba_pos == -1)
    					{
    						m_question = "";
    					}
    					else
    					{
    						ByteArray ba = ConfigManager.baAll;
    						// Example: stringDataOffset 8 and an offset of 30 read the string at
    						// byte 38; this moves the cursor of the shared buffer.
    						ba.position = stringDataOffset + m_question_ba_pos;
    						m_question = ba.Read_string();
    					}
    					m_question_ba_pos = -2;
    				}
    				return m_question;
    			}
    		}

    		/// <summary>
    		/// Same lazy read as question: an offset of -1 yields "", any other offset is read once
    		/// from the string section.
    		/// </summary>
    		public string answer1
    		{
    			get
    			{
    				if (m_answer1_ba_pos != -2)
    				{
    					if (m_answer1_ba_pos == -1)
    					{
    						m_answer1 = "";
    					}
    					else
    					{
    						ByteArray ba = ConfigManager.baAll;
    						ba.position = stringDataOffset + m_answer1_ba_pos;
    						m_answer1 = ba.Read_string();
    					}
    					m_answer1_ba_pos = -2;
    				}
    				return m_answer1;
    			}
    		}

    		/// <summary>
    		/// Resolved on first access from the string section and cached by setting the offset to
    		/// -2.
    		/// </summary>
    		public string answer2
    		{
    			get
    			{
    				if (m_answer2_ba_pos != -2)
    				{
    					if (m_answer2_ba_pos == -1)
    					{
    						m_answer2 = "";
    					}
    					else
    					{
    						ByteArray ba = ConfigManager.baAll;
    						ba.position = stringDataOffset + m_answer2_ba_pos;
    						m_answer2 = ba.Read_string();
    					}
    					m_answer2_ba_pos = -2;
    				}
    				return m_answer2;
    			}
    		}

    		/// <summary>
    		/// Reads the third answer the first time only, then keeps it in m_answer3.
    		/// </summary>
    		public string answer3
    		{
    			get
    			{
    				if (m_answer3_ba_pos != -2)
    				{
    					if (m_answer3_ba_pos == -1)
    					{
    						m_answer3 = "";
    					}
    					else
    					{
    						ByteArray ba = ConfigManager.baAll;
    						ba.position = stringDataOffset + m_answer3_ba_pos;
    						m_answer3 = ba.Read_string();
    					}
    					m_answer3_ba_pos = -2;
    				}
    				return m_answer3;
    			}
    		}

    		/// <summary>
    		/// The fourth answer is read lazily in the same way, with "" for offset -1.
    		/// </summary>
    		public string answer4
    		{
    			get
    			{
    				if (m_answer4_ba_pos != -2)
    				{
    					if (m_answer4_ba_pos == -1)
    					{
    						m_answer4 = "";
    					}
    					else
    					{
    						ByteArray ba = ConfigManager.baAll;
    						ba.position = stringDataOffset + m_answer4_ba_pos;
    						m_answer4 = ba.Read_string();
    					}
    					m_answer4_ba_pos = -2;
    				}
    				return m_answer4;
    			}
    		}


            /// <summary>
            /// Returns the first row whose id equals v, parsing it on first use; an unknown id
            /// gives null.
            /// </summary>
            public static Cfgquestion Get(int v)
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

            public static Cfgquestion[] GetAll()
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
            /// Fills every empty slot unless readedRowCount shows that all rows are already parsed;
            /// the result is always true.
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
            /// Parsed rows and their cached strings are dropped together, while ids and offsets
            /// remain.
            /// </summary>
            internal static void Clear() {
                arrData = null;
                readedRowCount = 0;
            }

            /// <summary>
            /// Reads the header in fixed order; stringDataOffset is kept because the text
            /// properties later seek relative to it.
            /// </summary>
            internal static void FillBinary(ByteArray ba)
            {
                _rowCount = ba.Read_int();
                int byteStringData = ba.Read_int();
                stringDataOffset = ba.position;
                ba.position += byteStringData;

                // The flag counts as set only when the stored int is 1; the next int is read only
                // to skip it.
                hasKeyColumn = ba.Read_int() == 1;
                ba.Read_int();

                arrID = new int[_rowCount];
                arrRowDataPosition = new int[_rowCount];
                arrData = new Cfgquestion[_rowCount];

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
            /// Index-only overload that fetches the id and data position from the arrays and calls
            /// the full ReadRow.
            /// </summary>
            private static void ReadRow(int rowIndex)
            {
                ReadRow(arrID[rowIndex], rowIndex, arrRowDataPosition[rowIndex]);
            }

            private static void ReadRow(int id, int rowIndex, int dataPosition)
            {
                {
                    // A table offset of -1 means FillBinary has not run, so nothing is parsed.
                    if (tableDataOffset == -1)
                        return;

                    readedRowCount++;

                    ByteArray tDataArray = ConfigManager.baAll;
                    // Positions are relative to the table section start.
                    tDataArray.position = tableDataOffset + dataPosition;

                    Cfgquestion ret = new Cfgquestion();
                    // The row is placed in the cache before its columns are read.
                    arrData[rowIndex] = ret;

                    ret.m_id = id;
                		ret.m_type = tDataArray.Read_int();
                		{
                			// Only the offset into the string section is stored here; the text
                			// itself is read by the property getter.
                			ret.m_question_ba_pos = tDataArray.Read_int();
                		}
                		{
                			ret.m_answer1_ba_pos = tDataArray.Read_int();
                		}
                		{
                			ret.m_answer2_ba_pos = tDataArray.Read_int();
                		}
                		{
                			ret.m_answer3_ba_pos = tDataArray.Read_int();
                		}
                		{
                			ret.m_answer4_ba_pos = tDataArray.Read_int();
                		}
                }
            }

    	}
    }
