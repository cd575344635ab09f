/*
 * Shows a received team invitation with its sender and map, plus a 30-step countdown on the cancel
 * button. Open stores the incoming message in a static field and then opens or re-activates the
 * panel. OnUIResLoaded reads that field to fill the text and starts the countdown timer. Accepting
 * runs eligibility checks over every team member before it sends the accept request. Cancelling
 * posts a team chat line. When the countdown closes the panel, it also restores the team's
 * searchable flag.
 */
using System;
using System.Linq;
using UnityEngine;
using Database;
using Locale;
using Network.Messages;
using Network;
using Common;
using GCGame.Ini;
using GCGame.Ini.Logic;
using GCGame.Ini.Inventory;
using GCGame;
using Common.CommonHelper;

/// <summary>
/// 收到组队邀请的界面
/// </summary>
public class NoticeLeaderPanel : UIScene
{
    NewTeamManager mgr = null;
    int countDown = 30;
    Database.Cfgmapsetting map = null;
    /// <summary>
    /// Static so that Open can set it before the panel's resources load. A later Open replaces it.
    /// </summary>
    static GS2U_ReceiveNotice notice = null;

    GameObject okBtn = null;
    GameObject cancelBtn = null;

    UILabel noticeLabel = null;
    UILabel cancelLabel = null;

    /// <summary>
    /// Id that TimerUtil returns for the countdown, kept so the timer can be removed when the count
    /// ends or when the panel is destroyed.
    /// </summary>
    int countDownID = 0;

    static public NoticeLeaderPanel Open(GS2U_ReceiveNotice msg)
    {
        // Stored first, because a newly opened panel reads it in OnUIResLoaded.
        notice = msg;

        NoticeLeaderPanel p = UIManager.Instance.FindUISceneByType<NoticeLeaderPanel>(false);
        if (p == null)
        {
            p = UIManager.Instance.OpenScene<NoticeLeaderPanel>("UI/Panel/NewTeamPanel/NoticeLeaderPanel", true, true);
        }
        else
        {
            // An existing panel is re-activated rather than opened a second time.
            p.gameObject.SetActive(true);
        }


        return p;
    }

    static public void Close()
    {
        NoticeLeaderPanel p = UIManager.Instance.FindUISceneByType<NoticeLeaderPanel>(false);

        if (p != null)
        {
            p.OnClosed();
        }
    }

