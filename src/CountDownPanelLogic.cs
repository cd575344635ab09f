/// <summary>
/// Runs a duel countdown and a result display as two timers that Tick polls. Both push their
/// changes to the countdown panel fetched from SinglePanelMgr. SetCountDown starts or stops the
/// countdown, and TickCountNum works out the shown number from elapsed milliseconds, finishing once
/// the full time has passed. Setting DuelResultShow shows a result for 5000 ms and stops any
/// running countdown; TickResultShow hides it afterwards. The timers share one panel, so each
/// closes it only when the other is inactive.
/// </summary>
public class CountDownPanelLogic : Singleton<CountDownPanelLogic>
{
    #region member

    #region 倒计时信息
    int m_countdownTime = 3;
    const int m_maxCountdownTime = 5;
    DuelCountDownState m_countDownState = DuelCountDownState.Undefine;
    bool m_isCountdown = false;
    /// <summary>
    /// Set true when a countdown runs out; only SetCountDown(true) and ClearData set it back to
    /// false.
    /// </summary>
    bool m_isDuelCountdownTimeFinish = false;
    double m_countdownTimeMark;
    int m_countDownNumShow = 0;
    #endregion

    #region 结果显示
    /// <summary>
    /// -1 means no result is shown; the setter only stores 0, 1 or 2.
    /// </summary>
    int m_result = -1;
    const int m_showResultTime = 5000;
    double m_showResultTimeMark;
    #endregion 

    #endregion

    #region props
    public int CountDownNumShow
    {
        get { return m_countDownNumShow; }
    }

    public int DuelResultShow
    {
        get { return m_result; }
        set
        {
            // Values outside 0..2 are ignored and leave the current result and its timer
            // untouched.
            if (value > -1 && value < 3)
            {
                m_result = value;
                CountDownPanel panel = Singleton<SinglePanelMgr>.Instance.countDownPanel;
                if (panel != null)
                {
                    panel.ShowResult(m_result);
                }
                
                if (IsCountdown)
                {
                    // SetCountDown(false) also resets the state to Undefine and the stored time to
                    // its default 5, and hides the countdown digits.
                    SetCountDown(false);
                }
                // TickResultShow measures the 5000 ms display window from this mark.
                m_showResultTimeMark = GameTime.GetNowTimeMillisecond(); 
            }
        }
    }

    public DuelCountDownState CountDownState { get { return m_countDownState; } }
    public bool IsCountdown { get { return m_isCountdown; } }
    public bool IsDuelCountdownTimeFinish { get { return m_isDuelCountdownTimeFinish; } }
    #endregion

    #region method
    public void SetCountDown(bool value, DuelCountDownState state = DuelCountDownState.Undefine, int countdownTime = 5)
    {
        m_isCountdown = value;
        m_countDownState = state;
        // Example: a request of 8 seconds becomes 5, while smaller values pass through unchanged.
        if (countdownTime > m_maxCountdownTime)
        {
            countdownTime = m_maxCountdownTime;
        }
        m_countdownTime = countdownTime;

        if (IsCountdown)
        {
            m_isDuelCountdownTimeFinish = false;
            m_countdownTimeMark = GameTime.GetNowTimeMillisecond();
            m_countDownNumShow = m_countdownTime;
            CountDownPanel panel = Singleton<SinglePanelMgr>.Instance.countDownPanel;
            if (panel != null)
            {
                panel.ChangeCountDownShow();
            }

            // A new countdown discards any pending result, so TickResultShow stops timing it and
            // will not close the panel for it.
            if (m_result != -1)
            {
                m_result = -1;
            }
        }
        else
        {
            CountDownPanel panel = Singleton<SinglePanelMgr>.Instance.TryGetCountDownPanel();
            if (panel != null)
            {
                panel.HiddenCountDownShow();
            }
        }
    }
    public void Tick(float deltaTime)
    {
        TickCountNum();
        TickResultShow();
    }

    private void TickCountNum()
    {
        if (m_isCountdown)
        {
            //倒计时计数
            double now = GameTime.GetNowTimeMillisecond();
            // The comparison is strictly greater: with 3 seconds the countdown finishes on the
            // first tick after 3000 ms have elapsed.
            if (now - m_countdownTimeMark > m_countdownTime * 1000)
            {
                //结束
                m_isDuelCountdownTimeFinish = true;
                m_isCountdown = false;
                m_countdownTimeMark = now;

                CountDownPanel panel = Singleton<SinglePanelMgr>.Instance.TryGetCountDownPanel();
                if(panel != null)
                {
                    // The combat-start sound plays only for a DuelStart countdown, and only when
                    // the panel exists.
                    if(m_countDownState == DuelCountDownState.DuelStart)
                    {
                        EventSound.play(EventSound.TEvent.CombatStart, false);
                    }

                    panel.HiddenCountDownShow();

                    //判定是不是分数已经计算完成
                    if(m_result == -1)
                    {
                        // The panel is closed only when no result is on screen; otherwise
                        // TickResultShow closes it when the result expires.
                        Common.UIManager.Instance.CloseScene(panel);
                    }
                }
            }
            else
            {
                // Integer division truncates. With 3 seconds and 1500 ms elapsed this gives 3 - 1
                // = 2, and at exactly 3000 ms it gives 0 before the finish branch runs.
                int current = m_countdownTime - (int)((now - m_countdownTimeMark) / 1000);
                // The panel is refreshed only when the whole-second value changes, not on every
                // tick.
                if (current != m_countDownNumShow)
                {
                    m_countDownNumShow = current;
                    CountDownPanel panel = Singleton<SinglePanelMgr>.Instance.TryGetCountDownPanel();
                    if(panel != null)
                    {
                        panel.ChangeCountDownShow();
                    }
                }
            }
        }
    }

    private void TickResultShow()
    {
        if (m_result != -1)
        {
            //结束计数
            double now = GameTime.GetNowTimeMillisecond();
            // This check uses >=, so the result hides on the first tick at or after 5000 ms.
            if (now - m_showResultTimeMark >= m_showResultTime)
            {
                m_result = -1;

                CountDownPanel panel = Singleton<SinglePanelMgr>.Instance.TryGetCountDownPanel();
                if(panel != null)
                {
                    panel.HiddenResult();
                    if (!m_isCountdown)
                    {
                        Common.UIManager.Instance.CloseScene(panel);
                    }
                }
            }
        }
    }

    public void EnterToLoginInitData()
    {
        ClearData();
    }

    public void BackToLoginClearData()
    {
        ClearData();
    }

    private void ClearData()
    {
        m_isCountdown = false;
        m_isDuelCountdownTimeFinish = false;
        m_countdownTimeMark = 0;
        // The shown number goes back to the stored countdown length, not to zero; m_result and
        // m_countDownState are left as they are.
        m_countDownNumShow = m_countdownTime;
    }

    #endregion
}
