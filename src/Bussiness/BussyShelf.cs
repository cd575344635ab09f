/*
 * Drives the trade panel for listing one item for sale or for managing an order that is already
 * listed. Each public SetInfo overload first picks which button group to show, Shelf or Reshelf,
 * and binds m_total to that group's label. It then calls the private SetInfo(int), which draws the
 * item, shows other sellers' offers and requests fresh ones. In the Shelf group, the quantity is
 * set with a slider and Add/Sub buttons, and the total price is filled in from outside through
 * SetPrice. Sell and ReShelf send U2GS_PutTrade, UnShelf sends U2GS_DownTrade after a
 * confirmation, and each of these sends closes the panel.
 */
using System;
using UnityEngine;
using Common;
using UICommon;
using Locale;
using Network;
using Network.Messages;
using Array = System.Array;
using Goods;
using Database;

namespace Bussiness
{
    /// <summary>
    /// Single panel reused for both new listings and existing orders; which one it shows depends on
    /// the last SetInfo call.
    /// </summary>
    public class BussyShelf:MonoBehaviour
    {
        public BussySell parentPanel { set { m_parentPanel = value; } }

        private BussySell m_parentPanel;

        private Transform m_shelfNode;
        private Transform m_reshelfNode;
        private Transform m_otherList;
        /// <summary>
        /// Hint shown in place of the offers list when the reference reply has no offers.
        /// </summary>
        private GameObject m_desc;
        private UILabel m_nearestPrice;

        private UISprite m_quality;
        private UISprite m_icon;
        private Transform m_piece;
        private UILabel m_num;
        private UILabel m_name;
        private UILabel m_price;
        /// <summary>
        /// Re-bound by each public SetInfo to the Total/Value label of whichever group is active,
        /// so it must be set before the private SetInfo writes to it.
        /// </summary>
        private UILabel m_total;
        private UILabel m_sellNum;

        private GameObject m_numNode;
        private UIProgressBar m_progress;

        /// <summary>
        /// Largest count that can be sold: the stack size for goods, or the order's pile count.
        /// </summary>
        private int m_maxNum;
        /// <summary>
        /// Count that will be sent; the slider keeps it between 1 and m_maxNum.
        /// </summary>
        private int m_curSellNum;
        private GoodsInfoBase m_seletItem;
        /// <summary>
        /// Empty means no named buyer; OnClick_Sell uses this to choose the trade class.
        /// </summary>
        private string m_destRoleName = "";
        private QueryTradeList m_seletTrade;

        private OpenType m_curPage;
        
        /// <summary>
        /// True means the slider value sets m_curSellNum; Add and Sub clear it so their exact count
        /// is kept.
        /// </summary>
        private bool needChangeNumLabel = true;
        private bool hasLoaded;

        /// <summary>
        /// Looks up the nodes before InitEvent binds handlers; hasLoaded is set last so
        /// ReferenceItem does nothing until the lookups exist.
        /// </summary>
        void Awake()
        {
            m_desc = transform.Find("Desc").gameObject;
            m_shelfNode = transform.Find("Shelf");
            m_reshelfNode = transform.Find("Reshelf");

            m_otherList = transform.Find("Other");

            m_nearestPrice = transform.Find("NearestDeal/Price").GetComponent<UILabel>();

            m_quality = transform.Find("Item/Quality").GetComponent<UISprite>();
            m_icon = transform.Find("Item/Icon").GetComponent<UISprite>();
            m_piece = transform.Find("Item/piece");
            m_name = transform.Find("Item/Name").GetComponent<UILabel>();
            m_num = transform.Find("Item/Num").GetComponent<UILabel>();
            m_price = transform.Find("Item/Price").GetComponent<UILabel>();

            m_numNode = transform.Find("Shelf/Num").gameObject;
            m_progress = m_numNode.transform.Find("ProgressBar").GetComponent<UIProgressBar>();
            m_sellNum = m_progress.transform.Find("Thumb/Num").GetComponent<UILabel>();

            InitEvent();
            hasLoaded = true;
        }

        void OnEnable()
        {

        }

