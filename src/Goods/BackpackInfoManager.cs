using System;
using System.Collections.Generic;
using UnityEngine;
using Network;
using Network.Messages;
using Database;
using PelnoTra;
using Game;

namespace Goods
{
    /// <summary>
    /// Keeps every container of the player's goods as the server reports it (bags, storages, the
    /// worn equipment), answers the screens' questions about them (counts, goods by slot, id or
    /// unique id, worn pieces, new goods), and sends the bag requests that are not sent by the
    /// screens themselves (using an item).
    /// The containers are filled by GS2U_InitItem / GS2U_InitEquip, changed by the add, update and
    /// delete messages, and grown by OpenNewBagSlot answers.
    /// </summary>
    public class BackpackInfoManager : Singleton<BackpackInfoManager>
    {
        /// <summary>
        /// Orders property lines of a piece of equipment for its tips: by kind, then by property
        /// key.
        /// </summary>
        public class BpAttributeComparer : IComparer<Info>
        {
            public int Compare(Info a, Info b)
            {
                if (a == b) return 0;
                if (a == null) return -1;
                if (b == null) return 1;
                int c = a.m_propType.CompareTo(b.m_propType);
                return c != 0 ? c : a.m_propKey.CompareTo(b.m_propKey);
            }
        }

        /// <summary>
        /// Force of the piece worn in each equipment slot (index: EquipmentDefine.EquipmentType),
        /// 0 for an empty slot; the bag grids compare bag pieces with it.
        /// </summary>
        public static int[] equipForce = new int[(int)EquipmentDefine.EquipmentType.Count + 1];

        /// <summary>True while the bag is shown in its selling/arranging style, where a click picks goods.</summary>
        public static bool bagStyle = false;

        /// <summary>Items just gained that can be used at once, shown by the quick-use bar.</summary>
        public List<ItemQuickUseInfo> itemQuickUseList = new List<ItemQuickUseInfo>();

        /// <summary>Called with the item the quick-use bar should show, or null to hide it.</summary>
        public Action<ItemQuickUseInfo> updateItemQuickUse;

        private readonly Dictionary<ContainerType, BackpackInfo> m_containers = new Dictionary<ContainerType, BackpackInfo>();
        private readonly Dictionary<ContainerType, HashSet<ulong>> m_newGoods = new Dictionary<ContainerType, HashSet<ulong>>();
        private readonly Dictionary<ContainerType, float> m_sortTimes = new Dictionary<ContainerType, float>();
        private NetMessageReg m_msgReg;
        private bool m_isInit;

        /// <summary>The bags whose goods count as "in the bag" for an item count.</summary>
        private static readonly ContainerType[] s_bags =
        {
            ContainerType.Item_Location_Bag,
            ContainerType.Item_Location_Equip_Bag,
            ContainerType.Item_Location_Material_Bag,
            ContainerType.Item_Location_Pet_Bag,
            ContainerType.Item_Location_Furniture_Bag,
        };

        public override void Initialize()
        {
            if (m_isInit)
            {
                return;
            }
            m_isInit = true;
            m_msgReg = new NetMessageReg(
                NetMessageReg.Bind<GS2U_InitItem>(OnNetMessage),
                NetMessageReg.Bind<GS2U_InitEquip>(OnNetMessage),
                NetMessageReg.Bind<GS2U_AddNormalItemToBag>(OnNetMessage),
                NetMessageReg.Bind<GS2U_AddEquipItemToBag>(OnNetMessage),
                NetMessageReg.Bind<GS2U_UpdateNormalItem>(OnNetMessage),
                NetMessageReg.Bind<GS2U_UpdateEquipItem>(OnNetMessage),
                NetMessageReg.Bind<GS2U_DeleteGoods>(OnNetMessage),
                NetMessageReg.Bind<GS2U_LockGoods>(OnNetMessage),
                NetMessageReg.Bind<OpenNewBagSlot>(OnNetMessage),
                NetMessageReg.Bind<GS2U_UseItemResult>(OnNetMessage));
            Sig.scene.slot_QuitToLogin += ClearAll;
        }

