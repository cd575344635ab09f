/*
 * Drives a trading-house purchase screen in two steps: a category list built from tree entries,
 * then a paged goods list fetched through BussyManager, plus a confirmation popup for buying one
 * listing. Choosing a category resets the filters and sends a query. The list reply and the
 * total-count reply arrive as trade signals and are kept only when their op code matches m_opCode.
 * Each server reply holds up to sixty listings, shown six at a time, so next and previous clicks
 * either redraw from the cached reply or ask for an adjacent server page. Awake looks up every
 * child node and subscribes the signal handlers that OnDestroy removes.
 */
namespace Bussiness
{
    using Common;
    using Database;
    using Game;
    using PelnoTra;
    using Locale;
    using Network;
    using Network.Messages;
    using System;
    using System.Collections.Generic;
    using UICommon;
    using UnityEngine;

    public class BussyBuy : MonoBehaviour
    {
        private Transform m_subPage;
        private Transform m_goodsPage;
        private Transform m_subList;
        private UILabel m_subTitle;
        private Transform m_goodsList;
        /// <summary>
        /// Rows shown per local screen. Multiplied by m_eachRequestPageCount it also sets how many
        /// listings one query asks for (6 × 10 = 60).
        /// </summary>
        private byte m_eachPageShowNumber = 6;
        /// <summary>
        /// Local screens served from one server reply; m_localPage wraps around this count before
        /// another server page is requested.
        /// </summary>
        private int m_eachRequestPageCount = 10;
        private TradeType m_bussyType = TradeType.TradeTypeDiamond;
        /// <summary>
        /// Tag sent with each query and compared against every incoming trade signal, so replies
        /// carrying a different op code are ignored here.
        /// </summary>
        private byte m_opCode = 1;
        /// <summary>
        /// Search filters use -1 when unset. ResetSearchData returns all of them to -1, and the
        /// career and level bounds are never set to anything else in this class.
        /// </summary>
        private int m_itemClass = -1;
        private List<sbyte> m_itemTypeList = new List<sbyte>();
        private int m_itemSubType = -1;
        private int m_career = -1;
        private int m_minLv = -1;
        private int m_maxLv = -1;
        private int m_quality = -1;
        private UILabel m_page;
        private GameObject m_prePageBtn;
        private GameObject m_nextPageBtn;
        private int m_serverTotalPage;
        private int m_localTotalPage;
        /// <summary>
        /// Page number of the server reply cached in m_data, taken from its m_pageNumber.
        /// </summary>
        private int m_serverPage;
        /// <summary>
        /// One-based screen within the cached reply, from 1 to m_eachRequestPageCount.
        /// </summary>
        private int m_localPage = 1;
        private GameObject m_priceSort;
        private bool m_isPriceUp = true;
        private GameObject m_totalSort;
        private bool m_isTotalUp = true;
        /// <summary>
        /// Last accepted list reply; paging clicks and trade results redraw from it without a new
        /// request.
        /// </summary>
        private GS2U_QueryTrade m_data;
        /// <summary>
        /// Latest total-count reply. Page totals and the page label are only updated once it has
        /// arrived.
        /// </summary>
        private GS2U_QueryTradeInfo m_tradeInfo;
        private QueryTradeList m_selectGoodsInfo;
        private GameObject m_buySubPage;
        private UISprite m_goodsQuality;
        private UISprite m_goodsIcon;
        private GameObject m_goodsPiece;
        private UILabel m_goodsName;
        private UILabel m_goodsNum;
        private UILabel m_goodsPrice;
        private UILabel m_goodsTotal;
        private UILabel m_diamond;
        private GameObject m_tip;
        /// <summary>
        /// Set at the end of Awake; SetSubList does nothing until then, because the cached child
        /// references would still be null.
        /// </summary>
        private bool hasLoaded;

