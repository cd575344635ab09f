/*
 * Loads the binary talent-property config table and decodes its rows only when they are asked for.
 * FillBinary reads the header and records the row count, each row's id and byte position, and
 * where the string and row-data blocks start. Get, GetAll and CacheAll call ReadRow, which moves
 * ConfigManager.baAll to a row's position, fills one instance and caches it in arrData. ReadRow
 * ends with ParseEx, which turns each career's float table into a Prop array that GetCurProp picks
 * by career number. FillBinary has to run before any lookup, because the lookups use the arrays it
 * allocates.
 */
namespace Database
{
    using UnityEngine;

    public class CfgtalentProp {
        public const string fileName = "talentProp";
        /// <summary>
        /// Parsed rows, indexed by row. An entry stays null until ReadRow fills it, so every access
        /// goes through Get, GetAll or CacheAll.
        /// </summary>
        private static CfgtalentProp[] arrData;
        private static int _rowCount;
        private static bool hasKeyColumn;
        /// <summary>
        /// Row ids in file order, kept parallel to arrRowDataPosition and arrData. Lookups scan
        /// this array from the start.
        /// </summary>
        private static int[] arrID;
        /// <summary>
        /// Byte offset of each row, measured from tableDataOffset rather than from the start of the
        /// buffer.
        /// </summary>
        private static int[] arrRowDataPosition;
        private int m_Id;
        private string m_Name;
        private int m_Icon;
        private int m_Target;
        private int m_MaxLevel;
        /// <summary>
        /// Rows of floats for one career. ParseEx copies the first three values of each row into a
        /// Prop.
        /// </summary>
        private float[][] m_Paladin;
        private float[][] m_Wizard;
        private float[][] m_Assassin;
        private float[][] m_SoulReaper;
        private float[][] m_Mechanic;
        private float[][] m_newplayer_1;
        private float[][] m_newplayer_2;
        private string m_txt;
        /// <summary>
        /// Built by ParseEx from the float table of the same name. An index stays null where that
        /// source row has fewer than three values.
        /// </summary>
        private Prop[] m_prop_Paladin;
        private Prop[] m_prop_Wizard;
        private Prop[] m_prop_Assassin;
        private Prop[] m_prop_SoulReaper;
        private Prop[] m_prop_Mechanic;

        /// <summary>
        /// Number of rows parsed so far. Once it reaches _rowCount, CacheAll skips its scan.
        /// </summary>
        private static int readedRowCount = 0;
        /// <summary>
        /// Start of the row-data block. It stays -1 until FillBinary runs, and ReadRow returns
        /// without reading while it is -1.
        /// </summary>
        private static int tableDataOffset = -1;
        private static int stringDataOffset = -1;

        public int Id
        {
            get
            {
                return this.m_Id;
            }
        }

        public string Name
        {
            get
            {
                return this.m_Name;
            }
        }

        public int Icon
        {
            get
            {
                return this.m_Icon;
            }
        }

        public int Target
        {
            get
            {
                return this.m_Target;
            }
        }

        public int MaxLevel
        {
            get
            {
                return this.m_MaxLevel;
            }
        }

        public float[][] Paladin
        {
            get
            {
                return this.m_Paladin;
            }
        }

        public float[][] Wizard
        {
            get
            {
                return this.m_Wizard;
            }
        }

        public float[][] Assassin
        {
            get
            {
                return this.m_Assassin;
            }
        }

        public float[][] SoulReaper
        {
            get
            {
                return this.m_SoulReaper;
            }
        }

        public float[][] Mechanic
        {
            get
            {
                return this.m_Mechanic;
            }
        }

        public float[][] newplayer_1
        {
            get
            {
                return this.m_newplayer_1;
            }
        }

        public float[][] newplayer_2
        {
            get
            {
                return this.m_newplayer_2;
            }
        }

        public string txt
        {
            get
            {
                return this.m_txt;
            }
        }