        public override void Uninitialize()
        {
            if (!m_isInit)
            {
                return;
            }
            m_isInit = false;
            if (m_msgReg != null)
            {
                m_msgReg.Dispose();
                m_msgReg = null;
            }
            Sig.scene.slot_QuitToLogin -= ClearAll;
            ClearAll();
        }

        /// <summary>Forgets every container (on leaving the game).</summary>
        public void ClearAll()
        {
            m_containers.Clear();
            m_newGoods.Clear();
            m_sortTimes.Clear();
            itemQuickUseList.Clear();
            Array.Clear(equipForce, 0, equipForce.Length);
        }

        #region containers

        public BackpackInfo GetBackpackInfoByType(ContainerType type)
        {
            BackpackInfo info;
            m_containers.TryGetValue(type, out info);
            return info;
        }

        private BackpackInfo GetOrCreate(ContainerType type)
        {
            BackpackInfo info;
            if (!m_containers.TryGetValue(type, out info))
            {
                info = new BackpackInfo(type);
                m_containers.Add(type, info);
            }
            return info;
        }

        /// <summary>Every goods of a container, in slot order.</summary>
        public List<GoodsInfoBase> GetBaseInfo(ContainerType type)
        {
            List<GoodsInfoBase> list = new List<GoodsInfoBase>();
            BackpackInfo info = GetBackpackInfoByType(type);
            if (info != null)
            {
                List<byte> keys = new List<byte>(info.m_goodsOfIndex.Keys);
                keys.Sort();
                for (int i = 0; i < keys.Count; ++i)
                {
                    list.Add(info.m_goodsOfIndex[keys[i]]);
                }
            }
            return list;
        }

        /// <summary>Free unlocked slots of a container.</summary>
        public int GetBackpackLaveNumByType(ContainerType type)
        {
            BackpackInfo info = GetBackpackInfoByType(type);
            return info == null ? 0 : info.FreeCount;
        }

        public GoodsInfoBase GetGoodsByIndex(ContainerType type, int index)
        {
            BackpackInfo info = GetBackpackInfoByType(type);
            GoodsInfoBase goods = null;
            if (info != null && index >= 0 && index <= byte.MaxValue)
            {
                info.m_goodsOfIndex.TryGetValue((byte)index, out goods);
            }
            return goods;
        }

        /// <summary>The first goods of this item or equipment id in a container.</summary>
        public GoodsInfoBase GetGoodsByID(ContainerType type, uint id)
        {
            BackpackInfo info = GetBackpackInfoByType(type);
            if (info != null)
            {
                foreach (GoodsInfoBase goods in info.m_goodsOfIndex.Values)
                {
                    if (goods.m_id == id)
                    {
                        return goods;
                    }
                }
            }
            return null;
        }

        public GoodsInfoBase GetGoodsByUID(ContainerType type, ulong uid)
        {
            BackpackInfo info = GetBackpackInfoByType(type);
            GoodsInfoBase goods = null;
            if (info != null)
            {
                info.m_goodsOfUid.TryGetValue(uid, out goods);
            }
            return goods;
        }

        /// <summary>The goods with this unique id, wherever it lies.</summary>
        public GoodsInfoBase GetGoodsByUID(ulong uid)
        {
            foreach (BackpackInfo info in m_containers.Values)
            {
                GoodsInfoBase goods;
                if (info.m_goodsOfUid.TryGetValue(uid, out goods))
                {
                    return goods;
                }
            }
            return null;
        }

        /// <summary>The container holding the goods with this unique id (Package when none does).</summary>
        public ContainerType GetContainerByUID(ulong uid)
        {
            foreach (KeyValuePair<ContainerType, BackpackInfo> pair in m_containers)
            {
                if (pair.Value.m_goodsOfUid.ContainsKey(uid))
                {
                    return pair.Key;
                }
            }
            return ContainerType.Item_Location_Package;
        }

        #endregion

        #region counts

        /// <summary>
        /// How many of something the player has. type 0: pieces of the item id in the bags
        /// (bound ones too when includeBind); type 1: the amount of the currency whose
        /// Database.WealthType is id (with its bound counterpart when includeBind); any other
        /// type: pieces of the item id in that container.
        /// </summary>
        public static int GetItemNum(int type, int id, bool includeBind = true)
        {
            if (Instance == null)
            {
                return 0;
            }
            if (type == 0)
            {
                return Instance.CountInContainers(s_bags, id, includeBind);
            }
            if (type == 1)
            {
                return GetWealth(Math.Abs(id), includeBind);
            }
            return Instance.CountInContainers(new ContainerType[] { (ContainerType)type }, id, includeBind);
        }

