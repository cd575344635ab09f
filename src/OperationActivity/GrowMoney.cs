/*
 * Shows the growth fund panel, made of a buy button for the fund and a list of level rewards. Its
 * data comes from two activity types: GrowthFundActive for the purchase and GrowthFundGet for the
 * rewards. The player info for each is kept in static fields, which GetInfo updates before
 * redrawing. IntiPanel works out whether the fund is bought, then fills the reward list, the buy
 * button and the static textures. Each row's state combines purchase, role level and claim
 * records.
 */
using UnityEngine;
using PelnoTra;
using Locale;
using Common.ResNew;
using Network.Messages;
using Network;
using Common;
using System.Collections.Generic;
using UIWidgetCommon;
using PathologicalGames;
using Database;
using System;
using Data;

namespace OperationActivity
{
    public class GrowMoney : UIScene
    {

        /// <summary>
        /// Reward tiers, sorted by ascending business id at load; the first entry of PanelinfoBuy
        /// is the fund purchase.
        /// </summary>
        List<OperationActivityInfo> PanelinfoGet;
        List<OperationActivityInfo> PanelinfoBuy;
        /// <summary>
        /// Static fields set by GetInfo; both must already be set when the panel loads, because
        /// OnUIResLoaded draws at once.
        /// </summary>
        public static GS2U_BusinessPlayerInfo PlayerinfoForBuy;
        public static GS2U_BusinessPlayerInfo PlayerinfoForGet;
        /// <summary>
        /// The fund counts as bought whenever the buy-side player info has a non-null claim list.
        /// </summary>
        bool isbuy = false;
        Transform Static;
        Transform Panel;
        Transform BuyBtn;
        protected override void OnUIResLoaded()
        {
            PanelinfoGet = Singleton<OperationActivityManager>.Instance.GetDataByType(OperationActivityType.GrowthFundGet);
            PanelinfoGet.Sort((a, b) => { return a.business.m_id < b.business.m_id ? -1 : 1; });
            PanelinfoBuy = Singleton<OperationActivityManager>.Instance.GetDataByType(OperationActivityType.GrowthFundActive);
            Static = rootTransform.FindChild("Static");
            Panel = rootTransform.FindChild("panel");
            BuyBtn = rootTransform.FindChild("buybtn");

            Singleton<OperationActivityManager>.Instance.OnPlayerBusinessInfoBack += GetInfo;
            // Draws immediately from the static player info instead of waiting for a reply.
            IntiPanel();

        }

        public void IntiCom()
        {
        }
        protected override void OnPreDestroy()
        {
            Singleton<OperationActivityManager>.Instance.OnPlayerBusinessInfoBack -= GetInfo;

        }
        void IntiStatic()
        {
            AddTextrue("GrowMoney_Bg_3", Static.FindChild("BG0"));
            AddTextrue("GrowMoney_Bg_2", Static.FindChild("BG1"));
            AddTextrue("GrowMoney_Title_1", Static.FindChild("BG2"));
            AddTextrue("GrowMoney_Title_2", Static.FindChild("BG4"));
        }

        public void IntiPanel()
        {
            rootTransform.gameObject.SetActive(true);
            isbuy = PlayerinfoForBuy.m_claimNum != null;
            IntiList();
            IntibuyBtn();
            IntiStatic();
        }

        void IntiList()
        {

            // Reuses existing grid children by index and clones the tmp row only for extra tiers,
            // so redraws do not duplicate rows; children beyond the tier count are left as they
            // are.
            for (int i = 0; i < PanelinfoGet.Count; i++)
            {
                GameObject Item;
                if (i < Panel.FindChild("grid").childCount)
                {
                    Item = Panel.FindChild("grid").GetChild(i).gameObject;
                }
                else
                {
                    Item = NGUITools.AddChild(Panel.FindChild("grid").gameObject, Panel.FindChild("tmp").gameObject);
                }
                SetItemInfo(Item.transform, i);
            }
            Panel.FindChild("grid").GetComponent<UIGrid>().Reposition();

        }

