/*
 * Rate-limits player operations and wires platform events to game handlers. OpCdHandle keeps a
 * static map from an operation byte to the Time.time of its last accepted call, and accepts a call
 * only when more than the cooldown has passed, optionally showing a prompt otherwise.
 * PlatformInterfaceCallbackReg.Reg assigns handlers to the PlatformInterface callback slots. Those
 * handlers parse notices, handle logout, the back key, resume and payments, and run only once Reg
 * has assigned them.
 */
using System.Collections.Generic;
using Locale;
using UnityEngine;

public class OperateCD
{
    /// <summary>
    /// Shared by every caller. Only accepted calls write an entry, and entries are never removed,
    /// so each key remembers its last accepted use for the whole session.
    /// </summary>
    private static Dictionary<byte, float> m_lastTimeDic = new Dictionary<byte, float>();

    /// <summary>
    /// Values run implicitly from 0 (OPDefault) to 12 (OPDiamond), below the 30–33 constants that
    /// follow, so no two of these share a key.
    /// </summary>
    public enum OperateCode
    {
        OPDefault,
        OpTradeSearch,//交易基本操作
        OpTradeSearchOrder,
        OpTradeSearchPage,
        OpTradeFirstGold,
        OpTradeFirstDiamond,
        OpTradeFirstSpecify,
        OpTradeSearchSelf,
        OpTradeBuy,
        OpTradeSell,
        OpGuildPage,//公会
        OPBackpackSort,//整理背包
        OPDiamond,
    }
    // Cool-down slots of the pet and main screen operations (after OperateCode's values).
    public static class Type { public const byte RidePetEquipLevelUp = 30; }
    public static class OpType { public const byte OpType_PetEnhancePromotion = 31; }
    public static class CmdType { public const byte MAndP_Op = 32; }
    public static class OpCdTag { public const byte SwitchMainPanelBtn = 33; }




    /// <summary>
    /// 操作冷却
    /// </summary>
    /// <param name="op"></param>
    /// <param name="isTip">冷却中是否提示</param>
    /// <param name="cd">冷却时间（s）</param>
    /// <returns>符合操作</returns>
    public static bool OpCdHandle(byte op, bool isTip = true,float cd = 5f)
    {
        float t = 0f;
        // The first call for an operation is always accepted and records the current time.
        if (!m_lastTimeDic.TryGetValue(op, out t))
        {
            m_lastTimeDic[op] = Time.time;
            return true;
        }
        // Example with cd 5: accepted at 10.0s, a call at 14.0 gives 4, which is rejected. A call
        // at 15.5 gives 5.5 and is accepted. Exactly 5.0 is rejected because the test is strict.
        t = Time.time - m_lastTimeDic[op];
        if (t> cd)
        {
            // Only accepted calls move the stamp, so repeated rejected presses do not extend the
            // wait.
            m_lastTimeDic[op] = Time.time;
            return true;
        }

        if (isTip)
        {
            // The same trade_opCD text is shown whatever operation was refused.
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.trade_opCD), null, null, 0, MsgPriority.Low, true, true);
        }

        return false;
    }


}

