/*
 * Lists the player's trade records in a recycled scroll list fed by BussyManager.
 * ReusingItemScroll asks CheckData whether an index has a record and calls SetHistory to fill a
 * row, while the row count comes from the manager's historyCount. Each time the panel is enabled
 * it requests records, and the manager's OnDealRecordBack event triggers ResetHistory to resize
 * and redraw the list. The Desc node is shown when there are no records.
 */
namespace Bussiness
{
    using Database;
    using Locale;
    using Network.Messages;
    using System;
    using UICommon;
    using UnityEngine;

    public class BussyHistory : MonoBehaviour
    {
        private Transform m_histotyList;
        private GameObject m_desc;
        private UIDragScrollView m_dragScroll;
        private GameObject m_clone;
        private ReusingItemScroll m_reusing;
        private bool hasLoaded;

        private void Awake()
        {
            this.m_histotyList = base.transform.Find("List");
            this.m_desc = base.transform.Find("Desc").gameObject;
            this.m_dragScroll = base.transform.Find("Drag").GetComponent<UIDragScrollView>();
            this.m_clone = base.transform.Find("Clone").gameObject;
            // BussyItem is added to the template before Init, so the template row carries the
            // component SetHistory later looks up.
            this.m_clone.transform.Find("BussyItem").gameObject.AddComponent<BussyItem>();
            this.m_reusing = new ReusingItemScroll();
            this.m_reusing.maxDataCount = Singleton<BussyManager>.Instance.historyCount;
            this.m_reusing.Init(this.m_histotyList, this.m_clone, 6, this.m_dragScroll, new ReusingItemScroll.CheckData(this.CheckData), new ReusingItemScroll.SetItem(this.SetHistory));
            this.InitEvent();
            this.m_desc.SetActive(this.m_reusing.maxDataCount <= 0);
            this.hasLoaded = true;
        }

        private bool CheckData(int index)
        {
            return (Singleton<BussyManager>.Instance.GetHistoryByIndex(index) != null);
        }

        private void InitEvent()
        {
            Singleton<BussyManager>.Instance.OnDealRecordBack += new BussyManager.DealRecordBack(this.ResetHistory);
        }

        private void OnDestroy()
        {
            // When no manager instance is returned, the unsubscribe is skipped.
            if (Singleton<BussyManager>.Instance != null)
            {
                Singleton<BussyManager>.Instance.OnDealRecordBack -= new BussyManager.DealRecordBack(this.ResetHistory);
            }
        }

        private void OnEnable()
        {
            // Unity runs Awake before the first OnEnable, so hasLoaded is already true then, and a
            // request goes out on every enable, including the first.
            if (this.hasLoaded)
            {
                Singleton<BussyManager>.Instance.RequestDealRecord(0);
            }
        }

        private void ResetHistory()
        {
            if (this.hasLoaded)
            {
                // The count is reread before ResetData so the list matches the manager's records.
                // Desc is toggled the same way as in Awake.
                this.m_reusing.maxDataCount = Singleton<BussyManager>.Instance.historyCount;
                this.m_reusing.ResetData(false);
                this.m_desc.SetActive(this.m_reusing.maxDataCount <= 0);
            }
        }

        private int SetHistory(int index, Transform node)
        {
            DealRecord record = Singleton<BussyManager>.Instance.GetHistoryByIndex(index);
            // The record is stored on both the BussyItem and its Back node; the click handler
            // below reads it from Back.
            UIEventListener.Get(node.transform.Find("BussyItem").GetComponent<BussyItem>().gameObject).parameter = record;
            UIEventListener.Get(node.FindChild("BussyItem/Back").gameObject).parameter = record;
            node.transform.Find("BussyItem").GetComponent<BussyItem>().UpdateData();
            // The handler replaces any earlier one, so a recycled row opens a single tip per
            // click. The clicked object's parameter is read, so the
            // tip shows the current record.
            UIEventListener.Get(node.FindChild("BussyItem/Back").gameObject).onClick = new UIEventListener.VoidDelegate(delegate (GameObject _go) {
                DealRecord parameter = UIEventListener.Get(_go).parameter as DealRecord;
                Cfgitem itemfromdict = Cfgitem.Get((int) parameter.m_itemID);
                if (itemfromdict != null)
                {
                    Singleton<BaseTips>.Instance.TipsPanelShow(itemfromdict, node.FindChild("BussyItem/Back").gameObject, false, null, null, null, true);
                }
                Cfgequipment equipmentConfig = Cfgequipment.Get((int) parameter.m_itemID);
                if (equipmentConfig != null)
                {
                    Singleton<BaseTips>.Instance.TipsPanelShow((int) parameter.m_itemID, equipmentConfig.QualityType, false, node.FindChild("BussyItem/Back").gameObject);
                }
            });
            // A buyorsell value of 1 shows the cost label, 2 the income label, and any other value
            // the mall purchase text.
            node.transform.Find("Type").GetComponent<UILabel>().text = TextManager.GetText_S(record.m_buyorsell == 1 ? TextDef.trade_costType : ((record.m_buyorsell == 2) ? TextDef.trade_incomeType : TextDef.mall_buy));
            node.transform.Find("Time").GetComponent<UILabel>().text = GameTime.GetYouWantTime(record.m_dealTime).ToString("yyyy-MM-dd HH:mm:ss");
            node.transform.Find("Revenue").GetComponent<UILabel>().text = " " + record.m_tax;
            // Amounts use NGUI colour tags. Code 1 prints red with a minus sign, any other code
            // prints green, and "[-]" closes the colour.
            node.transform.Find("Money").GetComponent<UILabel>().text = ((record.m_buyorsell == 1) ? " [ff0000]-" : " [00ff00]") + record.m_diamond + "[-]";
            return 0x5b;
        }
    }
}
