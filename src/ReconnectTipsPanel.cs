/*
 * Shows a reconnect prompt with a message and two buttons: button 1 stops the timers and calls
 * LoginLogic.QuitToStartGame, button 2 stops them and asks LoginLogic to reconnect. With a
 * countdown, OnUpdate subtracts frame time from the remaining seconds, feeds it to a loop timer
 * whose callback rewrites the message, and reconnects on its own once the life timer reports time
 * up. Message text and button flags live in static fields, so they outlast one panel instance and
 * are applied again when resources load, until DataReset clears them. Get takes the panel from
 * SinglePanelMgr and fills it with localized text.
 */
using UnityEngine; 
using Common.CommonHelper;


public class ReconnectTipsPanel : UIScene
{
    //--------------GIVEN-DATA-------------
    public string setMessage { set { m_messageStr1 = value; CommonSetMessage(); } }
    /// <summary>
    /// Setting either message stores it in a shared static field and redraws the label at once.
    /// </summary>
    public string setAppendMessage { set { m_messageStr2 = value; CommonSetMessage();} }
    //--------------INNER-DATA-------------
    float   m_countDownTotalTime = 10.0f;
    float   m_countDownInterval  = 1.0f;
    /// <summary>
    /// UI
    /// </summary>
    private Transform   tempTran;
    private UILabel     m_titleLabel;
    private UILabel     m_btn1eLabel;
    private UILabel     m_btn2Label;
    private UILabel     m_messageLabel;
    private UISprite    m_btn1SP;
    private UISprite    m_btn2SP;
    /// <summary>
    /// Logic
    /// </summary>
    private bool        m_toCountDown;
    private Clocks      m_loopTimer;
    private Clocks      m_lifeTimer;
    private bool        m_append;
    private static string       m_messageStr1 = null;
    private static string       m_messageStr2 = null;
    private static bool         ms_btn1ActiveFlag = true;
    private static bool         ms_btn2ActiveFlag = true;

    private void CommonSetMessage()
    {
        //两条消息
        m_append = !string.IsNullOrEmpty(m_messageStr2);
        // Before resources load the label is null, so only the strings are kept and OnUIResLoaded
        // applies them. With a non-empty second message the label shows the first in white, a line
        // break, then the second in red.
        if (m_messageLabel != null)
        {
            m_messageLabel.text = m_append ? UIHelps.GetUILabelColorStr(m_messageStr1, Color.white) + '\n' + UIHelps.GetUILabelColorStr(m_messageStr2, Color.red) : UIHelps.GetUILabelColorStr(m_messageStr1, Color.white);
        }
    }
    protected override void OnUIResLoaded()
    {
        tempTran = rootTransform;
        m_titleLabel    = UIHelps.GetComponentInChild<UILabel>(tempTran, "Title/Label");
        m_btn1eLabel    = UIHelps.GetComponentInChild<UILabel>(tempTran, "Btn1/Label");
        m_btn2Label     = UIHelps.GetComponentInChild<UILabel>(tempTran, "Btn2/Label");
        m_messageLabel  = UIHelps.GetComponentInChild<UILabel>(tempTran, "Contents/Label");
        m_btn1SP        = UIHelps.GetComponentInChild<UISprite>(tempTran, "Btn1");
        m_btn2SP        = UIHelps.GetComponentInChild<UISprite>(tempTran, "Btn2");
        UIHelps.CreateMaskCollider(UIHelps.GetGameObject(tempTran, "background"));
        // Null custom handlers still hook up the built-in StopAllClocks, Quit and
        // ChangeToAutoReconn handlers.
        SetBtnFunc(null, null);
        // Restores the button states kept from an earlier instance or an earlier call.
        SetBtnClickAble(ms_btn1ActiveFlag, ms_btn2ActiveFlag);
        setMessage = m_messageStr1;
        setAppendMessage = m_messageStr2;
     }

