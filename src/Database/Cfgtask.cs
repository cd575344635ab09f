/*
 * Loads the task config table and decodes its rows on demand. FillBinary records ids, row
 * positions and the block offsets. ReadRow moves ConfigManager.baAll to one row and reads its
 * columns in a fixed order. The maps and playaction columns are stored only as string positions,
 * which their getters resolve on first use. GetByChapter parses every row through CacheAll and
 * then filters the rows by chapter.
 */
namespace Database
{
    using System.Collections.Generic;
    using UnityEngine;

    public class Cfgtask
    {
        public const string fileName = "task";
        private static Cfgtask[] arrData;
        private static int _rowCount;
        private static bool hasKeyColumn;
        private static int[] arrID;
        private static int[] arrRowDataPosition;
        private int m_id;
        private int[] m_auto_next;
        private int m_auto_submit;
        private int m_auto_pathfind;
        private int m_type;
        private int m_groupid;
        private string m_name;
        private int m_chapter;
        private int m_task_star;
        private string m_desc;
        private string m_maps;
        /// <summary>
        /// Offset of the maps text in the string block. A value of -1 gives an empty string, and -2
        /// marks the text as already read into m_maps.
        /// </summary>
        private int m_maps_ba_pos;
        private int m_sub_type;
        private int[] m_target_conf;
        private int[] m_target_conf_params;
        private int m_receive_task_npc;
        private int m_submit_task_npc;
        private string m_processDesc;
        private int[][] m_story;
        private int[] m_add_obj;
        private int[] m_animation;
        private string m_playaction;
        /// <summary>
        /// Offset of the playaction text, following the same rules as m_maps_ba_pos.
        /// </summary>
        private int m_playaction_ba_pos;
        private int m_isFly;
        private int m_level_limit;
        private int m_give_buff;
        private int m_del_buff;
        private int m_reward_exp;
        /// <summary>
        /// Jagged int tables read as they are by Read_int_array_2d. Nothing in this class checks
        /// the length of their inner arrays.
        /// </summary>
        private int[][] m_reward_coins;
        private int[][] m_reward_item;
        private int[][] m_reward_equips;
        private int[][] m_reward_spcials;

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

        public int[] auto_next
        {
            get
            {
                return this.m_auto_next;
            }
        }

        public int auto_submit
        {
            get
            {
                return this.m_auto_submit;
            }
        }

        public int auto_pathfind
        {
            get
            {
                return this.m_auto_pathfind;
            }
        }

        public int type
        {
            get
            {
                return this.m_type;
            }
        }

        public int groupid
        {
            get
            {
                return this.m_groupid;
            }
        }

        public string name
        {
            get
            {
                return this.m_name;
            }
        }

        public int chapter
        {
            get
            {
                return this.m_chapter;
            }
        }

        public int task_star
        {
            get
            {
                return this.m_task_star;
            }
        }

        public string desc
        {
            get
            {
                return this.m_desc;
            }
        }

        /// <summary>
        /// Reads the text from the string block on the first call, at stringDataOffset + position
        /// (for example 300 + 16 = byte 316). It then caches the text by setting the position to
        /// -2, so the shared buffer is moved only once.
        /// </summary>
        public string maps
        {
            get
            {
                if (this.m_maps_ba_pos != -2)
                {
                    if (this.m_maps_ba_pos == -1)
                    {
                        this.m_maps = "";
                    }
                    else
                    {
                        ByteArray ba = ConfigManager.baAll;
                        ba.position = stringDataOffset + this.m_maps_ba_pos;
                        this.m_maps = ba.Read_string();
                    }
                    this.m_maps_ba_pos = -2;
                }
                return this.m_maps;
            }
        }

        public int sub_type
        {
            get
            {
                return this.m_sub_type;
            }
        }

        public int[] target_conf
        {
            get
            {
                return this.m_target_conf;
            }
        }

        public int[] target_conf_params
        {
            get
            {
                return this.m_target_conf_params;
            }
        }

        public int receive_task_npc
        {
            get
            {
                return this.m_receive_task_npc;
            }
        }

        public int submit_task_npc
        {
            get
            {
                return this.m_submit_task_npc;
            }
        }

        public string processDesc
        {
            get
            {
                return this.m_processDesc;
            }
        }

        public int[][] story
        {
            get
            {
                return this.m_story;
            }
        }

        public int[] add_obj
        {
            get
            {
                return this.m_add_obj;
            }
        }

        public int[] animation
        {
            get
            {
                return this.m_animation;
            }
        }

        /// <summary>
        /// Same lazy lookup as maps, using m_playaction_ba_pos.
        /// </summary>
        public string playaction
        {
            get
            {
                if (this.m_playaction_ba_pos != -2)
                {
                    if (this.m_playaction_ba_pos == -1)
                    {
                        this.m_playaction = "";
                    }
                    else
                    {
                        ByteArray ba = ConfigManager.baAll;
                        ba.position = stringDataOffset + this.m_playaction_ba_pos;
                        this.m_playaction = ba.Read_string();
                    }
                    this.m_playaction_ba_pos = -2;
                }
                return this.m_playaction;
            }
        }

