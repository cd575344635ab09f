/*
 * Reads rows of the "starmoonbox" table from a shared binary buffer on demand. Each row holds an
 * id and two int columns. FillBinary has to run first, to note each row's id and offset and where
 * the row bytes start. Get and CacheAll then build rows into the arrData cache through ReadRow.
 */
using UnityEngine;

namespace Database
{
    public class Cfgstarmoonbox
    {
        public const string fileName = "starmoonbox";
        /// <summary>
        /// Cache of built rows; null entries are rows that have not been read yet.
        /// </summary>
        private static Cfgstarmoonbox[] arrData;
        private static int _rowCount;
        private static bool hasKeyColumn;

        // 所有只需要在加载的时候构造一次的数据，放在类里面，这样才会属于fileName的scope
        private static int[] arrID;
        private static int[] arrRowDataPosition;

        private int m_id;
        private int m_jackpot;
        private int m_item;

        //********************************************************************
        #region 生成代码

        public int id
        {
            get {
                return m_id;
            }
        }

        public int jackpot
        {
            get {
                return m_jackpot;
            }
        }

        public int item
        {
            get {
                return m_item;
            }
        }

        #endregion 生成代码
        //********************************************************************

        static int readedRowCount = 0;
        static int tableDataOffset = -1;
        static int stringDataOffset = -1;

        /// <summary>
        /// Linear search by id; the first match is built if needed and returned, and a miss returns
        /// null.
        /// </summary>
        public static Cfgstarmoonbox Get(int v)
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
        public static Cfgstarmoonbox[] GetAll()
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
            // readedRowCount equals the number of filled slots, so it reaching _rowCount ends the
            // call early.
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
            // After this call, arrData is null until FillBinary allocates it again.
            arrData = null;
            readedRowCount = 0;
        }

        /// <summary>
        /// Reads the row count, skips the string section, reads the key flag and discards the index
        /// count. It then fills the id and offset arrays and skips the row section, saving the
        /// start of each section.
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
            arrData = new Cfgstarmoonbox[_rowCount];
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
            if (tableDataOffset == -1)
                return;

            readedRowCount++;

            // Seeks the shared buffer absolutely, at the row section start plus this row's offset.
            ByteArray ba = ConfigManager.baAll;
            ba.position = tableDataOffset + dataPosition;

			Cfgstarmoonbox loadklass = new Cfgstarmoonbox();
			arrData[rowIndex] = loadklass;
			loadklass.m_id = id;
            // The two columns are read in file order right after the seek.
            loadklass.m_jackpot = ba.Read_int();
            loadklass.m_item = ba.Read_int();
        }
    }

}
