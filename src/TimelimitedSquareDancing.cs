//
//  限时广场舞
//
using System;
using System.Collections.Generic;
using Common;
using Common.CommonHelper;
using UnityEngine;
using Network;
using Network.Messages;
using FloatCountdown;
using Locale;
using Daily;
using Database;
using NpcDancer;


/// <summary>
/// The activity's interface used by the panel and by other callers. Dispose unhooks the network and
/// scene handlers.
/// </summary>
public interface ITsd : IDisposable
{
    void ApllyForDance();
    bool Dance(eDanceType type);
    void Quit();
    float GetExpRate(UILabel text);
    bool IsInArea(PelnoTra.Character player);
}


/// <summary>
/// Client side of the dance activity, driven by server messages. Activity state opens or closes the
/// scene. The action list opens the panel with four dance IDs and the correct one. Selection
/// results show or hide the guide. Refrash, called from the static Update, recomputes the
/// experience rate and reports area entry and exit.
/// </summary>
public class TimelimitedSquareDancing : ITsd
{
    /// <summary>
    /// ID of the countdown timeout from the last switch message. Dispose removes it.
    /// </summary>
    int timeID;
    Clocks mCountdown;
    List<uint> mDanceIDList = new List<uint>();
    bool mIsApplyForDance;
    /// <summary>
    /// Set by Quit or by entering another map. It blocks action-list handling, switch handling and
    /// area messages until ApllyForDance clears it.
    /// </summary>
    bool mIsQuit;
    /// <summary>
    /// Dance ID the server marks as correct. GetDance turns it into a color by its position in
    /// mDanceIDList.
    /// </summary>
    uint mCurrentID;
    /// <summary>
    /// Set to 2 while the activity phase is 2 or above and to 0 at phase 0. A value of 0 also
    /// silences the send helpers and the list and switch handlers.
    /// </summary>
    uint mMapID;
    /// <summary>
    /// Fed +1 inside the area and -1 outside, against a threshold of 0. Refrash sends area messages
    /// only when SetCurrent returns true.
    /// </summary>
    ThresholdValueTrigger mTVTrigger;

    NetMessageReg mMsgReger;



    float mTime;
    TSDPanel mPanel;

    float TSDallExp;
    float TSDcurEXP;
    public float TSDrate;

    /// <summary>
    /// Reached only through Instance. Registers five server-message handlers and the scene enter
    /// and exit signals, all of which Dispose undoes.
    /// </summary>
    private TimelimitedSquareDancing()
    {
               
        mMsgReger = new NetMessageReg(
            NetMessageReg.Bind<GS2U_ActivityState>(OnNetMessage),
            NetMessageReg.Bind<GS2U_ActionList>(OnNetMessage),
            NetMessageReg.Bind<GS2U_SwitchDance>(OnNetMessage),
            NetMessageReg.Bind<GS2U_SelectDanceID>(OnNetMessage),
            NetMessageReg.Bind<GS2U_BreakDance>(OnNetMessage));

        Game.Sig.scene.slot_EnterScene += Scene_slot_EnterScene;
        Game.Sig.scene.slot_ExitScene += Scene_slot_ExitScene;

    }
    void IDisposable.Dispose()
    {
        if (mMsgReger != null)
        {
            mMsgReger.Dispose();
            mMsgReger = null;
        }

        Game.Sig.scene.slot_EnterScene -= Scene_slot_EnterScene;
        Game.Sig.scene.slot_ExitScene -= Scene_slot_ExitScene;

        TimerUtil.RemoveTimeOut(timeID);

    }

    /// <summary>
    /// Returning to the activity map while the scene is open rebuilds the area effect for the
    /// current dance. Any other map sets mIsQuit and removes the effect.
    /// </summary>
    private void Scene_slot_EnterScene(int mapid)
    {
        if (mapid == mMapID)
        {
            if (TSDScene.IsOpen)
            {
                TSDScene.Instance.RefrashScene((uint)mapid, GetDance(mCurrentID));
            }
        }
        else
        {
            mIsQuit = true;
            TSDScene.Instance.RemoveSceneVFX();
        }
    }
    private void Scene_slot_ExitScene(int mapid)
    {
        TSDPanel.Close();
    }