        /// <summary>
        /// How many of the item id lie in a container (Package: in every bag). A negative id is
        /// a currency, counted as GetItemNum(1, -id) does.
        /// </summary>
        public static int GetItemNum(ContainerType type, int id, bool includeBind = true)
        {
            if (id < 0)
            {
                return GetWealth(-id, includeBind);
            }
            if (type == ContainerType.Item_Location_Package)
            {
                return GetItemNum(0, id, includeBind);
            }
            return GetItemNum((int)type, id, includeBind);
        }

        private static int GetWealth(int wealthType, bool includeBind)
        {
            RolePropertyComponent props = LPersistentData.props;
            if (props == null)
            {
                return 0;
            }
            WealthType type = (WealthType)wealthType;
            int amount = GetWealthProp(props, type.ToString());
            if (includeBind)
            {
                if (type == WealthType.Gold)
                {
                    amount += GetWealthProp(props, WealthType.BindGold.ToString());
                }
                else if (type == WealthType.Diamond)
                {
                    amount += GetWealthProp(props, WealthType.BindDiamond.ToString());
                }
            }
            return amount;
        }

        /// <summary>The player property named as the currency is (Gold, BindGold, Diamond, ...).</summary>
        private static int GetWealthProp(RolePropertyComponent props, string name)
        {
            RolebaseAttribute attr;
            if (!Enum.TryParse(name, out attr))
            {
                return 0;
            }
            return props.GetBaseProp<int>(attr);
        }

        private int CountInContainers(ContainerType[] types, int id, bool includeBind)
        {
            int count = 0;
            for (int i = 0; i < types.Length; ++i)
            {
                BackpackInfo info = GetBackpackInfoByType(types[i]);
                if (info == null)
                {
                    continue;
                }
                foreach (GoodsInfoBase goods in info.m_goodsOfIndex.Values)
                {
                    if (goods.m_id == (uint)id && (includeBind || !goods.isBind))
                    {
                        count += (int)goods.Count;
                    }
                }
            }
            return count;
        }

        /// <summary>Pieces of the item id in the bags.</summary>
        public int GetItemCountInBag(int id)
        {
            return CountInContainers(s_bags, id, true);
        }

        /// <summary>Pieces of the item id in one container; bind below 0 counts bound and unbound
        /// pieces, 0 only unbound ones, 1 only bound ones.</summary>
        public int GetItemCountInBag(int id, ContainerType type, int bind)
        {
            int count = 0;
            BackpackInfo info = GetBackpackInfoByType(type);
            if (info == null)
            {
                return count;
            }
            foreach (GoodsInfoBase goods in info.m_goodsOfIndex.Values)
            {
                if (goods.m_id == (uint)id && (bind < 0 || goods.isBind == (bind != 0)))
                {
                    count += (int)goods.Count;
                }
            }
            return count;
        }

        /// <summary>Pieces of the equipment id in the bags (worn pieces not counted).</summary>
        public int GetEquipCountInBag(int id)
        {
            return GetEquipListById(id).Count;
        }

        /// <summary>Pieces of equipment with this id in the bags.</summary>
        public List<EquipInfo> GetEquipListById(int id)
        {
            List<EquipInfo> list = new List<EquipInfo>();
            for (int i = 0; i < s_bags.Length; ++i)
            {
                BackpackInfo info = GetBackpackInfoByType(s_bags[i]);
                if (info == null)
                {
                    continue;
                }
                foreach (GoodsInfoBase goods in info.m_goodsOfIndex.Values)
                {
                    EquipInfo equip = goods as EquipInfo;
                    if (equip != null && equip.m_id == (uint)id)
                    {
                        list.Add(equip);
                    }
                }
            }
            return list;
        }

