/*
 * Client-side hub for the dating mini-games. It subscribes to server sync messages for a
 * gem-linking game, a box-pushing game, a pool-shooting party and a treasure hunt, and routes each
 * one to the matching UI panel or to the scene's monsters. Welcome messages open their game's
 * panel, and later syncs are forwarded to that panel only while it is open. The game-end message
 * closes panels and opens the reward screen. Initialize must run before messages can be handled,
 * and UnInitialize drops the subscriptions. The class also reads the appointment config table,
 * marks each entry valid or not for the current weekday, and serves a sorted list or a per-map
 * lookup.
 */
using UnityEngine;
using Common;
using GwarForce;
using Network;
using Network.Messages;
using Network.Handler;
using System.Collections.Generic;
using Database;
using PelnoTra;


public class DateUndergroundManager: Singleton<DateUndergroundManager>
{
    /// <summary>
    /// Holds the live message subscriptions; null means nothing is registered, which is what lets
    /// Initialize and UnInitialize pair up.
    /// </summary>
    protected NetMessageReg m_msgReg = null;

    /// <summary>
    /// Registers once: a second call while m_msgReg is set does nothing, so handlers are not bound
    /// twice. Each binding pairs a message type with the OnNetMessage overload taking that type.
    /// </summary>
    public override void Initialize()
    {
        if (m_msgReg == null)
        {
            m_msgReg = new NetMessageReg(new []
                {
                    NetMessageReg.Bind<GS2U_DateLink_Welcome_Sync>(OnNetMessage),//进入游戏
                    NetMessageReg.Bind<GS2U_DateLink_GameEnd_Sync>(OnNetMessage),//游戏结束
                    NetMessageReg.Bind<GS2U_DateLink_ResetGem_Sync>(OnNetMessage),//重置游戏宝石
                    NetMessageReg.Bind<GS2U_DateLink_Link_Sync>(OnNetMessage),//游戏消除宝石
                    NetMessageReg.Bind<GS2U_DateLink_BuffAddScore_Sync>(OnNetMessage),//获得buff双倍积分
                    NetMessageReg.Bind<GS2U_DateLink_BuffPower_Sync>(OnNetMessage),//获得buff创造高分
                    NetMessageReg.Bind<GS2U_DateLink_BuffBuff_Sync>(OnNetMessage),//获得buff消除行列
                    NetMessageReg.Bind<GS2U_DateLink_BuffAddTime_Sync>(OnNetMessage),//获得buff增加时间
                    NetMessageReg.Bind<GS2U_DateLink_DeduffBuff_Sync>(OnNetMessage),//获得减益buff减分
                    NetMessageReg.Bind<GS2U_DateLink_Select_Ack>(OnNetMessage),//选择宝石
                    NetMessageReg.Bind<GS2U_DateLink_MainTime_Sync>(OnNetMessage),//同步主计时
                    NetMessageReg.Bind<GS2U_DatePushBox_Succeed_Sync>(OnNetMessage),//同步推箱子人物完成情况

                    NetMessageReg.Bind<GS2U_DatePushBox_Welcome_Sync>(OnNetMessage),//推箱子开始
                    NetMessageReg.Bind<GS2U_DatePushBox_GreateNPC_Sync>(OnNetMessage),//推箱子生成人物
                    NetMessageReg.Bind<GS2U_Date_ResetBox_Sync>(OnNetMessage),//推箱子重置
                    NetMessageReg.Bind<GS2U_DatePoolShooting_Welcome_Sync>(OnNetMessage),//派对射击开始
                    NetMessageReg.Bind<GS2U_Date_ResetPoolShooting_Sync>(OnNetMessage),//派对射击参与者状态改变同步
                    NetMessageReg.Bind<GS2U_Date_RefreshSocre_Sync>(OnNetMessage),//派对射击幸运转盘
                    NetMessageReg.Bind<GS2U_DateFindTreasure_Welcome_Sync>(OnNetMessage),	//找宝的小游戏开始同步
                    NetMessageReg.Bind<GS2U_Date_ResetFindTreasure_Sync>(OnNetMessage),	//找宝的小游戏状态重置
                    NetMessageReg.Bind<GS2U_Date_FindTreasure_Sync>(OnNetMessage),		//找宝的小游戏点击宝箱
                    NetMessageReg.Bind<GS2U_Date_PlayerAnimation_Sync>(OnNetMessage), //播放玩家动作
                    NetMessageReg.Bind<GS2U_MonsterMoveSync>(OnNetMessage) //怪物移动
                });
        }
    }

