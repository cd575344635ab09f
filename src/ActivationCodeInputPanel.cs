/*
 * Shows a screen that takes an activation code and sends it to the game server as a
 * U2GS_ActiveCodeRequest. OnStart finds the commit button, the close button and the input label.
 * It then sizes a full-screen backdrop collider, wires the button handlers and fills the localized
 * texts. A commit click passes through a 3-second cooldown kept in a static timer, so the limit
 * holds across every instance of the panel and across reopening it.
 */
using UnityEngine;
using Common;
using Network;
using System.Net.Sockets;
using Network.Messages;
using SimpleJSON;
using Common.CommonHelper;

public class ActivationCodeInputPanel : UIScene
{
    GameObject m_commitBtn = null;
    GameObject m_closeBtn = null;
    UIInput m_activationCodeInput = null;

    /// <summary>
    /// Created on the first commit click. Because it is static, it outlives this panel, so closing
    /// and reopening the panel does not reset the cooldown.
    /// </summary>
    static Clocks m_clickCDTimer = null;

    protected override void OnStart()
    {
        base.OnStart();

        m_commitBtn = rootTransform.FindChild("Commit_Button").gameObject;
        m_closeBtn = rootTransform.FindChild("Close_Button").gameObject;

        m_activationCodeInput = GetChildComponent<UIInput>("Input/Input_Label");

        InitPanelObj();
        InitPanelFunc();
        InitPanelObjFont();
    }

    private void InitPanelObj()
    {
        // Converts screen pixels into UI units. Example: an activeHeight of 720 on a 1920x1080
        // screen gives 720/1080 ≈ 0.667, so the collider below becomes 1280 x 720, which covers
        // the whole screen.
        float scaleBgFitFullScreen = (float)UIManager.Instance.root.GetComponent<UIRoot>().activeHeight / ScreenTool.height;

        // The collider added to BG lets the backdrop receive touches over the full screen area.
        BoxCollider bgBoxCollider = rootGameObject.transform.FindChild("BG").gameObject.AddComponent<BoxCollider>();
        if (bgBoxCollider != null)
        {
            bgBoxCollider.center = new Vector3(0, 0, 0);
            bgBoxCollider.size = new Vector3(ScreenTool.width * scaleBgFitFullScreen, ScreenTool.height * scaleBgFitFullScreen, 0);
        }
    }

    private void InitPanelFunc()
    {
        if (m_closeBtn != null)
        {
            UIEventListener.Get(m_closeBtn).onClick += OnClick_Close_Btn;
        }
        // Commit is wired only when the input was found, because SendActiveCode reads from it.
        if (m_commitBtn != null && m_activationCodeInput != null)
        {
            UIEventListener.Get(m_commitBtn).onClick += SendActivationCode;
        }
    }

    private void InitPanelObjFont()
    {
        UILabel infoLabel = GetChildComponent<UILabel>("Label");
        if (infoLabel != null)
        {
            infoLabel.text = Locale.TextManager.GetText_S(Locale.TextDef.notice_Activation_InputCodeMsg);
        }

        UILabel btnLabel = GetChildComponent<UILabel>("Commit_Button/Label");
        if (btnLabel != null)
        {
            btnLabel.text = Locale.TextManager.GetText_S(Locale.TextDef.C_4);
        }
    }

    public void OnClick_Close_Btn(GameObject go)
    {
        UIManager.Instance.CloseScene(this, true);
    }

    public static void ClosePanel()
    {
        ActivationCodeInputPanel panel = UIManager.Instance.FindUISceneByType<ActivationCodeInputPanel>(false);
        if (panel != null)
        {
            panel.OnClick_Close_Btn(panel.rootGameObject);
        }
    }

    void SendActivationCode(GameObject go)
    {
        if (m_clickCDTimer == null)
        {
            // On the first click the cooldown starts and the code is sent at once. Later clicks
            // send only after OverTime reports that the period has passed; otherwise a prompt is
            // shown and nothing is sent.
            m_clickCDTimer = new Clocks(3.0f/*冷却时间 秒*/, false, null, null);
            m_clickCDTimer.SetAlarm();
            SendActiveCode();
        }
        else
        {
            if (m_clickCDTimer.OverTime())
            {
                m_clickCDTimer.SetAlarm();
                SendActiveCode();
            }
            else
            {
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.notice_AccessCDMsg), null, null, 0, MsgPriority.Low, true, true);
                return;
            }
        }
    }

    void SendActiveCode()
    {
        if (m_activationCodeInput != null)
        {
            // The text is sent exactly as typed, with no trimming and no empty check.
            string code = m_activationCodeInput.value;
            U2GS_ActiveCodeRequest msg = new U2GS_ActiveCodeRequest();
            msg.m_code = code;
            Networker.Instance.SendMessage(msg);
        }
    }
}