        void OnDestroy()
        {
            // Unsubscribes so the manager's event no longer calls into this destroyed panel; the
            // null check covers the case where the singleton is already gone.
            if (Singleton<BussyManager>.Instance != null)
            {
                Singleton<BussyManager>.Instance.OnReferenceItemBack -= ReferenceItem;
            }
        }

        void InitEvent()
        {
            Singleton<BussyManager>.Instance.OnReferenceItemBack += ReferenceItem;

            UIEventListener.Get(transform.Find("Close").gameObject).onClick += OnClick_Close;
            UIEventListener.Get(m_numNode.transform.Find("Add").gameObject).onClick += OnClick_Add;
            UIEventListener.Get(m_numNode.transform.Find("Sub").gameObject).onClick += OnClick_Sub;
            UIEventListener.Get(m_progress.transform.Find("Thumb").gameObject).onDrag += OnDrag_Thumb;

            UIEventListener.Get(m_shelfNode.Find("Sell").gameObject).onClick += OnClick_Sell;
            UIEventListener.Get(m_shelfNode.Find("SellSpecified").gameObject).onClick += OnClick_SellSpecified;
            UIEventListener.Get(m_shelfNode.Find("Total").gameObject).onClick += OnClick_InputTotal;
            UIEventListener.Get(m_reshelfNode.Find("ReShelf").gameObject).onClick += OnClick_ReShelf;
            UIEventListener.Get(m_reshelfNode.Find("UnShelf").gameObject).onClick += OnClick_UnShelf;
        }

        /// <summary>
        /// Opens the panel on an existing order: Reshelf buttons are shown and the whole pile is
        /// re-listed or taken down.
        /// </summary>
        public void SetInfo(QueryTradeList info, OpenType type)
        {
            m_curPage = type;
            m_seletTrade = info;

            m_shelfNode.gameObject.SetActive(false);
            m_reshelfNode.gameObject.SetActive(true);

            m_total = m_reshelfNode.Find("Total/Value").GetComponent<UILabel>();

            m_maxNum = info.m_pileCount;
            // Re-listing always sends the full pile, because this path has no slider.
            m_curSellNum = m_maxNum;
            m_destRoleName = info.m_destRoleName;

            // Clears handlers left by an earlier SetInfo call. If both the item and equipment
            // configs match, both tips fire.
            UIEventListener.Get(m_icon.gameObject).onClick = null;
            var itemCfg = Cfgitem.Get(info.m_itemID);
            if (itemCfg != null)
            {
                UIEventListener.Get(m_icon.gameObject).onClick += delegate(GameObject go)
                {
                    Singleton<BaseTips>.Instance.TipsPanelShow(itemCfg, m_icon.gameObject);
                };
            }

            var equipCfg = Cfgequipment.Get(info.m_itemID);
            if (equipCfg != null)
            {
                UIEventListener.Get(m_icon.gameObject).onClick += delegate(GameObject go)
                {
                    Singleton<BaseTips>.Instance.TipsPanelShow(info.m_itemID, info.m_quality, false, m_icon.gameObject);
                };
            }

            // Must run before the price lines below, because it resets m_price and m_total to "0".
            SetInfo(info.m_itemID);

            // A pile count of zero would divide by zero, so the whole price is shown as the price
            // of a single piece.
            if (m_maxNum == 0)
            {
                m_price.text = info.m_diamond.ToString();
                m_total.text = info.m_diamond.ToString();
                m_num.text = "X" + 1;
            }
            else
            {
                // Unit price rounded down: 10 diamonds over 4 pieces shows 2, and 3 over 5 rounds
                // to 0 and shows "< 1".
                var atom = (int)(info.m_diamond / info.m_pileCount);
                m_price.text = atom < 1 ? "< 1" : atom.ToString();
                m_total.text = info.m_diamond.ToString();
                m_num.text = "X" + m_maxNum;
            }
        }

