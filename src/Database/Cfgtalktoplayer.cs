/*
 * Loads a binary config table that maps each id to one localized content string, decoding rows on
 * demand. FillBinary records the row count, each row's id and byte position, and the block
 * offsets. Get, GetAll and CacheAll call ReadRow, which moves ConfigManager.baAll to the row and
 * caches the parsed instance in arrData.
 */
namespace Database
{
    using UnityEngine;

    public class Cfgtalktoplayer {
        public const string fileName = "talktoplayer";
        private static Cfgtalktoplayer[] arrData;
        private static int _rowCount;
        private static bool hasKeyColumn;
        private static int[] arrID;
        private static int[] arrRowDataPosition;
        private int m_id;
        private string m_content;

        private static int readedRowCount = 0;
        private static int tableDataOffset = -1;
        private static int stringDataOffset = -1;

        public int id
        {
            get
            {
                return this.m_id;
            }
        }

        public string content
        {
            get
            {
                return this.m_content;
            }
        }

        /// <summary>
        /// Scans the ids from the start, and the first match wins if an id appears twice. The row
        /// is parsed on its first access, and an unknown id returns null.
        /// </summary>
        public static Cfgtalktoplayer Get(int v)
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
        /// Parses every row, then returns the internal cache array itself.
        /// </summary>
        public static Cfgtalktoplayer[] GetAll()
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
        /// Returns at once when the read count has reached the row count. Otherwise it parses each
        /// slot that is still null.
        /// </summary>
        public static bool CacheAll()
        {
            if (readedRowCount >= _rowCount)
            {
                return true;
            }
            for (int i = 0; i < _rowCount; i++)
            {
                if (arrData[i] == null)
                {
                    ReadRow(arrID[i], i, arrRowDataPosition[i]);
                }
            }
            return true;
        }

        /// <summary>
        /// Drops the parsed rows and resets the read count. Ids, positions and offsets from
        /// FillBinary are kept.
        /// </summary>
        internal static void Clear()
        {
            arrData = null;
            readedRowCount = 0;
        }

        /// <summary>
        /// Header order: row count, string block length (the block is skipped and its start kept),
        /// key flag, an ignored int, an id and position pair for each row, and the row-data length
        /// (skipped, start kept). ba ends just past this table.
        /// </summary>
        internal static void FillBinary(ByteArray ba)
        {
            _rowCount = ba.Read_int();
            int stringDataLength = ba.Read_int();
            stringDataOffset = ba.position;
            ba.position += stringDataLength;
            hasKeyColumn = ba.Read_int() == 1;
            ba.Read_int(); // Not used any more
            arrID = new int[_rowCount];
            arrRowDataPosition = new int[_rowCount];
            arrData = new Cfgtalktoplayer[_rowCount];

            int c;
            for (c = 0; c < _rowCount; c++)
            {
                arrID[c] = ba.Read_int();
                arrRowDataPosition[c] = ba.Read_int();
            }
            int tableDataLength = ba.Read_int();
            tableDataOffset = ba.position;
            ba.position += tableDataLength;
        }




        private static void ReadRow(int rowIndex)
        {
            ReadRow(arrID[rowIndex], rowIndex, arrRowDataPosition[rowIndex]);
        }

        /// <summary>
        /// Reads at tableDataOffset + dataPosition. The row's only stored column is one localized
        /// string.
        /// </summary>
        private static void ReadRow(int id, int rowIndex, int dataPosition)
        {
            if (tableDataOffset == -1)
            {
                return; // There is no data in file when readed.
            }
            readedRowCount++;
            ByteArray ba = ConfigManager.baAll;
            ba.position = tableDataOffset + dataPosition;
            Cfgtalktoplayer data = new Cfgtalktoplayer();
            arrData[rowIndex] = data;
            data.m_id = id;
            data.m_content = ba.Read_localize();
        }
    }
}
