/*
 * Builds the sell tab of the trading screen, which has a grid of the player's sellable goods and a
 * list of their own items on the shelf. Awake adds three child pages (shelf, specified sell and
 * number input) and subscribes to trade and goods signals. Each OnEnable asks BussyManager for the
 * player's trades and rebuilds the sellable grid. A coroutine fills that grid from six inventory
 * sources, while Query_Selfs replies repaint the on-shelf list, newest first. Clicking a row in
 * either list opens the shelf page with that item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Network.Messages;
using Database;
using Goods;
using Common;
using Rune;
using Game;

namespace Bussiness
{
    public class BussySell : MonoBehaviour
    {
        /// <summary>
        /// Row containers and the count label, found under fixed child paths in Awake. Rows in both
        /// lists are reused by index, and any extra rows are cloned from child 0.
        /// </summary>
        Transform m_onShelfList;
        Transform m_canSellList;
        UILabel m_onShelfNum;

        BussyShelf m_shelfPage;
        BussySpecifiedSell m_specifiedSell;
        BussyNumberInput m_numberInput;

        /// <summary>
        /// Last self-trade reply. OpTradeResult keeps it so it can repaint the on-shelf list
        /// without sending a new request.
        /// </summary>
        GS2U_QueryTrade m_data;
        GameObject m_desc;

        /// <summary>
        /// Set at the end of Awake, so OnEnable acts only once the child pages and signal handlers
        /// exist.
        /// </summary>
        bool hasLoaded;

        /// <summary>
        /// Shelf capacity shown on the right-hand side of the count label. It is read from the
        /// goods value table under "normal_sellnum", with 6 passed as the second argument.
        /// </summary>
        int m_maxTrandeNum { get { return GoodsValue.GetInt("normal_sellnum", 6); } }

        void Awake()
        {
            m_desc = transform.Find("BG/Desc").gameObject;
            m_onShelfNum = transform.Find("BG/BG_Left/Value").GetComponent<UILabel>();
            m_onShelfList = transform.Find("OnShelf");
            m_canSellList = transform.Find("CanSell");

            //init page
            BussyPanel panel = UIManager.Instance.FindUISceneByType<BussyPanel>(false);
            // The node held by BussyPanel is cloned in as the first sellable row. SetCanSell and
            // CreateList clone child 0 of this list for extra rows, so the list needs at least one
            // child.
            if (panel != null && panel.M_Node != null)
            {
                GameObject orginalItem = panel.M_Node as GameObject;
                GameObject item = GameObject.Instantiate(orginalItem);
                item.transform.parent = m_canSellList;
                item.transform.localScale = Vector3.one;
                item.transform.localPosition = Vector3.zero;
            }
            GameObject go = transform.Find("Shelf").gameObject;
            // The child pages are added as components at run time and given this panel as
            // parentPanel, so they can call back into it.
            m_shelfPage = go.AddComponent<BussyShelf>();
            m_shelfPage.parentPanel = this;

            go = transform.Find("SpecifiedSell").gameObject;
            m_specifiedSell = go.AddComponent<BussySpecifiedSell>();
            m_specifiedSell.parentPanel = this;
            // Name searches from the specified-sell page are passed on to the shelf page through
            // SpecifiedSell.
            m_specifiedSell.OnSpecifiedSell += SpecifiedSell;

            go = transform.Find("NumberInput").gameObject;
            m_numberInput = go.AddComponent<BussyNumberInput>();
            m_numberInput.parentPanel = this;

            // Handlers are attached here once and detached in OnDestroy. The two sets must stay in
            // step, or the signals would keep calling a destroyed panel.
            InitEvent();
            hasLoaded = true;
        }

        void Start()
        {

        }

        void OnEnable()
        {
            if (hasLoaded)
            {
                // Each time the tab is shown, the player's own trades are requested, and the reply
                // arrives in QueryTrade. The sellable grid is then rebuilt and all three child
                // pages are closed.
                Singleton<BussyManager>.Instance.RequestSelfTrader();
                SetCanSell();
                m_shelfPage.gameObject.SetActive(false);
                m_numberInput.gameObject.SetActive(false);
                m_specifiedSell.gameObject.SetActive(false);
            }
        }

        void Update()
        {

        }

        void OnDestroy()
        {
            Sig.trade.slot_QueryTradeList -= QueryTrade;
            Sig.trade.slot_QueryTradeInfo -= QueryTradeInfo;
            Sig.trade.slot_OpTradeResult -= OpTradeResult;
            Sig.goods.slot_GoodsUpdateOne -= OnGoodsUpdateOne;
        }

        void InitEvent()
        {
            Sig.trade.slot_QueryTradeList += QueryTrade;
            Sig.trade.slot_QueryTradeInfo += QueryTradeInfo;
            Sig.trade.slot_OpTradeResult += OpTradeResult;
            Sig.goods.slot_GoodsUpdateOne += OnGoodsUpdateOne;
        }

        /// <summary>
        /// Gathers every candidate item, starts CreateList on them, and then pads the grid with
        /// empty slots.
        /// </summary>
        void SetCanSell()
        {
            var equipBag = Singleton<BackpackInfoManager>.Instance.GetBaseInfo(ContainerType.Item_Location_Equip_Bag);
            var bag = Singleton<BackpackInfoManager>.Instance.GetBaseInfo(ContainerType.Item_Location_Bag);
            var petBag = Singleton<BackpackInfoManager>.Instance.GetBaseInfo(ContainerType.Item_Location_Pet_Bag);
            var materialBag = Singleton<BackpackInfoManager>.Instance.GetBaseInfo(ContainerType.Item_Location_Material_Bag);
            var furBag = Singleton<BackpackInfoManager>.Instance.GetBaseInfo(ContainerType.Item_Location_Furniture);
            var runeBag = Singleton<RuneManager>.Instance.GetUnBindBagRuneInfoX();
            // The grid keeps the order in which these ranges are added: equip bag, main bag, pet
            // bag, material bag, furniture, then unbound runes.
            List<GoodsInfoBase> sellableGoods = new List<GoodsInfoBase>();
            // A rebuild that is already running is stopped first, so two coroutines never write
            // rows at once. m_index is reset because CreateList counts rows from it.
            if (m_createList != null)
            {
                StopCoroutine(m_createList);
            }
            m_index = 0;
            sellableGoods.AddRange(equipBag);
            sellableGoods.AddRange(bag);
            sellableGoods.AddRange(petBag);
            sellableGoods.AddRange(materialBag);
            sellableGoods.AddRange(furBag);
            sellableGoods.AddRange(runeBag);

            // StartCoroutine runs CreateList right away up to its first yield, so m_index already
            // counts the rows filled when the padding loop starts. Example: with eight sellable
            // items the coroutine pauses after five, so padding starts at index 5 and the
            // coroutine later overwrites rows 5 to 7.
            m_createList = StartCoroutine(CreateList(sellableGoods));

            Transform go = null;
            for (int i = m_index; i < 42; i++)			//列表固定限制为42个
            {
                if (i < m_canSellList.childCount)
                {
                    go = m_canSellList.GetChild(i);
                }
                else
                {
                    go = GameObject.Instantiate(m_canSellList.GetChild(0).gameObject, m_canSellList).transform;
                }
                go.name = m_index.ToString();
                go.gameObject.SetActive(true);
                GoodsNodeInfo goods = go.GetComponent<GoodsNodeInfo>();
                UIEventListener listener = UIEventListener.Get(go.gameObject);
                listener.onClick -= OnClick_CanSellGoods;
                listener.onClick += OnClick_CanSellGoods;
                // Empty slots carry no parameter, so OnClick_CanSellGoods ignores clicks on them.
                // The handler is removed before it is added, so a reused row never holds it twice.
                listener.parameter = null;

                goods.UpdateData(null, null);
            }
           
            UIGrid canSellGrid = m_canSellList.GetComponent<UIGrid>();
            if (canSellGrid != null)
            {
                canSellGrid.Reposition();
            }
            UIScrollView canSellScrollView = m_canSellList.GetComponent<UIScrollView>();
            if (canSellScrollView != null)
            {
                canSellScrollView.ResetPosition();
            }
        }

        int m_index;
        Coroutine m_createList;
        /// <summary>
        /// Hides every row, then fills rows in order with the items that pass the filters. Each
        /// item is attached as its row's click parameter, and m_index advances by one per row
        /// filled.
        /// </summary>
        IEnumerator CreateList(List<GoodsInfoBase> ary)
        {
            //check before create
            for (int n = 0; n < m_canSellList.childCount; n++)
            {
                m_canSellList.GetChild(n).gameObject.SetActive(false);
            }
            if (ary != null)
            {
                // Threshold from the goods value table. Items whose config quality or equipment
                // QualityType is below it are skipped, as are bound or locked items and items that
                // match the trade-operation test below.
                int quality = GoodsValue.GetInt("bussy_equipment_quality", 0);
                Transform go = null;
                for (int i = 0; i < ary.Count; i++)
                {
                    GoodsInfoBase data = ary[i];
                    if (data.isBind || data.isLock)
                    {
                        continue;
                    }
                    Database.Cfgitem item = Database.Cfgitem.GetFromDict((int)data.m_id);
                    if (item != null && (item.quality < quality
                        || (item.operate & (int)OperateType.Item_OpType_Trade) > 1))
                    {
                        continue;
                    }
                    Cfgequipment equip = Cfgequipment.GetFromDict((int)data.m_id);
                    if (equip != null && equip.QualityType < quality)
                    {
                        continue;
                    }
                    if (m_index < m_canSellList.childCount)
                    {
                        go = m_canSellList.GetChild(m_index);
                    }
                    else
                    {
                        go = GameObject.Instantiate(m_canSellList.GetChild(0).gameObject, m_canSellList).transform;
                    }
                    go.name = m_index.ToString();
                    go.gameObject.SetActive(true);
                    m_index++;
                    GoodsNodeInfo goods = go.GetComponent<GoodsNodeInfo>();
                    UIEventListener listener = UIEventListener.Get(goods.gameObject);
                    listener.parameter = data;
                    listener.onClick -= OnClick_CanSellGoods;
                    listener.onClick += OnClick_CanSellGoods;
                    goods.UpdateData(null, null);
                    // Pauses until the end of the frame whenever m_index reaches 5, 11, 17 and so
                    // on, which spreads row creation over several frames.
                    if (m_index % 6 == 5)
                    {
                        yield return new WaitForEndOfFrame();
                    }
                }
                // The grid and scroll view are laid out again after the last row, because the
                // layout done in SetCanSell only covered the rows present at the first pause.
                UIGrid onShelfGrid = m_canSellList.GetComponent<UIGrid>();
                if (onShelfGrid != null)
                {
                    onShelfGrid.Reposition();
                }
                UIScrollView scrollView = m_canSellList.GetComponent<UIScrollView>();
                if (scrollView != null)
                {
                    scrollView.ResetPosition();
                }
            }
        }



        public void ShowNumberInput()
        {
            m_numberInput.gameObject.SetActive(true);
        }

        public void ShowSpecifiedSell()
        {
            m_specifiedSell.gameObject.SetActive(true);
        }

        public void ShowOnShelf()
        {
            m_shelfPage.gameObject.SetActive(true);
        }

        /// <summary>
        /// Opens the shelf page and passes it the total price. Nothing happens if the shelf page
        /// was never created.
        /// </summary>
        public void SetSellPrice(int total)
        {
            if (m_shelfPage != null)
            {
                m_shelfPage.gameObject.SetActive(true);
                m_shelfPage.SetPrice(total);
            }
        }

        //search
        void QueryTrade(GS2U_QueryTrade msg)
        {
            // Only replies for the player's own trades are handled here, and other query kinds are
            // ignored.
            if (msg.m_opCode != (byte)GS2U_QueryTrade.E_OpCode.Query_Selfs)
            {
                return;
            }
            m_data = msg;

            // Every row is hidden and its toggle highlight cleared, so rows left over from a
            // longer earlier list stay out of view.
            for (int i = 0; i < m_onShelfList.childCount; i++)
            {
                m_onShelfList.GetChild(i).GetComponent<UIToggle>().activeSprite.alpha = 0;
                m_onShelfList.GetChild(i).gameObject.SetActive(false);
            }

            // An empty or missing list shows the description text and leaves all rows hidden. The
            // count label shows zero in that case.
            bool isNull = m_data == null || m_data.m_queryTradeList == null || m_data.m_queryTradeList.Count == 0;
            m_desc.SetActive(isNull);
            if (!isNull)
            {
                // Sorted in place with TradeListComparer, so m_data keeps the newest-first order
                // for later repaints.
                m_data.m_queryTradeList.Sort(new TradeListComparer());
            }
            else
            {
                m_onShelfNum.text = "0/" + m_maxTrandeNum;
                return;
            }
            int n = 0;
            Transform go = null;
            // Example: three trades on the shelf with a capacity of 6 show "3/6".
            m_onShelfNum.text = m_data.m_queryTradeList.Count + "/" + m_maxTrandeNum;
            for (int i = 0; i < m_data.m_queryTradeList.Count; i++)
            {
                if (n < m_onShelfList.childCount)
                {
                    go = m_onShelfList.GetChild(n);
                }
                else
                {
                    go = GameObject.Instantiate(m_onShelfList.GetChild(0).gameObject, m_onShelfList).transform;
                }
                go.gameObject.SetActive(true);
                QueryTradeList selfTrader = m_data.m_queryTradeList[i];
                BussyItem item = go.transform.Find("BussyItem").GetComponent<BussyItem>();
                // The trade is stored on the BussyItem child rather than on the row itself, and
                // OnClick_OnShelfGoods reads it back from there.
                UIEventListener.Get(item.gameObject).parameter = selfTrader;
                item.UpdateData();
                UIEventListener.Get(go.gameObject).onClick -= OnClick_OnShelfGoods;
                UIEventListener.Get(go.gameObject).onClick += OnClick_OnShelfGoods;

                UILabel price = go.Find("Price").GetComponent<UILabel>();
                UILabel checkPrice = go.Find("BussyItem/Selected/Price").GetComponent<UILabel>();
                price.text = selfTrader.m_diamond.ToString();
                checkPrice.text = selfTrader.m_diamond.ToString();

                n++;
            }
            UIGrid onShelfGrid = m_onShelfList.GetComponent<UIGrid>();
            if (onShelfGrid != null)
            {
                onShelfGrid.Reposition();
            }
            UIScrollView scrollView = m_onShelfList.GetComponent<UIScrollView>();
            if (scrollView != null)
            {
                scrollView.ResetPosition();
            }
        }

        void QueryTradeInfo(GS2U_QueryTradeInfo msg)
        {

        }

        void OpTradeResult(GS2U_OpTradeResult msg)
        {
            //refresh self trade
            if (msg.m_opCode == (byte)GS2U_QueryTrade.E_OpCode.Query_Selfs
                && m_data != null
                && (m_data.m_queryTradeList != null))
            {
                // A result whose order ID is found in the cached list repaints the list from
                // m_data, the cached reply, without new server data. Orders not in the list leave
                // it untouched.
                for (int i = 0; i < m_data.m_queryTradeList.Count; i++)
                {
                    var trade = m_data.m_queryTradeList[i];
                    if (trade != null && trade.m_orderID == msg.m_orderID)
                    {
                        QueryTrade(m_data);
                        break;
                    }
                }
            }
        }

        void SpecifiedSell(string name)
        {
            m_shelfPage.SpecifiedSell(name);
        }
        //search-end

        void OnGoodsUpdateOne(byte bagType, byte index)
        {
            // Any single-slot change in any bag rebuilds the whole sellable grid, and the bag type
            // and index are not used.
            SetCanSell();
        }

        void OnClick_CanSellGoods(GameObject go)
        {
            // The parameter is null for padding slots, so the click does nothing for them.
            GoodsInfoBase info = UIEventListener.Get(go).parameter as GoodsInfoBase;
            if (info == null)
            {
                return;
            }

            m_shelfPage.gameObject.SetActive(true);
            m_shelfPage.SetInfo(info, BussyShelf.OpenType.CanSellGoods);
        }

        void OnClick_OnShelfGoods(GameObject go)
        {
            // The trade is read from the BussyItem child, and on-shelf rows are opened with the
            // same OpenType as sellable goods.
            QueryTradeList data = UIEventListener.Get(go.transform.Find("BussyItem").gameObject).parameter as QueryTradeList;
            if (data == null)
            {
                return;
            }
            m_shelfPage.gameObject.SetActive(true);
            m_shelfPage.SetInfo(data, BussyShelf.OpenType.CanSellGoods);
        }

        /// <summary>
        /// Orders on-shelf trades by m_putTime, with the newest first.
        /// </summary>
        class TradeListComparer : IComparer<QueryTradeList>
        {
            #region IComparer<QueryTradeList> Members

            public int Compare(QueryTradeList x, QueryTradeList y)
            {
                // Example: x put at 100 and y at 200 give 100, a positive result, so x is placed
                // after y.
                return (int)(y.m_putTime - x.m_putTime);
            }

            #endregion
        }
    }
}
