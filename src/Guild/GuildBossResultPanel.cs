using System;
using UnityEngine;
using Common;
using Network.Messages;

namespace Guild
{
    /// <summary>The guild boss result: the guild's rank and damage from the last result message.</summary>
    public class GuildBossResultPanel : UIScene
    {
        public const string ResPath = "UI/Panel/GuildBossResultPanel";

        /// <summary>The result to show and the boss level (from 1) it belongs to, set before Open.</summary>
        public static GS2U_GuildBossResoult m_resultinfo;
        public static int index;

        public static GuildBossResultPanel Open()
        {
            GuildBossResultPanel panel = SysPanelUtil.Open<GuildBossResultPanel>(ResPath);
            panel.Fill();
            return panel;
        }

        public static void Close()
        {
            SysPanelUtil.Close<GuildBossResultPanel>();
        }

        private void Fill()
        {
            if (m_resultinfo == null)
            {
                return;
            }
            SysPanelUtil.SetText(this, "Rank", m_resultinfo.m_rank.ToString());
            SysPanelUtil.SetText(this, "Hurt", m_resultinfo.m_hurt.ToString());
            SysPanelUtil.SetText(this, "Boss", index.ToString());
        }

        protected override void OnUIResLoaded()
        {
            SysPanelUtil.OnClick(this, "BtnClose", Close);
            Fill();
        }
    }
}
