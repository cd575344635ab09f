using System;
using System.Collections.Generic;
using UnityEngine;
using Common;
using Database;
using Network.Messages;

namespace Shop
{
    /// <summary>
    /// The purchase detail of a mall goods (UI/Panel/Shop/ShopDetailPanel): the item, its price
    /// after the rebate, the count to buy (1 to what is left) and the total. Buying sends
    /// U2GS_ItemBuyRequest for the mall's tabs and goes through ShopManager.BuyRequest for the
    /// pushed offers (main menu 6/7), or to the caller's own buy action when one is given (the chat horn).
    /// A total the player's diamonds (with bound diamonds, for a bound-diamond price) don't cover
    /// gets the not-enough tip and buys nothing, and so does a limited goods sold out (the sold-out tip).
    /// </summary>
    public class ShopDetailPanel : UIScene
    {
        public const string ViewPath = "UI/Panel/Shop/ShopDetailPanel";

        private static MallInfo s_info;
        private static Action<int, int> s_onBuy;

        private int m_count = 1;
        private UILabel m_countLabel;
        private UILabel m_total;

        public static ShopDetailPanel Open(MallInfo info, Action<int, int> onBuy = null)
        {
            s_info = info;
            s_onBuy = onBuy;
            ShopDetailPanel panel = UIManager.Instance.FindUISceneByType<ShopDetailPanel>(false);
            if (panel != null)
            {
                panel.Show();
                return panel;
            }
            return UIManager.Instance.OpenScene<ShopDetailPanel>(ViewPath, true, true);
        }

        public static void Close()
        {
            ShopDetailPanel panel = UIManager.Instance.FindUISceneByType<ShopDetailPanel>(false);
            if (panel != null)
                UIManager.Instance.CloseScene(panel, true);
        }

        /// <summary>Price of one after the rebate.</summary>
        public static int UnitPrice(MallInfo info)
        {
            int price = info.m_gold > 0 ? info.m_gold : info.m_bind_gold;
            return price * info.m_rebate / 100;
        }

        protected override void OnUIResLoaded()
        {
            base.OnUIResLoaded();
            m_countLabel = rootTransform.Find("Anchor/Count").GetComponent<UILabel>();
            m_total = rootTransform.Find("Anchor/Total").GetComponent<UILabel>();
            UIEventListener.Get(rootTransform.Find("Anchor/BtnClose").gameObject).onClick = go => Close();
            UIEventListener.Get(rootTransform.Find("Anchor/BtnAdd").gameObject).onClick = go => SetCount(m_count + 1);
            UIEventListener.Get(rootTransform.Find("Anchor/BtnSub").gameObject).onClick = go => SetCount(m_count - 1);
            UIEventListener.Get(rootTransform.Find("Anchor/BtnBuy").gameObject).onClick = OnClickBuy;
            Show();
        }

        private void Show()
        {
            if (s_info == null)
                return;
            Cfgitem cfg = Cfgitem.GetFromDict((int)s_info.m_itemid);
            UILabel nameLabel = rootTransform.Find("Anchor/Name").GetComponent<UILabel>();
            nameLabel.text = cfg == null ? string.Empty : cfg.name;
            nameLabel.color = Goods.GoodsValue.GetColor(cfg == null ? 0 : cfg.quality);
            SetCount(1);
        }

        private void SetCount(int count)
        {
            // A good of no limit (m_limitType 0) takes the stock of 999 the chat's horn entry is given.
            int max = s_info == null ? 1 : s_info.m_leftcount > 0 ? s_info.m_leftcount : s_info.m_limitType == 0 ? 999 : 1;
            m_count = Mathf.Clamp(count, 1, max);
            m_countLabel.text = m_count.ToString();
            m_total.text = s_info == null ? "0" : (UnitPrice(s_info) * m_count).ToString();
        }

        private void OnClickBuy(GameObject go)
        {
            if (s_info == null)
                return;
            // A limited good with none left (the list's sold-out mark) is not bought.
            if (s_info.m_limitType > 0 && s_info.m_leftcount <= 0)
            {
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.shop_soldOut), null, null, 0, MsgPriority.Low, true, true);
                return;
            }
            int have = PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Diamond)
                + (s_info.m_gold > 0 ? 0 : PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.BindDiamond));
            if (UnitPrice(s_info) * m_count > have)
            {
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.NotEnough_dimond), null, null, 0, MsgPriority.Low, true, true);
                return;
            }
            if (s_onBuy != null)
                s_onBuy((int)s_info.m_itemid, m_count);
            else if (s_info.m_mainmenu == 6 || s_info.m_mainmenu == 7)
                Singleton<ShopManager>.Instance.BuyRequest(s_info, m_count, s_info.m_gold > 0 ? WealthType.Diamond : WealthType.BindDiamond, null);
            else
            {
                // The mall's own tabs buy as UseExpPanel.ComfirmBuy does: money type 6 for a bound price, else 3.
                U2GS_ItemBuyRequest msg = new U2GS_ItemBuyRequest();
                msg.m_db_id = s_info.m_db_id;
                msg.m_itemid = s_info.m_itemid;
                msg.m_itemnum = m_count;
                msg.m_moneytype = s_info.m_bind_gold > 0 ? 6 : 3;
                Network.Networker.Instance.SendMessage(msg);
            }
            Close();
        }
    }
}