    protected override void OnStart()
    {
        base.OnStart();
        tempTran.localPosition = Vector3.forward * 20;
        SetNormalFont_AllChildren(tempTran);
    }

    protected override void OnPreDestroy()
    {
        return;
    }
    public static void SetNormalFont_AllChildren(Transform parentTrans)
    {
        if (parentTrans != null)
        {
            UILabel[] ls = parentTrans.GetComponentsInChildren<UILabel>();
            if (ls != null)
            {
                for (int i = 0; i < ls.Length; ++i)
                {
                    UILabel l = ls[i];
                    // Labels that already have a bitmap or TrueType font are left as they are.
                    if (l != null && l.bitmapFont == null && l.trueTypeFont == null)
                    {
                        l.bitmapFont = UIResourPath.normalFont;
                    }
                }
            }
        }
    }
    //--------------INTERFACE-------------
    public void Set(string titleName, string btn1Str, string btn2Str, string tipMessageStr, string appendMsg = null,bool toCountDown = false, float countDownTotalTime = 10.0f, float intervalTime = 1.0f)
    {
        if (m_titleLabel != null) m_titleLabel.text = titleName;
        if (m_btn1eLabel != null) m_btn1eLabel.text = btn1Str;
        if (m_btn2Label != null) m_btn2Label.text = btn2Str;
        setMessage = tipMessageStr;
        // A null appendMsg clears any earlier second message, since the setter writes the shared
        // field.
        setAppendMessage = appendMsg;
        m_countDownTotalTime = countDownTotalTime;
        if (m_countDownTotalTime < 0) m_countDownTotalTime = 0;
        m_countDownInterval = intervalTime;
        m_toCountDown = toCountDown;
        // Builds new timers on every call and calls SetAlarm on both.
        SetLoopFunc();
    }