        /// <summary>
        /// Caches child nodes by fixed path names, so renaming any of them in the prefab makes
        /// these lookups fail. Events are wired before the pages are toggled, and the screen starts
        /// on the category list with the goods page and buy popup hidden.
        /// </summary>
        private void Awake()
        {
            this.m_subPage = base.transform.Find("SubList");
            this.m_subList = this.m_subPage.Find("List");
            this.m_subTitle = this.m_subPage.Find("Title").GetComponent<UILabel>();
            this.m_goodsPage = base.transform.Find("Goods");
            this.m_goodsList = this.m_goodsPage.Find("List");
            this.m_priceSort = this.m_goodsPage.Find("Titles/Price/Sort").gameObject;
            this.m_totalSort = this.m_goodsPage.Find("Titles/Total/Sort").gameObject;
            this.m_page = base.transform.Find("Page/Input/Label").GetComponent<UILabel>();
            this.m_prePageBtn = base.transform.Find("Page/Pre").gameObject;
            this.m_nextPageBtn = base.transform.Find("Page/Next").gameObject;
            this.m_buySubPage = base.transform.Find("Buy").gameObject;
            Transform child = this.m_buySubPage.transform.Find("Item");
            this.m_goodsQuality = child.Find("BG").GetComponent<UISprite>();
            this.m_goodsIcon = child.Find("Icon").GetComponent<UISprite>();
            this.m_goodsPiece = child.Find("piece").gameObject;
            this.m_goodsName = child.Find("Name").GetComponent<UILabel>();
            this.m_goodsNum = child.Find("Num").GetComponent<UILabel>();
            this.m_goodsPrice = child.Find("Price").GetComponent<UILabel>();
            this.m_goodsTotal = child.Find("Total").GetComponent<UILabel>();
            this.m_diamond = this.m_buySubPage.transform.Find("Diamond/Value").GetComponent<UILabel>();
            this.m_tip = this.m_goodsPage.Find("Tip").gameObject;
            this.InitEvent();
            this.m_subPage.gameObject.SetActive(true);
            this.m_goodsPage.gameObject.SetActive(false);
            this.m_buySubPage.SetActive(false);
            this.hasLoaded = true;
        }