        /// <summary>
        /// Scans arrID in order and returns the first row whose id equals v, parsing that row on
        /// first access. An unknown id returns null. The cost grows with the table, so 500 rows can
        /// mean 500 comparisons per call.
        /// </summary>
        public static CfgtalentProp Get(int v)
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
        /// Parses every row first, then returns the cache array itself rather than a copy, so
        /// changing its entries also changes what later Get calls return.
        /// </summary>
        public static CfgtalentProp[] GetAll()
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
        /// Parses every row that is still null. The early exit relies on readedRowCount being
        /// raised once per row read. Both paths return true.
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
        /// Reads the header in this order: row count, the string block (skipped, with its start
        /// kept), a key flag, one ignored int, an id and position pair for each row, and the
        /// row-data block (skipped, with its start kept). For example, 3 rows means 6 ints in the
        /// pair section. The offsets are later applied to ConfigManager.baAll, so they line up only
        /// when ba is that same buffer.
        /// </summary>
        internal static void FillBinary(ByteArray ba)
        {
            _rowCount = ba.Read_int();
            int stringDataLength = ba.Read_int();
            stringDataOffset = ba.position;
            // Jumps over the string block to reach the key flag. The strings are read later
            // through stringDataOffset.
            ba.position += stringDataLength;
            hasKeyColumn = ba.Read_int() == 1;
            ba.Read_int(); // Not used any more
            arrID = new int[_rowCount];
            arrRowDataPosition = new int[_rowCount];
            // Every slot starts null, so each row is parsed only on demand.
            arrData = new CfgtalentProp[_rowCount];

            int c;
            for (c = 0; c < _rowCount; c++)
            {
                arrID[c] = ba.Read_int();
                arrRowDataPosition[c] = ba.Read_int();
            }
            int tableDataLength = ba.Read_int();
            tableDataOffset = ba.position;
            // Leaves ba just past this table, where the next reader of the buffer carries on.
            ba.position += tableDataLength;
        }




        private static void ReadRow(int rowIndex)
        {
            ReadRow(arrID[rowIndex], rowIndex, arrRowDataPosition[rowIndex]);
        }

        /// <summary>
        /// Moves the shared buffer to tableDataOffset + dataPosition (for example 200 + 48 = byte
        /// 248) and reads the columns in the exact order they were written. Every Read_* call
        /// advances the position, so a wrong type or a new column shifts all later reads in the
        /// row.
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
            CfgtalentProp data = new CfgtalentProp();
            // The slot is stored before the fields are read, so the row is cached even while its
            // columns are still being filled.
            arrData[rowIndex] = data;
            data.m_Id = id;
            data.m_Name = ba.Read_localize();
            data.m_Icon = ba.Read_int();
            data.m_Target = ba.Read_int();
            data.m_MaxLevel = ba.Read_int();
            data.m_Paladin = ba.Read_float_array_2d();
            data.m_Wizard = ba.Read_float_array_2d();
            data.m_Assassin = ba.Read_float_array_2d();
            data.m_SoulReaper = ba.Read_float_array_2d();
            data.m_Mechanic = ba.Read_float_array_2d();
            data.m_newplayer_1 = ba.Read_float_array_2d();
            data.m_newplayer_2 = ba.Read_float_array_2d();
            data.m_txt = ba.Read_localize();
            // Must come after the float tables are read, because ParseEx walks them.
            ParseEx(data);
        }


        /// <summary>
        /// Maps careers 1 to 5 to the Paladin, Wizard, Assassin, SoulReaper and Mechanic Prop
        /// arrays. Any other number returns null, and the arrays returned can contain null
        /// elements.
        /// </summary>
        public Prop[] GetCurProp(int Career)
        {
            switch (Career)
            {
                case 1:
                    return m_prop_Paladin;
                case 2:
                    return m_prop_Wizard;
                case 3:
                    return m_prop_Assassin;
                case 4:
                    return m_prop_SoulReaper;
                case 5:
                    return m_prop_Mechanic;
                default:
                    return null;
            }
        }