    protected override void OnUIResLoaded()
    {
        mgr = Singleton<NewTeamManager>.Instance;

        okBtn = rootTransform.Find("ok").gameObject;
        UIEventListener.Get(okBtn).onClick = ClickOk;
        cancelBtn = rootTransform.Find("close").gameObject;
        cancelLabel = rootTransform.Find("close/Label").GetComponent<UILabel>();
        UIEventListener.Get(cancelBtn).onClick = ClickCancel;

        noticeLabel = rootTransform.Find("notice").GetComponent<UILabel>();
        if (notice != null)
        {
            // Without a matching map entry, the label keeps its prefab text and map stays null,
            // which makes ClickOk refuse.
            map = Database.Cfgmapsetting.Get(notice.m_mapID);
            if (map != null)
            {
                noticeLabel.text = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.team_string_48), notice.m_sendRoleName, map.show_name);
            }
        }
        // Registers CountDown with TimerUtil using a 1-second value. The returned id is what
        // CountDown and OnPreDestroy remove.
        countDownID = TimerUtil.SetTimeOut(1f, CountDown, -1);
    }
    
    private void CountDown()
    {
        // Unity's overloaded comparison makes this true once the panel has been destroyed, so a
        // late timer call does nothing.
        if (this == null)
        {
            return;
        }
        // Example: starting from 30, successive calls show 30, 29 … 1. The next call finds 0,
        // stops the timer and closes the panel.
        if (countDown > 0)
        {
            if (cancelLabel != null)
            {
                cancelLabel.text = GetTimeStr(countDown);
            }
            --countDown;
        }
        else
        {
            TimerUtil.RemoveTimeOut(countDownID);
            if (cancelLabel != null)
            {
                // GetTimeStr(0) gives only the base text, with no number.
                cancelLabel.text = GetTimeStr(0);
            }
            // On timeout, a team left in the TEAM_MEMBER_CAN_BE_CANNOT state is switched back.
            // This goes through NewTeamPanel.ClickMatch when that panel is open. Otherwise the
            // request ClickMatch sends to turn searching on goes out and the local flag is set
            // directly. A team that is gone by then has nothing to switch.
            if (mgr != null && mgr.myTeamInfo != null && mgr.myTeamInfo.m_base.m_canBeSearched == (byte)TmemberCanbeSearched.TEAM_MEMBER_CAN_BE_CANNOT)
            {
                NewTeamPanel panel = UIManager.Instance.FindUISceneByType<NewTeamPanel>(false);
                if (panel != null)
                {
                    panel.ClickMatch(null);
                }
                else
                {
                    mgr.RequestTeamOp(9, 1, 0);
                    mgr.myTeamInfo.m_base.m_canBeSearched = (byte)TmemberCanbeSearched.TEAM_MEMBER_CAN_BE_SEARCHED;
                }
            }
            UIManager.Instance.CloseScene(this, true);
        }
        
    }

    string GetTimeStr(int time)
    {
        string timeStr = Locale.TextManager.GetText_S(Locale.TextDef.D_4);
        // The seconds are appended only for a positive time.
        if(time > 0)
            timeStr += string.Format(Locale.TextManager.GetText_S(Locale.TextDef.needforspeedtext5), time);
        return timeStr;
    }

    void ClickOk(GameObject obj)
    {
        // map is null when the invite had no message or when its map ID was not found.
        if (map == null)
        {
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.team_string_36), null, null, 0, MsgPriority.Low, true, true);
            return;
        }
        // With no team info, the checks below are skipped and the invite is accepted directly.
        if (mgr.myTeamInfo != null && mgr.myTeamInfo.m_infos != null)
        {
            // If the local player lacks the map's vitality and purchases remain, the buy prompt is
            // shown instead of accepting.
            if (Copy.actionPoint < map.useVitality && Cfgglobalsetup.GetInt("action_buytime") > Copy.buyTimes)
            {
                AddActionPoint(null);
                return;
            }
            string errorString = "";
            Cfgmapsetting mapsetting = null;
            Cfgmapsetting mapGroup = null;
            // Each member is checked in turn. The first failure shows a message and stops without
            // accepting; most messages are prefixed with that member's name. The order is: current
            // map type, group map type, team size against map.teamtype, then vitality and
            // remaining entries unless the member is an assist for this map, then minimum level,
            // then m_code.
            for (int i = 0; i < mgr.myTeamInfo.m_infos.Count; i++)
            {
                bool bAssit = mgr.IsAssit(mgr.myTeamInfo.m_infos[i].m_playerID, (ushort)map.id);
                mapsetting = Cfgmapsetting.Get(mgr.myTeamInfo.m_infos[i].m_mapID);
                mapGroup = Cfgmapsetting.Get(mgr.myTeamInfo.m_infos[i].m_groupID);
                if (mapsetting != null && mapsetting.type != 0)
                {
                    errorString = mgr.myTeamInfo.m_infos[i].m_playerName + Locale.TextManager.GetText_S(Locale.TextDef.team_string_13);
                    Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, errorString, null, null, 0, MsgPriority.Low, true, true);
                    return;
                }
                if (mapGroup != null && mapGroup.type == 2)
                {
                    errorString = mgr.myTeamInfo.m_infos[i].m_playerName + Locale.TextManager.GetText_S(Locale.TextDef.team_string_14);
                    Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, errorString, null, null, 0, MsgPriority.Low, true, true);
                    return;
                }
                if (map.teamtype < mgr.myTeamInfo.m_infos.Count)
                {
                    Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, string.Format(Locale.TextManager.GetText_S(Locale.TextDef.team_string_35), map.teamtype), null, null, 0, MsgPriority.Low, true, true);
                    return;
                }
                if (!bAssit)
                {
                    if (map.useVitality > 0 && mgr.myTeamInfo.m_infos[i].m_actionPoint < (ulong)map.useVitality)
                    {
                        errorString = mgr.myTeamInfo.m_infos[i].m_playerName + Locale.TextManager.GetText_S(Locale.TextDef.skill_noEnoughEnergy);
                        Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, errorString, null, null, 0, MsgPriority.Low, true, true);
                        return;
                    }
                    // A daily_entercount of 9999 bypasses the remaining-entries check.
                    if (mgr.myTeamInfo.m_infos[i].m_copyMapLeftCount <= 0 && map.daily_entercount != 9999)
                    {
                        errorString = mgr.myTeamInfo.m_infos[i].m_playerName + Locale.TextManager.GetText_S(Locale.TextDef.team_string_15);
                        Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, errorString, null, null, 0, MsgPriority.Low, true, true);
                        return;
                    }
                }
                if (map != null && mgr.myTeamInfo.m_infos[i].m_level < map.playerEnter_MinLevel)
                {
                    errorString = mgr.myTeamInfo.m_infos[i].m_playerName + Locale.TextManager.GetText_S(Locale.TextDef.equipExchange_levelLower);
                    Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, errorString, null, null, 0, MsgPriority.Low, true, true);
                    return;
                }
                if (mgr.myTeamInfo.m_infos[i].m_code == 0)
                {
                    errorString = mgr.myTeamInfo.m_infos[i].m_playerName + Locale.TextManager.GetText_S(Locale.TextDef.team_string_16);
                    Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, errorString, null, null, 0, MsgPriority.Low, true, true);
                    return;
                }
            }
            // For these four map subtypes, a date-enter request carrying the appointment's id is
            // sent in place of the invite accept, and the panel stays open. If no appointment is
            // found, nothing is sent.
            if (map != null && (map.subtype == (int)MapType.DATE_UNDERGROUND || map.subtype == (int)MapType.DATE_UNDERGROUND_VIP ||
            map.subtype == (int)MapType.DATE_UNDERGROUND_VIP_NIGHT || map.subtype == (int)MapType.DATE_UNDERGROUND_NIGHT))
            {
                Database.Cfgappointment appointment = Singleton<DateUndergroundManager>.Instance.GetAppointmentByMapID(map.id);
                if (appointment != null)
                {
                    U2GS_DateEnter_Request req = new U2GS_DateEnter_Request();
                    req.m_id = (byte)appointment.id;
                    Networker.Instance.SendMessage(req);
                }
                return;
            }
        }
        // Reached when every check passes on an ordinary map, or when there is no team info.
        mgr.RequestTeamOp((byte)TeamOp.TEAMOP_ACCEPT_ACCEPT_INVITE, 0, 0);
        UIManager.Instance.CloseScene(this, true);
    }

    void ClickCancel(GameObject obj)
    {
        //发布一条拒绝邀请或自动拒绝邀请的信息
        Singleton<ChatManager>.Instance.SendTextChat(ChatChannel.TEAM, Locale.TextManager.GetText_S(TextDef.team_string_50));
        UIManager.Instance.CloseScene(this, true);
    }
    /// <summary>
    /// 增加体力弹出提示框
    /// </summary>
    /// <param name="go"></param>
    private void AddActionPoint(GameObject go)
    {
        PelnoTra.LocalPlayer player = WorldState.activeScene.GetLocalPlayer();

        // Cost of the next purchase, hence buyTimes + 1.
        int buyCost = Singleton<CopyManager>.Instance.GetBuyVitCostByTimes(Copy.buyTimes + 1);
        int diamond = player.props.GetBaseProp<int>(RolebaseAttribute.Diamond);
        int bindDiamond = player.props.GetBaseProp<int>(RolebaseAttribute.BindDiamond);
        // 判断次数上限
        if (Cfgglobalsetup.GetInt("action_buytime") <= Copy.buyTimes)
        {
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(TextDef.UI_copy_times_buymax)
                , null, null, 0, MsgPriority.Low, true, true);
            return;
        }

        // 判断钻石
        ButtonInformation btnInfo = new ButtonInformation();
        ButtonInformation btnInfoCancel = new ButtonInformation();
        btnInfoCancel.buttonName = Singleton<Locale.TextManager>.Instance.GetTextCancel();
        string msg = "";
        // Either diamond balance must cover the cost on its own; the two are not added together.
        if ((buyCost <= bindDiamond) || (buyCost <= diamond))
        {
            btnInfo.buttonName = Singleton<Locale.TextManager>.Instance.GetTextConfirm();
            btnInfo.buttonDelegate = (o) =>
                {
                    U2GS_buy_action_point req = new U2GS_buy_action_point();
                    Networker.Instance.SendMessage(req);
                };
            msg = Locale.TextManager.GetText_S(TextDef.UI_copy_vitality_buy_inquiry);
            msg = string.Format(msg, buyCost, Singleton<CopyManager>.Instance.VitDelta());
            msg = string.Format(msg, buyCost);
        }
        else
        {
            btnInfo.buttonName = Locale.TextManager.GetText_S(TextDef.recharge);
            // When neither balance is enough, the confirm button opens cash recharge instead.
            btnInfo.buttonDelegate = (o) =>
            {
                RechargeData.RequstBuy("", TRechargeType.cash, true);
            };
            msg = Locale.TextManager.GetText_S(TextDef.recharge_monthcard_buy_diamond_not_enought);
            msg = string.Format(msg, buyCost);
        }

        Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, msg,
            btnInfo, btnInfoCancel, 40, MsgPriority.Low, true, true);
    }
    /// <summary>
    /// Also the target of the static Close.
    /// </summary>
    protected void OnClosed()
    {
        UIManager.Instance.CloseScene(this, true);
    }

    protected override void OnPreDestroy()
    {
        // Stops the countdown if the panel is destroyed before the count ends.
        if (countDownID != 0)
            TimerUtil.RemoveTimeOut(countDownID);
    }
}
