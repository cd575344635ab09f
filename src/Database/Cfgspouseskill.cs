/*
 * Loads rows of the "spouseskill" table lazily from a shared binary buffer. Each built row also
 * gets a lookup from property rows. FillBinary records the ids, offsets and section positions. Get
 * or CacheAll then calls ReadRow, which reads the columns from ConfigManager.baAll and then calls
 * ParseEx. ParseEx turns each property row into an entry of the props dictionary, and
 * GetPropsByCareer returns that dictionary. Rows are built once and stay cached until Clear.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Database
{
    public class Cfgspouseskill
    {
        public const string fileName = "spouseskill";
        private static Cfgspouseskill[] arrData;
        private static int _rowCount;
        private static bool hasKeyColumn;

        // 所有只需要在加载的时候构造一次的数据，放在类里面，这样才会属于fileName的scope
        private static int[] arrID;
        /// <summary>
        /// Each row's byte offset within the row section, indexed like arrID.
        /// </summary>
        private static int[] arrRowDataPosition;

        private int m_id;
        private int m_group;
        // 金锤、荆棘、伤愈、麻痹
        private int m_skilllevel;
        // 1001、1002、1003，1004
        private int m_skillid;
        private int m_exp;
        private int m_intimacy;
        private float[][] m_property;
        private string m_name;
        private int m_level;

        //********************************************************************
        #region 生成代码

        public int id
        {
            get {
                return m_id;
            }
        }

        public int group
        {
            get {
                return m_group;
            }
        }

        public int skilllevel
        {
            get {
                return m_skilllevel;
            }
        }

        public int skillid
        {
            get {
                return m_skillid;
            }
        }

        public int exp
        {
            get {
                return m_exp;
            }
        }

        public int intimacy
        {
            get {
                return m_intimacy;
            }
        }

        public float[][] property
        {
            get {
                return m_property;
            }
        }

        public string name
        {
            get {
                return m_name;
            }
        }

        public int level
        {
            get {
                return m_level;
            }
        }

        #endregion 生成代码
        //********************************************************************

        static int readedRowCount = 0;
        static int tableDataOffset = -1;
        static int stringDataOffset = -1;

        /// <summary>
        /// Walks arrID in order, builds the first row whose id matches if it is not built yet, and
        /// returns null when no id matches.
        /// </summary>
        public static Cfgspouseskill Get(int v)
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
        public static Cfgspouseskill[] GetAll()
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
            // Skips the loop once as many rows have been built as the table holds.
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
        /// Consumes this table's header and skips over its string and row sections, keeping only
        /// their start positions, so the next table can be read from ba straight after.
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
            arrData = new Cfgspouseskill[_rowCount];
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

            // Moves the shared buffer's cursor to this row; the reads below continue from there.
            ByteArray ba = ConfigManager.baAll;
            ba.position = tableDataOffset + dataPosition;

			Cfgspouseskill loadklass = new Cfgspouseskill();
			arrData[rowIndex] = loadklass;
			loadklass.m_id = id;
            loadklass.m_group = ba.Read_int();
            loadklass.m_skilllevel = ba.Read_int();
            loadklass.m_skillid = ba.Read_int();
            loadklass.m_exp = ba.Read_int();
            loadklass.m_intimacy = ba.Read_int();
            loadklass.m_property = ba.Read_float_array_2d();
            loadklass.m_name = ba.Read_localize();
            loadklass.m_level = ba.Read_int();
            // ParseEx walks property, so it has to run after every column has been read.
            ParseEx(loadklass);
        }

        // 自定义方法

        static void ParseEx(Cfgspouseskill data)
        {
            // Each property row is read as [key, a, b]; the key is cast to int by truncation and
            // the other two values are stored. Example: {3, 0.5, 10} becomes props[3] = {0.5, 10},
            // and a key of 2.9 becomes 2. A row shorter than three entries throws
            // IndexOutOfRangeException.
            float[][] prop = data.property;
            for (int i = 0; i < prop.Length; i++)
            {
                float[] p = new float[2];
                p[0] = prop[i][1];
                p[1] = prop[i][2];
                // Dictionary.Add throws ArgumentException if two property rows give the same int
                // key.
                data.props.Add((int)prop[i][0], p);
            }
        }

        /// <summary>
        /// Returns the row's own dictionary, not a copy, so a change made by the caller alters the
        /// cached row.
        /// </summary>
        public Dictionary<int, float[]> GetPropsByCareer()
        {
            return props;
        }

        /// <summary>
        /// Created by the field initializer when the row object is constructed, so ParseEx can add
        /// to it right away.
        /// </summary>
        Dictionary<int, float[]> props = new Dictionary<int, float[]>();

    }
}