    /// <summary>
    /// Only activity record 22 is handled. Phase 2 or above opens the scene on map 2 with blue and
    /// sends a break request. Phase 0 closes the scene and the panel, restores the music and sets
    /// the map to 0. Phase 1 changes nothing.
    /// </summary>
    void OnNetMessage(GS2U_ActivityState msg)
    {
        if (msg.m_activityID != 22)
        {
            return;
        }

        if (msg.m_phase >= 2)
        {
            mMapID = 2;

            TSDScene.Instance.Open(mMapID, eDanceType.Blue);
            SendMsg_U2GS_BreakDance();
        }
        else if (msg.m_phase == 0)
        {
            mMapID = 0;
            TSDScene.Instance.Close();
            TSDPanel.Close();
            Singleton<GameSettingData>.Instance.ForceRePlayMusic();

        }
    }
    void OnNetMessage(GS2U_ActionList msg)
    {
        if (mIsQuit) { return; }

        if (mMapID == 0) { return; }

        // Takes the server's dance list and opens the panel with its guide on the correct dance.
        // It then refreshes the area effect, starts the NPC dancers and plays the dance music. The
        // trigger restarts from the player's current side of the area.
        mIsApplyForDance = true;
        mDanceIDList = msg.m_danceIDs;
        mCurrentID = msg.m_correctID;

        mPanel = TSDPanel.Open(mDanceIDList);
        mPanel.CurrentDance(GetDance(mCurrentID));

        TSDScene.Instance.RefrashScene(mMapID, GetDance(mCurrentID));

        if (mPanel != null)
        {
            mPanel.LoadVfx();
        }

        mTVTrigger = new ThresholdValueTrigger(0, TSDScene.Instance.IsInArea() ? 1 : -1);

        NpcDancerMgr.Instance.StartDance((int)mCurrentID);

        PlayDanceMusic();
    }
    void OnNetMessage(GS2U_SwitchDance msg)
    {
        byte time = msg.m_second;
        if (mIsQuit) { return; }

        if (mMapID == 0) { return; }

        // The lambda captures the local copy of the seconds and decrements it after each run, so
        // successive runs show a falling count that starts at m_second.
        timeID = TimerUtil.SetTimeOut(1, () =>
        {
            FloatCountdown.FloatCountdown.Instance.SetTime(Singleton<TextManager>.Instance.GetText(TextDef.square_dancing_string_5), (uint)time, true);
            time--;
        }, 11);
        if (mPanel != null)
        {
            mPanel.UnloadVfx();
        }
    }
    void OnNetMessage(GS2U_SelectDanceID msg)
    {
        // A correct choice asks the server to show the action and hides the guide. A wrong one
        // shows the guide again.
        if (msg.m_correct)
        {
            U2GS_ShowAction req = new U2GS_ShowAction();
            req.m_actionIndex = msg.m_danceID;
            Networker.Instance.SendMessage(req);

            if (mPanel != null)
            {
                mPanel.UnloadVfx();
            }

        }
        else
        {
            if (mPanel != null)
            {
                mPanel.LoadVfx();
            }

        }
    }
    void OnNetMessage(GS2U_BreakDance msg)
    {
        if (mPanel != null)
        {
            mPanel.LoadVfx();
        }
    }






    void SendMsg_U2GS_ApplyDance()
    {
        U2GS_ApplyDance req = new U2GS_ApplyDance();
        req.m_type = 1;
        Networker.Instance.SendMessage(req);
    }
    /// <summary>
    /// The byte is 1 for entering and 2 for leaving, as Refrash and Quit send it.
    /// </summary>
    void SendMsg_U2GS_DanceArea(byte exitOrEnter)
    {
        U2GS_DanceArea req = new U2GS_DanceArea();
        req.m_type = exitOrEnter;
        Networker.Instance.SendMessage(req);
    }
    void SendMsg_U2GS_SelectDanceID(uint id)
    {

        if (mMapID == 0) { return; }
        U2GS_SelectDanceID req = new U2GS_SelectDanceID();
        req.m_danceID = id;
        Networker.Instance.SendMessage(req);
    }
    void SendMsg_U2GS_BreakDance()
    {

        if (mMapID == 0) { return; }
        U2GS_BreakDance req = new U2GS_BreakDance();
        Networker.Instance.SendMessage(req);
    }

