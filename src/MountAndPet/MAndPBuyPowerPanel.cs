/*
 * Shows the purchase dialog for extra pet-instance power. The price comes from the
 * "petwar_addgold" list indexed by today's purchase count. The purchase limit comes from the VIP
 * thresholds in "petwar_add". Buying goes through a confirmation prompt that sends U2GS_BuyPower
 * and closes the panel.
 */
using Common;
using Daily;
using Database;
using Locale;
using Network;
using Network.Messages;
using UI;
using UnityEngine;

namespace MountAndPet
{
    public class MAndPBuyPowerPanel : UIScene
    {
        private UILabel m_content;
        private UILabel m_countTip;
        private UILabel m_vipTip;
        private int m_money;

        /// <summary>
        /// Reuses an existing instance of the panel if one is found, otherwise opens it from the
        /// prefab path. Either way it recomputes the display before returning.
        /// </summary>
        public static MAndPBuyPowerPanel Open()
        {
            MAndPBuyPowerPanel panel = Common.UIManager.Instance.FindUISceneByType<MAndPBuyPowerPanel>(false);
            if (panel == null)
            {
                panel = Common.UIManager.Instance.OpenScene<MAndPBuyPowerPanel>("UI/Panel/MountAndPet/MAndPBuyPowerPanel", true);
            }
            else
            {
                panel.gameObject.SetActive(true);
            }
            panel.Display();
            return panel;
        }

        public void Display()
        {
            #region 显示购买价格
            var tVipLevel = VipManager.Instance.VipLevel;
            // Today's entry count for the power map, used both as the purchase count and as the
            // price index.
            var tEnterCount = DailyManager.Instance.GetMapEnterCount(MapType.Instance, (int)AssignMap.TeamPetPowerEnter);//今天已经购买了几次


            // This fixed value only fills the tip text; the price actually charged comes from the
            // config.
            int tMaxPrice = 50;//一次性最大价格
            int[] tCfgpetwar_addgold = Cfgglobalsetup.GetIntArray("petwar_addgold");
            m_money = 0;//购买元宝数
            if (tCfgpetwar_addgold != null)
            {
                // Counts past the end of the list use its last price. For example, with 3 prices
                // and 5 purchases index 2 is used.
                int tCfgpetwar_addgoldLength = tEnterCount < tCfgpetwar_addgold.Length ? tEnterCount : tCfgpetwar_addgold.Length-1;
                m_money = tCfgpetwar_addgold[tCfgpetwar_addgoldLength];
            }

            #region 购买次数上限
            int tMaxBuyCount = 0;
            int[][] tCfgpetwar_add = Cfgglobalsetup.GetIntArray_2d("petwar_add");
            if (tCfgpetwar_add != null)
            {
                int tVipLevelTemp = 0;
                // Every row is scanned and the last row whose VIP threshold the player meets wins.
                // For example, rows {0,1},{3,2},{5,4} at VIP 4 give 2.
                for (int i = 0, iMax = tCfgpetwar_add.Length-1; i <= iMax; i++)
                {
                    int[] tpetwar_add = tCfgpetwar_add[i];
                    if (tpetwar_add != null && tpetwar_add.Length == 2)
                    {
                        tVipLevelTemp = tpetwar_add[0];
                        if (tVipLevel >= tVipLevelTemp)
                        {
                            tMaxBuyCount = tpetwar_add[1];
                        }
                    }
                }
            }
            #endregion

            m_content.text = string.Format(TextManager.GetText_S(TextDef.pet_buyTip), m_money, tMaxPrice);
            m_countTip.text = string.Format(TextManager.GetText_S(TextDef.pet_buyCount), tEnterCount, tMaxBuyCount);
            #endregion
        }

        /// <summary>
        /// Widget lookup and button wiring run once the UI resources have loaded.
        /// </summary>
        protected override void OnUIResLoaded()
        {
            m_content = rootTransform.Find("Anchor/Tip").GetComponent<UILabel>();
            m_countTip = rootTransform.Find("Anchor/BuyCount").GetComponent<UILabel>();
            m_vipTip = rootTransform.Find("Anchor/VipTip").GetComponent<UILabel>();

            UIEventListener.Get(rootTransform.Find("Anchor/ButtonClose").gameObject).onClick += OnClose;
            UIEventListener.Get(rootTransform.Find("Anchor/ButtonBuy").gameObject).onClick += OnBuy;
        }

        void OnClose(GameObject go)
        {
            Common.UIManager.Instance.CloseScene(this);
        }

        void OnBuy(GameObject go)
        {
            var newButtonInfo = new ButtonInformation();
            newButtonInfo.buttonName = TextManager.Instance.GetTextConfirm();
            // m_money is the value computed by the last Display call.
            newButtonInfo.buttonFunc = ComfirmBuyHandle;
            var oldButtonInfo = new ButtonInformation();
            oldButtonInfo.buttonName = TextManager.Instance.GetTextCancel();
            oldButtonInfo.buttonFunc = null;

            string expendFormat = string.Format(TextManager.GetText_S(TextDef.petpve_buyTip), m_money);

            SinglePanelMgr.Instance.MessagePanel(MsgType.SystemMsg, expendFormat, newButtonInfo, oldButtonInfo);
        }

        void ComfirmBuyHandle()
        {
            var netMsg = new U2GS_BuyPower();
            Networker.Instance.SendMessage(netMsg);

            // Closes the panel right after sending, without waiting for a reply.
            OnClose(null);
        }
    }
}
