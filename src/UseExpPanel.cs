/*
 * A panel that lists every item of use type 13, owned or not. Owned items get a use button, and
 * the rest get a buy button priced from the mall table. OnUIResLoaded caches the nodes, builds the
 * list with GetExpitem, draws it with InitTmp, subscribes to single-goods updates and asks the
 * server for mall info using the shop seed. Each goods update for bag 1 rebuilds and redraws the
 * list. Using an item sets isclose, so the next goods update closes the panel and unsubscribes;
 * the close button also unsubscribes before closing.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Constants;
using Common;
using Network;
using Locale;
using Goods;
using Network.Messages;
using Database;
using Shop;
using UICommon;

public class UseExpPanel : UIScene
{
    /// <summary>
    /// Hidden template row, cloned once per list entry.
    /// </summary>
    private Transform tmp;
    private Transform m_grid;
    private GameObject m_closeBtn;
    /// <summary>
    /// Rows to draw: owned items plus zero-count placeholders for purchasable ones.
    /// </summary>
    private List<ItemInfo> tmplist;
    /// <summary>
    /// Clones created by the last InitTmp, destroyed at the next redraw.
    /// </summary>
    private List<GameObject> TempIcon;
    private UILabel tittle;
    /// <summary>
    /// Set after a use request so the next goods update closes the panel.
    /// </summary>
    private bool isclose;


    protected override void OnUIResLoaded()
    {
        base.OnUIResLoaded();

        tmplist = new List<ItemInfo>();
        TempIcon = new List<GameObject>();
        tmp = _rootTransform.Find("Anchor/Offset/tmp");
        // Hidden so that only the clones appear in the grid.
        tmp.gameObject.SetActive(false);
        m_grid = _rootTransform.Find("Anchor/Offset/Information/grid");
        tittle = _rootTransform.Find("Anchor/Offset/Background/Label").GetComponent<UILabel>();
        m_closeBtn = _rootTransform.Find("Anchor/Offset/ButtonClose").gameObject;
        UIEventListener.Get(m_closeBtn).onClick += OnClose;
        GetExpitem();
        InitTmp();
        // This handler must be removed on every close path, and both OnClose and OnGoodsUpdateOne
        // remove it.
        Game.Sig.goods.slot_GoodsUpdateOne += OnGoodsUpdateOne;

        U2GS_MallInfo mallinfomessage = new U2GS_MallInfo();
        // The shop seed goes with the request; ComfirmBuy later looks items up in ShopManager's
        // mall list.
        mallinfomessage.m_seed = Singleton<ShopManager>.Instance.Seed;
        Networker.Instance.SendMessage(mallinfomessage);

    }
    void OnClose(GameObject obj)
    {
        Game.Sig.goods.slot_GoodsUpdateOne -= OnGoodsUpdateOne;
        // Finds the registered scene of this type and closes it only if one is found.
        UseExpPanel panel = UIManager.Instance.FindUISceneByType<UseExpPanel>();
        if (panel != null)
        {
            UIManager.Instance.CloseScene(panel);
        }
    }
    void OnGoodsUpdateOne(byte bagType, byte sortId)
    {
        // Only bag type 1 triggers a rebuild; other bag types skip straight to the close check.
        switch (bagType)
        {
            case 1:
                GetExpitem();
                InitTmp();
                break;
        }
        // Once a use request has been sent, the panel closes on the next update regardless of
        // which bag changed.
        if (isclose)
        {
            isclose = false;
            UseExpPanel panel = UIManager.Instance.FindUISceneByType<UseExpPanel>();
            if (panel != null)
            {
                UIManager.Instance.CloseScene(panel);
            }
            Game.Sig.goods.slot_GoodsUpdateOne -= OnGoodsUpdateOne;
        }
    }
    private void GetExpitem()
    {
        PelnoTra.LocalPlayer player = GameUtil.GetLocalPlayer();
		if(tmplist != null)
        	tmplist.Clear();

		// Asks the backpack for use-type 13 items, passing the player's level.
		List<ItemInfo> iteminfo = BackpackInfoManager.Instance.GetItemList(13, 0, player.GetProp_Level());
        for (int i = 0; i < iteminfo.Count; i++)
        {
            // Two ItemInfo stacks with the same id can both be added here; SortTmpList later drops
            // the one with the smaller count.
            if (!tmplist.Contains(iteminfo[i]))
                tmplist.Add(iteminfo[i]);
        }

        var mallReader = Database.Cfgmall.GetAll();
        foreach (Cfgmall item in mallReader)
        {
            Cfgitem cfgitem = Cfgitem.Get(item.item_id);
            // Each mall item of use type 13 that the player does not own gets a placeholder with
            // count 0, which InitTmp draws with a price and a buy button.
            if (cfgitem != null && cfgitem.useType == 13)
            {
                bool has = false;
                for (int i = 0; i < iteminfo.Count; i++)
                {
                    if ((int)iteminfo[i].m_id == cfgitem.id)
                    {
                        has = true;
                    }
                }
                if (!has)
                {
                    ItemInfo missingItem = new ItemInfo();
                    missingItem.m_id = (uint)cfgitem.id;
                    missingItem.m_count = 0;
                    tmplist.Add(missingItem);
                }
            }
        }
        tittle.text = TextManager.GetText_S(TextDef.useexp_tittleuse);
    }
    /// <summary>
    /// Orders rows by id, then removes the smaller-count row of each adjacent pair that shares an
    /// id, or the later row on a tie. Example: id 7 with counts 2 and 5 keeps the stack of 5.
    /// </summary>
    void SortTmpList(List<ItemInfo> tmplist)
    {
        //按id排序

        tmplist.Sort(
                delegate(ItemInfo x, ItemInfo y)
                {
                    return x.m_id.CompareTo(y.m_id);
                }
            );
        //重复的删除count少的
        for (int i = 0; i < tmplist.Count - 1; ++i)
        {
            if (tmplist[i].m_id == tmplist[i + 1].m_id)
            {
                ItemInfo item = ((tmplist[i].m_count) < (tmplist[i + 1].m_count)) ? tmplist[i] : tmplist[i + 1];
                tmplist.Remove(item);
            }
        }
    }
    private void InitTmp()
    {
        SortTmpList(tmplist);

        if (tmplist == null)
            return;

        //清除Temp_Icon_list中所有的icon
        if (TempIcon != null)
        {
            // Old clones are destroyed first so that redraws after goods updates do not stack
            // rows.
            for (int i = 0; i < TempIcon.Count; i++)
            {
                if (TempIcon[i] != null)
                {
                    GameObject.Destroy(TempIcon[i]);
                }
            }
            TempIcon.Clear();
        }
        //遍历itemlist 给节点赋值
        for (int i = 0; i < tmplist.Count; i++)
        {
            if (tmp == null)
            {
                return;
            }
            ItemInfo item = tmplist[i];
            Cfgitem itemData = Cfgitem.Get((int)item.m_id);
            // Each clone is named by item id and tracked in TempIcon so the next redraw can
            // destroy it.
            GameObject go = NGUITools.AddChild(m_grid.gameObject, tmp.gameObject);
            //TempIcon记录删除

            go.name = Convert.ToInt32(item.m_id).ToString();
            TempIcon.Add(go);
            go.SetActive(true);
            //icon
            UISprite icon = go.transform.FindChild("Icon").GetComponent<UISprite>();
            UIResourPath.SetAllIcon(ResourceType.Item, icon, itemData.iconPath.ToString());

            UISprite quality = go.transform.FindChild("Icon/bg").GetComponent<UISprite>();
            UIResourPath.SetQualityBgGrid(quality, itemData.quality);

            // The icon and the use button both carry the ItemInfo so that the click handlers can
            // read it back.
            UICustomDataHolder.Get(icon.gameObject).data = item;
            UIEventListener.Get(icon.gameObject).onClick += ShowTips;

            UILabel countLabel = go.transform.FindChild("Icon/Label").GetComponent<UILabel>();
            // The count shows only for owned items, and the price shows only for unowned ones.
            countLabel.gameObject.SetActive(item.m_count > 0 ? true : false);
            countLabel.text = item.m_count.ToString();

            UILabel exp = go.transform.FindChild("Exp").GetComponent<UILabel>();
            exp.text = string.Format(itemData.useParam1.ToString() + "%");
            // Owned rows move the exp label to a fixed offset.
            if (item.m_count > 0)
                exp.transform.localPosition = new Vector3(-36, 2, 0);

            UILabel cost = go.transform.FindChild("cost").GetComponent<UILabel>();
            UISprite costType = go.transform.FindChild("cost/costType").GetComponent<UISprite>();
            cost.gameObject.SetActive(item.m_count > 0 ? false : true);
            Cfgmall mall_info = Cfgmall.Get((int)item.m_id);
            // With no mall record the cost icon falls back to diamonds and the cost text stays as
            // the template's.
            if (mall_info == null)
            {
                UIResourPath.SetMoneyIcon(WealthType.Diamond, costType);
            }
            else
            {
                // When both prices are set, the bind price wins, so gold 50 with bind 30 shows 30
                // with the bind icon. A gold-only record shows gold, and anything else shows the
                // bind price.
                if (mall_info.gold > 0 && mall_info.bind_gold > 0)
                {
                    UIResourPath.SetMoneyIcon(WealthType.BindDiamond, costType);
                    cost.text = mall_info.bind_gold.ToString();
                }
                else if (mall_info.gold > 0)
                {
                    UIResourPath.SetMoneyIcon(WealthType.Diamond, costType);
                    cost.text = mall_info.gold.ToString();
                }
                else
                {
                    UIResourPath.SetMoneyIcon(WealthType.BindDiamond, costType);
                    cost.text = mall_info.bind_gold.ToString();
                }
            }

            //按钮
            GameObject useBtn = go.transform.FindChild("Buttonuse").gameObject;
            UICustomDataHolder.Get(useBtn).data = item;
            UIEventListener.Get(useBtn).onClick += BtnClickSendMessage;
            string strbuy = TextManager.GetText_S(TextDef.useexp_buybutton);
            string struse = TextManager.GetText_S(TextDef.goods_use);
            UILabel labelbtn = go.transform.FindChild("Buttonuse/Text").GetComponent<UILabel>();
            // The button reads as use for owned items and as buy for the rest, which matches the
            // branch taken in BtnClickSendMessage.
            labelbtn.text = item.m_count > 0 ? struse : strbuy;

            m_grid.GetComponent<UIGrid>().repositionNow = true;
            _rootTransform.Find("Anchor/Offset/Information").GetComponent<UIScrollView>().ResetPosition();
        }
    }
    /// <summary>
    /// Owned rows send a use request for ItemTips.curNum units and set isclose. Unowned rows start
    /// a purchase only if the item has a mall record.
    /// </summary>
    private void BtnClickSendMessage(GameObject obj)
    {
        ItemInfo item = UICustomDataHolder.Get(obj).data as ItemInfo;

        ////判断东西是否够用
        if (item.m_count > 0)
        {
            BackpackInfoManager.SendPlayerUseItem(item.m_uid, (int)item.m_id, (ushort)ItemTips.curNum,true,0.5f); //注意第二个参数不要随意改动,跟物品的配置有关
            isclose = true;
        }
        else
        {
            Cfgmall mallitem = Cfgmall.Get((int)item.m_id);
            if(mallitem != null)
                ComfirmBuy(mallitem);
        }
    }
    /// <summary>
    /// Buys one unit using the live entry from ShopManager. When that entry is missing, a sold-out
    /// prompt is shown and nothing is sent.
    /// </summary>
    private void ComfirmBuy(Cfgmall mallitem)
    {
        U2GS_ItemBuyRequest itembuy = new U2GS_ItemBuyRequest();
        MallInfo info = Singleton<ShopManager>.Instance.GetMallByItemID(mallitem.item_id);
        if (info == null)
        {
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.shop_soldOut), null, null, 0, MsgPriority.Low, true, true);
            return;
        }
        itembuy.m_db_id = info.m_db_id;
        itembuy.m_itemid = info.m_itemid;
        itembuy.m_itemnum = 1;
        // The money type is 6 when the live entry has a bind price and 3 otherwise.
        if (info.m_bind_gold > 0)
        {
            itembuy.m_moneytype = 6;
        }
        else
        {
            itembuy.m_moneytype = 3;
        }
        Networker.Instance.SendMessage(itembuy);
    }

    private void ShowTips(GameObject obj)  
    {
        // Reads back the ItemInfo attached to the icon in InitTmp and shows its tips anchored to
        // the clicked object.
        ItemInfo item = UICustomDataHolder.Get(obj).data as ItemInfo;

        Singleton<BaseTips>.Instance.TipsPanelShow((int)item.m_id, obj, false, null, null, null, true);
    }
    void Start()
    {

    }

    void Update()
    {

    }
}
