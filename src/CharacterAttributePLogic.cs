/*
 * Sends PK mode change requests to the server. Once Initialize has bound the answer message, it
 * stores the answered mode and updates the main screen's mode button.
 */
using Common;
using PelnoTra;
using Network;
using Network.Messages;

/// <summary>The player's PK mode: the request to change it, and the mode the server answered.</summary>
public class CharacterAttributePLogic : Singleton<CharacterAttributePLogic>
{
    public int pkMode;

    private NetMessageReg m_msgReg;
    private bool m_isInit;

    public override void Initialize()
    {
        // The m_isInit flag makes repeated Initialize or Uninitialize calls do nothing, so the
        // handler is bound at most once.
        if (m_isInit)
        {
            return;
        }
        m_isInit = true;
        m_msgReg = new NetMessageReg(NetMessageReg.Bind<GS2U_ResponseChangePKMode>(OnNetMessage));
    }

    public override void Uninitialize()
    {
        if (!m_isInit)
        {
            return;
        }
        m_isInit = false;
        if (m_msgReg != null)
        {
            m_msgReg.Dispose();
            m_msgReg = null;
        }
    }

    public void RequestChangePKMode(PKFlag flag)
    {
        U2GS_ChangePKMode_Request msg = new U2GS_ChangePKMode_Request();
        msg.m_mode = (int)flag;
        Networker.Instance.SendMessage(msg);
    }

    private void OnNetMessage(GS2U_ResponseChangePKMode msg)
    {
        // Stored from every answer, before the checks below on whose answer it is.
        pkMode = msg.m_mode;
        // The main screen's mode button shows the mode the server granted the local player.
        LocalPlayer player = GameUtil.GetLocalPlayer();
        MainPanel mainPanel = UIManager.Instance.FindUISceneByType<MainPanel>(false);
        // The button changes only for the local player's answer that did not fail, and only while
        // the main screen and its attribute part exist.
        if (player != null && player.code == msg.m_code && msg.m_pkMode != (int)TPkMode.Failed && mainPanel != null && mainPanel.m_roleAttribute != null)
            mainPanel.m_roleAttribute.AdjustPKModeUIByFlag((PKFlag)msg.m_pkMode);
    }
}
