/*
 * Loads a binary config table whose rows hold three strings (module, method and argu), decoding
 * rows on demand. FillBinary records ids, row positions and the offsets of the string and row-data
 * blocks. ReadRow reads only each string's position within the string block. Each string property
 * fetches its text from the block the first time it is read and caches it, moving the shared
 * ConfigManager.baAll position when it does.
 */
namespace Database
{
    using UnityEngine;

    public class Cfgtarget
    {
        public const string fileName = "target";
        private static Cfgtarget[] arrData;
        private static int _rowCount;
        private static bool hasKeyColumn;
        private static int[] arrID;
        private static int[] arrRowDataPosition;
        private int m_id;
        private string m_module;
        /// <summary>
        /// Offset of the string within the string block. A value of -1 means an empty string, and
        /// -2 means the text is already in m_module.
        /// </summary>
        private int m_module_ba_pos;
        private string m_method;
        private int m_method_ba_pos;
        private string m_argu;
        private int m_argu_ba_pos;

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

        /// <summary>
        /// Resolves the string lazily. With stringDataOffset 100 and a position of 12, it reads at
        /// byte 112 and then sets the position to -2, so later calls return the cached text without
        /// touching the buffer. A first call moves ConfigManager.baAll's position, so it must not
        /// run between the reads of another row.
        /// </summary>
        public string module
        {
            get
            {
                if (this.m_module_ba_pos != -2)
                {
                    if (this.m_module_ba_pos == -1)
                    {
                        this.m_module = "";
                    }
                    else
                    {
                        ByteArray ba = ConfigManager.baAll;
                        ba.position = stringDataOffset + this.m_module_ba_pos;
                        this.m_module = ba.Read_string();
                    }
                    this.m_module_ba_pos = -2;
                }
                return this.m_module;
            }
        }
        /// <summary>
        /// Same lazy scheme as module, using m_method_ba_pos.
        /// </summary>
        public string method
        {
            get
            {
                if (this.m_method_ba_pos != -2)
                {
                    if (this.m_method_ba_pos == -1)
                    {
                        this.m_method = "";
                    }
                    else
                    {
                        ByteArray ba = ConfigManager.baAll;
                        ba.position = stringDataOffset + this.m_method_ba_pos;
                        this.m_method = ba.Read_string();
                    }
                    this.m_method_ba_pos = -2;
                }
                return this.m_method;
            }
        }

        /// <summary>
        /// Same lazy scheme as module, using m_argu_ba_pos.
        /// </summary>
        public string argu
        {
            get
            {
                if (this.m_argu_ba_pos != -2)
                {
                    if (this.m_argu_ba_pos == -1)
                    {
                        this.m_argu = "";
                    }
                    else
                    {
                        ByteArray ba = ConfigManager.baAll;
                        ba.position = stringDataOffset + this.m_argu_ba_pos;
                        this.m_argu = ba.Read_string();
                    }
                    this.m_argu_ba_pos = -2;
                }
                return this.m_argu;
            }
        }

        /// <summary>
        /// Returns the first row with id v, parsing it on first access. Returns null when no row
        /// has that id.
        /// </summary>
        public static Cfgtarget Get(int v)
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
        public static Cfgtarget[] GetAll()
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
        /// Parses each null slot unless the read count already covers every row.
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

        internal static void Clear()
        {
            arrData = null;
            readedRowCount = 0;
        }

        /// <summary>
        /// Keeps stringDataOffset for the lazy getters, because the string positions stored in each
        /// row are relative to it.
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
            arrData = new Cfgtarget[_rowCount];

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
        /// A row is three ints, one string position per column, read in column order. The strings
        /// stay in the block until a getter asks for them.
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
            Cfgtarget data = new Cfgtarget();
            arrData[rowIndex] = data;
            data.m_id = id;
            data.m_module_ba_pos = ba.Read_int();
            data.m_method_ba_pos = ba.Read_int();
            data.m_argu_ba_pos = ba.Read_int();
        }
    }
}
