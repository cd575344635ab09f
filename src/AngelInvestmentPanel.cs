/*
 * A recharge-activity page that shows every angel investment config entry, lets the player buy one
 * entry or all of them, and then sends a request to get each bought entry. On load it finds its
 * widgets, clones one grid row per config entry and draws the rows before any server data arrives.
 * It then registers for the investment list reply and sends a query; each reply replaces listData
 * and redraws the page through ResetUIData. Clicks read a row's config id from the listener
 * parameter, and the fields hasBuyAll and currBuyItemId carry state from the redraw and the click
 * into the confirm callbacks. Two background textures load asynchronously and are applied to the
 * page returned by RechargeActivityPanel.
 */
using UnityEngine;
using System.Collections.Generic;
using GameConfig;
using Network.Messages;

public class AngelInvestmentPanel : UIScene
{
    private UILabel lblBtnBuyAll;
    private Transform transBtnBuyAll;
    private Transform transLblAllGeted;
    private UILabel lblCost1;
    private UILabel lblCost2;
    private Transform transGrid;

    private Network.NetMessageReg m_msgReg = null;

    private bool hasBuyAll;
    private List<AngelInvestmentData> listData;
    private int currBuyItemId;

    protected override void OnUIResLoaded()
    {
        // InitComponent must run first, because ResetUIData reads the label fields it assigns and
        // the grid rows it clones.
        InitComponent();
        // listData is still null here, so every row shows as unbought and the full costs are
        // summed until the server reply arrives.
        ResetUIData();
        // The reply handler is bound before the query is sent, so the answer to that query has a
        // handler waiting for it.
        m_msgReg = new Network.NetMessageReg(new KeyValuePair<Network.Messages.MessageType, Network.NetMessageHandler>[]
		{
			Network.NetMessageReg.Bind<GS2U_AngelInvestmentList>(OnNetMessage)
		});
        U2GS_QueryAngelInvestment msg = new U2GS_QueryAngelInvestment();
        Network.Networker.Instance.SendMessage(msg);

        // The callback does not use this; it looks the page up through RechargeActivityPanel, and
        // if no page is found or the load gave no texture, it unloads the texture instead.
        TextureLoader.AsyncLoadTexture("Textures/Image_npc/NpcShow_70", (UnityEngine.Object retObject) =>
        {
            RechargeActivityPanel rechargeActivityPanel = Common.UIManager.Instance.FindUISceneByType<RechargeActivityPanel>();
            AngelInvestmentPanel angelInvestmentPanel = (rechargeActivityPanel == null) ? null : rechargeActivityPanel.GetAngelInvestmentPage();

            UnityEngine.Texture2D tmpTexture2D = retObject as Texture2D;
            if (angelInvestmentPanel != null && tmpTexture2D != null)
            {
                Transform tmpTransform = angelInvestmentPanel.rootTransform.Find("Texture");
                if (tmpTransform != null)
                {
                    UITexture tmpUITexture = tmpTransform.GetComponent<UITexture>();
                    if (tmpUITexture != null)
                    {
                        tmpUITexture.mainTexture = tmpTexture2D;
                    }
                }
            }
            else
            {
                TextureLoader.UnloadTexture(ref tmpTexture2D);
            }
        });

        // Unlike the first loader, this one keeps the texture in the found page's m_dynaUsedTextures;
        // an unused texture is unloaded.
        TextureLoader.AsyncLoadTexture("Textures/UI/QianDao_bak", (UnityEngine.Object retObject) =>
        {
            RechargeActivityPanel rechargeActivityPanel = Common.UIManager.Instance.FindUISceneByType<RechargeActivityPanel>();
            AngelInvestmentPanel angelInvestmentPanel = (rechargeActivityPanel == null) ? null : rechargeActivityPanel.GetAngelInvestmentPage();

            UnityEngine.Texture2D tmpTexture2D = retObject as Texture2D;
            if (angelInvestmentPanel != null && tmpTexture2D != null)
            {
                UITexture tmpUITexture = angelInvestmentPanel.rootTransform.FindChild("BG_1").GetComponent<UITexture>();
                tmpUITexture.mainTexture = tmpTexture2D;
                // Width and height are set after ResizeUIByObj, so the fixed 732 by 526 size is
                // the one that remains.
                TextureLoader.ResizeUIByObj(tmpUITexture, retObject);
                tmpUITexture.width = 732;
                tmpUITexture.height = 526;
                angelInvestmentPanel.m_dynaUsedTextures.Add(tmpTexture2D);
            }
            else
            {
                TextureLoader.UnloadTexture(ref tmpTexture2D);
            }
        });
    }

