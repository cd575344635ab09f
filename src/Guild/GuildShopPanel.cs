/*
 * Runs the guild shop screen: on load it finds its widgets, wires button events and builds one row
 * per shop config entry, with the entries the guild level has unlocked listed first. Each row's
 * click target carries its Cfgguildshop in a UICustomDataHolder, and currentClickItem points at
 * the selected one. The detail pane, the plus, minus and max buttons, the count field and the buy
 * button all read the selection from there. Counts stay between 1 and MaxCount, and the max is
 * further limited by the player's contribution. A buy sends a request through GuildManager, and
 * UpdateAfterBuy resets the pane when the acknowledgement arrives.
 */
using UnityEngine;
using System.Collections.Generic;
using Network.Messages;
using Locale;
using Guild;
using UICommon;
using Goods;
using Database;
using Common;

namespace Guild
{
    public class GuildShopPanel : UIScene
    {
        public static int NpcID = 5431;
        /// <summary>
        /// Upper bound for any purchase count set through the plus button or GetMaxCount.
        /// </summary>
        private const int MaxCount = 9999;
        private Transform transListRoot;
        private UIScrollView scrollView;
        private UILabel contributeValue;

        private GameObject item;
        private UIGrid grid;
        private GameObject getBtn;

        private UISprite descItemIcon;
        private UILabel descItemName;
        private UILabel descItemType;
        private UILabel descItemDesc;
        private UIInput descItemCount;
        private UILabel descItemCost;
        private GameObject addBtn;
        private GameObject reduceBtn;
        private GameObject maxBtn;

        /// <summary>
        /// The selected row's bg object, not the row itself; its parent holds the select highlight
        /// and its data holder holds the Cfgguildshop. Null until the first row is selected.
        /// </summary>
        private GameObject currentClickItem;
        public GuildExchangePanel skillPanel;
        private GameObject skillPageBtn;
        private GameObject skillPanelObj;
        /// <summary>
        /// Config entries in config order, loaded once; Init sorts a copy so this order is kept.
        /// </summary>
        private Cfgguildshop[] allShop;


        /// <summary>
        /// Reuses the scene if the UI manager already has one and only reactivates it; otherwise
        /// loads the prefab at the given path.
        /// </summary>
        public static GuildShopPanel Open()
        {
            GuildShopPanel self = UIManager.Instance.FindUISceneByType<GuildShopPanel>(false);

            if (self == null)
            {
                self = UIManager.Instance.OpenScene<GuildShopPanel>("UI/Panel/Guild/GuildShopPanel", true, true);
            }
            else
            {
                self.gameObject.SetActive(true);
            }

            return self;
        }

        /// <summary>
        /// Looks up every widget by path under rootTransform. Init runs last because it selects the
        /// first row, which writes into the description widgets found above.
        /// </summary>
        protected override void OnUIResLoaded()
        {
            transListRoot = rootTransform.Find("shopPanel/List/List");
            scrollView = transListRoot.GetComponent<UIScrollView>();
            contributeValue = rootTransform.Find("contribution/value").GetComponent<UILabel>();

            item = rootTransform.Find("shopPanel/List/Item").gameObject;
            grid = rootTransform.Find("shopPanel/List/List/grid").GetComponent<UIGrid>();
            getBtn = rootTransform.Find("shopPanel/btn").gameObject;
            UIEventListener.Get(getBtn).onClick = ClickGetBtn;

            descItemIcon = rootTransform.Find("shopPanel/desc/item/icon").GetComponent<UISprite>();
            descItemName = rootTransform.Find("shopPanel/desc/name").GetComponent<UILabel>();
            descItemType = rootTransform.Find("shopPanel/desc/type/label").GetComponent<UILabel>();
            descItemDesc = rootTransform.Find("shopPanel/desc/desc").GetComponent<UILabel>();
            descItemCount = rootTransform.Find("shopPanel/desc/count/bg").GetComponent<UIInput>();
            // Editing the count field routes through InputChanged, which clamps typed numbers.
            EventDelegate.Add(descItemCount.onChange, InputChanged);
            descItemCost = rootTransform.Find("shopPanel/desc/cost").GetComponent<UILabel>();
            addBtn = rootTransform.Find("shopPanel/desc/addBtn").gameObject;
            UIEventListener.Get(addBtn).onClick = Add;
            // The press handler runs alongside the click handler: a click adds one, while holding
            // the button starts the timer that jumps to the max.
            UIEventListener.Get(addBtn).onPress = AddPress;
            reduceBtn = rootTransform.Find("shopPanel/desc/reduceBtn").gameObject;
            UIEventListener.Get(reduceBtn).onClick = Reduce;
            UIEventListener.Get(reduceBtn).onPress = ReducePress;
            maxBtn = rootTransform.Find("shopPanel/desc/maxBtn").gameObject;
            UIEventListener.Get(maxBtn).onClick = ClickMaxBtn;

            skillPageBtn = rootTransform.Find("switchBtns/skillBtn").gameObject;
            UIEventListener.Get(skillPageBtn).onClick = OpenSkillPanel;
            skillPanelObj = rootTransform.Find("skillPanel").gameObject;

            UIEventListener.Get(rootTransform.Find("Static/ButtonClose").gameObject).onClick = delegate (GameObject _go) { UIManager.Instance.CloseScene(this); };
            Init();
        }