public class PlatformInterfaceCallbackReg : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Time.time of the last handled "4" key event, used to ignore repeats within one second.
    /// </summary>
    private static float lastEscTime = 0;
    /// <summary>
    /// GetPayList and onGetPayListSuccess share one handler, as do pay success, fail and cancel,
    /// and server list success and fail.
    /// </summary>
    public static void Reg()
    {
        PlatformInterface.callback_GetPayList = RechargeData.OnGetPayList;
        PlatformInterface.callback_onLoginSuccess = Singleton<LoginLogic>.Instance.OnPlatformLoginResult;
        PlatformInterface.callback_onLoginFailed = Singleton<LoginLogic>.Instance.OnPlatformLoginCancel;
        PlatformInterface.callback_onGetNoticeSuccess = onGetNoticeSuccess;
        PlatformInterface.callback_onLogout = onLogout;
        PlatformInterface.callback_onGetPayListSuccess = RechargeData.OnGetPayList;
        PlatformInterface.callback_onSuccess = RechargeData.OnPayCallback;
        PlatformInterface.callback_onFail = RechargeData.OnPayCallback;
        PlatformInterface.callback_onCancel = RechargeData.OnPayCallback;
        PlatformInterface.callback_onGetServerListSuccess = GameLauncher.ServerListLauncher.SetserverListText;
        PlatformInterface.callback_onGetServerListFail = GameLauncher.ServerListLauncher.SetserverListText;
        PlatformInterface.callback_onKeyEvent = onKeyEvent;
        PlatformInterface.callback_onResume = onResume;
        PlatformInterface.callback_onPaySuccess = onPaySuccess;
    }
    private static void onGetNoticeSuccess(string msg)
    {
        if (!string.IsNullOrEmpty(msg))
        {
            SimpleJSON.JSONNode data = SimpleJSON.JSONNode.Parse(msg);
            // Only a "message" of "success" is read. From the data array, the first login and
            // first activity notice fill empty fields, and a missing content stores an empty
            // string that a later entry can replace.
            if (data["message"] != null && data["message"].Value == "success")
            {
                data = data["data"];
                for (int i = 0; i < data.Count; i++)
                {
                    if (data[i]["type"].Value == "login" && string.IsNullOrEmpty(GameNoticeData.startGameNoticeMessage))
                    {
                        GameNoticeData.startGameNoticeMessage = data[i]["content"] == null ? "" : data[i]["content"].Value;
                    }
                    else if (data[i]["type"].Value == "activity" && string.IsNullOrEmpty(GameNoticeData.activityNoticeMessage))
                    {
                        GameNoticeData.activityNoticeMessage = data[i]["content"] == null ? "" : data[i]["content"].Value;
                    }
                }
            }
        }
    }
    private static void onLogout(string msg)
    {
        LoginLogic.QuitToStartGame_NoticeServer(LogoutReason.Logout_Platform);
    }
    private static void onKeyEvent(string msg)
    {
        if (msg == "4" && Time.time - lastEscTime > 1f)//shutDown
        {
            lastEscTime = Time.time;
            int hasExitUI = PlatformInterface.GetExitUI();
            Debug.LogError("hasExitUI:" + hasExitUI);
            // When GetExitUI returns 0, the game shows its own confirm box; any other value hands
            // exit to the platform.
            if (hasExitUI == 0)
            {
                LeveledMessageBox.Get(1510, TextManager.GetText_S(TextDef.login_exitApplication), TextManager.GetText_S(TextDef.C_4),
            (GameObject _go) =>
            {
                LeveledMessageBox.CloseAllLeveledMessageBox(false);
                Application.Quit();
                PlatformInterface.ExitIMAndTalk();
            }, TextManager.GetText_S(TextDef.D_4), (GameObject _go) =>
            {
                LeveledMessageBox.CloseAllLeveledMessageBox(false);
            }, false, false);
            }
            else
            {
                PlatformInterface.Exit();
            }
        }
        
    }
    private static void onResume(string msg)
    {
        Debug.LogError("onResume:" + msg);
        Network.Heartbeater.onResume();
        // Music replays on resume only with an active scene, a map config found for it, and the
        // music setting equal to 1.
        if (WorldState.activeScene != null)
        {
            Database.Cfgmapsetting map = Database.Cfgmapsetting.Get(WorldState.activeScene.mapId);
            if (map != null && Singleton<GameSettingData>.Instance.gameSettingLocalSave[GameSettingData.GameSettingLocalSave.Player_Music] == 1)
                SoundSystem.Instance.PlayBGMusic(map.music);
        }
    }
    private static void onPaySuccess(float money)
    {
        PlatformInterface.PaySuccess(money);
    }
}
