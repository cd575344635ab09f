using System;
using UnityEngine;
using Common;
using Network;
using Network.Messages;

namespace Guild
{
    /// <summary>
    /// The guild goddess: a button asks for her blessing; the server's answer shows the blessing
    /// received (a buff: its name and description).
    /// </summary>
    public class GuildGodPanel : UIScene
    {
        public const string ResPath = "UI/Panel/GuildGodPanel";

        private NetMessageReg m_msgReg;

        public static GuildGodPanel Open()
        {
            return SysPanelUtil.Open<GuildGodPanel>(ResPath);
        }

        public static void Close()
        {
            SysPanelUtil.Close<GuildGodPanel>();
        }

        private void Bless()
        {
            Networker.Instance.SendMessage(new U2GS_Guild_GodBless_Request());
        }

        private void OnNetMessage(GS2U_Guild_GodBless_Ack msg)
        {
            // The blessing is a buff (Cfgbuff): its name and what it does.
            Database.Cfgbuff buff = Database.Cfgbuff.Get(msg.m_blessID);
            SysPanelUtil.SetText(this, "Result", buff == null ? string.Empty : buff.BuffName);
            SysPanelUtil.SetText(this, "Desc", buff == null ? string.Empty : string.Format(buff.BuffDescribe, buff.BuffParam1));
        }

        protected override void OnUIResLoaded()
        {
            SysPanelUtil.OnClick(this, "BtnClose", Close);
            SysPanelUtil.OnClick(this, "BtnBless", Bless);
            m_msgReg = new NetMessageReg(NetMessageReg.Bind<GS2U_Guild_GodBless_Ack>(OnNetMessage));
        }

        protected override void OnPreDestroy()
        {
            if (m_msgReg != null)
            {
                m_msgReg.Dispose();
                m_msgReg = null;
            }
        }
    }
}