        /// <summary>
        /// Builds one row per entry by cloning the template item under the grid. Rows are appended,
        /// not reused, so a second call would add a second set of rows.
        /// </summary>
        private void Init()
        {
            if (allShop == null)
            {
                allShop = Cfgguildshop.GetAll();
            }
            contributeValue.text = GuildManager.Instance.selfContribute.ToString();
            //创建item 排序
            Cfgguildshop[] allShopCopy = new Cfgguildshop[allShop.Length];
            // Copy the array so the in-place sort below leaves allShop in config order.
            for (int i = 0; i < allShop.Length; i++)
            {
                allShopCopy[i] = allShop[i];
            }
            SortShop(allShopCopy);
            Transform itemClone = null;
            Cfgitem itemCfg = null;
            UISprite itemIconUi = null;
            UILabel itemNameUi = null;
            UISprite itemqualityUi = null;
            GameObject itemBtn = null;
            for (int i = 0; i < allShopCopy.Length; i++)
            {
                itemClone = NGUITools.AddChild(grid.gameObject, item).transform;
                itemClone.gameObject.SetActive(true);

                itemCfg = Cfgitem.Get(allShopCopy[i].itemID);
                // An entry whose item config is missing still gets a visible clone, but with no
                // icon, name, data or click handler.
                if (itemCfg != null)
                {
                    itemIconUi = itemClone.Find("item/icon").GetComponent<UISprite>();
                    itemqualityUi = itemClone.Find("item/Background").GetComponent<UISprite>();
                    itemNameUi = itemClone.Find("name").GetComponent<UILabel>();
                    itemNameUi.text = itemCfg.name;
                    itemNameUi.color = GoodsValue.GetColor(itemCfg.quality);

                    itemBtn = itemClone.Find("bg").gameObject;
                    UIResourPath.SetAllIcon(ResourceType.Item, itemIconUi, itemCfg.iconPath.ToString());
                    UIResourPath.SetQualityBgGrid(itemqualityUi, itemCfg.quality);
                    UICustomDataHolder.Get(itemBtn).data = allShopCopy[i];
                    UIEventListener.Get(itemBtn).onClick = ClickObj;
                    SetBuyState(itemClone, allShopCopy[i]);
                    // Only the first sorted entry is auto-selected, and only when its item config
                    // exists; selecting it fills the description pane.
                    if (i == 0)
                    {
                        ClickObj(itemBtn);
                    }
                }
            }
            // Lets the UIGrid lay out the new children on its next update.
            grid.repositionNow = true;
        }

        /// <summary>
        /// Comparison for List.Sort: ascending by id.
        /// </summary>
        private int SortShop(Cfgguildshop s1, Cfgguildshop s2)
        {
            return s1.id.CompareTo(s2.id);
        }