        /// <summary>
        /// Opens the panel on a bag item: Shelf buttons are shown, with a slider when the stack has
        /// more than one piece.
        /// </summary>
        public void SetInfo(GoodsInfoBase info, OpenType type)
        {
            m_curPage = type;
            m_seletItem = info;
            // A previous specified sale must not carry over into a new listing.
            m_destRoleName = "";

            m_shelfNode.gameObject.SetActive(true);
            m_reshelfNode.gameObject.SetActive(false);

            m_total = m_shelfNode.Find("Total/Value").GetComponent<UILabel>();

            m_maxNum = (int)info.m_count;
            m_num.text = "X" + m_maxNum;
            UIEventListener.Get(m_icon.gameObject).onClick = null;
            UIEventListener.Get(m_icon.gameObject).onClick += delegate(GameObject go)
            {
                Singleton<BaseTips>.Instance.TipsPanelShow(info, m_icon.gameObject);
            };

            if (m_maxNum > 1)
            {
                m_numNode.gameObject.SetActive(true);
                m_progress.value = 0.5f;
                // Slider starts at half the stack, rounded down: 10 gives 5, and 3 gives 1.
                m_curSellNum = (int)(0.5f * m_maxNum);
                // The callback is added only if it is not already in the list.
                EventDelegate.Add(m_progress.onChange, OnPregressBarValueChanged);
            }
            else
            {
                // With one piece (or zero), there is no slider and the whole stack is sold.
                m_numNode.gameObject.SetActive(false);
                m_curSellNum = (int)info.m_count;
            }

            // Runs last, so the total is left at "0" and SellCondition blocks selling until
            // SetPrice fills it.
            SetInfo((int)info.m_id);
        }

        /// <summary>
        /// Shared by both overloads to draw name, icon and quality and to refresh the other-seller
        /// offers for this item id.
        /// </summary>
        void SetInfo(int id)
        {
            m_piece.gameObject.SetActive(false);

            // Shows the manager's cached reply at once if it belongs to this item; otherwise
            // clears the list until a new reply arrives through OnReferenceItemBack.
            if (Singleton<BussyManager>.Instance.lastReferenceItemID == id)
            {
                ReferenceItem(Singleton<BussyManager>.Instance.lastReferenceItem);
            }
            else
            {
                ReferenceItem(null);
            }
            Singleton<BussyManager>.Instance.RequestOtherTrader((uint)id);

            var cfgi = Database.Cfgitem.GetFromDict(id);
            var cfge = Cfgequipment.GetFromDict(id);
            string name = "";
            string icon = "";
            int quality = 0;
            ResourceType type = ResourceType.Item;

            // The item config wins over the equipment config. If neither matches, the name is
            // empty, quality is 0 and the Item icon type is used.
            if (cfgi != null)
            {
                name = cfgi.name;
                icon = cfgi.iconPath.ToString();
                quality = cfgi.quality;
                type = ResourceType.Item;

                // The piece marker is shown only for items with this itemType value.
                m_piece.gameObject.SetActive(cfgi.itemType == 28);
            }
            else if (cfge != null)
            {
                name = cfge.Name;
                icon = cfge.Icon.ToString();
                quality = cfge.QualityType;
                type = ResourceType.Equip;
            }

            UIResourPath.SetQualityBgGrid(m_quality, quality);
            UIResourPath.SetAllIcon(type, m_icon, icon); 
            m_name.text = name;  
            m_price.text = "0";
            m_total.text = "0";
        }

