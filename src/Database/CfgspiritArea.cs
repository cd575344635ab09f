/*
 * Serves the "spiritArea" table on demand from a binary buffer that other tables also use.
 * FillBinary reads only the header: the row count, each row's id and offset, and the start of the
 * row section. Get looks an id up and builds that row the first time it is requested, reading its
 * columns from ConfigManager.baAll. CacheAll builds every row that has not been built yet, and
 * GetAll returns them all. Clear discards the built rows.
 */
using UnityEngine;

namespace Database
{
    public class CfgspiritArea
    {
        public const string fileName = "spiritArea";
        private static CfgspiritArea[] arrData;
        private static int _rowCount;
        private static bool hasKeyColumn;

        // 所有只需要在加载的时候构造一次的数据，放在类里面，这样才会属于fileName的scope
        private static int[] arrID;
        /// <summary>
        /// Offsets relative to tableDataOffset, stored in the same order as arrID.
        /// </summary>
        private static int[] arrRowDataPosition;

        private int m_id;
        private int m_level;
        private int m_wave;
        private float[][] m_monster1;
        private float[][] m_monster2;
        private float[][] m_monster3;
        private int[][] m_reward;

        //********************************************************************
        #region 生成代码

        public int id
        {
            get {
                return m_id;
            }
        }

        public int level
        {
            get {
                return m_level;
            }
        }

        public int wave
        {
            get {
                return m_wave;
            }
        }

        public float[][] monster1
        {
            get {
                return m_monster1;
            }
        }

        public float[][] monster2
        {
            get {
                return m_monster2;
            }
        }

        public float[][] monster3
        {
            get {
                return m_monster3;
            }
        }

        public int[][] reward
        {
            get {
                return m_reward;
            }
        }

        #endregion 生成代码
        //********************************************************************

        static int readedRowCount = 0;
        /// <summary>
        /// Stays -1 until FillBinary locates the row section; ReadRow skips building while it is
        /// -1.
        /// </summary>
        static int tableDataOffset = -1;
        static int stringDataOffset = -1;

        /// <summary>
        /// Scans ids from the first row onward and returns the first match, building it on first
        /// use; an id that is absent yields null. Example: arrID {2, 2} returns row 0 every time,
        /// so row 1 is never reached.
        /// </summary>
        public static CfgspiritArea Get(int v)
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
        public static CfgspiritArea[] GetAll()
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
            // Once every row has been read, the loop is skipped entirely.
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
            // Leaves arrID and the offsets in place, but Get needs arrData again, so FillBinary
            // must run before the next lookup.
            arrData = null;
            readedRowCount = 0;
        }

        /// <summary>
        /// Header layout: row count, string-section length and bytes, key flag, index count, then
        /// one (id, offset) pair per row, then row-section length and bytes. Both sections are
        /// skipped here; only their start positions are kept.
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
            arrData = new CfgspiritArea[_rowCount];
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

            // Seeks the shared buffer directly, so the read that follows depends on nothing else
            // moving baAll in between.
            ByteArray ba = ConfigManager.baAll;
            ba.position = tableDataOffset + dataPosition;

			CfgspiritArea loadklass = new CfgspiritArea();
			arrData[rowIndex] = loadklass;
			loadklass.m_id = id;
            // The read order must match the column order in the row bytes; the three monster
            // columns are 2D float arrays and reward is a 2D int array.
            loadklass.m_level = ba.Read_int();
            loadklass.m_wave = ba.Read_int();
            loadklass.m_monster1 = ba.Read_float_array_2d();
            loadklass.m_monster2 = ba.Read_float_array_2d();
            loadklass.m_monster3 = ba.Read_float_array_2d();
            loadklass.m_reward = ba.Read_int_array_2d();
        }
    }

}
