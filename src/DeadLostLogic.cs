/*
 * After the player dies, tells them how much of the currency with type 11 they lost, once per
 * matching entry in the revive data's lost-money list. A killer that resolves to a Player in the
 * active scene gets a confirm message box raised above other panels; any other killer gets a
 * system prompt. The revive data's fresh data is cleared in every case, even when no message is
 * shown.
 */
using System.Collections.Generic;
using PelnoTra;
using Locale;
using Network.Messages;
// (using Scene; removed: no namespace Scene exists and nothing from it is used)
using UnityEngine;
using Game;

public class DeadLostLogic : Singleton<DeadLostLogic>
{
    public void DeadMoneyLost(string killerName, uint killerCode)
    {
        bool bIsPlayer = false;
        // Only decides how the message is shown; the displayed name comes from killerName.
        PelnoTra.Player killer = WorldState.activeScene.Find<PelnoTra.Player>(killerCode);
        if (killer != null)
        {
            bIsPlayer = true;
        }

        // A null name skips all messages but still reaches the clear at the end.
        if (killerName != null)
        {
            List<MoneyInit> moneyInitList = Singleton<GameSettingData>.Instance.playerReviveData.m_lostMoney;
            if (moneyInitList != null)
            {
                for (int i = 0; i < moneyInitList.Count; i++)
                {
                    MoneyInit moenyInit = moneyInitList[i];
                    // Entries of any other type produce no message.
                    if (moenyInit.m_moneyType == 11)
                    {
                        if (bIsPlayer)
                        {
                            ButtonInformation buttom = new ButtonInformation();
                            buttom.buttonName = TextManager.Instance.GetTextConfirm();
                            buttom.buttonFunc = null;
                            SinglePanelMgr.Instance.MessagePanel(MsgType.SystemMsg, string.Format(TextManager.GetText_S(TextDef.beKillLostMagicCrystal), killerName, moenyInit.m_value), buttom);
                            //层级设置
                            MessageBoxPanel messBoxPanel = Common.UIManager.Instance.FindUISceneByType<MessageBoxPanel>();
                            if (messBoxPanel != null)
                            {
                                UIPanel panel = messBoxPanel.GetComponent<UIPanel>();
                                if (panel != null)
                                {
                                    // Adds 2 to the box's NGUI panel depth so it draws above
                                    // panels at its former depth.
                                    panel.depth = panel.depth + 2;
                                }
                            }
                        }
                        else
                        {
                            SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt,
                                                                 string.Format(
                                                                     TextManager.GetText_S(
                                                                         TextDef.beKillLostMagicCrystal), killerName,
                                                                     moenyInit.m_value));
                        }
                    }
                }
            }
        }

        Singleton<GameSettingData>.Instance.playerReviveData.ClearNeedFreshData();
    }
}