    protected override void OnPreDestroy()
    {
        // Disposing the registration stops list replies from reaching this panel once it is
        // destroyed.
        if (m_msgReg != null)
        {
            m_msgReg.Dispose();
            m_msgReg = null;
        }
    }

    private void OnNetMessage(GS2U_AngelInvestmentList msg)
    {
        // An empty or malformed reply is ignored and the previous listData is kept. A valid reply
        // replaces the whole list rather than merging into it.
        if (msg == null || msg.m_lists == null)
        {
            return;
        }

        listData = msg.m_lists;
        ResetUIData();
    }

    private void InitComponent()
    {
        Transform tmpTransform = rootTransform;
        lblBtnBuyAll = tmpTransform.FindChild("BtnBuyAll/Name").GetComponent<UILabel>();
        transBtnBuyAll = tmpTransform.FindChild("BtnBuyAll");
        transLblAllGeted = tmpTransform.FindChild("LblAllGeted");
        lblCost1 = tmpTransform.FindChild("LblCost1").GetComponent<UILabel>();
        lblCost2 = tmpTransform.FindChild("LblCost2").GetComponent<UILabel>();
        UILabel lblCostInfo = tmpTransform.FindChild("LblCostInfo").GetComponent<UILabel>();
        lblCostInfo.text = Locale.TextManager.GetText_S(Locale.TextDef.angelinvestment_ad);
        transGrid = tmpTransform.FindChild("Grid").transform;

        UIEventListener.Get(tmpTransform.FindChild("BtnBuyAll").gameObject).onClick += BtnBuyAllHandler;

        Database.Cfgangel_investment[] tmpDatas = Database.Cfgangel_investment.GetAll();
        int count = tmpDatas.Length;
        // The grid's first child is a template that serves as row 0. Copies for rows 1 to count-1
        // are placed 115 units apart, so row 3 sits at y = -345. Rows are matched to config
        // entries by child index here and in ResetUIData.
        GameObject oriItem = transGrid.GetChild(0).gameObject;
        for (int i = 1; i < count; i++)
        {
            GameObject goag = GameObject.Instantiate(oriItem) as GameObject;
            goag.transform.parent = transGrid;
            goag.transform.localScale = Vector3.one;
            goag.transform.localPosition = new Vector3(0, -115 * i, 0);
        }

        for (int i = 0; i < count; i++)
        {
            Database.Cfgangel_investment tmpData = tmpDatas[i];
            Transform tmpBase = transGrid.GetChild(i);
            //BtnBuy
            UIEventListener tmpObj = UIEventListener.Get(tmpBase.FindChild("BtnBuy").gameObject);
            tmpObj.onClick += BtnBuyHandler;
            // The config id stored here is cast back to int in BtnBuyHandler.
            tmpObj.parameter = tmpData.id;
            //Icom
            InitItem(tmpBase.gameObject, tmpData.item, (uint)tmpData.num1);
            //Name LblCost
            UILabel lbName = tmpBase.FindChild("LblName").GetComponent<UILabel>();
            UILabel lbCost = tmpBase.FindChild("LblCost").GetComponent<UILabel>();

            Database.Cfgitem tmpItem = Database.Cfgitem.GetFromDict(tmpData.item);
            lbName.text = tmpItem.name;
            lbCost.text = tmpData.buy.ToString();
        }
    }