        bool SellCondition()
        {
            // An empty or zero total blocks the sale. The senders later run uint.Parse on this text,
            // so anything other than digits there throws.
            if (m_total.text.Length == 0 || m_total.text == "0")
            {
                var sinprt = Singleton<SinglePanelMgr>.Instance;
                sinprt.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.trade_inputPrice));
                return false;
            }
            return true;
        }

        #region public
        /// <summary>
        /// Takes the total entered from outside, shows it, and derives the unit price from the
        /// current count.
        /// </summary>
        public void SetPrice(int total)
        {
            // Integer division: a total of 100 over 7 pieces shows 14. A count of 0 uses the whole
            // total, and a total of 0 blanks the unit price.
            var atom = m_curSellNum == 0 ? total : total / m_curSellNum;
            m_price.text = total == 0 ? "" : (atom < 1 ? "< 1" : atom.ToString());
            m_total.text = total.ToString();
        }

        /// <summary>
        /// Stores the named buyer and then sells, so OnClick_Sell sends trade class 3.
        /// </summary>
        public void SpecifiedSell(string roleName)
        {
            m_destRoleName = roleName;
            OnClick_Sell(null);
        }
        #endregion

        /// <summary>
        /// Fills the list of other sellers' offers and the nearest-deal unit price, either from a
        /// server reply or with null to clear them.
        /// </summary>
        void ReferenceItem(Network.Messages.GS2U_ReferenceItem msg)
        {
            if (!hasLoaded) return;
            for (int i = 0; i < m_otherList.childCount; i++)
            {
                m_otherList.GetChild(i).gameObject.SetActive(false);
            }

            // A null reply, or one with no offers, leaves every row hidden and shows the hint.
            if (msg == null || msg.m_referenceItems == null || msg.m_referenceItems.Count == 0)
            {
                m_desc.SetActive(true);
            }
            else
            {
                var list = msg.m_referenceItems;
                Transform item = null;

                // Rows are reused in order and the first child is cloned for any extras, so the
                // list needs at least one child in the scene.
                GameObject template = m_otherList.GetChild(0).gameObject;
                for (int i = 0; i < list.Count; i++)
                {
                    if (i < m_otherList.childCount)
                    {
                        item = m_otherList.GetChild(i);
                    }
                    else
                    {
                        item = GameObject.Instantiate(template, m_otherList).transform;
                    }

                    item.gameObject.SetActive(true);
                    var info = list[i];
                    var bussyitem = item.transform.Find("BussyItem").GetComponent<BussyItem>();
                    UIEventListener.Get(bussyitem.gameObject).parameter = info;
                    bussyitem.UpdateData();
                    var price = item.transform.Find("Price").GetComponent<UILabel>();
                    price.text = info.m_diamond.ToString();
                }

                m_desc.SetActive(false);

                var grid = m_otherList.GetComponent<UIGrid>();
                if (grid != null)
                {
                    grid.Reposition();
                }

                var sv = m_otherList.GetComponent<UIScrollView>();
                if (sv != null)
                {
                    sv.ResetPosition();
                }
            }

            // The nearest-deal price is handled separately from the offers list, so a reply with
            // offers but no reference item still shows "0".
            if (msg == null || msg.m_referenceItem == null)
            {
                m_nearestPrice.text = "0";
                return;
            }

            var atom = msg.m_referenceItem.m_diamond / msg.m_referenceItem.m_sellNumber;
            // A unit price that comes out as zero is shown as "< 1", as in SetInfo.
            if (atom == 0)
            {
                m_nearestPrice.text = "< 1";
                return;
            }

            m_nearestPrice.text = atom.ToString();
        }

        #region UIEvent
        /// <summary>
        /// Resets the flag and the slider so the next opening starts from slider-driven counting.
        /// </summary>
        void OnClick_Close(GameObject go)
        {
            needChangeNumLabel = true;
            m_progress.value = 0;
            gameObject.SetActive(false);
        }

        void OnClick_Add(GameObject go)
        {
            needChangeNumLabel = false;
            // Increments and then clamps: at 10 of 10 the count becomes 11 and then back to 10.
            // The bar is moved to match, and with the flag cleared the change handler keeps this
            // count.
            m_curSellNum = Mathf.Min(m_curSellNum += 1, m_maxNum);
            m_progress.value = m_curSellNum / (float)m_maxNum;
        }

        void OnClick_Sub(GameObject go)
        {
            needChangeNumLabel = false;
            // Clamped at 1, so the count never drops to zero.
            m_curSellNum = Mathf.Max(m_curSellNum -= 1, 1);
            m_progress.value = m_curSellNum / (float)m_maxNum;
        }

        /// <summary>
        /// Moves the bar by drag distance over the bar width: a 20 px drag on a 200 px bar adds
        /// 0.1. Sets the flag so the count follows the bar.
        /// </summary>
        void OnDrag_Thumb(GameObject go, Vector2 vec)
        {
            needChangeNumLabel = true;
            var atom = 1f / m_progress.foregroundWidget.width;
            m_progress.value += vec.x * atom;
        }

        void OnPregressBarValueChanged()
        {
            if (needChangeNumLabel)
            {
                // Count from the bar, rounded down and at least 1: 0.05 of 10 gives 0, which is
                // raised to 1.
                m_curSellNum = Mathf.Max((int)(m_progress.value * m_maxNum), 1);
            }            
            m_sellNum.text = m_curSellNum.ToString();
            int total = 0;
            // Re-derives the unit price for the new count, but only once a positive total has been
            // entered.
            if (int.TryParse(m_total.text, out total) && total > 0)
            {
                SetPrice(total);
            }
        }

        /// <summary>
        /// Lists the selected bag item using m_curSellNum and the entered total, then closes.
        /// </summary>
        void OnClick_Sell(GameObject go)
        {
            if (!SellCondition()) return;

            U2GS_PutTrade msg = new U2GS_PutTrade();
            msg.m_itemUID = m_seletItem.m_uid;
            msg.m_itemID = m_seletItem.m_id;
            msg.m_sellNumber = (ushort)m_curSellNum;
            // 2 when no buyer is named, 3 when one is set through SpecifiedSell.
            msg.m_tradeClass = m_destRoleName.Equals("") ? (byte)2 : (byte)3;
            msg.m_diamond = uint.Parse(m_total.text);
            msg.m_destRoleName = m_destRoleName;
            msg.m_opCode = 3;
            Networker.Instance.SendMessage(msg);

            OnClick_Close(null);
        }

        /// <summary>
        /// Re-lists the selected order with the new total, always as trade class 2 and always for
        /// the full pile.
        /// </summary>
        void OnClick_ReShelf(GameObject go)
        {
            if (!SellCondition()) return;

            U2GS_PutTrade msg = new U2GS_PutTrade();
            msg.m_itemUID = m_seletTrade.m_itemUID;
            msg.m_itemID = m_seletTrade.m_itemID;
            msg.m_sellNumber = (ushort)m_curSellNum;
            msg.m_tradeClass = 2;
            msg.m_diamond = uint.Parse(m_total.text);
            msg.m_destRoleName = m_destRoleName;
            msg.m_opCode = 3;

            Networker.Instance.SendMessage(msg);

            OnClick_Close(null);
        }

        /// <summary>
        /// Asks for confirmation; only the OK button sends the takedown, using the order's id and
        /// its own sell type.
        /// </summary>
        void OnClick_UnShelf(GameObject go)
        {
            ButtonInformation okBtn = new ButtonInformation();
            okBtn.buttonName = Singleton<TextManager>.Instance.GetTextConfirm();
            okBtn.buttonFunc = () =>
            {
                QueryTradeList msgEx = m_seletTrade;
                // Nothing is sent if no order was ever set.
                if (msgEx == null) return;
                U2GS_DownTrade msg = new U2GS_DownTrade();
                msg.m_orderID = msgEx.m_orderID;
                msg.m_tradeClass = msgEx.m_sellType;
                msg.m_opCode = 3;
                Networker.Instance.SendMessage(msg);
                OnClick_Close(null);
            };

            ButtonInformation cancelBtn = new ButtonInformation();
            cancelBtn.buttonName = Singleton<TextManager>.Instance.GetTextCancel();
            cancelBtn.buttonFunc = null;
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg,
                TextManager.GetText_S(TextDef.trade_cancel), okBtn, cancelBtn);
        }

        /// <summary>
        /// Hides this panel before the parent shows the buyer picker.
        /// </summary>
        void OnClick_SellSpecified(GameObject go)
        {
            gameObject.SetActive(false);
            m_parentPanel.ShowSpecifiedSell();
        }

        void OnClick_InputTotal(GameObject go)
        {
            // Hides this panel while the parent shows the number input, which is expected to
            // supply the total through SetPrice.
            gameObject.SetActive(false);
            m_parentPanel.ShowNumberInput();
        }
        #endregion

        /// <summary>
        /// Which page the panel was opened for; each public SetInfo stores it in m_curPage.
        /// </summary>
        public enum OpenType
        { 
            CanSellGoods = 0,
            OnShelfGoods = 1
        }
    }
}