        public Prop[] prop_paladin { get { return m_prop_Paladin; } }
        public Prop[] prop_wizard { get { return m_prop_Wizard; } }
        public Prop[] prop_assassin { get { return m_prop_Assassin; } }
        public Prop[] prop_soulReaper { get { return m_prop_SoulReaper; } }
        public Prop[] prop_mechanic { get { return m_prop_Mechanic; } }

        /// <summary>
        /// Converts each career's float rows into Props at the same index. For example, the row
        /// [12, 0.5, 1] gives m_battlePropID 12, m_val 0.5 and m_opt 1. The int casts truncate, so
        /// 12.9 becomes 12. Values past the third are ignored. newplayer_1 and newplayer_2 get no
        /// Prop arrays.
        /// </summary>
        private static void ParseEx(CfgtalentProp data)
        {

            data.m_prop_Paladin = new Prop[data.Paladin.Length];
            for (int i = 0; i < data.Paladin.Length; i++)
            {
                if (data.Paladin[i].Length < 3)
                    continue;
                data.m_prop_Paladin[i] = new Prop();
                data.m_prop_Paladin[i].m_battlePropID = (int)data.Paladin[i][0];
                data.m_prop_Paladin[i].m_val = (float)data.Paladin[i][1];
                data.m_prop_Paladin[i].m_opt = (int)data.Paladin[i][2];
            }

            data.m_prop_Wizard = new Prop[data.Wizard.Length];
            for (int i = 0; i < data.Wizard.Length; i++)
            {
                if (data.Wizard[i].Length < 3)
                    continue;
                data.m_prop_Wizard[i] = new Prop();
                data.m_prop_Wizard[i].m_battlePropID = (int)data.Wizard[i][0];
                data.m_prop_Wizard[i].m_val = (float)data.Wizard[i][1];
                data.m_prop_Wizard[i].m_opt = (int)data.Wizard[i][2];
            }

            data.m_prop_Assassin = new Prop[data.Assassin.Length];
            for (int i = 0; i < data.Assassin.Length; i++)
            {
                if (data.Assassin[i].Length < 3)
                    continue;
                data.m_prop_Assassin[i] = new Prop();
                data.m_prop_Assassin[i].m_battlePropID = (int)data.Assassin[i][0];
                data.m_prop_Assassin[i].m_val = (float)data.Assassin[i][1];
                data.m_prop_Assassin[i].m_opt = (int)data.Assassin[i][2];
            }

            data.m_prop_SoulReaper = new Prop[data.SoulReaper.Length];
            for (int i = 0; i < data.SoulReaper.Length; i++)
            {
                if (data.SoulReaper[i].Length < 3)
                    continue;
                data.m_prop_SoulReaper[i] = new Prop();
                data.m_prop_SoulReaper[i].m_battlePropID = (int)data.SoulReaper[i][0];
                data.m_prop_SoulReaper[i].m_val = (float)data.SoulReaper[i][1];
                data.m_prop_SoulReaper[i].m_opt = (int)data.SoulReaper[i][2];
            }

            data.m_prop_Mechanic = new Prop[data.Mechanic.Length];
            for (int i = 0; i < data.Mechanic.Length; i++)
            {
                if (data.Mechanic[i].Length < 3)
                    continue;
                data.m_prop_Mechanic[i] = new Prop();
                data.m_prop_Mechanic[i].m_battlePropID = (int)data.Mechanic[i][0];
                data.m_prop_Mechanic[i].m_val = (float)data.Mechanic[i][1];
                data.m_prop_Mechanic[i].m_opt = (int)data.Mechanic[i][2];
            }
        }

        /// <summary>
        /// One parsed talent entry: a battle property id, its value and an int option, taken from
        /// columns 0, 1 and 2 of a float row.
        /// </summary>
        public class Prop
        {
            public int m_battlePropID;
            public float m_val;
            public int m_opt;
        }
    }
}