    /// <summary>
    /// Redraws every row from the server entry with the same config id. With no entry, the row
    /// shows the buy label. With an entry that can be got, it shows the get label. With an entry
    /// that can't be got, the button is hidden and the remaining count is shown. It also sums the
    /// buy and sale prices of unbought rows and decides whether the buy-all button or the all-got
    /// label is shown.
    /// </summary>
    public void ResetUIData()
    {
        Database.Cfgangel_investment[] tmpDatas = Database.Cfgangel_investment.GetAll();
        int comfirmCost = 0;
        int saleTotal = 0;
        bool isAllGeted = true;
        for (int i = 0; i < tmpDatas.Length; i++)
        {
            Database.Cfgangel_investment tmpData = tmpDatas[i];
            AngelInvestmentData tmpAngelInvestmentData = GetAngelInvestmentData(tmpData.id);

            Transform tmpBase = transGrid.GetChild(i);
            //BtnBuy
            UILabel lbBuy = tmpBase.FindChild("BtnBuy/Lbl").GetComponent<UILabel>();
            lbBuy.text = (tmpAngelInvestmentData == null) ? Locale.TextManager.GetText_S(Locale.TextDef.fashion_buy) : Locale.TextManager.GetText_S(Locale.TextDef.recharge_reward_get);
            Transform transBtnBuy = tmpBase.FindChild("BtnBuy");
            // The button is hidden only for an entry the server has but marks as not gettable; the
            // LblGeted label below covers that case.
            transBtnBuy.gameObject.SetActive(tmpAngelInvestmentData == null || tmpAngelInvestmentData.m_isCanGet);
            //LblGeted
            UILabel lblgeted = tmpBase.FindChild("LblGeted").GetComponent<UILabel>();
            if (tmpAngelInvestmentData != null && tmpAngelInvestmentData.m_isCanGet == false)
            {
                lblgeted.gameObject.SetActive(true);
                lblgeted.text = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.can_get_count), tmpAngelInvestmentData.m_leftNumber.ToString());
            }
            else
            {
                lblgeted.gameObject.SetActive(false);
            }

            // Only unbought rows add to the totals. For example, rows with buy prices 100, 200 and
            // 300 where only the first has a server entry give comfirmCost = 500.
            comfirmCost += (tmpAngelInvestmentData == null ? tmpData.buy : 0);
            saleTotal += (tmpAngelInvestmentData == null ? tmpData.sale : 0);