    /// <summary>
    /// Moves each listed monster, looked up in the active scene by code, onto the ground at the
    /// sent x and z, skipping codes with no monster. It then passes the whole message to the
    /// treasure-hunt scene, if open, so it can refresh its own monster positions.
    /// </summary>
    private void OnNetMessage(GS2U_MonsterMoveSync msg)
    {
        // A missing message or position list ends the handler before either the scene or the UI is
        // touched.
        if (msg == null || msg.m_monsterPosList == null)
        {
            return;
        }
        for (var i = 0; i < msg.m_monsterPosList.Count; i++)
        {
            var monster = WorldState.activeScene.Find<Monster>(msg.m_monsterPosList[i].m_code);
            if (monster != null)
            {
                monster.RayCastToGroundXOZ(new Vector2(msg.m_monsterPosList[i].m_x, msg.m_monsterPosList[i].m_z));
            }
        }
        var findTrasureUI = UIManager.Instance.FindUISceneByType<DateFindTreasure>();
        if (findTrasureUI != null)
        {
            findTrasureUI.ReffushMonsterPos(msg);
        }
    }

    /// <summary>
    /// Ignores the message contents and plays the skillcast1 animation once on every monster in the
    /// active scene.
    /// </summary>
    private void OnNetMessage(GS2U_Date_PlayerAnimation_Sync msg)
    {
        var monsterList = WorldState.activeScene.entities.listMonster;
        for (var j = 0; j < monsterList.Count; j++)
        {
            monsterList[j].Play("skillcast1", WrapMode.Once);
        }
    }
    
    /// <summary>
    /// Like the other non-welcome handlers, a sync that arrives while its panel is not open is
    /// dropped, not queued.
    /// </summary>
    private void OnNetMessage(GS2U_Date_ResetFindTreasure_Sync msg)
    {
        var findTrasureUI = UIManager.Instance.FindUISceneByType<DateFindTreasure>();
        if (findTrasureUI != null)
        {
            findTrasureUI.ResetFindTreasure(msg);
        }
    }

    /// <summary>
    /// Welcome messages are the path that opens a game panel; the static Open receives the full
    /// message for its starting state.
    /// </summary>
    private void OnNetMessage(GS2U_DateFindTreasure_Welcome_Sync msg)
    {
        DateFindTreasure.Open(msg);
    }

    private void OnNetMessage(GS2U_Date_FindTreasure_Sync msg)
    {
        var findTrasureUI = UIManager.Instance.FindUISceneByType<DateFindTreasure>();
        if (findTrasureUI != null)
        {
            findTrasureUI.RefreshSocre(msg);
        }
    }

    /// <summary>
    /// This message goes to the pool-party scene, while the treasure-hunt click message above is
    /// routed to the treasure scene's RefreshSocre.
    /// </summary>
    private void OnNetMessage(GS2U_Date_RefreshSocre_Sync msg)
    {
        var poolUI = UIManager.Instance.FindUISceneByType<DatePoolParty>();
        if (poolUI != null)
        {
            poolUI.RefreshSocre(msg);
        }
    }

    private void OnNetMessage(GS2U_Date_ResetPoolShooting_Sync msg)
    {
        var poolUI = UIManager.Instance.FindUISceneByType<DatePoolParty>();
        if (poolUI != null)
        {
            poolUI.ResetShooting(msg);
        }
    }