        /// <summary>
        /// Reorders the array in place: entries whose needLevel is at or below the guild level come
        /// first, then locked ones, each group sorted by id. Example: guild level 3 with entries
        /// (id 5, need 1), (id 2, need 4), (id 3, need 2) gives ids 3, 5, 2. The two groups
        /// together hold every entry, so every slot of the array is overwritten.
        /// </summary>
        private void SortShop(Cfgguildshop[] list)
        {
            int guildLevel = GuildManager.Instance.guildLevel;
            List<Cfgguildshop> hasClearLevelShop = new List<Cfgguildshop>();
            List<Cfgguildshop> noClearLevelShop = new List<Cfgguildshop>();
            for (int i = 0; i < list.Length; i++)
            {
                if (list[i].needLevel <= guildLevel)
                {
                    hasClearLevelShop.Add(list[i]);
                    continue;
                }
                noClearLevelShop.Add(list[i]);
            }
            hasClearLevelShop.Sort(SortShop);
            noClearLevelShop.Sort(SortShop);
            for (int i = 0; i < hasClearLevelShop.Count; i++)
            {
                list[i] = hasClearLevelShop[i];
            }
            int count = hasClearLevelShop.Count;
            for (int i = 0; i < noClearLevelShop.Count; i++)
            {
                list[count + i] = noClearLevelShop[i];
            }
        }

        private void UpdateItem()
        {
            Transform clone = null;
            for (int i = 0; i < grid.transform.childCount; i++)
            {
                clone = grid.transform.GetChild(i);
                var shopE = UICustomDataHolder.Get(clone.gameObject).data;

            }
        }

        /// <summary>
        /// Uses the same unlock test as SortShop: an unlocked row shows its cost, and a locked one
        /// hides the cost and shows the localized text with needLevel filled in.
        /// </summary>
        private void SetBuyState(Transform item, Cfgguildshop shop)
        {
            GameObject lockTips = item.Find("lockTips").gameObject;
            GameObject cost = item.Find("cost").gameObject;
            int level = GuildManager.Instance.guildLevel;
            var contribute = GuildManager.Instance.selfContribute;
            if (level >= shop.needLevel)
            {
                lockTips.SetActive(false);
                cost.SetActive(true);
                cost.GetComponent<UILabel>().text = shop.cost.ToString();
                return;
            }
            cost.SetActive(false);
            lockTips.SetActive(true);
            lockTips.transform.GetComponent<UILabel>().text = string.Format(TextManager.GetText_S(TextDef.guild_clear_level), shop.needLevel);
        }

        /// <summary>
        /// Each rejection plays the same sound and stops: no selection, no shop data, a count that
        /// does not parse as uint, or a total cost above the player's contribution. Only then is a
        /// buy request sent with the shop id and count; the pane is not changed until
        /// UpdateAfterBuy.
        /// </summary>
        private void ClickGetBtn(GameObject obj)
        {
            if (currentClickItem == null)
            {
                EventSound.play(22);
                return;
            }
            Cfgguildshop shop = UICustomDataHolder.Get(currentClickItem).data as Cfgguildshop;
            if (shop == null)
            {
                EventSound.play(22);
                return;
            }

            // Empty or non-numeric text in the count field is rejected.
            uint count;
            if (!uint.TryParse(descItemCount.value, out count))
            {
                EventSound.play(22);
                return;
            }

            // Example: count 4 at cost 30 needs 120; with 100 contribution the buy is refused with
            // the not-enough message.
            if ((ulong)(count * shop.cost) > GuildManager.Instance.selfContribute)
            {
                EventSound.play(22);
                SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt, string.Format(TextManager.GetText_S(TextDef.notEnough), TextManager.GetText_S(TextDef.guild_contribute)), null);
                return;
            }

            GuildManager.Instance.RequestGuildShopBuy((uint)shop.id, count);
        }

        /// <summary>
        /// Resets the count to 1 and the cost to one unit's price. The contribution label is read
        /// from GuildManager, not from the message; the message only supplies the shop id used to
        /// find the price.
        /// </summary>
        public void UpdateAfterBuy(GS2U_Guild_ShopBuy_Ack msg)
        {
            Cfgguildshop shop = Cfgguildshop.Get((int)msg.m_id);
            if (shop == null) return;
            contributeValue.text = GuildManager.Instance.selfContribute.ToString();
            descItemCount.value = 1.ToString();
            descItemCost.text = shop.cost.ToString();
        }


        public void UpdateContribute()
        {
            contributeValue.text = GuildManager.Instance.selfContribute.ToString();
        }