    public void SetLoopFunc()
    {
        m_loopTimer = new Clocks(m_countDownInterval, false, null, () =>
          {
              if (m_toCountDown)
              {
                  // The shown value rounds up: with 9.2 seconds left the message shows 10, and
                  // with 0 left it shows 0.
                  setMessage = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.loing_reconnect_message1), (int)Mathf.Ceil(m_countDownTotalTime));
              }
          });
        m_loopTimer.SetAlarm();

        // The TimesUp result of this timer in OnUpdate triggers the automatic reconnect.
        m_lifeTimer = new Clocks(m_countDownTotalTime, true, null, null);
        m_lifeTimer.SetAlarm();
    }
    public void SetBtnFunc(UIEventListener.VoidDelegate btn1Func, UIEventListener.VoidDelegate btn2Func)
    {
        if (m_btn1SP != null)
        {
            GameObject go = m_btn1SP.gameObject;
            UIHelps.SetUIEventVoidDelegate(go, btn1Func, true);
            // Added to onClick in this order after the caller's handler, so the clocks stop before
            // Quit or the reconnect runs.
            UIEventListener.Get(go).onClick += StopAllClocks;
            UIEventListener.Get(go).onClick += Quit;
        }
        if (m_btn2SP != null)
        {
            GameObject go = m_btn2SP.gameObject;
            UIHelps.SetUIEventVoidDelegate(go, btn2Func, true);
            UIEventListener.Get(go).onClick += StopAllClocks;
            UIEventListener.Get(go).onClick += ChangeToAutoReconn;
        }
    }
    public void SetBtnClickAble(bool btn1Click, bool btn2Click)
    {
        if (m_btn1SP != null)
        {
            // Flags are stored only once the sprite exists, that is after resources load, and then
            // outlive the panel.
            ms_btn1ActiveFlag = btn1Click;
            SetBtnClickAbleDetail(m_btn1SP, btn1Click);
        }
        if (m_btn2SP != null)
        {
            ms_btn2ActiveFlag = btn2Click;
            SetBtnClickAbleDetail(m_btn2SP, btn2Click);
        }
    }
    private void SetBtnClickAbleDetail(UISprite btnSP, bool able)
    {
        if (btnSP != null)
        {
            // A disabled collider blocks clicks, and the gray tint marks the button as
            // unavailable.
            BoxCollider col = btnSP.transform.GetComponent<BoxCollider>();
            if (col != null)
            {
                col.enabled = able;
            }
            if (able)
            {
                btnSP.color = Color.white;
            }
            else
            {
                btnSP.color = Color.gray;
            }
        }
    }
    //--------------INNER-FUNC-------------
    void StopAllClocks(GameObject go)
    {
        // Both timers are stopped and the countdown is turned off, so OnUpdate does not reconnect
        // again when the life timer would expire.
        if (m_loopTimer != null) m_loopTimer.StopAlarm();
        if (m_lifeTimer != null) m_lifeTimer.StopAlarm();
        m_toCountDown = false;
    }
    void Quit(GameObject go)
    {
        LoginLogic.QuitToStartGame(null, true, true);
        Singleton<LoginLogic>.Instance.loginInfo.autoLogin = false;
        Singleton<LoginLogic>.Instance.loginInfo.isReConnToGS = false;
        Close();
    }
    void ChangeToAutoReconn(GameObject go)
    {
        // Grays out button 2 before asking for the reconnect, and the stored flags keep that state
        // for a reloaded panel until DataReset.
        SetBtnClickAble(true, false);
        Singleton<LoginLogic>.Instance.DoReConnToServer();
    }




    //static
    public static void DataReset()
    {
        ms_btn1ActiveFlag = true;
        ms_btn2ActiveFlag = true;
        m_messageStr1     = null;
        m_messageStr2     = null;
    }
    public static ReconnectTipsPanel Get(bool countDown = false,float countDownTotalTime = 10.0f, float intervalTime = 1.0f, bool resetData = false,bool forceClose = false)
    {
        // resetData restores both buttons and clears both messages before new text is set;
        // forceClose closes any open panel of this type first.
        if (resetData) DataReset();
        if (forceClose) ReconnectTipsPanel.Close();
        ReconnectTipsPanel rtp = Singleton<SinglePanelMgr>.Instance.getReconnectTipsPanel;
        if (rtp != null)
        {
            string titleStr = Locale.TextManager.GetText_S(Locale.TextDef.J_4);
            string btn1Str = Locale.TextManager.GetText_S(Locale.TextDef.login_reconnect_backToLogin);
            string btn2Str = Locale.TextManager.GetText_S(Locale.TextDef.login_reconnect_reconnNow);
            // Without a countdown a fixed reconnecting text is shown; with one, the whole seconds
            // of countDownTotalTime are formatted into the countdown text.
            string message = countDown? string.Format(Locale.TextManager.GetText_S(Locale.TextDef.loing_reconnect_message1), ((int)(countDownTotalTime))):Locale.TextManager.GetText_S(Locale.TextDef.login_reconnecting);
            rtp.Set(titleStr, btn1Str, btn2Str, message, toCountDown: countDown, countDownTotalTime: countDownTotalTime, intervalTime: intervalTime);
        }
        return rtp;
    }
    public static void Close()
    {
        Common.CommonHelper.UIHelps.CloseOpenedUIPanel<ReconnectTipsPanel>();
    }

    public override void OnUpdate()
    {
        // Runs only while the countdown is on, and a button click turns it off through
        // StopAllClocks. Example: at 60 frames per second about 0.0167 seconds comes off each
        // frame.
        if (m_toCountDown)
        {
            float dt = Time.deltaTime;
            m_countDownTotalTime -= dt;
            if (m_countDownTotalTime < 0) m_countDownTotalTime = 0;
            if (m_loopTimer != null) m_loopTimer.TimesUp(dt);
            if (m_lifeTimer.TimesUp(dt))
            {
                // Passes null for the button object, which ChangeToAutoReconn does not use.
                ChangeToAutoReconn(null);
            }
        }
    }
}
