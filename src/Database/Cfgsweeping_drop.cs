/*
 * Supplies rows of the "sweeping_drop" table, building each row lazily from a binary buffer that
 * other tables share. FillBinary stores the id and offset of each row and the start of the row
 * bytes. When a row is first needed through Get or CacheAll, ReadRow seeks ConfigManager.baAll and
 * reads its columns. The columns are ints and int arrays.
 */
using UnityEngine;

namespace Database
{
    public class Cfgsweeping_drop
    {
        public const string fileName = "sweeping_drop";
        private static Cfgsweeping_drop[] arrData;
        private static int _rowCount;
        private static bool hasKeyColumn;

        // 所有只需要在加载的时候构造一次的数据，放在类里面，这样才会属于fileName的scope
        private static int[] arrID;
        /// <summary>
        /// Row offsets from tableDataOffset, at the same indices as arrID.
        /// </summary>
        private static int[] arrRowDataPosition;

        private int m_id;
        private int m_exp;
        private int[] m_gold;
        private int[] m_purple;
        private int[] m_golden;
        private int m_drop;
        private int m_cost_money;

        //********************************************************************
        #region 生成代码

        public int id
        {
            get {
                return m_id;
            }
        }

        public int exp
        {
            get {
                return m_exp;
            }
        }

        public int[] gold
        {
            get {
                return m_gold;
            }
        }

        public int[] purple
        {
            get {
                return m_purple;
            }
        }

        public int[] golden
        {
            get {
                return m_golden;
            }
        }

        public int drop
        {
            get {
                return m_drop;
            }
        }

        public int cost_money
        {
            get {
                return m_cost_money;
            }
        }

        #endregion 生成代码
        //********************************************************************

        static int readedRowCount = 0;
        /// <summary>
        /// -1 until FillBinary finds the row section; ReadRow returns at once while it is -1.
        /// </summary>
        static int tableDataOffset = -1;
        static int stringDataOffset = -1;

        /// <summary>
        /// Looks through every header id in order; the first match is built if needed and returned,
        /// and an absent id returns null.
        /// </summary>
        public static Cfgsweeping_drop Get(int v)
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
        public static Cfgsweeping_drop[] GetAll()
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
            // Returns without looping when every row has already been built.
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
            // Discards the built rows; FillBinary has to run again before Get indexes arrData.
            arrData = null;
            readedRowCount = 0;
        }

        /// <summary>
        /// Reads the row count, steps over the length-prefixed string section, reads the key flag
        /// and the unused index count, then reads one (id, offset) pair per row. Finally it steps
        /// over the length-prefixed row section, keeping its start.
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
            arrData = new Cfgsweeping_drop[_rowCount];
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

            // Seeks the shared buffer, so this must not interleave with another table's reads.
            ByteArray ba = ConfigManager.baAll;
            ba.position = tableDataOffset + dataPosition;

			Cfgsweeping_drop loadklass = new Cfgsweeping_drop();
			arrData[rowIndex] = loadklass;
			loadklass.m_id = id;
            loadklass.m_exp = ba.Read_int();
            // gold, purple and golden are one-dimensional int arrays read in file order between
            // exp and drop.
            loadklass.m_gold = ba.Read_int_array();
            loadklass.m_purple = ba.Read_int_array();
            loadklass.m_golden = ba.Read_int_array();
            loadklass.m_drop = ba.Read_int();
            loadklass.m_cost_money = ba.Read_int();
        }
    }

}