    private void OnNetMessage(GS2U_DatePoolShooting_Welcome_Sync msg)
    {
        DatePoolParty.Open(msg);
    }

    private void OnNetMessage(GS2U_Date_ResetBox_Sync msg)
    {
        var poolUI = UIManager.Instance.FindUISceneByType<DatePushBoxPanel>();
        if (poolUI != null)
        {
            poolUI.ResetBox(msg);
        }
    }

    private void OnNetMessage(GS2U_DatePushBox_GreateNPC_Sync msg)
    {
        var poolUI = UIManager.Instance.FindUISceneByType<DatePushBoxPanel>();
        if (poolUI != null)
        {
            poolUI.CreateBoxSuccsee(msg);
        }
    }

    private void OnNetMessage(GS2U_DatePushBox_Welcome_Sync msg)
    {
        DatePushBoxPanel.Open(msg);
    }

    private void OnNetMessage(GS2U_DatePushBox_Succeed_Sync msg)
    {
        var poolUI = UIManager.Instance.FindUISceneByType<DatePushBoxPanel>();
        if (poolUI != null)
        {
            poolUI.UpdateBoxNpcState(msg);
        }
    }

    /// <summary>
    /// The gem-linking game's buff, timer, link, select and gem-reset handlers all forward to the
    /// open EliminatePanel, each to a method named after the message.
    /// </summary>
    private void OnNetMessage(GS2U_DateLink_DeduffBuff_Sync msg)
    {
        var eliminateUI = UIManager.Instance.FindUISceneByType<EliminatePanel>();
        if (eliminateUI != null)
        {
            eliminateUI.GS2U_DateLink_DeduffBuff_Sync(msg);
        }
    }

    private void OnNetMessage(GS2U_DateLink_BuffAddTime_Sync msg)
    {
        var eliminateUI = UIManager.Instance.FindUISceneByType<EliminatePanel>();
        if (eliminateUI != null)
        {
            eliminateUI.GS2U_DateLink_BuffAddTime_Sync(msg);
        }
    }

	private void OnNetMessage(GS2U_DateLink_BuffBuff_Sync msg)
    {
        var eliminateUI = UIManager.Instance.FindUISceneByType<EliminatePanel>();
        if (eliminateUI != null)
        {
            eliminateUI.GS2U_DateLink_BuffBuff_Sync(msg);
        }
    }

    private void OnNetMessage(GS2U_DateLink_BuffPower_Sync msg)
    {
        var eliminateUI = UIManager.Instance.FindUISceneByType<EliminatePanel>();
        if (eliminateUI != null)
        {
            eliminateUI.GS2U_DateLink_BuffPower_Sync(msg);
        }
    }

    private void OnNetMessage(GS2U_DateLink_BuffAddScore_Sync msg)
    {
        var eliminateUI = UIManager.Instance.FindUISceneByType<EliminatePanel>();
        if (eliminateUI != null)
        {
            eliminateUI.DateLink_BuffAddScore(msg);
        }
    }

    private void OnNetMessage(GS2U_DateLink_Link_Sync msg)
    {
        var eliminateUI = UIManager.Instance.FindUISceneByType<EliminatePanel>();
        if (eliminateUI != null)
        {
            eliminateUI.DateLink_Link(msg);
        }
    }

    private void OnNetMessage(GS2U_DateLink_Select_Ack msg)
    {
        var eliminateUI = UIManager.Instance.FindUISceneByType<EliminatePanel>();
        if (eliminateUI != null)
        {
            eliminateUI.DateLink_Select(msg);
        }
    }

    private void OnNetMessage(GS2U_DateLink_MainTime_Sync msg)
    {
        var eliminateUI = UIManager.Instance.FindUISceneByType<EliminatePanel>();
        if (eliminateUI != null)
        {
            eliminateUI.GS2U_DateLink_MainTime_Sync(msg);
        }
    }

