/*
 * Shows the death screen with a revive countdown in one of two layouts. Battle mode has a short
 * fixed countdown and a single button. Normal mode has a configurable countdown, killer text and
 * an optional paid instant-revive button. Open reuses or loads the panel and calls SetMode, which
 * restarts both timers and arranges the buttons; OnUIResLoaded must already have cached the
 * widgets SetMode touches. Each frame OnUpdate closes the panel once the local player is no longer
 * dead and runs CountDown, which unlocks the free revive button at the deadline and sends a revive
 * request by itself when the auto-revive clock expires.
 */
using Common;
using Common.CommonHelper;
using Database;
using Game;
using PelnoTra;
using Locale;
using Network;
using Network.Messages;
using UnityEngine;

public class DisorderedWorldRevivalPanel : UIScene
{
    private const int msr_autoReviveCountTime = 30;

    /// <summary>
    /// Cleared after the automatic revive request is sent so CountDown sends it at most once;
    /// SetTime sets it again.
    /// </summary>
    private bool m_toCountDown = true;

    private Transform tempTran;

    /// <summary>
    /// Death details read from GameSettingData; CountDown keeps retrying the read each frame while
    /// this is null.
    /// </summary>
    private DeadInfo m_deadInfo;

    private int m_curCount;

    /// <summary>
    /// Whole-second deadline in Time.time units; the free revive request is sent only once
    /// Time.time reaches it.
    /// </summary>
    private int m_endTime;

    private bool isBattleMode;

    /// <summary>
    /// Second timer, separate from m_endTime: its expiry triggers the automatic revive, and its
    /// Interval feeds the seconds shown in the killer text.
    /// </summary>
    private Clocks m_autoReviveCounter;

    private UILabel m_normalText;

    private UILabel m_normalCountDownText;

    private UILabel m_battleCountDown;

    /// <summary>
    /// The countdown label for the current mode; it stays null until SetMode runs, and SetLabel
    /// skips null labels.
    /// </summary>
    private UILabel m_activeCountDown;

    private UILabel m_staticLabel;

    private GameObject m_sureButton;

    private GameObject m_normalMode;

    private GameObject m_battleMode;

    private GameObject m_tipsRoot;

    private GameObject m_tip1;

    private GameObject m_tip2;

    private GameObject m_tip3;

    private GameObject m_tip4;

    private GameObject m_sureButton2;

    private UILabel m_sureButton2_Text;

    private UISprite m_sureButton2_Sprite;

    private UILabel m_sureButton2_CostText;

    private UILabel m_autoReviveText;

    /// <summary>
    /// Shared across instances and overwritten by InitPanelObjs with the loaded layout, so
    /// ShowBothBtn can restore button 1 after ShowAutoReviveBtnOnly centred it.
    /// </summary>
    private static Vector3 ms_btn1Pos = new Vector3(-120f, -94.5f, 0f);

    private static Vector3 ms_btn2Pos = new Vector3(122.5f, -94.5f, 0f);

    /// <summary>
    /// Reuses an existing panel, showing it again if hidden, instead of loading another copy. In
    /// either case it applies the requested mode, which restarts the countdowns.
    /// </summary>
    public static DisorderedWorldRevivalPanel Open(bool bBattleMode = false)
    {
        DisorderedWorldRevivalPanel disorderedWorldRevivalPanel = UIManager.Instance.FindUISceneByType<DisorderedWorldRevivalPanel>(false);

        if (disorderedWorldRevivalPanel == null)
        {
            disorderedWorldRevivalPanel = UIManager.Instance.OpenScene<DisorderedWorldRevivalPanel>("UI/Panel/DisorderedWorldPanel/DisorderedWorldRevivalPanel", false, true);
        }
        else
        {
            disorderedWorldRevivalPanel.gameObject.SetActive(true);
        }

        if (disorderedWorldRevivalPanel != null)
        {
            disorderedWorldRevivalPanel.SetMode(bBattleMode);
        }

        return disorderedWorldRevivalPanel;
    }

    public static void Close()
    {
        DisorderedWorldRevivalPanel realive = UIManager.Instance.FindUISceneByType<DisorderedWorldRevivalPanel>(false);
        if (realive != null)
        {
            UIManager.Instance.CloseScene(realive, true);
        }
    }

