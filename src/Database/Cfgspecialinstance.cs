/*
 * Gives lazy, read-only access to the rows of the "specialinstance" table, which sit in a shared
 * binary buffer. FillBinary must run first. It reads the header, keeps each row's id and byte
 * offset, and records where the row bytes begin, but builds no rows. Get and CacheAll build a row
 * the first time it is asked for: they seek ConfigManager.baAll to that row and read its columns
 * in a fixed order. Built rows stay cached in arrData until Clear drops them.
 */
using UnityEngine;

namespace Database
{
    public class Cfgspecialinstance
    {
        public const string fileName = "specialinstance";
        /// <summary>
        /// One slot per row, in header order; a slot stays null until ReadRow builds that row.
        /// </summary>
        private static Cfgspecialinstance[] arrData;
        private static int _rowCount;
        private static bool hasKeyColumn;

        // 所有只需要在加载的时候构造一次的数据，放在类里面，这样才会属于fileName的scope
        private static int[] arrID;
        /// <summary>
        /// Byte offset of each row, counted from tableDataOffset and stored at the same index as
        /// the row's id in arrID.
        /// </summary>
        private static int[] arrRowDataPosition;

        private int m_id;
        // 回合数
        private int m_turn;
        // boss
        private int m_boss;
        // 怪物群
        private int[][] m_monster_way1;
        private float m_time;
        private int m_time_turn;
        private int m_time_over;
        private int[][] m_item;
        // 小兵击杀
        private int[][] m_levelup_1;
        // boss击杀
        private int[][] m_levelup_2;
        // 全灭奖励
        private int[][] m_levelup_3;

        //********************************************************************
        #region 生成代码

        public int id
        {
            get {
                return m_id;
            }
        }

        public int turn
        {
            get {
                return m_turn;
            }
        }

        public int boss
        {
            get {
                return m_boss;
            }
        }

        public int[][] monster_way1
        {
            get {
                return m_monster_way1;
            }
        }

        public float time
        {
            get {
                return m_time;
            }
        }

        public int time_turn
        {
            get {
                return m_time_turn;
            }
        }

        public int time_over
        {
            get {
                return m_time_over;
            }
        }

        public int[][] item
        {
            get {
                return m_item;
            }
        }

        public int[][] levelup_1
        {
            get {
                return m_levelup_1;
            }
        }

        public int[][] levelup_2
        {
            get {
                return m_levelup_2;
            }
        }

        public int[][] levelup_3
        {
            get {
                return m_levelup_3;
            }
        }

        #endregion 生成代码
        //********************************************************************

        static int readedRowCount = 0;
        /// <summary>
        /// Start of the row section in the shared buffer. It stays -1 until FillBinary runs, and
        /// ReadRow builds nothing while it is -1.
        /// </summary>
        static int tableDataOffset = -1;
        /// <summary>
        /// Start of the string section, which FillBinary steps over without reading.
        /// </summary>
        static int stringDataOffset = -1;

        /// <summary>
        /// Linear search over arrID, so the cost grows with the row count. The first matching index
        /// wins, and an unknown id returns null. Example: with arrID {5, 7}, Get(7) misses at index
        /// 0 and matches at index 1; it builds row 1 if that slot is empty, then returns it.
        /// </summary>
        public static Cfgspecialinstance Get(int v)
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
        public static Cfgspecialinstance[] GetAll()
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
            // readedRowCount goes up once per built row, and rows are only built into empty slots.
            // Reaching _rowCount therefore means every slot is already filled.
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
            // Only the built rows and the count are dropped; ids and offsets remain. Because
            // arrData becomes null, FillBinary has to run again before Get or CacheAll index it.
            arrData = null;
            readedRowCount = 0;
        }

        /// <summary>
        /// Reads the header in this order: row count, a length-prefixed string section, the
        /// key-column flag, an index count, rowCount pairs of (id, offset), then a length-prefixed
        /// row section. The start of each section is saved and its bytes are skipped, so ba ends
        /// positioned just after this table.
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
            arrData = new Cfgspecialinstance[_rowCount];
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

            // This moves the cursor of the buffer that every table shares, so no other read of
            // baAll may happen between this seek and the last column read.
            ByteArray ba = ConfigManager.baAll;
            ba.position = tableDataOffset + dataPosition;

			Cfgspecialinstance loadklass = new Cfgspecialinstance();
			arrData[rowIndex] = loadklass;
			loadklass.m_id = id;
            // Columns are read in file order, and each read advances the cursor. Changing the
            // order of these lines would misread every later column.
            loadklass.m_turn = ba.Read_int();
            loadklass.m_boss = ba.Read_int();
            loadklass.m_monster_way1 = ba.Read_int_array_2d();
            loadklass.m_time = ba.Read_float();
            loadklass.m_time_turn = ba.Read_int();
            loadklass.m_time_over = ba.Read_int();
            loadklass.m_item = ba.Read_int_array_2d();
            loadklass.m_levelup_1 = ba.Read_int_array_2d();
            loadklass.m_levelup_2 = ba.Read_int_array_2d();
            loadklass.m_levelup_3 = ba.Read_int_array_2d();
        }
    }

}
