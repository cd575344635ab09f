/*
 * Gives on-demand access to the "strref" table, whose rows have a single int column. FillBinary
 * indexes the rows: it reads their ids and offsets and notes where the row bytes start in the
 * shared buffer. Get and CacheAll build rows through ReadRow, which stores them in arrData for
 * reuse.
 */
using UnityEngine;

namespace Database
{
    public class Cfgstrref
    {
        public const string fileName = "strref";
        private static Cfgstrref[] arrData;
        private static int _rowCount;
        private static bool hasKeyColumn;

        // 所有只需要在加载的时候构造一次的数据，放在类里面，这样才会属于fileName的scope
        private static int[] arrID;
        private static int[] arrRowDataPosition;

        private int m_id;

        //********************************************************************
        #region 生成代码

        public int id
        {
            get {
                return m_id;
            }
        }

        #endregion 生成代码
        //********************************************************************

        static int readedRowCount = 0;
        static int tableDataOffset = -1;
        static int stringDataOffset = -1;

        /// <summary>
        /// Returns the first row whose header id equals v, building it on first request; it returns
        /// null if no id matches.
        /// </summary>
        public static Cfgstrref Get(int v)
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
        public static Cfgstrref[] GetAll()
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
            // Stops early when every row has already been built.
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

        /// <summary>
        /// Parses the header and skips both data sections, recording their starting positions for
        /// ReadRow.
        /// </summary>
        internal static void FillBinary(ByteArray ba)
        {
            _rowCount = ba.Read_int();
            int tmp = ba.Read_int();
            stringDataOffset = ba.position;
            ba.position += tmp;
            hasKeyColumn = ba.Read_int() == 1;
            ba.Read_int();	// count of indice
            arrID = new int[_rowCount];
            arrRowDataPosition = new int[_rowCount];
            arrData = new Cfgstrref[_rowCount];
            int i;
            for (i = 0; i < _rowCount; ++i)
            {
                arrID[i] = ba.Read_int();
                arrRowDataPosition[i] = ba.Read_int();
            }
            int tableDataLen = ba.Read_int();
            tableDataOffset = ba.position;
            ba.position += tableDataLen;
        }

        static void ReadRow(int rowIndex)
        {
            ReadRow(arrID[rowIndex], rowIndex, arrRowDataPosition[rowIndex]);
        }

        // 这是真读数据的地方
        static void ReadRow(int id, int rowIndex, int dataPosition)
        {
            // Does nothing until FillBinary has recorded the row section.
            if (tableDataOffset == -1)
                return;

            readedRowCount++;

            ByteArray ba = ConfigManager.baAll;
            ba.position = tableDataOffset + dataPosition;

			Cfgstrref loadklass = new Cfgstrref();
			arrData[rowIndex] = loadklass;
			// m_id is read from the row bytes; the id passed in from arrID is not used here.
			loadklass.m_id = ba.Read_int();
        }
    }

}