        private void OnClick_BuyGoods(GameObject go)
        {
            // With no listing chosen, only a prompt is shown and nothing is bought.
            if (this.m_selectGoodsInfo == null)
            {
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.trade_choiceTip), null, null, 0, MsgPriority.Low, true, true);
            }
            else
            {
                // The confirm delegate reads m_selectGoodsInfo when it is pressed, not when the
                // dialog opens, so it buys whichever listing is selected at that moment, then
                // closes the buy popup. Cancel carries no action.
                ButtonInformation cancelBtn = new ButtonInformation();
                ButtonInformation confirmBtn = new ButtonInformation {
                    buttonName = Singleton<TextManager>.Instance.GetTextConfirm(),
                    buttonFunc = delegate {
                        Singleton<BussyManager>.Instance.BuyGoods(this.m_selectGoodsInfo);
                        this.m_buySubPage.SetActive(false);
                    }
                };
                cancelBtn.buttonName = Singleton<TextManager>.Instance.GetTextCancel();
                cancelBtn.buttonFunc = null;
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, TextManager.GetText_S(TextDef.trade_buyTip), confirmBtn, cancelBtn, 0, MsgPriority.Low, true, true);
            }
        }

        private void OnClick_CloseBuySubPage(GameObject go)
        {
            this.m_buySubPage.gameObject.SetActive(false);
        }

        private void OnClick_Goods(GameObject go)
        {
            // The listing comes from the parameter QueryTrade stored on the row's BussyItem child,
            // not from the clicked row itself.
            this.m_selectGoodsInfo = UIEventListener.Get(go.transform.Find("BussyItem").gameObject).parameter as QueryTradeList;
            this.SetBuySubPage();
        }

        private void OnClick_NetPage(GameObject go)
        {
            // Moving past the last local screen wraps to screen 1 and requests the next server
            // page, clamped to m_serverTotalPage; otherwise the next six rows are drawn from the
            // cached reply. Example: on server page 2, screen 10, a click sets screen 1 and
            // requests page 3, so the label reads 21 once that reply arrives.
            this.m_localPage++;
            if (this.m_localPage > this.m_eachRequestPageCount)
            {
                this.m_localPage = 1;
                Singleton<BussyManager>.Instance.RquestNextPage(Mathf.Min(this.m_serverTotalPage, this.m_serverPage + 1));
            }
            else
            {
                this.QueryTrade(this.m_data);
            }
        }

        private void OnClick_PrePage(GameObject go)
        {
            // Stepping below screen 1 requests the previous server page, never below 1, and moves
            // to the last local screen so the end of that page is shown; otherwise the previous
            // six rows are redrawn from the cache.
            this.m_localPage--;
            if (this.m_localPage < 1)
            {
                Singleton<BussyManager>.Instance.RquestNextPage(Mathf.Max(1, this.m_serverPage - 1));
                this.m_localPage = this.m_eachRequestPageCount;
            }
            else
            {
                this.QueryTrade(this.m_data);
            }
        }

        private void OnClick_PriceSort(GameObject go)
        {
            // The sort runs only when OperateCD.OpCdHandle allows it; when refused, the direction
            // and toggles stay as they are.
            if (OperateCD.OpCdHandle(9, true, 1.5f))
            {
                this.m_isPriceUp = !this.m_isPriceUp;
                if (this.m_isPriceUp)
                {
                    this.m_priceSort.transform.Find("Up").GetComponent<UIToggle>().SetValue(true);
                }
                else
                {
                    this.m_priceSort.transform.Find("Down").GetComponent<UIToggle>().SetValue(true);
                }
                // Sort key 6 is sent with 1 when m_isPriceUp is true and 2 otherwise, together
                // with the current server page.
                Singleton<BussyManager>.Instance.ResultSort(6, this.m_isPriceUp ? 1 : 2, this.m_serverPage);
            }
        }

        private void OnClick_TotalSort(GameObject go)
        {
            // Unlike the price sort, this toggle has no cooldown check. It sends key 5 with the
            // same 1 or 2 direction code.
            this.m_isTotalUp = !this.m_isTotalUp;
            if (this.m_isTotalUp)
            {
                this.m_totalSort.transform.Find("Up").GetComponent<UIToggle>().SetValue(true);
            }
            else
            {
                this.m_totalSort.transform.Find("Down").GetComponent<UIToggle>().SetValue(true);
            }
            Singleton<BussyManager>.Instance.ResultSort(5, this.m_isTotalUp ? 1 : 2, this.m_serverPage);
        }

        private void OnClick_Type(GameObject go)
        {
            // Only rows set up by SetSubList carry a tree entry as their parameter; a click on
            // anything else is ignored.
            Database.CfgbussyItemTree parameter = UIEventListener.Get(go).parameter as Database.CfgbussyItemTree;
            if (parameter != null)
            {
                // Filters are cleared first so type codes from an earlier category do not pile up
                // in m_itemTypeList. The query is then sent and the view switches to the goods
                // page, which fills once the reply signal arrives.
                this.ResetSearchData();
                this.m_itemClass = parameter.mainType;
                for (int i = 0; i < parameter.type.Length; i++)
                {
                    this.m_itemTypeList.Add((sbyte) parameter.type[i]);
                }
                this.m_itemSubType = parameter.subType;
                this.m_quality = parameter.quality;
                this.OnSearch();
                this.m_subPage.gameObject.SetActive(false);
                this.m_goodsPage.gameObject.SetActive(true);
            }
        }

        private void OnDestroy()
        {
            // Removes the three trade signal handlers added in InitEvent, so a destroyed panel no
            // longer receives replies.
            Sig.trade.slot_QueryTradeList -= new SigDef.QueryTradeList(this.QueryTrade);
            Sig.trade.slot_QueryTradeInfo -= new SigDef.QueryTradeInfo(this.QueryTradeInfo);
            Sig.trade.slot_OpTradeResult -= new SigDef.OpTradeResult(this.OpTradeResult);
        }

        private void InitEvent()
        {
            Sig.trade.slot_QueryTradeList += new SigDef.QueryTradeList(this.QueryTrade);
            Sig.trade.slot_QueryTradeInfo += new SigDef.QueryTradeInfo(this.QueryTradeInfo);
            Sig.trade.slot_OpTradeResult += new SigDef.OpTradeResult(this.OpTradeResult);
            // The close, buy and paging buttons add handlers with +=, while the two sort headers
            // replace any existing handler with =.
            UIEventListener.Get(this.m_buySubPage.transform.Find("Close").gameObject).onClick += new UIEventListener.VoidDelegate(this.OnClick_CloseBuySubPage);
            UIEventListener.Get(this.m_buySubPage.transform.Find("BuyBtn").gameObject).onClick += new UIEventListener.VoidDelegate(this.OnClick_BuyGoods);
            UIEventListener.Get(this.m_priceSort).onClick = new UIEventListener.VoidDelegate(this.OnClick_PriceSort);
            UIEventListener.Get(this.m_totalSort).onClick = new UIEventListener.VoidDelegate(this.OnClick_TotalSort);
            UIEventListener.Get(this.m_prePageBtn).onClick += new UIEventListener.VoidDelegate(this.OnClick_PrePage);
            UIEventListener.Get(this.m_nextPageBtn).onClick += new UIEventListener.VoidDelegate(this.OnClick_NetPage);
        }

        private void QueryTrade(GS2U_QueryTrade iMsg)
        {
            // Replies for other op codes are dropped entirely, leaving the cached data and the
            // view unchanged.
            if (this.m_opCode == iMsg.m_opCode)
            {
                this.m_data = iMsg;
                if (this.m_tradeInfo != null)
                {
                    // Page totals come from the total listing count. Example: 125 listings give
                    // ceil(125 / 60) = 3 server pages and ceil(125 / 6) = 21 screens. Zero
                    // listings give zero screens, which is raised to 1 so the label never reads
                    // "/0".
                    this.m_serverTotalPage = (int) Math.Ceiling(((double) this.m_tradeInfo.m_allNumber) / ((double) (this.m_eachPageShowNumber * this.m_eachRequestPageCount)));
                    this.m_localTotalPage = (int) Math.Ceiling(((double) this.m_tradeInfo.m_allNumber) / ((double) this.m_eachPageShowNumber));
                    if (this.m_localTotalPage < 1)
                    {
                        this.m_localTotalPage = 1;
                    }
                    this.m_serverPage = (int) this.m_data.m_pageNumber;
                    // The absolute screen number combines both levels: server page 2 at local
                    // screen 3 shows 3 + (2 - 1) × 10 = 13.
                    int shownPage = this.m_localPage + ((this.m_serverPage - 1) * this.m_eachRequestPageCount);
                    this.m_page.text = shownPage.ToString() + "/" + this.m_localTotalPage.ToString();
                    // With a single screen both buttons are hidden. Otherwise the first screen
                    // hides Previous, the last hides Next, and any screen between shows both.
                    if (this.m_localTotalPage == 1)
                    {
                        this.m_prePageBtn.SetActive(false);
                        this.m_nextPageBtn.SetActive(false);
                    }
                    else if (shownPage == 1)
                    {
                        this.m_prePageBtn.SetActive(false);
                        this.m_nextPageBtn.SetActive(true);
                    }
                    else if (shownPage == this.m_localTotalPage)
                    {
                        this.m_prePageBtn.SetActive(true);
                        this.m_nextPageBtn.SetActive(false);
                    }
                    else
                    {
                        this.m_prePageBtn.SetActive(true);
                        this.m_nextPageBtn.SetActive(true);
                    }
                }
                // Every row is hidden first, so rows from a longer earlier page do not stay
                // visible.
                for (int i = 0; i < this.m_goodsList.childCount; i++)
                {
                    this.m_goodsList.GetChild(i).gameObject.SetActive(false);
                }
                // The tip is shown when the reply has no list or an empty one, and then no rows
                // are drawn.
                bool noGoods = ((this.m_data == null) || (this.m_data.m_queryTradeList == null)) || (this.m_data.m_queryTradeList.Count == 0);
                this.m_tip.SetActive(noGoods);
                if (!noGoods)
                {
                    Transform child = null;
                    // Only the current screen's slice is drawn. Local screen 3 with 40 listings
                    // covers indices 12 to 17. On the last screen the end is clamped to the list
                    // length, so screen 7 covers 36 to 39.
                    int firstRow = (this.m_localPage - 1) * this.m_eachPageShowNumber;
                    int endRow = Mathf.Min(this.m_localPage * this.m_eachPageShowNumber, this.m_data.m_queryTradeList.Count);
                    for (int j = firstRow; j < endRow; j++)
                    {
                        // The child at the listing's index is reused. Beyond the existing
                        // children, child 0 is cloned as a template, so the list must keep at
                        // least one child; children before the slice stay hidden.
                        if (j < this.m_goodsList.childCount)
                        {
                            child = this.m_goodsList.GetChild(j);
                        }
                        else
                        {
                            child = UnityEngine.Object.Instantiate<GameObject>(this.m_goodsList.GetChild(0).gameObject, this.m_goodsList).transform;
                        }
                        child.gameObject.SetActive(true);
                        UnityUtils.Reset(child);
                        child.name = j.ToString();
                        QueryTradeList trade = iMsg.m_queryTradeList[j];
                        BussyItem goods = child.Find("BussyItem").GetComponent<BussyItem>();
                        UIEventListener listener = UIEventListener.Get(child.gameObject);
                        listener.onClick = new UIEventListener.VoidDelegate(this.OnClick_Goods);
                        // The listing is stored as the BussyItem's parameter before UpdateData
                        // runs; OnClick_Goods and the icon tip later read it from there.
                        UIEventListener.Get(goods.gameObject).parameter = trade;
                        goods.UpdateData();
                        // Clearing onClick before combining leaves exactly one handler, so a
                        // reused row does not stack tips. The handler reads the parameter at click
                        // time and shows an item tip, an equipment tip, or both if the item ID is
                        // found in both tables.
                        UIEventListener.Get(child.Find("BussyItem/Icon").gameObject).onClick = null;
                        UIEventListener.Get(child.Find("BussyItem/Icon").gameObject).onClick = (UIEventListener.VoidDelegate) Delegate.Combine(UIEventListener.Get(child.Find("BussyItem/Icon").gameObject).onClick, new UIEventListener.VoidDelegate(go => {
                            QueryTradeList parameter = UIEventListener.Get(goods.gameObject).parameter as QueryTradeList;
                            Cfgitem itemfromdict = Cfgitem.GetFromDict((int) parameter.m_itemID);
                            Cfgequipment equipment = Cfgequipment.GetFromDict((int) parameter.m_itemID);
                            if (itemfromdict != null)
                            {
                                Singleton<BaseTips>.Instance.TipsPanelShow(itemfromdict, goods.transform.Find("Icon").gameObject, false, null, null, null, true);
                            }
                            if (equipment != null)
                            {
                                Singleton<BaseTips>.Instance.TipsPanelShow((int) parameter.m_itemID, (int) parameter.m_quality, false, goods.transform.Find("Icon").gameObject);
                            }
                        }));
                        UILabel label = child.Find("Price").GetComponent<UILabel>();
                        // Unit price is the total divided by the stack count, and results under 1
                        // show as "< 1", for example 5 diamonds for a stack of 10. A stack count
                        // of zero or less skips the division and shows the total.
                        if (trade.m_pileCount > 0)
                        {
                            float unitPrice = (float) (trade.m_diamond / trade.m_pileCount);
                            label.text = (unitPrice >= 1f) ? unitPrice.ToString("0") : "< 1";
                        }
                        else
                        {
                            label.text = trade.m_diamond.ToString();
                        }
                        label = child.Find("Total").GetComponent<UILabel>();
                        label.text = trade.m_diamond.ToString();
                    }
                    // The grid and scroll view are optional. The grid repositions the rows and the
                    // scroll view returns to its start.
                    UIGrid grid = this.m_goodsList.GetComponent<UIGrid>();
                    if (grid != null)
                    {
                        grid.Reposition();
                    }
                    UIScrollView view = this.m_goodsList.GetComponent<UIScrollView>();
                    if (view)
                    {
                        view.ResetPosition();
                    }
                }
            }
        }

        private void QueryTradeInfo(GS2U_QueryTradeInfo msg)
        {
            // Stores the total-count reply for QueryTrade's page math. It does not redraw, so
            // totals change only with the next list reply.
            if (this.m_opCode == msg.m_opCode)
            {
                this.m_tradeInfo = msg;
            }
        }

        public void SetSubList(Database.CfgbussyItemTree info)
        {
            // Calls made before Awake finishes are ignored. A null entry skips the category list
            // and shows the goods page as it stands.
            if (this.hasLoaded)
            {
                if (info == null)
                {
                    this.m_subPage.gameObject.SetActive(false);
                    this.m_goodsPage.gameObject.SetActive(true);
                }
                else
                {
                    // A new category starts again at local screen 1.
                    this.m_localPage = 1;
                    for (int j = 0; j < this.m_subList.childCount; j++)
                    {
                        this.m_subList.GetChild(j).gameObject.SetActive(false);
                    }
                    this.m_subPage.gameObject.SetActive(true);
                    this.m_goodsPage.gameObject.SetActive(false);
                    this.m_subTitle.text = string.Format(TextManager.GetText_S(TextDef.bussy_choice), info.text);
                    // The group is the tens digit of order, so order 23 gives group 2, and that
                    // group's sub-entries are listed.
                    int parentGroup = info.order / 10;
                    List<Database.CfgbussyItemTree> subItems = Database.CfgbussyItemTree.GetSubItems(parentGroup);
                    if (subItems == null)
                    {
                        subItems = new List<Database.CfgbussyItemTree>();
                    }
                    Transform child = null;
                    // The loop starts at index 1, so entry 0 of the group gets no row. Entry i
                    // goes to child i - 1, with child 0 cloned when the list is short. The Color
                    // sprite is hidden for group 3, and the icon loads as equipment when mainType
                    // is 1.
                    for (int i = 1; i < subItems.Count; i++)
                    {
                        if (i <= this.m_subList.childCount)
                        {
                            child = this.m_subList.GetChild(i - 1);
                        }
                        else
                        {
                            child = UnityEngine.Object.Instantiate<GameObject>(this.m_subList.GetChild(0).gameObject, this.m_subList).transform;
                        }
                        child.gameObject.SetActive(true);
                        child.name = i.ToString();
                        UnityUtils.Reset(child);
                        child.transform.Find("Name").GetComponent<UILabel>().text = subItems[i].text;
                        UIResourPath.SetAllIcon(subItems[i].mainType == 1 ? ResourceType.Equip : ResourceType.Item, child.transform.Find("Icon").GetComponent<UISprite>(), subItems[i].icon.ToString());
                        UISprite colorSprite = child.Find("Color").GetComponent<UISprite>();
                        colorSprite.gameObject.SetActive(parentGroup != 3);
                        UIEventListener listener = UIEventListener.Get(child.gameObject);
                        listener.onClick = new UIEventListener.VoidDelegate(this.OnClick_Type);
                        // The tree entry is stored as the row's parameter for OnClick_Type to
                        // read.
                        listener.parameter = subItems[i];
                    }
                    this.m_subList.GetComponent<UIGrid>().Reposition();
                }
            }
        }

        private void OnSearch()
        {
            // Requests m_eachPageShowNumber × m_eachRequestPageCount listings (60) with the
            // current filters and op code. Results come back through the QueryTrade signal
            // handler.
            Singleton<BussyManager>.Instance.QueryTrade((int) this.m_bussyType, this.m_itemClass, this.m_itemTypeList, this.m_itemSubType, this.m_career, this.m_minLv, this.m_maxLv, this.m_quality, this.m_eachPageShowNumber * this.m_eachRequestPageCount, this.m_opCode);
        }

        private void OpTradeResult(GS2U_OpTradeResult msg)
        {
            // Listings are matched by m_orderID. The first match is removed from the cached reply
            // and the current screen is redrawn, and the loop stops there because the list has
            // just changed. m_tradeInfo is not updated, so page totals stay as last reported.
            if (((msg.m_opCode == this.m_opCode) && (this.m_data != null)) && (this.m_data.m_queryTradeList != null))
            {
                for (int i = 0; i < this.m_data.m_queryTradeList.Count; i++)
                {
                    QueryTradeList trade = this.m_data.m_queryTradeList[i];
                    if ((trade != null) && (trade.m_orderID == msg.m_orderID))
                    {
                        this.m_data.m_queryTradeList.Remove(trade);
                        this.QueryTrade(this.m_data);
                        break;
                    }
                }
            }
        }

        private void ResetSearchData()
        {
            this.m_career = -1;
            this.m_minLv = -1;
            this.m_maxLv = -1;
            this.m_quality = -1;
            this.m_itemClass = -1;
            this.m_itemSubType = -1;
            // Only the filters are reset; paging state and m_opCode are left alone.
            this.m_itemTypeList.Clear();
        }

        private void SetBuySubPage()
        {
            // The item table is checked before the equipment table, so an ID found in both shows
            // as an item. An ID found in neither closes the popup without filling it.
            if (this.m_selectGoodsInfo != null)
            {
                Cfgitem itemData = Cfgitem.GetFromDict((int) this.m_selectGoodsInfo.m_itemID);
                Cfgequipment equipData = Cfgequipment.GetFromDict((int) this.m_selectGoodsInfo.m_itemID);
                this.m_buySubPage.SetActive(true);
                string displayName = "";
                string iconName = "";
                ResourceType bigType = ResourceType.Item;
                this.m_goodsPiece.SetActive(false);
                if (itemData != null)
                {
                    // The piece marker shows only for items whose itemType equals 0x1c.
                    this.m_goodsPiece.SetActive(itemData.itemType == 0x1c);
                    displayName = itemData.name;
                    iconName = itemData.iconPath.ToString();
                    bigType = ResourceType.Item;
                    // Each branch replaces the icon's click handler. The equipment tip uses the
                    // selected listing's quality, read at click time.
                    UIEventListener.Get(this.m_goodsIcon.gameObject).onClick = null;
                    UIEventListener.Get(this.m_goodsIcon.gameObject).onClick = (UIEventListener.VoidDelegate) Delegate.Combine(UIEventListener.Get(this.m_goodsIcon.gameObject).onClick, new UIEventListener.VoidDelegate(delegate (GameObject go) {
                        Singleton<BaseTips>.Instance.TipsPanelShow(itemData, this.m_goodsIcon.gameObject, false, null, null, null, true);
                    }));
                }
                else if (equipData != null)
                {
                    displayName = equipData.Name;
                    iconName = equipData.Icon.ToString();
                    bigType = ResourceType.Equip;
                    UIEventListener.Get(this.m_goodsIcon.gameObject).onClick = null;
                    UIEventListener.Get(this.m_goodsIcon.gameObject).onClick = (UIEventListener.VoidDelegate) Delegate.Combine(UIEventListener.Get(this.m_goodsIcon.gameObject).onClick, new UIEventListener.VoidDelegate(delegate (GameObject go) {
                        Singleton<BaseTips>.Instance.TipsPanelShow(equipData.ID, (int) this.m_selectGoodsInfo.m_quality, false, this.m_goodsIcon.gameObject);
                    }));
                }
                else
                {
                    this.m_buySubPage.SetActive(false);
                    return;
                }
                UIResourPath.SetQualityBgGrid(this.m_goodsQuality, this.m_selectGoodsInfo.m_quality);
                UIResourPath.SetAllIcon(bigType, this.m_goodsIcon, iconName);
                this.m_goodsName.text = displayName;
                // Stacked listings show the count and a whole-number unit price, with "< 1" when
                // the total is smaller than the stack, for example 3 diamonds for 5. An unstacked
                // listing shows its total as the price.
                if (this.m_selectGoodsInfo.m_pileCount > 0)
                {
                    this.m_goodsNum.text = "X" + this.m_selectGoodsInfo.m_pileCount;
                    this.m_goodsPrice.text = (((int) (this.m_selectGoodsInfo.m_diamond / this.m_selectGoodsInfo.m_pileCount)) < 1) ? "< 1" : ((int) (this.m_selectGoodsInfo.m_diamond / this.m_selectGoodsInfo.m_pileCount)).ToString();
                }
                else
                {
                    this.m_goodsNum.text = "";
                    this.m_goodsPrice.text = this.m_selectGoodsInfo.m_diamond.ToString();
                }
                this.m_goodsTotal.text = this.m_selectGoodsInfo.m_diamond.ToString();
                // The player's current diamond balance is read from persistent role data.
                this.m_diamond.text = LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Diamond).ToString();
            }
        }

        private void Start()
        {
        }

        private void Update()
        {
        }
    }
}
