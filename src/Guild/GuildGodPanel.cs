using System;
using UnityEngine;
using Common;
using Network;
using Network.Messages;

namespace Guild
{
    /// <summary>
    /// The guild goddess: a button asks for her blessing; the server's answer shows the blessing
    /// received.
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
            SysPanelUtil.SetText(this, "Result", msg.m_blessID.ToString());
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