    /// <summary>
    /// Caches the widgets as soon as the prefab is loaded, before OnStart, so SetMode can switch
    /// layouts.
    /// </summary>
    protected override void OnUIResLoaded()
    {
        tempTran = rootTransform;
        InitPanelObjs();
    }

    /// <summary>
    /// Reruns the timer and button setup with the mode stored by SetMode. It also subscribes to the
    /// revive signal that OnPreDestroy removes.
    /// </summary>
    protected override void OnStart()
    {
        SetTime(isBattleMode);
        InitPanelObjFuncs();
        InitFont();
        SetInstantReviveBtn(isBattleMode);
    }

    /// <summary>
    /// Closes the panel as soon as the local player is alive, independently of the revived signal;
    /// the countdown still runs in the same frame.
    /// </summary>
    public override void OnUpdate()
    {
        Scene activeScene = WorldState.activeScene;
        if (activeScene != null)
        {
            LocalPlayer localPlayer = activeScene.GetLocalPlayer();
            if (!localPlayer.IsDead())
            {
                UIManager.Instance.CloseScene(this, true);
            }
        }

        CountDown();
    }

    protected override void OnPreDestroy()
    {
        Sig.player.slot_PlayerRevived -= OnPlayerRevived;
    }

    private void InitPanelObjs()
    {
        m_normalMode = UIHelps.GetGameObject(tempTran, "Anchor/Offset/NormalMode");
        m_battleMode = UIHelps.GetGameObject(tempTran, "Anchor/Offset/BattleMode");
        m_battleCountDown = UIHelps.GetComponentInChild<UILabel>(tempTran, "Anchor/Offset/BattleMode/CountDown");
        m_normalCountDownText = UIHelps.GetComponentInChild<UILabel>(tempTran, "Anchor/Offset/NormalMode/SureButton/CountDown");
        m_normalText = UIHelps.GetComponentInChild<UILabel>(tempTran, "Anchor/Offset/NormalMode/SureButton/Text");
        m_sureButton = UIHelps.GetGameObject(tempTran, "Anchor/Offset/NormalMode/SureButton");
        m_tipsRoot = UIHelps.GetGameObject(tempTran, "Anchor/Offset/NormalMode/Tips");
        m_tip1 = UIHelps.GetGameObject(tempTran, "Anchor/Offset/NormalMode/Tips/1");
        m_tip2 = UIHelps.GetGameObject(tempTran, "Anchor/Offset/NormalMode/Tips/2");
        m_tip3 = UIHelps.GetGameObject(tempTran, "Anchor/Offset/NormalMode/Tips/3");
        m_tip4 = UIHelps.GetGameObject(tempTran, "Anchor/Offset/NormalMode/Tips/4");
        m_staticLabel = UIHelps.GetComponentInChild<UILabel>(tempTran, "Anchor/Offset/NormalMode/Bg/StaticLabel");
        m_sureButton2 = UIHelps.GetGameObject(tempTran, "Anchor/Offset/NormalMode/SureButton2");
        m_sureButton2_Text = UIHelps.GetComponentInChild<UILabel>(tempTran, "Anchor/Offset/NormalMode/SureButton2/Text");
        m_sureButton2_Sprite = UIHelps.GetComponentInChild<UISprite>(tempTran, "Anchor/Offset/NormalMode/SureButton2/Sprite");
        m_sureButton2_CostText = UIHelps.GetComponentInChild<UILabel>(tempTran, "Anchor/Offset/NormalMode/SureButton2/CostText");
        m_autoReviveText = UIHelps.GetComponentInChild<UILabel>(tempTran, "Anchor/Offset/NormalMode/Bg/AutoReviveText");

        // Positions are read from the loaded layout before any mode moves the buttons. Button 2 is
        // never moved here, so only button 1 needs restoring later.
        if (m_sureButton != null)
        {
            ms_btn1Pos = m_sureButton.transform.localPosition;
        }

        if (m_sureButton2 != null)
        {
            ms_btn2Pos = m_sureButton2.transform.localPosition;
        }
    }

