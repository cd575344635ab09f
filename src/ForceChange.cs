/*
 * Animates a character's power change on a label. Callers give the new total through SetForce and
 * then the signed delta through OnForceChanged, which only adds the delta to a pending sum. Update
 * starts the ShowForceChange coroutine when a delta is pending and no run is active. It also stops
 * a run that has lasted more than 12 seconds. The coroutine ticks the shown total from the old
 * value to the new one, digit by digit, holds the result and then fades it out. A delta that
 * arrives mid-run makes the run abort, so that Update restarts it with the latest total.
 */
using UnityEngine;
using System.Collections;

class ForceChange : MonoBehaviour
{
    /// <summary>
    /// Sets the starting total and the text written before the separator in every label update.
    /// </summary>
    public void Init(long force, string head)
    {
        m_force = force;
        m_head = head;
    }
    public void SetForce(long force)
    {
        m_force = force;
    }
    /// <summary>
    /// Toggles the value label, the digit label and the arrow together; each one is skipped when
    /// its child was not found.
    /// </summary>
    void SetVisible(bool visible)
    {
        if (m_changed)
            m_changed.gameObject.SetActive(visible);
        if (m_changedEx)
            m_changedEx.gameObject.SetActive(visible);
        if (m_flag)
            m_flag.gameObject.SetActive(visible);
    }

    /// <summary>
    /// Expects the children Change/Val, Change/ValEx and Change/Flag under this object, and hides
    /// all three at start.
    /// </summary>
    void Awake()
    {
        m_changed = transform.FindChild("Change/Val").GetComponent<UILabel>();
        m_changedEx = transform.FindChild("Change/ValEx").GetComponent<UILabel>();
        m_flag = transform.FindChild("Change/Flag").GetComponent<UISprite>();
        SetVisible(false);
    }
	void Update()
    {
        // m_effecting keeps only one coroutine running; a pending delta is picked up only after
        // the previous run has cleared the flag.
        if (!m_effecting && m_forceChange != 0)
        {
            m_effecting = true;
            StartCoroutine(ShowForceChange());
        }
        else if (m_effecting && Time.time - m_effTime > 12)
        {
            // The watchdog stops and hides a run that began more than 12 seconds ago (m_effTime is
            // set at coroutine start); a delta that is still pending restarts the run on a later
            // frame.
            m_effecting = false;
            SetVisible(false);
            StopAllCoroutines();
        }
	}

    public void OnForceChanged(long val)
    {
        if (val != 0)
        {
            // Deltas add up until a run takes them, so several changes within the first second
            // show as one; the sum is kept as int.
            m_forceChange += (int)val;
        }
    }