        public int isFly
        {
            get
            {
                return this.m_isFly;
            }
        }

        public int level_limit
        {
            get
            {
                return this.m_level_limit;
            }
        }

        public int give_buff
        {
            get
            {
                return this.m_give_buff;
            }
        }

        public int del_buff
        {
            get
            {
                return this.m_del_buff;
            }
        }

        public int reward_exp
        {
            get
            {
                return this.m_reward_exp;
            }
        }

        public int[][] reward_coins
        {
            get
            {
                return this.m_reward_coins;
            }
        }

        public int[][] reward_item
        {
            get
            {
                return this.m_reward_item;
            }
        }

        public int[][] reward_equips
        {
            get
            {
                return this.m_reward_equips;
            }
        }

        public int[][] reward_spcials
        {
            get
            {
                return this.m_reward_spcials;
            }
        }
        /// <summary>
        /// Scans the ids and returns the first match, parsing it if needed. Returns null when no
        /// row has that id.
        /// </summary>
        public static Cfgtask Get(int v)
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
        /// Parses every row, then returns the internal cache array itself, so callers see, and can
        /// change, the cached rows.
        /// </summary>
        public static Cfgtask[] GetAll()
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
        /// Returns early once every row has been counted as read. Otherwise it parses each slot
        /// that is still null.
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
        /// Drops the parsed rows and resets the read count. The header data from FillBinary is
        /// kept.
        /// </summary>
        internal static void Clear()
        {
            arrData = null;
            readedRowCount = 0;
        }

        /// <summary>
        /// Uses the same header layout as the other tables: row count, the skipped string block,
        /// key flag, an ignored int, id and position pairs, and the skipped row-data block. ba ends
        /// just past this table.
        /// </summary>
        internal static void FillBinary(ByteArray ba)
        {
            _rowCount = ba.Read_int();
            int stringDataLength = ba.Read_int();
            stringDataOffset = ba.position;
            ba.position += stringDataLength;
            hasKeyColumn = ba.Read_int() == 1;
            ba.Read_int();
            arrID = new int[_rowCount];
            arrRowDataPosition = new int[_rowCount];
            arrData = new Cfgtask[_rowCount];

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
        /// The read order must match the column order in the binary file exactly. Each Read_* call
        /// advances the shared buffer, so one wrong type shifts every later column of the row.
        /// name, desc and processDesc are read at once with Read_localize, while maps and
        /// playaction are read only as positions.
        /// </summary>
        private static void ReadRow(int id, int rowIndex, int dataPosition)
        {
            if (tableDataOffset == -1)
            {
                return;
            }
            readedRowCount++;
            ByteArray ba = ConfigManager.baAll;
            ba.position = tableDataOffset + dataPosition;
            Cfgtask data = new Cfgtask();
            arrData[rowIndex] = data;
            data.m_id = id;
            data.m_auto_next = ba.Read_int_array();
            data.m_auto_submit = ba.Read_int();
            data.m_auto_pathfind = ba.Read_int();
            data.m_type = ba.Read_int();
            data.m_groupid = ba.Read_int();
            data.m_name = ba.Read_localize();
            data.m_chapter = ba.Read_int();
            data.m_task_star = ba.Read_int();
            data.m_desc = ba.Read_localize();
            // Stores only the string position. The maps getter reads the text later.
            data.m_maps_ba_pos = ba.Read_int();
            data.m_sub_type = ba.Read_int();
            data.m_target_conf = ba.Read_int_array();
            data.m_target_conf_params = ba.Read_int_array();
            data.m_receive_task_npc = ba.Read_int();
            data.m_submit_task_npc = ba.Read_int();
            data.m_processDesc = ba.Read_localize();
            data.m_story = ba.Read_int_array_2d();
            data.m_add_obj = ba.Read_int_array();
            data.m_animation = ba.Read_int_array();
            data.m_playaction_ba_pos = ba.Read_int();
            data.m_isFly = ba.Read_int();
            data.m_level_limit = ba.Read_int();
            data.m_give_buff = ba.Read_int();
            data.m_del_buff = ba.Read_int();
            data.m_reward_exp = ba.Read_int();
            data.m_reward_coins = ba.Read_int_array_2d();
            data.m_reward_item = ba.Read_int_array_2d();
            data.m_reward_equips = ba.Read_int_array_2d();
            data.m_reward_spcials = ba.Read_int_array_2d();
        }

        /// <summary>
        /// Parses all rows first so that no slot in arrData is left unread, then keeps the rows
        /// whose chapter equals the argument, in table order. For example, chapter 2 with rows in
        /// chapters 1, 2 and 2 returns the last two rows. A chapter with no tasks gives a new empty
        /// list, not null.
        /// </summary>
        public static List<Cfgtask> GetByChapter(int chapter)
        {
            CacheAll();
            List<Cfgtask> list = new List<Cfgtask>();
            
            for (int i = 0; i < rowCount; i++)
            {
                if (arrData[i].chapter == chapter)
                    list.Add(arrData[i]);
            }

            return list;
        }
    }
}
