/*
 * Routes the guild boss server messages into the boss, rank, buy-buff and result panels.
 * Initialize binds five message handlers. Each handler either stores the data in a panel's static
 * fields before opening it, or pushes the data into whichever panels are already open. Rank
 * messages also carry the buff level into the buy-buff panel, and can open that panel once for
 * members whose guild level is at least 3. StartGuildBoss and QuitGuildBoss bracket a boss fight:
 * the first schedules a rank request and shows the rank panel, the second cancels that timer and
 * closes the panel.
 */
using Database;
using Network;
using Network.Messages;
using System.Collections.Generic;
using UnityEngine;

namespace Guild
{
    public class GuildBossManganer : Singleton<GuildBossManganer>
    {
        /// <summary>
        /// Handler registration for the five messages; created in Initialize and disposed in
        /// Uninitialize.
        /// </summary>
        NetMessageReg m_msgReg;

        /// <summary>
        /// Copied into GuildBossResultPanel.index when a result arrives; nothing in this class
        /// assigns it.
        /// </summary>
        public int index;
        /// <summary>
        /// True until the first rank message lets a qualifying member open the buy-buff panel
        /// automatically.
        /// </summary>
        bool isfristenter = true;
        /// <summary>
        /// Timer id from StartGuildBoss, kept so QuitGuildBoss can cancel the pending rank request.
        /// </summary>
        int TimeID;
        public override void Initialize()
        {
            base.Initialize();
            m_msgReg = new NetMessageReg(new KeyValuePair<MessageType, NetMessageHandler>[]
                                           {
                                               NetMessageReg.Bind<GS2U_RequestGuildBossInfo_Sync>(OnNetMessage),
                                               NetMessageReg.Bind<GS2U_MyGuildBossRank>(OnNetMessage),
                                               NetMessageReg.Bind<GS2U_MyGuildKillBossRank>(OnNetMessage),
                                               NetMessageReg.Bind<GS2U_GuildBossRank>(OnNetMessage),
                                               NetMessageReg.Bind<GS2U_GuildBossResoult>(OnNetMessage),
                                           });
        }
        /// <summary>
        /// Fills GuildBossPanel's statics before opening it so the panel finds them when it builds;
        /// CurIndex is one past the server's level, e.g. level 2 gives 3.
        /// </summary>
        private void OnNetMessage(GS2U_RequestGuildBossInfo_Sync info)
        {
            if (info != null)
            {
                GuildBossPanel.CurIndex = info.m_guildBosslevel + 1;
                GuildBossPanel.panelinfo = info;
                GuildBossPanel.in_progress_index = info.m_curGuilBosslevel;
                GuildBossPanel.Open();
            }
        }