        /// <summary>
        /// Moves the highlight from the previous row's select child to the new one and refreshes
        /// the description. Clicking the selected row again does nothing, so the typed count is
        /// kept.
        /// </summary>
        private void ClickObj(GameObject clickedRow)
        {
            if (clickedRow == currentClickItem)
                return;

            if (currentClickItem != null)
                currentClickItem.transform.parent.Find("select").gameObject.SetActive(false);

            currentClickItem = clickedRow;
            currentClickItem.transform.parent.Find("select").gameObject.SetActive(true);

            Cfgguildshop shop = UICustomDataHolder.Get(clickedRow).data as Cfgguildshop;
            UICustomDataHolder.Get(currentClickItem).data = shop;
            ShowItemDesc(shop);
        }

        /// <summary>
        /// Stops without touching the pane if the shop or its item config is missing. Each new
        /// selection resets the count to 1 and the cost to the unit price.
        /// </summary>
        private void ShowItemDesc(Cfgguildshop shop)
        {
            if (shop == null) return;
            Cfgitem itemCfg = Cfgitem.Get(shop.itemID);

            if (itemCfg == null) return;

            UIResourPath.SetAllIcon(ResourceType.Item, descItemIcon, itemCfg.iconPath.ToString());
            descItemName.text = itemCfg.name;
            descItemName.color = GoodsValue.GetColor(itemCfg.quality);
            descItemType.text = GoodsValue.GetItemType(itemCfg.itemType);
            descItemDesc.text = itemCfg.desc;
            descItemCount.value = 1.ToString();
            descItemCost.text = shop.cost.ToString();
        }

        /// <summary>
        /// A count that fails to parse is read as 0, so the first press makes it 1. At MaxCount the
        /// press is ignored. Example: count 3 at cost 20 becomes count 4 with a cost label of 80.
        /// </summary>
        private void Add(GameObject obj)
        {
            if (currentClickItem == null) return;
            Cfgguildshop shop = UICustomDataHolder.Get(currentClickItem).data as Cfgguildshop;
            if (shop == null) return;
            int count;
            int.TryParse(descItemCount.value, out count);
            if (count >= MaxCount) return;
            count++;
            descItemCount.value = count.ToString();
            descItemCost.text = (shop.cost * count).ToString();
        }

        private int pressCount = 0;

        /// <summary>
        /// Starts a one-second repeating timer on press and stops it on release; pressCount is
        /// shared with the reduce button and is reset either way.
        /// </summary>
        private void AddPress(GameObject obj, bool isPressed)
        {
            if (isPressed)
            {
                pressCount = 0;
                InvokeRepeating("AddCountDown", 0, 1);
            }
            else
            {
                pressCount = 0;
                CancelInvoke("AddCountDown");
            }
        }

        /// <summary>
        /// The first call comes at once and each call increments pressCount until it reaches 5, so
        /// the sixth call, about five seconds into a hold, sets the count to GetMaxCount and stops
        /// the timer.
        /// </summary>
        private void AddCountDown()
        {
            if (pressCount < 5)
            {
                pressCount++;
                return;
            }

            pressCount = 0;
            Cfgguildshop shop = null;
            ulong count = GetMaxCount(ref shop);
            descItemCount.value = count.ToString();
            // GetMaxCount fills shop through its ref parameter; it stays null when nothing usable
            // is selected, so the cost shows 0.
            descItemCost.text = shop == null ? "0" : (count * (ulong)shop.cost).ToString();

            CancelInvoke("AddCountDown");
        }

        /// <summary>
        /// A count that fails to parse is read as 0 and, like 1, is left unchanged; otherwise the
        /// count drops by one and the cost label is recalculated.
        /// </summary>
        private void Reduce(GameObject obj)
        {
            if (currentClickItem == null) return;
            Cfgguildshop shop = UICustomDataHolder.Get(currentClickItem).data as Cfgguildshop;
            if (shop == null) return;
            int count;
            int.TryParse(descItemCount.value, out count);
            if (count <= 1) return;
            count--;
            descItemCount.value = count.ToString();
            descItemCost.text = (shop.cost * count).ToString();
        }