        /// <summary>Worn pieces that belong to the tier bonus (set) id.</summary>
        public int GetEquipCount(int tierBonusId)
        {
            int count = 0;
            BackpackInfo info = GetBackpackInfoByType(ContainerType.Item_Location_Dress);
            if (info == null)
            {
                return 0;
            }
            foreach (GoodsInfoBase goods in info.m_goodsOfIndex.Values)
            {
                Cfgequipment cfg = Cfgequipment.Get((int)goods.m_id);
                if (cfg != null && cfg.TierBonusID == tierBonusId)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>Items of the bag with this use type whose level lies in [minLevel, maxLevel].</summary>
        public List<ItemInfo> GetItemList(int useType, int minLevel, int maxLevel)
        {
            List<ItemInfo> list = new List<ItemInfo>();
            foreach (GoodsInfoBase goods in GetBaseInfo(ContainerType.Item_Location_Bag))
            {
                ItemInfo item = goods as ItemInfo;
                Cfgitem cfg = item == null ? null : item.cfg;
                if (cfg != null && cfg.useType == useType && cfg.level >= minLevel && cfg.level <= maxLevel)
                {
                    list.Add(item);
                }
            }
            return list;
        }

        /// <summary>Every piece of equipment in the equipment bag (with worn, the worn pieces too).</summary>
        public List<EquipInfo> GetEquipList(bool withWorn)
        {
            List<EquipInfo> list = new List<EquipInfo>();
            List<GoodsInfoBase> goods = GetBaseInfo(ContainerType.Item_Location_Equip_Bag);
            if (withWorn)
            {
                goods.AddRange(GetBaseInfo(ContainerType.Item_Location_Dress));
            }
            foreach (GoodsInfoBase g in goods)
            {
                EquipInfo equip = g as EquipInfo;
                if (equip != null)
                {
                    list.Add(equip);
                }
            }
            return list;
        }

        /// <summary>Pieces of goods in a container.</summary>
        public int GetContainerTypeItemNum(ContainerType type)
        {
            int count = 0;
            foreach (GoodsInfoBase g in GetBaseInfo(type))
            {
                count += (int)g.Count;
            }
            return count;
        }

        /// <summary>Whether one of the bags has no free unlocked slot.</summary>
        public bool BackPackIsfull()
        {
            for (int i = 0; i < s_bags.Length; ++i)
            {
                BackpackInfo info = GetBackpackInfoByType(s_bags[i]);
                if (info != null && info.m_openedCount > 0 && info.FreeCount == 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>The use type of the healing potions used automatically at low health.</summary>
        public const int HealPotionUseType = 1;

        /// <summary>The first healing potion in the bag the player may use, or null.</summary>
        public GoodsInfoBase GetUseItemInfo()
        {
            foreach (GoodsInfoBase goods in GetBaseInfo(ContainerType.Item_Location_Bag))
            {
                Cfgitem cfg = goods.cfg;
                if (cfg != null && cfg.useType == HealPotionUseType && ItemCheck.CheckItem(cfg.level, cfg.usePlayerClass))
                {
                    return goods;
                }
            }
            return null;
        }

        /// <summary>Every item stack of the bag and of the material bag.</summary>
        public List<ItemInfo> GetItemList()
        {
            List<ItemInfo> list = new List<ItemInfo>();
            foreach (GoodsInfoBase goods in GetBaseInfo(ContainerType.Item_Location_Bag))
            {
                ItemInfo item = goods as ItemInfo;
                if (item != null)
                {
                    list.Add(item);
                }
            }
            return list;
        }

        #endregion

        #region worn equipment

        /// <summary>The piece worn in a slot, or null.</summary>
        public GoodsInfoBase GetEquipInfoByType(EquipmentDefine.EquipmentType type)
        {
            return GetGoodsByIndex(ContainerType.Item_Location_Dress, (int)type);
        }

        /// <summary>The equipment id worn in a slot, 0 when the slot is empty.</summary>
        public int GetEquipIDByType(EquipmentDefine.EquipmentType type)
        {
            GoodsInfoBase goods = GetEquipInfoByType(type);
            return goods == null ? 0 : (int)goods.m_id;
        }

        /// <summary>
        /// After a level up: marks the bag pieces the player can now wear that are stronger than
        /// the worn ones as new, so the bag shows its prompt.
        /// </summary>
        public void CheckCanDressEquip(int level)
        {
            ItemCheck.UnInitialize();
            BackpackInfo bag = GetBackpackInfoByType(ContainerType.Item_Location_Equip_Bag);
            if (bag == null)
            {
                return;
            }
            bool prompt = false;
            foreach (GoodsInfoBase goods in bag.m_goodsOfIndex.Values)
            {
                EquipInfo equip = goods as EquipInfo;
                Cfgequipment cfg = equip == null ? null : Cfgequipment.Get((int)equip.m_id);
                if (cfg == null || cfg.EquipLevel > level || !ItemCheck.CheckEquipCareer(cfg.iconclass))
                {
                    continue;
                }
                int slot = cfg.Type;
                if (slot >= 0 && slot < equipForce.Length && equip.equipForce > equipForce[slot])
                {
                    MarkNew(ContainerType.Item_Location_Equip_Bag, equip.m_uid);
                    prompt = true;
                }
            }
            if (prompt)
            {
                Sig.goods.emit_BagPrompt((byte)ContainerType.Item_Location_Equip_Bag, true);
                RedPointManager.Instance.MarkRedPointChange(RedPointType.Package);
            }
        }

        private void UpdateEquipForce()
        {
            Array.Clear(equipForce, 0, equipForce.Length);
            BackpackInfo dress = GetBackpackInfoByType(ContainerType.Item_Location_Dress);
            if (dress == null)
            {
                return;
            }
            foreach (GoodsInfoBase goods in dress.m_goodsOfIndex.Values)
            {
                EquipInfo equip = goods as EquipInfo;
                if (equip != null && equip.m_index >= 0 && equip.m_index < equipForce.Length)
                {
                    equipForce[equip.m_index] = equip.equipForce;
                }
            }
        }

        #endregion

        #region new goods and sorting

        private void MarkNew(ContainerType type, ulong uid)
        {
            HashSet<ulong> set;
            if (!m_newGoods.TryGetValue(type, out set))
            {
                set = new HashSet<ulong>();
                m_newGoods.Add(type, set);
            }
            set.Add(uid);
        }

        public bool HaveNewGoods(ContainerType type)
        {
            HashSet<ulong> set;
            return m_newGoods.TryGetValue(type, out set) && set.Count > 0;
        }

        public bool GoodsIsNew(ContainerType type, ulong uid)
        {
            HashSet<ulong> set;
            return m_newGoods.TryGetValue(type, out set) && set.Contains(uid);
        }

        /// <summary>The goods in this slot is no longer new; the bag prompt goes when none is left.</summary>
        public void DelGoodsPrompt(ContainerType type, int index)
        {
            GoodsInfoBase goods = GetGoodsByIndex(type, index);
            HashSet<ulong> set;
            if (goods == null || !m_newGoods.TryGetValue(type, out set) || !set.Remove(goods.m_uid))
            {
                return;
            }
            Sig.goods.emit_GoodsUpdateOne((byte)type, (byte)index);
            if (set.Count == 0)
            {
                Sig.goods.emit_BagPrompt((byte)type, false);
            }
        }

        public void ClearAllNewList()
        {
            List<ContainerType> types = new List<ContainerType>(m_newGoods.Keys);
            m_newGoods.Clear();
            for (int i = 0; i < types.Count; ++i)
            {
                Sig.goods.emit_BagPrompt((byte)types[i], false);
            }
        }

        /// <summary>Time (Time.time) the container was last sorted, 0 when never.</summary>
        public float GetBagSortTime(ContainerType type)
        {
            float t;
            return m_sortTimes.TryGetValue(type, out t) ? t : 0f;
        }

        public void SetBagSortTime(ContainerType type, float time)
        {
            m_sortTimes[type] = time;
        }

        #endregion

        #region requests

        /// <summary>Asks the server to use num pieces of the item stack uid (item id itemId).</summary>
        public static void SendPlayerUseItem(ulong uid, int itemId, ushort num)
        {
            SendPlayerUseItem(uid, itemId, num, false, 0f);
        }

        /// <summary>
        /// Asks the server to use num pieces of the item stack uid. With closeTips the item tips
        /// close delay seconds later.
        /// </summary>
        public static void SendPlayerUseItem(ulong uid, int itemId, ushort num, bool closeTips, float delay)
        {
            U2GS_UseItem msg = new U2GS_UseItem();
            msg.m_itemUID = uid;
            msg.m_useNum = num;
            Networker.Instance.SendMessage(msg);
            if (Instance != null)
            {
                Instance.RemoveQuickUse(uid);
            }
            if (closeTips)
            {
                TimerUtil.SetTimeOut(delay, delegate { UICommon.BaseTips.Instance.CloseAllTips(); });
            }
        }

        private void RemoveQuickUse(ulong uid)
        {
            int index = itemQuickUseList.FindIndex(q => q.uid == uid);
            if (index < 0)
            {
                return;
            }
            itemQuickUseList.RemoveAt(index);
            if (index == 0 && updateItemQuickUse != null)
            {
                updateItemQuickUse(itemQuickUseList.Count > 0 ? itemQuickUseList[0] : null);
            }
        }

        /// <summary>Offers a newly gained usable item in the quick-use bar.</summary>
        private void AddQuickUse(ItemInfo item)
        {
            Cfgitem cfg = item.cfg;
            if (cfg == null || cfg.useType == 0 || !ItemCheck.CheckItem(cfg.level, cfg.usePlayerClass))
            {
                return;
            }
            ItemQuickUseInfo existing = itemQuickUseList.Find(q => q.uid == item.m_uid);
            if (existing != null)
            {
                existing.num = (int)item.m_count;
            }
            else
            {
                itemQuickUseList.Add(new ItemQuickUseInfo(item.m_uid, (int)item.m_id, (int)item.m_count));
            }
            if (updateItemQuickUse != null)
            {
                MainPanel.m_mainPanel.itemQuickUse.rootTransform.localScale = Vector3.one; // hidden (scale zero) when its list ran out
                updateItemQuickUse(itemQuickUseList[0]);
            }
        }

        #endregion

        #region server messages

        private void OnNetMessage(GS2U_InitItem msg)
        {
            BackpackInfo info = GetOrCreate((ContainerType)msg.m_bagType);
            info.Clear();
            info.m_allCount = msg.m_maxNum;
            info.m_openedCount = msg.m_openNum;
            if (msg.m_itemList != null)
            {
                for (int i = 0; i < msg.m_itemList.Count; ++i)
                {
                    info.Put(new ItemInfo(msg.m_itemList[i]));
                }
            }
            if (msg.m_equipList != null)
            {
                for (int i = 0; i < msg.m_equipList.Count; ++i)
                {
                    info.Put(new EquipInfo(msg.m_equipList[i]));
                }
            }
            Sig.goods.emit_GoodsUpdateAll((byte)info.m_type);
        }

        private void OnNetMessage(GS2U_InitEquip msg)
        {
            BackpackInfo info = GetOrCreate(ContainerType.Item_Location_Dress);
            info.Clear();
            info.m_allCount = (int)EquipmentDefine.EquipmentType.Count;
            info.m_openedCount = info.m_allCount;
            if (msg.m_equipList != null)
            {
                for (int i = 0; i < msg.m_equipList.Count; ++i)
                {
                    info.Put(new EquipInfo(msg.m_equipList[i]));
                }
            }
            UpdateEquipForce();
            WearOnLocalPlayer(info);
            Sig.goods.emit_GoodsUpdateAll((byte)ContainerType.Item_Location_Dress);
        }

        /// <summary>
        /// The local player wears the pieces of the worn container slot by slot (an empty slot's
        /// piece comes off), as the scene does for one slot's change, so its model shows them.
        /// </summary>
        private static void WearOnLocalPlayer(BackpackInfo worn)
        {
            LocalPlayer lp = GameUtil.GetLocalPlayer();
            if (lp == null)
            {
                return;
            }
            for (int slot = 0; slot <= (int)EquipmentDefine.EquipmentType.Wing; ++slot) // the slots and the wing (Count, 8, draws nothing)
            {
                GoodsInfoBase goods;
                if (worn.m_goodsOfIndex.TryGetValue((byte)slot, out goods))
                {
                    lp.Equip((EquipmentDefine.EquipmentType)slot, (int)goods.m_id);
                }
                else
                {
                    lp.UnEquip((EquipmentDefine.EquipmentType)slot);
                }
            }
        }

        private void AddGoods(GoodsInfoBase goods, bool isNew)
        {
            ContainerType type = goods.m_container;
            BackpackInfo info = GetOrCreate(type);
            // A goods that moved between containers leaves its old one first.
            ContainerType oldType = GetContainerByUID(goods.m_uid);
            if (oldType != ContainerType.Item_Location_Package && oldType != type)
            {
                GoodsInfoBase old = m_containers[oldType].Remove(goods.m_uid);
                if (old != null)
                {
                    Sig.goods.emit_GoodsUpdateOne((byte)oldType, (byte)old.m_index);
                }
            }
            info.Put(goods);
            if (isNew && type != ContainerType.Item_Location_Dress)
            {
                MarkNew(type, goods.m_uid);
                Sig.goods.emit_BagPrompt((byte)type, true);
                RedPointManager.Instance.MarkRedPointChange(RedPointType.Package);
            }
            if (type == ContainerType.Item_Location_Dress)
            {
                UpdateEquipForce();
            }
            Sig.goods.emit_GoodsUpdateOne((byte)type, (byte)goods.m_index);
        }

        private void OnNetMessage(GS2U_AddNormalItemToBag msg)
        {
            ItemInfo item = new ItemInfo(msg.m_itemInfo);
            AddGoods(item, true);
            if (item.m_container == ContainerType.Item_Location_Bag)
            {
                AddQuickUse(item);
            }
        }

        private void OnNetMessage(GS2U_AddEquipItemToBag msg)
        {
            AddGoods(new EquipInfo(msg.m_equipInfo), true);
        }

        private void OnNetMessage(GS2U_UpdateNormalItem msg)
        {
            AddGoods(new ItemInfo(msg.m_itemInfo), false);
        }

        private void OnNetMessage(GS2U_UpdateEquipItem msg)
        {
            AddGoods(new EquipInfo(msg.m_equipInfo), false);
        }

        private void OnNetMessage(GS2U_DeleteGoods msg)
        {
            foreach (KeyValuePair<ContainerType, BackpackInfo> pair in m_containers)
            {
                GoodsInfoBase goods = pair.Value.Remove(msg.m_itemUID);
                if (goods == null)
                {
                    continue;
                }
                HashSet<ulong> set;
                if (m_newGoods.TryGetValue(pair.Key, out set) && set.Remove(goods.m_uid) && set.Count == 0)
                {
                    Sig.goods.emit_BagPrompt((byte)pair.Key, false);
                }
                if (pair.Key == ContainerType.Item_Location_Dress)
                {
                    UpdateEquipForce();
                }
                RemoveQuickUse(goods.m_uid);
                Sig.goods.emit_GoodsUpdateOne((byte)pair.Key, (byte)goods.m_index);
                break;
            }
        }

        private void OnNetMessage(GS2U_LockGoods msg)
        {
            GoodsInfoBase goods = GetGoodsByUID(msg.m_itemUID);
            if (goods != null)
            {
                goods.isLock = msg.m_isLock;
                Sig.goods.emit_GoodsUpdateOne((byte)goods.m_container, (byte)goods.m_index);
            }
        }

        /// <summary>The server's answer to a use: an open of star-moon boxes (23000) comes off the open box screen's counts.</summary>
        private void OnNetMessage(GS2U_UseItemResult msg)
        {
            SecretboxPanel box = UIManager.Instance.FindUISceneByType<SecretboxPanel>(false);
            if (box != null && msg.m_itemID == 23000)
            {
                box.updateBoxNum();
            }
        }

        /// <summary>The server's answer to unlocking bag slots: the container grows by m_openNum.</summary>
        private void OnNetMessage(OpenNewBagSlot msg)
        {
            BackpackInfo info = GetOrCreate((ContainerType)msg.m_bagType);
            // The open bag screen unlocks its cells from the old count (ItemStorage.AddLable), so
            // it hears of them before the count grows.
            Sig.goods.emit_AddBagSlot(msg.m_bagType, msg.m_openNum);
            info.m_openedCount = Math.Min(info.m_allCount > 0 ? info.m_allCount : int.MaxValue, info.m_openedCount + msg.m_openNum);
        }

        #endregion
    }
}