    /// <summary>
    /// Clears mIsQuit, then turns away players below the level in daily-interface record 103 with a
    /// prompt. The trigger starts from the player's current side, so later crossings are detected.
    /// </summary>
    void ITsd.ApllyForDance()
    {
        mIsQuit = false;
        PelnoTra.LocalPlayer mainPlayer = PelnoTra.WorldState.activeScene.GetLocalPlayer();
        int curLv = mainPlayer.props.GetBaseProp<int>(RolebaseAttribute.Level);
        if (curLv < Database.Cfgdailyinterface_index.Get(103).level)
        {
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.equipExchange_levelLower), null, null, 0, MsgPriority.Low, true, true);
            return;
        }
        // TSDallExp is the daily experience cap for this level, the divisor in Refrash. If it is
        // zero, the rate is reported as zero.
        TSDallExp = CfgindexFunction.Get(curLv).squaredance_exp[1];
        mTVTrigger = new ThresholdValueTrigger(0, TSDScene.Instance.IsInArea() ? 1 : -1);
        this.SendMsg_U2GS_ApplyDance();
    }

    bool ITsd.Dance(eDanceType type)
    {

        uint id = GetID(type);
        // GetID returns 99999999 when the type has no slot in the list, and this bound rejects
        // that value before anything is sent.
        if (id > 88888888)
        {
            return false;
        }

        this.SendMsg_U2GS_SelectDanceID(id);
        return true;
    }
    void ITsd.Quit()
    {
        mIsQuit = true;

        // Closes the panel, tells the server the player left (type 2) and restores the normal
        // music.
        TSDPanel.Close();
        this.SendMsg_U2GS_DanceArea(2);

        Singleton<GameSettingData>.Instance.ForceRePlayMusic();
    }

    bool ITsd.IsInArea(PelnoTra.Character player)
    {
        return TSDScene.Instance.IsInArea(player);
    }

    /// <summary>
    /// A rate from 0 to 1 shows the label. Below 1, the label reads current and cap experience,
    /// each shortened by GetStrNum with 4; at exactly 1, the text is left unchanged. A negative
    /// rate returns 0 without touching the label. A rate above 1 clears the text and returns 1.
    /// </summary>
    float ITsd.GetExpRate(UILabel text)
    {
        if (TSDrate >= 0 && TSDrate <= 1f)
        {
            text.gameObject.SetActive(true);
            if (TSDrate < 1)
            {

                string expText = TextManager.GetText_S(TextDef.square_dancing_string_12);
                string curExp = UIData.GetStrNum((ulong)TSDcurEXP, 4);
                string allExp = UIData.GetStrNum((ulong)TSDallExp, 4);
                text.text = string.Format(TextManager.GetText_S(TextDef.square_dancing_string_12), curExp, allExp);
            }
            return TSDrate;
        }
        else
        {
            if (TSDrate < 0)
            {
                return 0;
            }
            text.text = "";
            return 1;
        }
    }

    uint GetID(eDanceType type)
    {
        // The enum's integer value is used as an index. With four IDs, any value of 4 or more
        // yields 99999999.
        int pas = (int)type;
        if (pas >= mDanceIDList.Count)
        {
            return 99999999;
        }

        return mDanceIDList[pas];
    }

    eDanceType GetDance(uint id)
    {
        // The reverse of GetID. An ID not in the list gives Undefine. Otherwise the first matching
        // index is cast to the enum.
        if (mDanceIDList.Contains(id) == false)
        {
            return eDanceType.Undefine;
        }

        return (eDanceType)mDanceIDList.IndexOf(id);
    }

    /// <summary>
    /// Runs on every Update while the stored open flag is set. For example, 2500 daily exp against
    /// a 10000 cap gives a rate of 0.25. Area messages and the panel opening or closing happen only
    /// on a side change, when the player has not quit and is on map 2.
    /// </summary>
    void Refrash()
    {
        if (!TSDScene.IsOpen)
        {
            return;
        }

        TSDcurEXP = Singleton<DailyManager>.Instance.GetDailyCounter(TDailyCounter.TSD_EXPslot, 1);
        TSDrate = TSDallExp > 0 ? TSDcurEXP / TSDallExp : 0;

        if (mTVTrigger != null)
        {
            bool isEnter = TSDScene.Instance.IsInArea();
            if (mTVTrigger.SetCurrent(isEnter ? 1 : -1) == true)
            {
                if (mIsQuit == false && CheckPlayerMap())
                {
                    this.SendMsg_U2GS_DanceArea((byte)(isEnter ? 1 : 2));
                    if (isEnter)
                    {
                        TSDPanel.Open(mDanceIDList);
                    }
                    else
                    {
                        TSDPanel.Close();
                    }

                }
            }
        }
    }

    bool CheckPlayerMap()
    {
        return PelnoTra.WorldState.activeScene != null && PelnoTra.WorldState.activeScene.mapId == 2;
    }

    void PlayDanceMusic()
    {
        // The dance's config name is used as the background music name. An unknown ID keeps the
        // current music.
        CfgBubbleExpression record = CfgBubbleExpression.Get((int)mCurrentID);
        if (record == null)
        {
            return;
        }
        SoundSystem.Instance.PlayBGMusic(record.name);
    }

    #region static


    static TimelimitedSquareDancing mInstance;

    /// <summary>
    /// Disposes the instance, closes the scene effect and drops the reference. The next Instance
    /// access builds a new object with fresh registrations.
    /// </summary>
    public static void Release()
    {
        if (mInstance != null)
        {
            IDisposable disposable = mInstance;
            disposable.Dispose();
        }

        TSDScene.Instance.Close();

        mInstance = null;
    }

    public static void Update()
    {
        if (mInstance != null)
        {
            mInstance.Refrash();
        }
    }

    public static ITsd Instance
    {
        get
        {
            if (mInstance == null)
            {
                // Created on first access, which is when the message and scene handlers get
                // registered.
                mInstance = new TimelimitedSquareDancing();
            }

            return mInstance;
        }
    }



    #endregion
}