        private void ReducePress(GameObject obj, bool isPressed)
        {
            if (isPressed)
            {
                pressCount = 0;
                InvokeRepeating("ReduceCountDown", 0, 1);
            }
            else
            {
                pressCount = 0;
                CancelInvoke("ReduceCountDown");
            }
        }

        /// <summary>
        /// Same five-tick delay as AddCountDown, but a long hold resets the count to 1 and shows
        /// one unit's price, or 0 when there is no usable selection.
        /// </summary>
        private void ReduceCountDown()
        {
            if (pressCount < 5)
            {
                pressCount++;
                return;
            }

            pressCount = 0;
            descItemCount.value = "1";
            CancelInvoke("ReduceCountDown");
            if (currentClickItem == null)
            {
                descItemCost.text = "0";
                return;
            }
            Cfgguildshop shop = UICustomDataHolder.Get(currentClickItem).data as Cfgguildshop;
            if (shop == null)
            {
                descItemCost.text = "0";
                return;
            }
            descItemCost.text = shop.cost.ToString();
        }

        /// <summary>
        /// Sets the count to the most the contribution affords, capped at MaxCount and at least 1.
        /// Example: contribution 250 at cost 30 gives 8 and a cost label of 240.
        /// </summary>
        private void ClickMaxBtn(GameObject obj)
        {
            if (currentClickItem == null) return;
            Cfgguildshop shop = UICustomDataHolder.Get(currentClickItem).data as Cfgguildshop;
            if (shop == null) return;

            ulong count = GetMaxCount(ref shop);
            descItemCount.value = count.ToString();
            descItemCost.text = ((ulong)shop.cost * count).ToString();
        }

        /// <summary>
        /// Clamps a typed number into the range from 1 to the max affordable and writes it back.
        /// Text that is not a ulong is left as typed; ClickGetBtn refuses it later. The new
        /// Cfgguildshop only fills the ref argument, which GetMaxCount replaces when a row is
        /// selected.
        /// </summary>
        private void InputChanged()
        {
            Cfgguildshop shop = new Cfgguildshop();
            ulong count = GetMaxCount(ref shop);
            ulong typedCount = 0;
            if (ulong.TryParse(descItemCount.value, out typedCount))
            {
                if (typedCount < 1)
                    typedCount = 1;
                else if (typedCount > count)
                    typedCount = count;
                descItemCount.value = typedCount.ToString();
            }
        }

        /// <summary>
        /// Returns 1 when there is no selection or no shop data. Otherwise divides the contribution
        /// by the unit cost with integer division and clamps the result to 1..MaxCount. Examples:
        /// 10 contribution at cost 30 gives 0, raised to 1; 500000 at cost 10 gives 50000, lowered
        /// to 9999.
        /// </summary>
        private ulong GetMaxCount(ref Cfgguildshop shop)
        {
            if (currentClickItem == null)
                return 1;
            shop = UICustomDataHolder.Get(currentClickItem).data as Cfgguildshop;
            if (shop == null)
                return 1;
            ulong contribute = GuildManager.Instance.selfContribute;
            ulong affordable = contribute / (ulong)shop.cost;
            affordable = affordable <= 0 ? 1 : affordable >= MaxCount ? MaxCount : affordable;
            return affordable;
        }

        /// <summary>
        /// Shows the item tips popup for a GoodsInfoBase stored in the icon's data holder; other
        /// data types are ignored.
        /// </summary>
        private void ClickItem(GameObject itemIcon)
        {
            GoodsInfoBase goods = UICustomDataHolder.Get(itemIcon).data as GoodsInfoBase;
            if (goods != null)
                BaseTips.Instance.TipsPanelShow((int)goods.m_id, itemIcon, true, null, null, null, true);
        }

        /// <summary>
        /// Attaches a GuildExchangePanel to the skill panel object on the first click; later clicks
        /// keep the existing one.
        /// </summary>
        private void OpenSkillPanel(GameObject obj)
        {
            if (skillPanel == null)
                skillPanel = UnityUtils.RequireComponent<GuildExchangePanel>(skillPanelObj);
        }


        /// <summary>
        /// Stops the plus button's hold timer when the scene is torn down.
        /// </summary>
        protected override void OnPreDestroy()
        {
            CancelInvoke("AddCountDown");
        }
    }
}