            // Once a row is unbought or gettable the flag stays false for the rest of the loop.
            // With no config rows it stays true.
            isAllGeted = (isAllGeted ? tmpAngelInvestmentData != null && tmpAngelInvestmentData.m_isCanGet == false : isAllGeted);
        }

        // Both cost labels are hidden when nothing is left to buy.
        lblCost1.gameObject.SetActive(comfirmCost > 0);
        lblCost2.gameObject.SetActive(saleTotal > 0);
        // The buy total is wrapped in NGUI strikethrough markup and shown beside the sale total.
        lblCost1.text = "[s]" + comfirmCost + "[-]";
        lblCost2.text = saleTotal.ToString();

        lblBtnBuyAll.text = comfirmCost > 0 ? Locale.TextManager.GetText_S(Locale.TextDef.buy_all) : Locale.TextManager.GetText_S(Locale.TextDef.get_all);
        // The buy-all button sits lower (y = -245) while there is something to buy and higher (y =
        // -200) once everything is bought.
        transBtnBuyAll.localPosition = comfirmCost > 0 ? new Vector2(365, -245) : new Vector2(365, -200);
        transBtnBuyAll.gameObject.SetActive(!isAllGeted);
        transLblAllGeted.gameObject.SetActive(isAllGeted);
        // When true, BtnBuyAllHandler skips the purchase prompt and sends the get-all request.
        hasBuyAll = comfirmCost == 0;
    }

    /// <summary>
    /// A linear search by m_id. It returns null when no list has arrived yet or no entry matches,
    /// and callers treat null as "not bought".
    /// </summary>
    private AngelInvestmentData GetAngelInvestmentData(int itemId)
    {
        if (listData == null)
        {
            return null;
        }

        for (int i = 0; i < listData.Count; i++)
        {
            if (listData[i].m_id == itemId)
            {
                return listData[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Places the item widget at x = -130 and gives it a 100 by 100 collider so it can take clicks.
    /// The item id is stored in the object's name and parsed back on click to open the item tips.
    /// Assigning onClick with = replaces any earlier handler on that object.
    /// </summary>
    private void InitItem(GameObject goParent, int itemId, uint itemNum)
    {
        GameObject go = ItemSet.SetItem(goParent.gameObject, itemId, itemNum, true);
        if (go != null)
        {
            go.AddComponent<BoxCollider>().size = new Vector3(100, 100, 0);
            go.transform.localPosition = new Vector3(-130, 2, 0);
            go.name = itemId.ToString();
            UIEventListener.Get(go).onClick = delegate(GameObject _go)
            {
                if (_go != null)
                {
                    int iitemId = -1;
                    if (int.TryParse(_go.name, out iitemId))
                    {
                        Singleton<UICommon.BaseTips>.Instance.TipsPanelShow(iitemId, _go, true);
                    }
                }
            };
        }
    }

    #region UI Event

    /// <summary>
    /// Without a server entry the click opens a confirmation dialog, and OK leads to ComfirmBuy.
    /// With an entry, a get request is sent at once.
    /// </summary>
    private void BtnBuyHandler(GameObject go)
    {
        UIEventListener listener = UIEventListener.Get(go);
        // The id is kept in a field because ComfirmBuy takes no argument. A later click before
        // confirming overwrites it.
        currBuyItemId = (int)listener.parameter;
        AngelInvestmentData tmpAngelInvestmentData = GetAngelInvestmentData(currBuyItemId);
        if (tmpAngelInvestmentData == null)
        {
            Database.Cfgangel_investment tmpCfgangel_investment = Database.Cfgangel_investment.Get(currBuyItemId);
            Database.Cfgitem tmpCfgitem = Database.Cfgitem.GetFromDict(tmpCfgangel_investment.item);

            ButtonInformation buttonOK = new ButtonInformation();
            buttonOK.buttonName = Locale.TextManager.Instance.GetTextConfirm();
            buttonOK.buttonFunc = ComfirmBuy;

            ButtonInformation buttonCancel = new ButtonInformation();
            buttonCancel.buttonName = Locale.TextManager.Instance.GetTextCancel();
            buttonCancel.buttonFunc = null;

            // The confirmation text is given the entry's quantity and the item name, with zeros
            // for the last two format arguments.
            string body = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.shop_buyConfirm), tmpCfgangel_investment.num1, tmpCfgitem.name, 0, 0);
            SinglePanelMgr.Instance.MessagePanel(MsgType.SystemMsg, body, buttonOK, buttonCancel);
            return;
        }

        U2GS_AngelInvestmentGet msg = new U2GS_AngelInvestmentGet();
        // Converting through a string to ushort throws OverflowException for ids outside 0 to
        // 65535.
        msg.m_id = ushort.Parse(currBuyItemId.ToString());
        Network.Networker.Instance.SendMessage(msg);
    }

    void ComfirmBuy()
    {
        U2GS_AngelInvestment msg = new U2GS_AngelInvestment();
        msg.m_id = ushort.Parse(currBuyItemId.ToString());
        Network.Networker.Instance.SendMessage(msg);
    }

    private void BtnBuyAllHandler(GameObject go)
    {
        // hasBuyAll reflects the totals from the last ResetUIData call.
        if (!hasBuyAll)
        {
            ButtonInformation buttonOK = new ButtonInformation();
            buttonOK.buttonName = Locale.TextManager.Instance.GetTextConfirm();
            buttonOK.buttonFunc = ComfirmBuyAll;

            ButtonInformation buttonCancel = new ButtonInformation();
            buttonCancel.buttonName = Locale.TextManager.Instance.GetTextCancel();
            buttonCancel.buttonFunc = null;

            string body = Locale.TextManager.GetText_S(Locale.TextDef.trade_buyTip);
            SinglePanelMgr.Instance.MessagePanel(MsgType.SystemMsg, body, buttonOK, buttonCancel);
            return;
        }

        U2GS_AngelInvestmentGet msg = new U2GS_AngelInvestmentGet();
        // Id 0 is sent in place of a row id for the all-at-once request, here and in
        // ComfirmBuyAll.
        msg.m_id = 0;
        Network.Networker.Instance.SendMessage(msg);
    }

    void ComfirmBuyAll()
    {
        U2GS_AngelInvestment msg = new U2GS_AngelInvestment();
        msg.m_id = 0;
        Network.Networker.Instance.SendMessage(msg);
    }

    #endregion
}