        void IntibuyBtn()
        {
            GameObject tagBtn = BuyBtn.FindChild("label").gameObject;
            GameObject money = BuyBtn.FindChild("money").gameObject;
            // Each redraw replaces the earlier handler. If the fund is bought, a click shows a
            // prompt; otherwise it requests purchase of the first buy entry.
            UIEventListener.Get(BuyBtn.gameObject).onClick = (GameObject go) =>
            {
                if (isbuy)
                {
                    Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.bussiness_grow_money_buied), null, null, 0, MsgPriority.Low, true, true);
                }
                else
                {
                    Singleton<OperationActivityManager>.Instance.RequstBuy(PanelinfoBuy[0].business);
                }
            };
            // The price text uses the buy entry's claimMoney.
            money.GetComponent<UILabel>().text = string.Format(TextManager.GetText_S(TextDef.bussiness_grow_money), PanelinfoBuy[0].business.m_claimMoney);
            // When bought, the button is greyed, the price is hidden and the label centred.
            // Otherwise the button is white, the price shows and the label moves to x 57 to sit
            // beside it.
            if (isbuy)
            {
                tagBtn.GetComponent<UILabel>().text = TextManager.GetText_S(TextDef.bussiness_grow_money_buied);
                money.SetActive(false);
                tagBtn.transform.localPosition = Vector3.zero;
                BuyBtn.GetComponent<UISprite>().color = Color.grey;
            }
            else
            {
                money.SetActive(true);
                tagBtn.GetComponent<UILabel>().text = TextManager.GetText_S(TextDef.loginPromotion_BuyNow);
                tagBtn.transform.localPosition = new Vector3(57, 0, 0);
                BuyBtn.GetComponent<UISprite>().color = Color.white;
            }
        }
        void SetItemInfo(Transform tran, int index)
        {
            OperationActivityInfo panel_info = PanelinfoGet[index];
            ActivityNum playerinfo = GetPlayerInfo(PlayerinfoForGet, (int)panel_info.business.m_id);
            //奖励
            ItemSet.SetTipsItem(tran.FindChild("item").gameObject, ItemSet.GetWealthyItemId((WealthType)panel_info.business.m_rewardCoinType), panel_info.business.m_rewardCoinNum, false);
            //bg

            tran.FindChild("bg").GetComponent<UISprite>().enabled = index % 2 == 0;

            //描述
            tran.FindChild("des").GetComponent<UILabel>().text = panel_info.business.m_des;

            // 状态0未购买，1等级不足，2可领取，3已领取

            int state = -1;
            // Later checks override earlier ones: the claim record sets 2 or 3, a level below
            // m_claimLevel forces 1, and an unbought fund forces 0. Example: bought, role level
            // 30, tier level 40 and already claimed gives 1.
            if (playerinfo == null)
            {
                state = 2;
            }
            else
            {
                state = 3;
            }
            if (PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Level) < panel_info.business.m_claimLevel)
            {
                state = 1;
            }
            if (!isbuy)
            {
                state = 0;
            }

            // Each state then renames the row to the tier id offset by +100, -50, -100 or +50; for
            // id 5, a claimable row is named "-95" and a claimed one "55".
            tran.gameObject.name = state.ToString();
            GameObject noget = tran.FindChild("noget").gameObject;
            GameObject canget = tran.FindChild("get").gameObject;
            switch (state)
            {
                case 0:
                    canget.SetActive(false);
                    noget.SetActive(true);
                    noget.GetComponent<UILabel>().text = TextManager.GetText_S(TextDef.fashion_unbuy);
                    tran.gameObject.name = ((int)panel_info.business.m_id + 100).ToString();
                    break;
                case 1:
                    canget.SetActive(false);
                    noget.SetActive(true);
                    noget.GetComponent<UILabel>().text = TextManager.GetText_S(TextDef.bussiness_grow_money_not_get);
                    tran.gameObject.name = ((int)panel_info.business.m_id - 50).ToString();
                    break;
                case 2:
                    noget.SetActive(false);
                    canget.SetActive(true);
                    canget.GetComponent<UILabel>().text = TextManager.GetText_S(TextDef.checkIn_sevenBtn);
                    // The handler captures this row's panel_info, so each row claims its own tier
                    // id.
                    UIEventListener.Get(tran.FindChild("get").gameObject).onClick = (GameObject go) =>
                    {
                        Singleton<OperationActivityManager>.Instance.RequestGetGift(panel_info.business.m_id);
                    };
                    canget.GetComponent<UIButtonScale>().enabled = true;
                    tran.gameObject.name = ((int)panel_info.business.m_id - 100).ToString();
                    break;
                case 3:
                    canget.SetActive(false);
                    noget.SetActive(true);
                    noget.GetComponent<UILabel>().text = TextManager.GetText_S(TextDef.checkIn_sevenGot);
                    tran.gameObject.name = ((int)panel_info.business.m_id + 50).ToString();

                    break;
            }
            // Hooks the row background to the panel's scroll view so dragging on a row scrolls the
            // list.
            tran.FindChild("bg").GetComponent<UIDragScrollView>().scrollView = Panel.GetComponent<UIScrollView>();
            tran.gameObject.SetActive(true);
        }

        /// <summary>
        /// Searches the claim list linearly for id and returns the last match, or null when nothing
        /// matches or the list is null.
        /// </summary>
        ActivityNum GetPlayerInfo(GS2U_BusinessPlayerInfo info, int id)
        {
            ActivityNum playerinfo = null;
            if (info.m_claimNum != null)
            {
                foreach (ActivityNum activityNum in info.m_claimNum)
                {
                    if (id == activityNum.m_id)
                    {
                        playerinfo = activityNum;
                    }
                }
            }
            return playerinfo;
        }

        //回调获得playerinfo
        void GetInfo(OperationActivityType type, GS2U_BusinessPlayerInfo info)
        {
            // Stores the reply for the matching fund type and redraws; other activity types are
            // ignored.
            if (type == OperationActivityType.GrowthFundActive)
            {
                PlayerinfoForBuy = info;
            }
            else if (type == OperationActivityType.GrowthFundGet)
            {
                PlayerinfoForGet = info;
            }
            else
            {
                return;
            }

            IntiPanel();
        }

        //添加图片
        void AddTextrue(string path, Transform trans)
        {
            // Loads the texture asynchronously; if the panel still exists, it is tracked in
            // m_dynaUsedTextures and assigned, otherwise it is unloaded at once.
            TextureLoader.AsyncLoadTexture("Textures/Recharge/" + path, (UnityEngine.Object retObject) =>
            {
                Texture2D _icon = retObject as Texture2D;
                if (_icon != null)
                {
                    if (m_dynaUsedTextures != null && this != null && rootTransform != null)
                    {
                        m_dynaUsedTextures.Add(_icon);

                        if (trans != null)
                        {
                            UITexture _texture = trans.GetComponent<UITexture>();
                            if (_texture != null)
                            {
                                _texture.mainTexture = _icon;
                            }
                        }
                    }
                    else
                    {
                        TextureLoader.UnloadTexture(ref _icon);
                    }
                }
            });
        }
    }
}
