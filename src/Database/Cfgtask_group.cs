/*
 * Loads the task-group config table and builds reward item and reward equipment lists from two
 * string columns of each row. FillBinary records ids, row positions and the block offsets. ReadRow
 * reads one row from ConfigManager.baAll and then calls ParseEx at once. ParseEx reads both
 * strings through their lazy getters, converts them with DataConvert.Convert_int_array and splits
 * the numbers into pairs. RewardItem and RewardEquip each hold one of those pairs.
 */
namespace Database
{
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// One item reward: m_index comes from the even position of a pair and m_num from the odd
    /// position.
    /// </summary>
    public class RewardItem
    {
        public int m_index;
        public int m_num;
    }

    /// <summary>
    /// One equipment reward: m_index comes from the even position of a pair and m_career from the
    /// odd position.
    /// </summary>
    public class RewardEquip
    {
        public int m_index;
        public int m_career;
    }

    public class Cfgtask_group
    {
        public const string fileName = "task_group";
        private static Cfgtask_group[] arrData;
        private static int _rowCount;
        private static bool hasKeyColumn;
        private static int[] arrID;
        private static int[] arrRowDataPosition;
        private int m_id;
        private string m_groupname;
        private string m_groupmap;
        private string m_groupcontent;
        private string m_group_reward_item;
        /// <summary>
        /// Offset of the item reward text in the string block. A value of -1 gives an empty string,
        /// and -2 marks the text as already read.
        /// </summary>
        private int m_group_reward_item_ba_pos;
        private string m_group_reward_equip;
        private int m_group_reward_equip_ba_pos;

        /// <summary>
        /// Filled only by ParseEx while the row is parsed. LstRewardItem and LstRewardEquip return
        /// these lists themselves, so changes made by callers alter the cached row.
        /// </summary>
        private List<RewardItem> lstRewardItem = new List<RewardItem>();
        private List<RewardEquip> lstRewardEquip = new List<RewardEquip>();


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

        public string groupname
        {
            get
            {
                return this.m_groupname;
            }
        }

        public string groupmap
        {
            get
            {
                return this.m_groupmap;
            }
        }

        public string groupcontent
        {
            get
            {
                return this.m_groupcontent;
            }
        }

        /// <summary>
        /// Resolves the text from the string block on the first call and caches it by setting the
        /// position to -2. ParseEx calls this during ReadRow, so the string is read when the row is
        /// parsed, after that row's own fields.
        /// </summary>
        public string group_reward_item
        {
            get
            {
                if (this.m_group_reward_item_ba_pos != -2)
                {
                    if (this.m_group_reward_item_ba_pos == -1)
                    {
                        this.m_group_reward_item = "";
                    }
                    else
                    {
                        ByteArray ba = ConfigManager.baAll;
                        ba.position = stringDataOffset + this.m_group_reward_item_ba_pos;
                        this.m_group_reward_item = ba.Read_string();
                    }
                    this.m_group_reward_item_ba_pos = -2;
                }
                return this.m_group_reward_item;
            }
        }

        /// <summary>
        /// Same lazy lookup as group_reward_item, using m_group_reward_equip_ba_pos.
        /// </summary>
        public string group_reward_equip
        {
            get
            {
                if (this.m_group_reward_equip_ba_pos != -2)
                {
                    if (this.m_group_reward_equip_ba_pos == -1)
                    {
                        this.m_group_reward_equip = "";
                    }
                    else
                    {
                        ByteArray ba = ConfigManager.baAll;
                        ba.position = stringDataOffset + this.m_group_reward_equip_ba_pos;
                        this.m_group_reward_equip = ba.Read_string();
                    }
                    this.m_group_reward_equip_ba_pos = -2;
                }
                return this.m_group_reward_equip;
            }
        }

        /// <summary>
        /// Returns the first row with id v, parsing it and building its reward lists on first
        /// access. Returns null when no row has that id.
        /// </summary>
        public static Cfgtask_group Get(int v)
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

        public static Cfgtask_group[] GetAll()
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
        /// Same header layout as the other tables. stringDataOffset kept here is what the two
        /// reward getters later add their positions to.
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
            arrData = new Cfgtask_group[_rowCount];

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
        /// Reads the three localized texts and the two string positions in file order, then calls
        /// ParseEx. ParseEx must come after the positions are set, because it goes through the
        /// getters that use them.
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
            Cfgtask_group data = new Cfgtask_group();
            arrData[rowIndex] = data;
            data.m_id = id;
            data.m_groupname = ba.Read_localize();
            data.m_groupmap = ba.Read_localize();
            data.m_groupcontent = ba.Read_localize();
            data.m_group_reward_item_ba_pos = ba.Read_int();
            data.m_group_reward_equip_ba_pos = ba.Read_int();
            ParseEx(data);
        }

        public List<RewardItem> LstRewardItem { get { return lstRewardItem; } }
        public List<RewardEquip> LstRewardEquip { get { return lstRewardEquip; } }

        public static List<Cfgtask_group> GetOrderedTaskGroupById()
        {
            return null;
        }


        private static bool hasSort = false;

   

        /// <summary>
        /// Turns each flat number array into pairs, stepping two at a time while i &lt; Length - 1.
        /// For example, [101, 2, 205, 1] gives items (101, 2) and (205, 1). For [101, 2, 205], the
        /// loop stops when i reaches 2, so the trailing 205 is dropped.
        /// </summary>
        static void ParseEx(Cfgtask_group data)
        {
            ///== 物品列表及数量 == 
            int[] arr = Database.DataConvert.Convert_int_array(data.group_reward_item, fileName, -1);
            // An array with fewer than two numbers cannot form a pair, so the list stays empty.
            if (arr.Length >= 2)
            {
                for (int i=0; i<arr.Length-1; i+=2)
                {
                    if (arr[0] != 0)
                    {
                        RewardItem p = new RewardItem();
                        p.m_index = arr[i];
                        p.m_num = arr[i+1];
                        data.lstRewardItem.Add(p);
                    }
                }
            }


            //== 装备ID及使用职业 == 
            int[] arr1 = Database.DataConvert.Convert_int_array(data.group_reward_equip, fileName, -1);
            // Same pairing for equipment: even positions fill m_index and odd positions fill
            // m_career.
            if (arr1.Length >= 2)
            {
                for (int i = 0; i < arr1.Length-1; i+=2)
                {
                    if (arr1[0]!=0)
                    {
                        RewardEquip pp = new RewardEquip();
                        pp.m_index = arr1[i];
                        pp.m_career = arr1[i+1];
                        data.lstRewardEquip.Add(pp);
                    }
                }
            }
        }
    }
}