    private void OnNetMessage(GS2U_DateLink_Welcome_Sync msg)
    {
        EliminatePanel.Open(msg);
    }

    /// <summary>
    /// Closes an already open reward panel first so the Open at the end starts a fresh one, then
    /// closes the push-box and elimination panels through their static ClosePanel and shows rewards
    /// for this result.
    /// </summary>
    private void OnNetMessage(GS2U_DateLink_GameEnd_Sync msg)
    {//清除所有游戏界面
        var rewardUI = UIManager.Instance.FindUISceneByType<DateRewardPanel>();
        if (rewardUI != null)
        {
            rewardUI.ClosePanel();
        }
        DatePushBoxPanel.ClosePanel();
        EliminatePanel.ClosePanel();
        DateRewardPanel.Open(msg);
    }

    private void OnNetMessage(GS2U_DateLink_ResetGem_Sync msg)
    {
        var eliminateUI = UIManager.Instance.FindUISceneByType<EliminatePanel>();
        if (eliminateUI != null)
        {
            eliminateUI.DateLink_ResetGem(msg);
        }
    }

    /// <summary>
    /// When a main panel is open, hides its pet only if the pet is currently active and hides the
    /// backpack button; with no main panel nothing changes.
    /// </summary>
    public void NoshowOnMainPanel()
    {
        var mainPanelView = UIManager.Instance.FindUISceneByType<MainPanel>();
        if (mainPanelView != null && mainPanelView.m_rolePet != null && mainPanelView.m_rolePet.gameObject.activeSelf)
        {
            mainPanelView.m_rolePet.gameObject.SetActive(false);
        }
        if (mainPanelView != null)
        {
            mainPanelView.GetbackpackBtn.SetActive(false);
        }
    }

    /// <summary>
    /// Mirror of NoshowOnMainPanel: reactivates the pet only if it is inactive and shows the
    /// backpack button again.
    /// </summary>
    public void ShowOnMainPanel()
    {
        var mainPanelView = UIManager.Instance.FindUISceneByType<MainPanel>();
        if (mainPanelView != null && mainPanelView.m_rolePet != null && !mainPanelView.m_rolePet.gameObject.activeSelf)
        {
            mainPanelView.m_rolePet.gameObject.SetActive(true);
        }
        if (mainPanelView != null)
        {
            mainPanelView.GetbackpackBtn.SetActive(true);
        }
    }
    
    /// <summary>
    /// Disposes the subscriptions and clears the field so a later Initialize registers them afresh;
    /// a second call does nothing because of the null check.
    /// </summary>
    public void UnInitialize()
    {
        if (m_msgReg != null)
        {
            m_msgReg.Dispose();
            m_msgReg = null;
        }
    }

