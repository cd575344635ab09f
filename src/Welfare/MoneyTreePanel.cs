/*
 * Drives a daily draw panel. It shows a progress bar and title for draws used against a set limit,
 * three milestone boxes, and one button whose cost comes from a price table. OnUIResLoaded reads
 * the box thresholds, refreshes through Initdata and hides boxes already passed. A click sends
 * U2GS_MoneyTree after a one-second throttle and a balance check. UpdatePanel takes the reply: it
 * refreshes, shows the rewards, and when the new count equals a threshold it flies that box to the
 * button, plays an effect and hides the box.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Welfare
{
    public class MoneyTreePanel : UIScene
    {
        /// <summary>
        /// Item id shown for both the draw reward and the box reward in UpdatePanel.
        /// </summary>
        private const int m_MoneyItemId = 4;
        private const string m_effect = "ui/vfx_25_99";

        private UISprite m_treasurebox_0;
        private UISprite m_treasurebox_1;
        private UISprite m_treasurebox_2;
        private UILabel m_title;
        private Transform m_diamond;
        private Transform m_gold;

        private GameObject m_buttonThree;
        private int m_endTime;
        /// <summary>
        /// Time before which clicks are rejected; it is set to m_waitTime after each sent request.
        /// </summary>
        private float m_initTime;
        private float m_waitTime = 1f;
        private int m_MoneyTreeCount;
        private int m_level;
        /// <summary>
        /// Rows from the coinHand_box setting. Only the first value of rows 0 to 2 is read, as a
        /// draw-count threshold, so at least three rows are needed.
        /// </summary>
        private int[][] m_box;
        private int m_maxNum;
        private UISprite m_prograssBar;
        /// <summary>
        /// Box that is currently flying. UpdatePanel sets it, MoveOver and HidBox use it, and
        /// HidBox clears it.
        /// </summary>
        private GameObject m_flyObj;
        /// <summary>
        /// Handle of the last played effect. It is unloaded on each Initdata and on destroy.
        /// </summary>
        private uint m_effectIndex;

        protected override void OnUIResLoaded()
        {
            m_treasurebox_0 = rootTransform.FindChild("treasurebox_0").GetComponent<UISprite>();
            m_treasurebox_1 = rootTransform.FindChild("treasurebox_1").GetComponent<UISprite>();
            m_treasurebox_2 = rootTransform.FindChild("treasurebox_2").GetComponent<UISprite>();

            m_diamond = rootTransform.FindChild("Buttons/ButtonThree/diamond");
            m_gold = rootTransform.FindChild("Buttons/ButtonThree/gold");

            m_title = rootTransform.FindChild("title").GetComponent<UILabel>();

            m_buttonThree = rootTransform.FindChild("Buttons/ButtonThree").gameObject;
            m_prograssBar = rootTransform.FindChild("PrograssBar/Bar").GetComponent<UISprite>();

            UIEventListener.Get(m_buttonThree).onClick += btnClickHandler;

            // Read before Initdata, but only the box code below uses it.
            m_box = Database.Cfgglobalsetup.GetIntArray_2d("coinHand_box");

            Initdata();

            m_treasurebox_0.transform.Find("Num").GetComponent<UILabel>().text =
                string.Format(Locale.TextManager.GetText_S(Locale.TextDef.coinhand_boxtime), m_box[0][0]);

            m_treasurebox_1.transform.Find("Num").GetComponent<UILabel>().text =
                string.Format(Locale.TextManager.GetText_S(Locale.TextDef.coinhand_boxtime), m_box[1][0]);

            m_treasurebox_2.transform.Find("Num").GetComponent<UILabel>().text =
                string.Format(Locale.TextManager.GetText_S(Locale.TextDef.coinhand_boxtime), m_box[2][0]);

            // Boxes whose threshold the count has reached start hidden. Example: thresholds 5, 10
            // and 20 with count 10 hide the first two.
            if (m_MoneyTreeCount >= m_box[0][0])
            {
                m_treasurebox_0.gameObject.SetActive(false);
            }
            if (m_MoneyTreeCount >= m_box[1][0])
            {
                m_treasurebox_1.gameObject.SetActive(false);
            }
            if (m_MoneyTreeCount >= m_box[2][0])
            {
                m_treasurebox_2.gameObject.SetActive(false);
            }
            LoadTexture();
        }

        /// <summary>
        /// Unloads any earlier effect, then reads today's counter, the level and the limit. From
        /// these it sets the bar, the title, and the button's cost or limit state.
        /// </summary>
        private void Initdata()
        {
            Singleton<UniScene.VFXManager>.Instance.Unload(m_effectIndex);
            m_MoneyTreeCount = Singleton<Daily.DailyManager>.Instance.GetDailyCounter(Daily.TDailyCounter.LuckyDrawItemNum, 1);
            m_level = PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Level);
            Database.CfgindexFunction cfgData = Database.CfgindexFunction.Get(m_level);

            m_maxNum = Database.Cfgglobalsetup.GetInt("coinHand_limit");

            // Example: 3 draws of a limit of 10 gives a fill of 0.3.
            m_prograssBar.fillAmount = m_MoneyTreeCount / (float)m_maxNum;

            string stringEx;
            if (cfgData != null)
            {
                stringEx = Locale.TextManager.GetText_S(Locale.TextDef.coinhand_show);
                m_title.text = string.Format(stringEx, cfgData.coinAddition, m_MoneyTreeCount, m_maxNum);
            }

            var buttonSprite = m_buttonThree.GetComponent<UISprite>();
            var boxColider = m_buttonThree.GetComponent<BoxCollider>();

            if (m_MoneyTreeCount > 0)
            {
                m_diamond.gameObject.SetActive(true);
                m_gold.gameObject.SetActive(false);
                // The price row is chosen by the next draw number, so after 3 draws row 4 is
                // shown. A count of 0 shows the gold object and no price.
                Database.Cfgprice tCfgprice = Database.Cfgprice.Get(m_MoneyTreeCount + 1);
                if (tCfgprice != null)
                {
                    m_diamond.Find("Num").GetComponent<UILabel>().text = tCfgprice.coinBuy.ToString();
                    //  数据读取到钻石和金币不统一，用改进版
                    int itemId = ItemSet.GetWealthyItemId(RoleDefine.GetWealthTypeOfUseType(tCfgprice.coinType));
                    Database.Cfgitem tCfgitem = Database.Cfgitem.Get(itemId);
                    if (tCfgitem != null)
                    {
                        var icon = m_diamond.Find("sp").GetComponent<UISprite>();
                        UIResourPath.SetAllIcon(ResourceType.Item, icon, tCfgitem.iconPath.ToString());
                    }
                }
            }
            else
            {
                m_diamond.gameObject.SetActive(false);
                m_gold.gameObject.SetActive(true);
            }

            // Reaching the limit overrides the cost display: the gold label shows the limit text,
            // and the button is greyed out with its collider off.
            if (m_MoneyTreeCount >= m_maxNum)
            {
                m_diamond.gameObject.SetActive(false);
                m_gold.gameObject.SetActive(true);
                m_gold.Find("Label").GetComponent<UILabel>().text =
                    Locale.TextManager.GetText_S(Locale.TextDef.coinhand_limit);

                if (boxColider != null)
                {
                    boxColider.enabled = false;
                }

                if (buttonSprite)
                {
                    buttonSprite.color = Color.gray;
                }
            }
            else
            {
                if (boxColider != null)
                {
                    boxColider.enabled = true;
                }

                if (buttonSprite)
                {
                    buttonSprite.color = Color.white;
                }
            }
        }

        /// <summary>
        /// Handles the draw reply. It must run Initdata first so m_MoneyTreeCount holds the new
        /// count that is compared with the box thresholds below.
        /// </summary>
        public void UpdatePanel(Network.Messages.GS2U_MoneyTreeAck msg)
        {
            Initdata();

            int closeTime = 1;
            List<Goods.ShowItemInfo> infolist = new List<Goods.ShowItemInfo>();
            Goods.ShowItemInfo info = new Goods.ShowItemInfo();
            info.id = m_MoneyItemId;
            info.num = msg.m_totalMoney;
            // The crit text appears only when the rate is above 1.
            info.describe = msg.m_rate > 1 ? string.Format(Locale.TextManager.GetText_S(Locale.TextDef.coinhand_crit), msg.m_rate) : "";
            infolist.Add(info);
            if (msg.m_boxMoney > 0)
            {
                // A box reward adds a second entry and passes 2 instead of 1 as closeTime.
                closeTime = 2;
                info = new Goods.ShowItemInfo();
                info.id = m_MoneyItemId;
                info.num = msg.m_boxMoney;
                info.describe = Locale.TextManager.GetText_S(Locale.TextDef.coinhand_box);
                infolist.Add(info);
            }
            SpicalShowPanel.ItemShowOrdinary(() =>
            {
                ItemShowPanel.OpenWithList(infolist, true, closeTime, true);
            });
            // Exact equality means a box flies only on the draw that hits its threshold. The
            // else-if order takes the first match.
            if (m_MoneyTreeCount == m_box[0][0])
            {
                m_flyObj = m_treasurebox_0.gameObject;
                // Moves the box to the button's transform over 0.7 s. Clearing onFinished first
                // keeps MoveOver from being added twice.
                TweenTransform tween = TweenTransform.Begin(m_treasurebox_0.gameObject, 0.7f, m_buttonThree.transform);
                tween.onFinished.Clear();
                tween.onFinished.Add(new EventDelegate(MoveOver));
            }
            else if (m_MoneyTreeCount == m_box[1][0])
            {
                m_flyObj = m_treasurebox_1.gameObject;
                TweenTransform tween = TweenTransform.Begin(m_treasurebox_1.gameObject, 0.7f, m_buttonThree.transform);
                tween.onFinished.Clear();
                tween.onFinished.Add(new EventDelegate(MoveOver));
            }
            else if (m_MoneyTreeCount == m_box[2][0])
            {
                m_flyObj = m_treasurebox_2.gameObject;
                TweenTransform tween = TweenTransform.Begin(m_treasurebox_2.gameObject, 0.7f, m_buttonThree.transform);
                tween.onFinished.Clear();
                tween.onFinished.Add(new EventDelegate(MoveOver));
            }
        }

        /// <summary>
        /// Swaps the box sprite, plays the effect at its position and starts HidBox.
        /// </summary>
        void MoveOver()
        {
            m_flyObj.GetComponent<UISprite>().spriteName = "Goddness_Treasure_3";
            m_effectIndex = Singleton<UniScene.VFXManager>.Instance.PlayAt(m_effect, m_flyObj.transform.position,
                UniScene.LayerUtils.UITop, null, 1f, 1f, true, true);
            // Runs on Common.Root.coro rather than on this panel.
            Common.Root.coro.StartCoroutine(HidBox());
        }

        /// <summary>
        /// Waits 0.5 s so the effect is visible, then hides the box and clears the reference.
        /// </summary>
        IEnumerator HidBox()
        {
            yield return new WaitForSeconds(0.5f);
            m_flyObj.gameObject.SetActive(false);
            m_flyObj = null;
        }

        void btnClickHandler(GameObject go)
        {
            // Throttle: a click within m_waitTime of the last send only shows a prompt.
            if (m_initTime > Time.time)
            {
                Singleton<SinglePanelMgr>.Instance.MessagePanel(
                    MsgType.SystemPrompt,
                    Locale.TextManager.GetText_S(Locale.TextDef.notice_AccessCDMsg),
                    null, null, 0, MsgPriority.Low, true, true);
                return;
            }
            if (!MainMenuPanel.IsMenuActive(TMenuType.Welfare)) return;
            // With a count of 0 the request is sent without a price or balance check.
            if (m_MoneyTreeCount > 0)
            {
                Database.Cfgprice tCfgprice = Database.Cfgprice.Get(m_MoneyTreeCount + 1);
                if (tCfgprice != null)
                {
                    int dimNum = RoleDefine.GetCoinNumByWealthyUseType(tCfgprice.coinType);
                    if (dimNum >= tCfgprice.coinBuy)
                    {
                        Network.Messages.U2GS_MoneyTree sendMsg = new Network.Messages.U2GS_MoneyTree();
                        Network.Networker.Instance.SendMessage(sendMsg);
                    }
                    else
                    {
                        string message = Locale.TextManager.GetText_S(Locale.TextDef.recharge_monthcard_buy_diamond_not_enought);
                        string wealthyTypeName = RoleDefine.GetNameOfWealthyUseType(tCfgprice.coinType);
                        Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt,
                            string.Format(message, tCfgprice.coinBuy, wealthyTypeName),
                            null, null, 0, MsgPriority.Low, true, true);
                        // The early return skips setting the throttle, so after a failed balance
                        // check the next click is accepted at once.
                        return;
                    }
                }
            }
            else
            {
                Network.Messages.U2GS_MoneyTree sendMsg = new Network.Messages.U2GS_MoneyTree();
                Network.Networker.Instance.SendMessage(sendMsg);
            }

            // Also reached when no price row exists for a non-zero count, which sends nothing but
            // still starts the throttle.
            m_initTime = Time.time + m_waitTime;
        }

        private void LoadTexture()
        {
            var path = "Textures/UI/Base_Bg_28";
            TextureLoader.AsyncLoadTexture(
                path, (retObject) =>
                {
                    // 安全性检查
                    var tObj = retObject as Texture2D;
                    // If the panel is gone when the load finishes, the texture is unloaded instead
                    // of kept.
                    if (this != null)
                    {
                        var icon = NGUITools.FindChildComponent<UITexture>( rootTransform, "LeftBg/BgTexture");
                        if (icon != null && tObj != null)
                        {
                            icon.mainTexture = tObj;
                        }
                        AddDynaUsedTextures(tObj);
                    }
                    else
                    {
                        TextureLoader.UnloadTexture(ref tObj);
                    }
                });
        }

        /// <summary>
        /// Frees any effect still playing when the panel is destroyed, if the VFXManager instance
        /// exists.
        /// </summary>
        protected override void OnPreDestroy()
        {
            if (Singleton<UniScene.VFXManager>.Instance != null)
            {
                Singleton<UniScene.VFXManager>.Instance.Unload(m_effectIndex);
            }
        }
    }
}