    /// <summary>
    /// Prefix written before the separator; it stays empty until Init sets it.
    /// </summary>
    private string m_head = "";
    //每一秒显示变化一次角色战力  
    IEnumerator ShowForceChange()
    {
        // m_effTime marks the start for the watchdog in Update; the one-second wait lets deltas
        // that arrive close together merge.
        m_effTime = Time.time;
        yield return new WaitForSeconds(1);

        if (m_forceChange != 0)
        {
            // Snapshot the new total and the delta, then clear the pending sum, so that anything
            // arriving after this point counts as an interruption.
            long f = m_force;
            int c = m_forceChange;
            m_forceChange = 0;
            m_tweenOver = false;
            if (m_changed)
            {
                m_changed.gameObject.SetActive(true);
                m_changed.alpha = 1;
                if (m_changedEx)
                {
                    m_changedEx.gameObject.SetActive(true);
                    m_changedEx.color = c > 0 ? Color.green : Color.red;
                }

                if (m_flag)
                {
                    m_flag.gameObject.SetActive(true);
                    // The arrow points up (90 degrees) for a gain and down (-90 degrees) for a
                    // loss.
                    m_flag.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, c > 0 ? 90 : -90));
                    m_flag.color = c > 0 ? Color.green : Color.red;
                }

                string separator = ": ";
                char m_frontFlag = c > 0 ? '+' : '-';

                string changeNum = System.Math.Abs(c).ToString();
                char[] change = changeNum.ToCharArray();
                int changeIndex = 0;
                // The run starts from the old total: m_force already holds the new total, so the
                // old one is new minus delta; for example, 1050 and +50 give 1000.
                int curValue = (int)f - c;
                int index = 0;
                int curExp = 0;
                int sum = 0;
                int valueChange = c > 0 ? 1 : -1;
                while (index < change.Length)
                {
                    sum += change[index] - '0';
                    index++;
                }
                // Frames per digit step shrink as the digit sum grows. For |c| = 125 the sum is 8,
                // 60/8 = 7 is capped to 3 and doubled to 6 frames. For 999999 the sum is 54, which
                // gives 1 and then 2 frames. The sum is never zero because c is nonzero.
                changeIndex = 60 / sum;
                if (changeIndex > 3)
                {
                    changeIndex = 3;
                }
                changeIndex *= 2;//两帧取一次
                // Gains show a zeroed digit string that fills up from the ones digit; losses show
                // the full delta and count each digit down, starting from the leftmost.
                if (c >= 0)
                {
                    index = 0;
                    char[] newChange = new char[change.Length];
                    while (index < change.Length)
                    {
                        newChange[index++] = '0';
                    }

                    if (m_changedEx)
                    {
                        m_changed.text = m_head + separator + curValue + "    ";
                        m_changedEx.text = "  " + new string(newChange);
                    }
                    else
                        m_changed.text = m_head + separator + curValue + "    " + m_frontFlag + "  " + new string(newChange);
                    // Half-second pause on the starting value; a new delta here abandons the run
                    // with m_effecting cleared, so Update restarts it.
                    yield return new WaitForSeconds(0.5f);
                    if (m_forceChange != 0)
                    {
                        m_effecting = false;
                        SetVisible(false);
                        yield break;
                    }

                    // Goes ones digit first, and valueChange is 10 to the power of the digit's
                    // place. For +12 the display goes 00, 01, 02 with +1 each, then 12 with +10,
                    // ending at the old total plus 12.
                    index = change.Length - 1;
                    while (index >= 0)
                    {
                        valueChange = c > 0 ? 1 : -1;
                        for (int i = change.Length - index - 1; i > 0; i--)
                        {
                            valueChange *= 10;
                        }
                        curExp = change[index] - '0';
                        int preStep = 1;
                        while (preStep <= curExp)
                        {
                            newChange[index] = (char)(preStep + '0');
                            curValue += valueChange;
                            if (m_changedEx)
                            {
                                m_changed.text = m_head + separator + curValue + "    ";
                                m_changedEx.text = "  " + new string(newChange);
                            }
                            else
                                m_changed.text = m_head + separator + curValue + "    " + m_frontFlag + "  " + new string(newChange);

                            // Holds each step for changeIndex frames, then checks for an
                            // interrupting delta.
                            for (int i = 0; i < changeIndex; i++)
                            {
                                yield return new WaitForEndOfFrame();
                            }
                            if (m_forceChange != 0)
                            {
                                m_effecting = false;
                                SetVisible(false);
                                yield break;
                            }
                            preStep++;
                        }
                        index--;
                    }
                }
                else
                {
                    if (m_changedEx)
                    {
                        m_changed.text = m_head + separator + curValue + "    ";
                        m_changedEx.text = "  " + new string(change);
                    }
                    else
                        m_changed.text = m_head + separator + curValue + "    " + m_frontFlag + "  " + new string(change);
                    yield return new WaitForSeconds(0.5f);
                    if (m_forceChange != 0)
                    {
                        m_effecting = false;
                        SetVisible(false);
                        yield break;
                    }

                    // Goes leftmost digit first with a negative step. For -12 the digits go 12, 02
                    // (-10), 01, 00 (-1 each), so the total drops by 12.
                    index = 0;
                    while (index < change.Length)
                    {
                        valueChange = c > 0 ? 1 : -1;
                        for (int i = change.Length - index - 1; i > 0; i--)
                        {
                            valueChange *= 10;
                        }
                        curExp = change[index] - '0';
                        while (curExp > 0)
                        {
                            curExp--;
                            change[index] = (char)(curExp + '0');
                            curValue += valueChange;
                            if (m_changedEx)
                            {
                                m_changed.text = m_head + separator + curValue + "    ";
                                m_changedEx.text = "  " + new string(change);
                            }
                            else
                                m_changed.text = m_head + separator + curValue + "    " + m_frontFlag + "  " + new string(change);

                            for (int i = 0; i < changeIndex; i++)
                            {
                                yield return new WaitForEndOfFrame();
                            }
                            if (m_forceChange != 0)
                            {
                                m_effecting = false;
                                SetVisible(false);
                                yield break;
                            }
                        }
                        index++;
                    }
                }
                //剩余的部分数据写到战力显示区
                m_changed.text = m_head + separator + curValue;
                if (m_changedEx)
                    m_changedEx.text = "";
                if (m_flag)
                    m_flag.gameObject.SetActive(false);
                //展示效果
                for (index = 0; index < 2; index++)
                {
                    // Two one-second holds, each of which checks for a new delta.
                    yield return new WaitForSeconds(1);
                    if (m_forceChange != 0)
                    {
                        m_effecting = false;
                        SetVisible(false);
                        yield break;
                    }
                }
                //只有战力十全十美的时候才显示消失动画
                TweenAlpha seq = TweenAlpha.Begin(m_changed.gameObject, 1, 0);
                // The one-second fade to alpha 0 reports completion through onFinished; the loop
                // below polls that flag each frame.
                seq.onFinished.Add(new EventDelegate(delegate {
                    m_tweenOver = true;
                }));
                while (!m_tweenOver)
                {
                    if (m_forceChange != 0)
                    {
                        // An interrupting delta stops the tween and ends the loop; the code after
                        // the loop then clears m_effecting, so Update picks up the new delta.
                        m_tweenOver = true;
                        seq.enabled = false;
                        SetVisible(false);
                    }
                    yield return new WaitForEndOfFrame();
                }
            }
        }        
        // Reached on a normal finish, after an interrupted fade, or when the value label is
        // missing; hides everything and lets Update start the next run.
        m_effecting = false;
        SetVisible(false);
    }

    UILabel m_changed;
    UILabel m_changedEx;
    UISprite m_flag;
    /// <summary>
    /// New total, set before each delta; the start value of a run is derived from it.
    /// </summary>
    long m_force;
    /// <summary>
    /// Unconsumed delta sum; nonzero means a run is due or the current run must stop.
    /// </summary>
    int m_forceChange;
    /// <summary>
    /// Time.time at coroutine start, read by the 12-second watchdog.
    /// </summary>
    float m_effTime;
    bool m_effecting;
    bool m_tweenOver;
    bool m_break;
}