    /// <summary>
    /// Config rows cached on the first call to GetAppointmentByMapID, so the table is read through
    /// GetAll only once here.
    /// </summary>
    private Database.Cfgappointment[] cfgAppointmentArr;
    /// <summary>
    /// Linear scan returning the first row whose mapid equals mapID, or null when none matches,
    /// including when the table is empty.
    /// </summary>
    public Database.Cfgappointment GetAppointmentByMapID(int mapID)
    {
        if(cfgAppointmentArr == null)
        {
            cfgAppointmentArr = Database.Cfgappointment.GetAll();
        }
        for (int i = 0; i < cfgAppointmentArr.Length; i++)
        {
            if(cfgAppointmentArr[i].mapid == mapID)
            {
                return cfgAppointmentArr[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Built once from the config table with every entry starting at valid 0; the same list
    /// instance is returned to every caller and re-sorted in place on each read.
    /// </summary>
    private List<AppointmentDataInfo> appointmentDateInfos;
    public List<AppointmentDataInfo> AppointmentDateInfos
    {
        get
        {
            if (appointmentDateInfos == null)
            {
                appointmentDateInfos = new List<AppointmentDataInfo>();
                Database.Cfgappointment[] cfgAppointmentArr = Database.Cfgappointment.GetAll();
                for (int i = 0; i < cfgAppointmentArr.Length; i++)
                {
                    appointmentDateInfos.Add(new AppointmentDataInfo(0, cfgAppointmentArr[i]));
                }
            }
            // Weekday comes from the current time counted from GameTime.beginAt, shifted back
            // 14400 seconds (four hours) first. For example Monday 02:00 becomes Sunday 22:00,
            // giving DayOfWeek 0.
            int weekDay = (int)GameTime.beginAt.AddSeconds(GameTime.GetCurTime - 14400).DayOfWeek;
            // Sunday's 0 is mapped to 7 so weekdays run 1 to 7; Monday stays 1, Saturday stays 6.
            int today = weekDay == 0 ? 7 : weekDay;
            for (int i = 0; i < appointmentDateInfos.Count; i++)
            {
                CheckAppointmentValid(today, appointmentDateInfos[i]);
            }
            // Validity is recomputed before sorting on every get, so the order follows the current
            // day each time the property is read.
            appointmentDateInfos.Sort(SortAppointmentDataInfo);
            return appointmentDateInfos;
        }
    }

    /// <summary>
    /// Reads the property first, which refreshes validity and order, then returns the first entry
    /// for the map, or null when none matches.
    /// </summary>
    public AppointmentDataInfo GetAppointmentDataInfoByMap(int mapID)
    {
        AppointmentDataInfo info = null;
        appointmentDateInfos = AppointmentDateInfos;
        for (int i = 0; i < appointmentDateInfos.Count; i++)
        {
            if (appointmentDateInfos[i].cfg.mapid == mapID)
            {
                info = appointmentDateInfos[i];
                break;
            }
        }
        return info;
    }

    /// <summary>
    /// Weekly entries become valid only when a day in param equals today; always-open entries are
    /// set valid; any other type keeps the valid value it already had, initially 0.
    /// </summary>
    void CheckAppointmentValid(int today, AppointmentDataInfo info)
    {
        if (info.cfg.type == (int)appointmentMapType.eAMT_Week)
        {
            int[] day = info.cfg.param;
            for (int j = 0; j < day.Length; j++)
            {
                // Example: param {6, 7} with today 7 marks the entry valid and returns; with today
                // 3 the loop finishes and the entry is marked invalid.
                if (day[j] == today || (today == 0 && day[j] == 7))
                {
                    info.valid = (int)appointmentMapValidType.eAMVT_Valid;
                    return;
                }
            }
            info.valid = (int)appointmentMapValidType.eAMVT_Invalid;
        }
        else if (info.cfg.type == (int)appointmentMapType.eAMT_Ever)
        {
            info.valid = (int)appointmentMapValidType.eAMVT_Valid;
        }
    }

    /// <summary>
    /// Comparator for List.Sort: comparing a2 to a1 on valid gives descending order, so entries
    /// with the larger valid value come first; ties go by ascending config id, so ids 5 and 2 with
    /// equal valid sort as 2 then 5.
    /// </summary>
    int SortAppointmentDataInfo(AppointmentDataInfo a1, AppointmentDataInfo a2)
    {
        int result = a2.valid.CompareTo(a1.valid);
        if (result == 0)
        {
            result = a1.cfg.id.CompareTo(a2.cfg.id);
        }
        return result;
    }
        
    /// <summary>
    /// Pairs a config row with its validity flag, which CheckAppointmentValid overwrites on each
    /// read of AppointmentDateInfos.
    /// </summary>
    public class AppointmentDataInfo
    {
        public int valid;
        public Cfgappointment cfg;

        public AppointmentDataInfo(int isValid, Cfgappointment cfgAp)
        {
            valid = isValid;
            cfg = cfgAp;
        }
    }
}