        /// <summary>
        /// Cached in a static and also pushed to whichever of the boss panel and rank panel is
        /// open, so a panel opened later can still read it.
        /// </summary>
        private void OnNetMessage(GS2U_MyGuildBossRank info)
        {
            GuildBossPanel.myrankinfo = info;
            GuildBossPanel panel = Common.UIManager.Instance.FindUISceneByType<GuildBossPanel>(false);
            if (panel != null)
            {
                panel.UpdatemyRank(GuildBossPanel.myrankinfo);
            }
            GuildBossRankPanel rankpanel = Common.UIManager.Instance.FindUISceneByType<GuildBossRankPanel>(false);
            if (rankpanel != null)
            {
                rankpanel.Updateinfo(info);
            }
        }
        private void OnNetMessage(GS2U_MyGuildKillBossRank info)
        {
            GuildBossPanel.guildrankinfo = info;
            GuildBossPanel panel = Common.UIManager.Instance.FindUISceneByType<GuildBossPanel>(false);
            if (panel != null)
            {
                panel.UpdatemyRank(GuildBossPanel.guildrankinfo);
            }
        }
        /// <summary>
        /// With no rank panel open, the message is dropped unless DailyManager says the active map
        /// is a guild boss map, in which case the rank panel is opened. Every message that passes
        /// this check copies its buff level into the buy-buff panel's static index.
        /// </summary>
        private void OnNetMessage(GS2U_GuildBossRank info)
        {
            GuildBossRankPanel panel = Common.UIManager.Instance.FindUISceneByType<GuildBossRankPanel>(false);
            if (panel == null)
            {
                var mapSetting = Cfgmapsetting.Get(WorldState.activeScene.mapId);
                if (mapSetting != null && Daily.DailyManager.Instance.IsGuildBoss(mapSetting))
                {
                    panel=GuildBossRankPanel.Open();
                }
                else
                {
                    return;
                }
            }
            panel.Updateinfo(info);
            GuildBossBuyBuffPanel.CurBuffIndex = info.m_buffLevel+1;
            // After the first open the flag stays false, so later messages only refresh a buy-buff
            // panel that is already open.
            if (GetJurisdiction() && isfristenter)
            {
                Guild.GuildBossBuyBuffPanel.Open();
                isfristenter = false;
            }
            GuildBossBuyBuffPanel buffpanle = Common.UIManager.Instance.FindUISceneByType<GuildBossBuyBuffPanel>(false);
            // Unity's bool conversion also treats a destroyed panel as false.
            if (buffpanle)
            {
                buffpanle.Updateinfo();
            }
        }
        /// <summary>
        /// The result panel opens only when the active map is the first map listed for activity
        /// config 24; otherwise the result is ignored.
        /// </summary>
        private void OnNetMessage(GS2U_GuildBossResoult info)
        {
            if (WorldState.activeScene.mapId == Database.Cfgactivity.Get(24).mapidlist[0])
            {
                GuildBossResultPanel.m_resultinfo = info;
                GuildBossResultPanel.index = index;
                GuildBossResultPanel.Open();
            }
        }
        /// <summary>
        /// Schedules a rank request for 3 seconds later, shows the rank panel and closes the boss
        /// entry panel if it is open.
        /// </summary>
        public void StartGuildBoss()
        {
            TimeID=TimerUtil.SetTimeOut(3f,Requestranklist);
            GuildBossRankPanel.Open();
            GuildBossPanel panel = Common.UIManager.Instance.FindUISceneByType<GuildBossPanel>(false);
            if (panel != null)
            {
                Common.UIManager.Instance.CloseScene(panel);
            }
        }

        /// <summary>Back to login: the boss screen's snapshots of the role (its own damage rank, its
        /// guild's kill rank, the boss info) are dropped, so the next role's screen doesn't show them.</summary>
        public void BackToLoginClearData()
        {
            GuildBossPanel.panelinfo = null;
            GuildBossPanel.myrankinfo = null;
            GuildBossPanel.guildrankinfo = null;
        }

        public bool GetJurisdiction()
        {
            return GuildManager.Instance.selfGuildLevel >= 3;
        }
        /// <summary>
        /// Sends an empty rank request; called by StartGuildBoss's timer and by the buy-buff panel
        /// on load and after each purchase.
        /// </summary>
        public void Requestranklist()
        {
            U2GS_RequestGuildRank info = new U2GS_RequestGuildRank();
            Networker.Instance.SendMessage(info);
        }
        public void RequestGuildBossInfo() 
        {
            U2GS_RequestGuildBossInfo info = new U2GS_RequestGuildBossInfo();
            Networker.Instance.SendMessage(info);
        }
        /// <summary>
        /// Cancels the timer from StartGuildBoss and closes the rank panel if it is open; the
        /// buy-buff panel is left as it is.
        /// </summary>
        public void QuitGuildBoss()
        {
            TimerUtil.RemoveTimeOut(TimeID);
            GuildBossRankPanel panel = Common.UIManager.Instance.FindUISceneByType<GuildBossRankPanel>(false);
            if (panel != null)
            {
                Common.UIManager.Instance.CloseScene(panel);
            }
            
        }
        /// <summary>
        /// Disposes the handler registration and nulls it, so a second call skips the dispose.
        /// </summary>
        public override void Uninitialize()
        {
            base.Uninitialize();
            if (null != m_msgReg)
            {
                m_msgReg.Dispose();
                m_msgReg = null;
            }
        }
    }
}
