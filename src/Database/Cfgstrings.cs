/*
 * Holds the "strings" table, which keeps its own copies of the row section and the string section
 * instead of seeking into the shared buffer. FillBinary reads the header and lifts both sections
 * out of ba. ReadRow builds a row from the row copy and frees that copy once every row has been
 * read. Each row keeps only a position for its id string, and the id getter reads the string from
 * the string copy on first access.
 */
using UnityEngine;

namespace Database
{
    public class Cfgstrings
    {
        public const string fileName = "strings";
        private static Cfgstrings[] arrData;
        private static int _rowCount;
        private static bool hasKeyColumn;

        // 所有只需要在加载的时候构造一次的数据，放在类里面，这样才会属于fileName的scope
        private static int[] arrID;
        private static int[] arrRowDataPosition;

        /// <summary>
        /// Row bytes taken out of the input; set to null once all rows are built.
        /// </summary>
        private static ByteArray baTableData;
        /// <summary>
        /// String bytes that id strings are read from on demand.
        /// </summary>
        private static ByteArray baStringData;

        private string m_id;
        /// <summary>
        /// Position of this row's id string. -1 means an empty id, and -2 means the string has
        /// already been read into m_id.
        /// </summary>
        private int m_id_ba_pos;
        private string m_text;

        //********************************************************************
        #region 生成代码

        public string id
        {
            get {
                // After one read the position is set to -2, so later calls return the cached
                // string without touching baStringData.
                if (m_id_ba_pos != -2)
                {
                    baStringData.position = m_id_ba_pos;
                    // 说明这个是缓存起来的
                    if (m_id_ba_pos == -1)
                        m_id = "";
                    else
                        m_id = baStringData.Read_string();

                    m_id_ba_pos = -2;
                }
                return m_id;
            }
        }

        public string text
        {
            get {
                return m_text;
            }
        }

        #endregion 生成代码
        //********************************************************************

        static int readedRowCount = 0;

        /// <summary>
        /// Matches the int keys in arrID; the string id property plays no part in the lookup.
        /// </summary>
        public static Cfgstrings Get(int v)
        {
            for (int i = 0; i < _rowCount; ++i)
            {
                if (arrID[i] == v)
                {
                    if (arrData[i] == null)
                        ReadRow(arrID[i], i, arrRowDataPosition[i]);
                    return arrData[i];
                }
            }
            return null;
        }

        /// <summary>
        /// 这个接口一般情况下不要调用；如果使用这个接口，相当于缓存了这个表所有的数据
        /// </summary>
        /// <returns></returns>
        public static Cfgstrings[] GetAll()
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
        /// 缓存这个表数据
        /// </summary>
        /// <returns> 是否成功 </returns>
        public static bool CacheAll()
        {
            if (readedRowCount >= _rowCount)
                return true;

            for (int i = 0; i < _rowCount; ++i)
            {
                if (arrData[i] == null)
                    ReadRow(arrID[i], i, arrRowDataPosition[i]);
            }

            return true;
        }

        // 清掉这个类的所有缓存数据（请勿调用）
        internal static void Clear()
        {
            arrData = null;
            readedRowCount = 0;
        }

        internal static void FillBinary(ByteArray ba)
        {
            _rowCount = ba.Read_int();
            // Copies the string section into its own buffer, so later reads do not depend on the
            // position of ba.
            baStringData = ba.ReadByteArray();
            // have key column?
            hasKeyColumn = ba.Read_int() == 1;
            ba.Read_int();	// count of indice
            arrID = new int[_rowCount];
            arrRowDataPosition = new int[_rowCount];
            arrData = new Cfgstrings[_rowCount];
            for (int i = 0; i < _rowCount; ++i)
            {
                arrID[i] = ba.Read_int();
                arrRowDataPosition[i] = ba.Read_int();
            }
            // Copies the row section; offsets in arrRowDataPosition are relative to the start of
            // this copy.
            baTableData = ba.ReadByteArray();
        }

        static void ReadRow(int rowIndex)
        {
            ReadRow(arrID[rowIndex], rowIndex, arrRowDataPosition[rowIndex]);
        }

        // 这是真读数据的地方
        static void ReadRow(int id, int rowIndex, int dataPosition)
        {
            // The row copy is null before FillBinary runs, and again once every row has been
            // built.
            if (baTableData == null)
                return;

            readedRowCount++;

            baTableData.position = dataPosition;

			Cfgstrings loadklass = new Cfgstrings();
			arrData[rowIndex] = loadklass;

            // Only the position of the id string is stored here; the string itself is read later
            // by the id getter.
            loadklass.m_id_ba_pos = baTableData.Read_int();
            loadklass.m_text = baTableData.Read_localize();
            // Once the last unbuilt row has been read, the row copy is released, because every
            // slot is filled and Get never calls ReadRow again.
            if (readedRowCount >= _rowCount)
                baTableData = null;
        }
    }

}
