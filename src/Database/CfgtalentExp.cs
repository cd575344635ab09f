/*
 * Exposes the "talentExp" table as lazily built rows, each pairing a level with an exp value.
 * FillBinary reads each row's key and offset and where the row bytes start. Get builds a row on
 * first lookup by seeking ConfigManager.baAll. CacheAll and GetAll build all rows at once.
 */
using UnityEngine;

namespace Database
{
    public class CfgtalentExp
    {
        public const string fileName = "talentExp";
        private static CfgtalentExp[] arrData;
        private static int _rowCount;
        private static bool hasKeyColumn;

        // 所有只需要在加载的时候构造一次的数据，放在类里面，这样才会属于fileName的scope
        private static int[] arrID;
        private static int[] arrRowDataPosition;

        private int m_Level;
        private int m_Exp;

        //********************************************************************
        #region 生成代码

        public int Level
        {
            get {
                return m_Level;
            }
        }

        public int Exp
        {
            get {
                return m_Exp;
            }
        }

        #endregion 生成代码
        //********************************************************************

        static int readedRowCount = 0;
        static int tableDataOffset = -1;
        static int stringDataOffset = -1;

        /// <summary>
        /// The key searched is the value stored as Level; example: Get(3) returns the row whose
        /// header id is 3, or null if there is none.
        /// </summary>
        public static CfgtalentExp Get(int v)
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
        public static CfgtalentExp[] GetAll()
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
            // Returns immediately when the count of built rows has reached the row count.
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
        /// Reads the header fields in order and skips past both data sections, storing the start of
        /// the row section for ReadRow.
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
            arrData = new CfgtalentExp[_rowCount];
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
            // Without a recorded row section there is nothing to read.
            if (tableDataOffset == -1)
                return;

            readedRowCount++;

            ByteArray ba = ConfigManager.baAll;
            ba.position = tableDataOffset + dataPosition;

			CfgtalentExp loadklass = new CfgtalentExp();
			arrData[rowIndex] = loadklass;
			// The header id becomes Level; only Exp comes from the row bytes.
			loadklass.m_Level = id;
            loadklass.m_Exp = ba.Read_int();
        }
    }

}