    private void InitPanelObjFuncs()
    {
        Sig.player.slot_PlayerRevived += OnPlayerRevived;
        // Clearing onClick before adding keeps exactly one revive handler on the button.
        UIEventListener.Get(m_sureButton).onClick = null;
        UIEventListener.Get(m_sureButton).onClick += OnClickRevival;
    }

    private void InitFont()
    {
        SetLabel(m_normalText, TextManager.GetText_S(TextDef.revive_tips_camp), Color.white);
    }

    /// <summary>
    /// Relies on the widgets from InitPanelObjs. It toggles the two layouts, picks the matching
    /// countdown label and restarts the timers, so calling it again resets a running countdown.
    /// </summary>
    public void SetMode(bool bBattleMode)
    {
        isBattleMode = bBattleMode;
        SetTime(isBattleMode);
        m_normalMode.SetActive(!bBattleMode);
        m_battleMode.SetActive(bBattleMode);
        m_activeCountDown = (bBattleMode ? m_battleCountDown : m_normalCountDownText);
        SetInstantReviveBtn(isBattleMode);
    }

    /// <summary>
    /// Battle mode uses 3 seconds for both the button deadline and the auto-revive clock. Normal
    /// mode runs a 30-second clock while the button deadline comes from GetReviveTime. For example,
    /// with a cooldown of 10 at Time.time 125.7, the button unlocks at 135, and the automatic
    /// request follows once the clock also expires.
    /// </summary>
    private void SetTime(bool bBattleMode)
    {
        int time = bBattleMode ? 3 : 10;
        if (bBattleMode)
        {
            Database.MapUtil.MapIsGuildPVP(Cfgmapsetting.Get(WorldState.activeScene.mapId));
            m_autoReviveCounter = new Clocks((float)time, false, null, null);
            m_autoReviveCounter.SetAlarm();
        }
        else
        {
            m_autoReviveCounter = new Clocks(30f, false, null, null);
            m_autoReviveCounter.SetAlarm();
            time = GetReviveTime();
        }
        SetEndTime(time);
        m_toCountDown = true;
    }

    /// <summary>
    /// Time.time is truncated to whole seconds before adding, so the deadline can fall up to almost
    /// a second earlier than exact addition would give.
    /// </summary>
    private void SetEndTime(int addEndTime)
    {
        m_endTime = (int)Time.time;
        m_endTime += addEndTime;
    }

    private void ShowTips()
    {
    }

    /// <summary>
    /// Runs every frame. Remaining seconds are m_endTime minus the truncated time, clamped at 0;
    /// with m_endTime 135, Time.time 133.4 gives 2 and 135.2 gives 0.
    /// </summary>
    private void CountDown()
    {
        m_curCount = m_endTime - (int)Time.time;
        if (m_curCount <= 0)
        {
            SetSureBtnClickable(true);
            m_curCount = 0;

            // The automatic request needs both the button deadline and the auto-revive clock to
            // have passed, and it is sent at most once per SetTime.
            if (m_toCountDown && m_autoReviveCounter != null)
            {
                if (m_autoReviveCounter.OverTime())
                {
                    OnClickRevival(m_sureButton);
                    m_toCountDown = false;
                }
            }
        }

        SetLabel(m_activeCountDown, m_curCount.ToString(), Color.white);

        if (m_autoReviveCounter != null)
        {
            // Seconds on a fixed 30-second scale, clamped at 0; an Interval of 12.6 truncates to
            // 12 and shows 18.
            int curSec = 30 - (int)m_autoReviveCounter.Interval;
            if (curSec < 0)
            {
                curSec = 0;
            }

            if (m_deadInfo == null)
            {
                m_deadInfo = Singleton<GameSettingData>.Instance.deadInfo;
            }

            m_autoReviveText.text = "";
            // The killer line is shown only once death info is available.
            if (m_deadInfo != null)
            {
                // The killer name is localised and coloured red before being inserted, with the
                // seconds, into the tip text that replaces the static label.
                string killerName = UIHelps.GetUILabelColorStr(Cfgserverstrings.Localize(m_deadInfo.m_killerName), Color.red);
                string tips = string.Format(TextManager.GetText_S(TextDef.oneking_skill_alive), killerName, curSec.ToString());
                SetLabel(m_staticLabel, tips, Color.white);
            }
        }
    }

    /// <summary>
    /// Shared by the button, the automatic path in CountDown and OnClickTips. It sends a plain
    /// revive request only once the deadline has passed; earlier calls just show a prompt.
    /// </summary>
    private void OnClickRevival(GameObject go)
    {
        m_curCount = m_endTime - (int)Time.time;
        if (m_curCount <= 0)
        {
            m_curCount = 0;

            LogToFile("RequestRevive ...");

            U2GS_RequestRevive msg = new U2GS_RequestRevive();
            Networker.Instance.SendMessage(msg);

            Networker.Instance.Reflush();
        }
        else
        {
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, string.Format("{0}{1}", TextManager.GetText_S(TextDef.revive_tips_camp), TextManager.GetText_S(TextDef.I_1)), null, null, 0, MsgPriority.Low, true, true);
        }
    }

    /// <summary>
    /// Tip objects are named 1 to 4. Each opens its matching panel when that menu is active, and
    /// otherwise a not-active prompt appears; a name that is not a number skips both. A revive is
    /// attempted in every case afterwards.
    /// </summary>
    private void OnClickTips(GameObject go)
    {
        int curId = -1;
        bool isActive = true;
        if (int.TryParse(go.name, out curId))
        {
            switch (curId)
            {
                case 1:
                    if (MainMenuPanel.IsMenuActive(TMenuType.EquipRefining))
                    {
                        isActive = false;
                        PlayerInfo_Panel.PlayerInfoPanel.Open(PlayerInfo_Panel.PlayerInfoPanel.PageType.Intensify, PlayerInfo_Panel.RoleIntensify.IntensifyPage.Refining);
                    }
                    break;
                case 2:
                    if (MainMenuPanel.IsMenuActive(TMenuType.Mount))
                    {
                        isActive = false;
                        MountAndPet.RidePetPanel.Open();
                    }
                    break;
                case 3:
                    if (MainMenuPanel.IsMenuActive(TMenuType.TransformP))
                    {
                        // Tip 3 only suppresses the prompt; no panel is opened.
                        isActive = false;
                    }
                    break;
                case 4:
                    if (MainMenuPanel.IsMenuActive(TMenuType.EquipInlayGem))
                    {
                        isActive = false;
                        PlayerInfo_Panel.PlayerInfoPanel.Open(PlayerInfo_Panel.PlayerInfoPanel.PageType.Intensify, PlayerInfo_Panel.RoleIntensify.IntensifyPage.InlayGem);
                    }
                    break;
            }

            if (isActive)
            {
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(TextDef.system_is_inactive), null, null, 0, MsgPriority.Low, true, true);
            }
        }

        OnClickRevival(go);
    }

    /// <summary>
    /// Revives of other players are ignored.
    /// </summary>
    private void OnPlayerRevived(Player player)
    {
        if (player != null)
        {
            if (player.IsLocalPlayer())
            {
                Close();
            }
        }
    }

    /// <summary>
    /// Normal-mode button delay from config, falling back to 10 seconds when no revive data is
    /// loaded.
    /// </summary>
    private int GetReviveTime()
    {
        GameSettingData.PlayerDeadAndReviveData playerRevivalData = Singleton<GameSettingData>.Instance.playerReviveData;
        if (playerRevivalData != null)
        {
            return (int)playerRevivalData.m_normalReviveCDTime;
        }

        return 10;
    }

    /// <summary>
    /// Battle mode shows only the free button, centred. Normal mode shows both buttons, then falls
    /// back to the free button alone unless revive data gives a positive cost. With no local
    /// player, both buttons stay visible.
    /// </summary>
    private void SetInstantReviveBtn(bool isBattleMode)
    {
        if (isBattleMode)
        {
            ShowAutoReviveBtnOnly();
        }
        else
        {
            ShowBothBtn();
            LocalPlayer player = Common.CommonHelper.EntityHelps.GetLP();

            if (player != null)
            {
                m_deadInfo = Singleton<GameSettingData>.Instance.deadInfo;
                DeadInfo deadInfo = m_deadInfo;
                // Without death info the static label gets a fallback text; CountDown replaces it
                // with the killer tip once the info appears.
                if (deadInfo == null)
                {
                    SetLabel(m_staticLabel, TextManager.GetText_S(TextDef.F_4), Color.white);
                }

                bool instantByCoin = false;
                GameSettingData.PlayerDeadAndReviveData playerRevivalData = Singleton<GameSettingData>.Instance.playerReviveData;
                if (playerRevivalData != null)
                {
                    // Clearing onClick first leaves the paid button with only the cost-request
                    // handler.
                    UIEventListener.Get(m_sureButton2).onClick = null;
                    UIHelps.SetUIEventVoidDelegate(m_sureButton2, SendRequestReviveCostMsg, true);

                    // Gold and Diamond costs are shown with their bound-currency icons; a Diamond
                    // cost, for example, displays the Diamond_lock sprite.
                    WealthType costType = (WealthType)playerRevivalData.m_moneyType;
                    if (costType == WealthType.Gold)
                    {
                        costType = WealthType.BindGold;
                    }

                    if (costType == WealthType.Diamond)
                    {
                        costType = WealthType.BindDiamond;
                    }

                    uint cost = playerRevivalData.m_value;
                    if (cost > 0)
                    {
                        instantByCoin = true;
                        SetCoinIcon(costType, m_sureButton2_Sprite);
                        SetLabel(m_sureButton2_CostText, cost.ToString(), Color.white);
                    }
                }

                if (!instantByCoin)
                {
                    ShowAutoReviveBtnOnly();
                }
            }
        }
    }

    /// <summary>
    /// Falls back to the GoldLock sprite for BindGold and any type not listed.
    /// </summary>
    private void SetCoinIcon(WealthType type, UISprite sprite)
    {
        string spriteName = "GoldLock";
        switch (type)
        {
            case WealthType.Gold:
                spriteName = "Money";
                break;
            case WealthType.Diamond:
                spriteName = "Diamond";
                break;
            case WealthType.BindDiamond:
                spriteName = "Diamond_lock";
                break;
            case WealthType.BindGold:
                break;
            default:
                break;
        }
        sprite.spriteName = spriteName;
    }

    private void SetLabel(UILabel label, string msg, Color color)
    {
        if (label != null)
        {
            label.text = UIHelps.GetUILabelColorStr(msg, color);
        }
    }

    /// <summary>
    /// Paid revive: the same request message as OnClickRevival but with m_reviveType 2, sent with
    /// no countdown check.
    /// </summary>
    private void SendRequestReviveCostMsg(GameObject go)
    {
        LogToFile("RequestReviveCost ...");

        U2GS_RequestRevive msg = new U2GS_RequestRevive();
        msg.m_reviveType = 2;
        Networker.Instance.SendMessage(msg);

        Networker.Instance.Reflush();
    }

    /// <summary>
    /// Centres the free button by zeroing its x; ShowBothBtn puts it back at the saved position.
    /// </summary>
    private void ShowAutoReviveBtnOnly()
    {
        if (m_sureButton != null)
        {
            m_sureButton.SetActive(true);
            Vector3 posLocal = m_sureButton.transform.localPosition;
            posLocal.x = 0f;
            m_sureButton.transform.localPosition = posLocal;
        }

        if (m_sureButton2 != null)
        {
            m_sureButton2.SetActive(false);
        }
    }

    private void ShowBothBtn()
    {
        if (m_sureButton != null)
        {
            m_sureButton.SetActive(true);
            m_sureButton.transform.localPosition = ms_btn1Pos;
        }

        if (m_sureButton2 != null)
        {
            m_sureButton2.SetActive(true);
        }
    }

    /// <summary>
    /// Toggles the BoxCollider that receives clicks and leaves the button visible.
    /// </summary>
    private void SetSureBtnClickable(bool click)
    {
        if (m_sureButton != null)
        {
            BoxCollider c = m_sureButton.GetComponent<BoxCollider>();
            if (c != null)
            {
                c.enabled = click;
            }
        }
    }

    private void LogToFile(string msg)
    {
        ULogFile.sharedInstance.LogEx("RunningLog", msg);
    }
}
