/*
 * Drives an in-dungeon progress panel with a schedule label, a countdown and a slider. The
 * countdown is kept as an absolute end time on the unscaled clock, and a once-per-second repeating
 * CountDown turns it back into seconds left. OnNetMessage for the schedule sets that end time and
 * the total; CountDown then shrinks the slider toward zero and swaps the countdown labels for the
 * in-battle marker at zero. One second after start, a coroutine sends a request whose
 * acknowledgement stores a code. The schedule value in m_pointNum is static, and OnPreDestroy
 * resets it along with the code.
 */
using Common;
using System.Collections;
using System.Collections.Generic;
using UICommon;
using UnityEngine;


namespace Daily
{
    public class PalacePanel : UIScene
    {
        /// <summary>
        /// An existing instance is looked up first and reactivated, so reopening shows the same
        /// hidden panel instead of loading the prefab a second time.
        /// </summary>
        public static PalacePanel Open()
        {
            PalacePanel panel = UIManager.Instance.FindUISceneByType<PalacePanel>(false);
            if (panel == null)
            {
                panel = UIManager.Instance.OpenScene<PalacePanel>("UI/Panel/Daily/PalacePanel", false);
            }
            else
            {
                panel.gameObject.SetActive(true);
            }
            return panel;
        }

        /// <summary>
        /// Only a panel that is currently found is closed; with no instance this does nothing.
        /// </summary>
        public static void Close()
        {
            PalacePanel panel = UIManager.Instance.FindUISceneByType<PalacePanel>(false);
            if (panel != null)
            {
                UIManager.Instance.CloseScene(panel);
            }
        }

        /// <summary>
        /// The schedule label's original text is copied into m_scheduleText before any schedule
        /// message arrives, because that text is used as the format template and OnNetMessage
        /// overwrites the label itself.
        /// </summary>
        protected override void OnUIResLoaded()
        {
            m_slider = rootTransform.Find("Anchor/Offset/Slider").GetComponent<UISlider>();
            m_schedule = rootTransform.Find("Anchor/Offset/Schedule").GetComponent<UILabel>();
            m_timeLabel = rootTransform.Find("Anchor/Offset/TimeLabel").GetComponent<UILabel>();
            m_time = rootTransform.Find("Anchor/Offset/Time").GetComponent<UILabel>();
            m_battleing = rootTransform.Find("Anchor/Offset/battleing").gameObject;
            m_goddessHp = rootTransform.Find("Anchor/Offset/goddess").GetComponent<UILabel>();
            m_goddessHp.text = "100%";
            m_addGoddess = rootTransform.Find("Anchor/Offset/addGoddess").GetComponent<UILabel>();
            m_addGoddess.text = 0.ToString();
            m_addGoddess.gameObject.SetActive(false);
            m_monster = rootTransform.Find("Anchor/Offset/Monster").GetComponent<UILabel>();
            m_monster.text = 0.ToString();
            //确保只加载一次几个字符串
            m_scheduleText = m_schedule.text;
            m_timeText = Locale.TextManager.GetText_S(Locale.TextDef.daily_bTime);
            m_readyText = Locale.TextManager.GetText_S(Locale.TextDef.daily_rTime);
            m_firstEnterTips = Locale.TextManager.GetText_S(Locale.TextDef.daily_welcome);
            m_updateTips = Locale.TextManager.GetText_S(Locale.TextDef.daily_monsterComeTip);
            m_sucTips = Locale.TextManager.GetText_S(Locale.TextDef.daily_monsterDeadTip);
            m_failTips = Locale.TextManager.GetText_S(Locale.TextDef.daily_failTip);
          
            // CountDown runs at once and then every second until OnPreDestroy cancels it by the
            // same method name.
            InvokeRepeating("CountDown", 0.0f, 1.0f);
        }

        protected override void OnStart()
        {
            Common.Root.coro.StartCoroutine(GetGoddessGode());
        }

        /// <summary>
        /// m_pointNum is static, so it is cleared here so that a later panel does not start with
        /// the previous run's schedule value.
        /// </summary>
        protected override void OnPreDestroy()
        {
            base.CancelInvoke("CountDown");
            m_goddessCode = 0;
            m_pointNum = 0;
        }

        /// <summary>
        /// The remaining time is recomputed from the fixed end time on each tick rather than
        /// decremented, so late or skipped ticks do not drift. For example, with an end time of
        /// 130, at unscaled time 115 this gives 15, and with a total of 30 the slider shows 0.5.
        /// </summary>
        private void CountDown()
        {
            m_curCount = m_endTime - (int)Time.unscaledTime;
            if (m_curCount <= 0)
            {
                m_timeLabel.gameObject.SetActive(false);
                m_time.gameObject.SetActive(false);
                m_battleing.SetActive(true);
                m_curCount = 0;
            }
            else
            {
                m_timeLabel.gameObject.SetActive(true);
                m_time.gameObject.SetActive(true);
                m_battleing.SetActive(false);
            }
            m_time.text = m_curCount.ToString();
            // m_allCount is 0 until the first schedule message arrives, so the bar stays empty
            // until then.
            m_slider.value = m_allCount > 0 ? (float)m_curCount / m_allCount : 0f;
        }

        /// <summary>
        /// Each schedule message restarts the countdown. A surplus of 30 received at unscaled time
        /// 100 sets the total to 30 and the end time to 130, and the slider refills to full.
        /// </summary>
        public void OnNetMessage(Network.Messages.GS2U_CopyMapProcessCurrentScheduleSurplusSecond iMsg)
        {
            m_curCount = (int)iMsg.m_surplusSecond;
            m_allCount = m_curCount;
            m_endTime = (int)Time.unscaledTime + m_allCount;

            m_schedule.text = string.Format(this.m_scheduleText, iMsg.m_curSchedule);
            m_pointNum = iMsg.m_curSchedule;
            // A type of 1 selects the preparation caption; any other type selects the battle-time
            // caption.
            m_timeLabel.text = iMsg.m_type == 1 ? m_readyText : m_timeText;
            m_time.text = m_curCount.ToString();
            m_slider.value = 1;
        }

        /// <summary>
        /// This reads a static field, so it works without a panel instance and returns the same
        /// value for every caller.
        /// </summary>
        public static byte GetgoddessHP()
        {
            return m_goddessSurplusHP;
        }
        private void OnNetMessage(Network.Messages.GS2U_RequestGoddessCodeAck iMsg)
        {
          
            m_goddessCode = iMsg.m_goddessCode;
        }

        /// <summary>
        /// The code request goes out one second after OnStart; the coroutine runs on the shared
        /// Common.Root.coro object rather than on this panel.
        /// </summary>
        private IEnumerator GetGoddessGode()
        {
            yield return new WaitForSeconds(1.0f);
            RequestGoddessCode();
        }
        private void RequestGoddessCode()
        {
            Network.Messages.U2GS_RequestGoddessCode t = new Network.Messages.U2GS_RequestGoddessCode();
            Network.Networker.Instance.SendMessage(t);
        }
        
        public string m_firstEnterTips = string.Empty;
        private string m_updateTips = string.Empty;
        private string m_sucTips = string.Empty;
        private string m_failTips = string.Empty;
        private string m_scheduleText = string.Empty;
        private string m_timeText = string.Empty;
        private string m_readyText = string.Empty;
        private string m_monsterText = string.Empty;


        private ulong m_goddessCode;
        private UILabel m_schedule;
        private UILabel m_time;
        private UILabel m_timeLabel;
        private UILabel m_monster;//打死的小怪数量
        private UISlider m_slider;
        private UILabel m_goddessHp;
        private UILabel m_addGoddess;
        private GameObject m_battleing;
        private int m_curCount;
        private int m_allCount;
        private int m_endTime;
        /// <summary>
        /// It is static so other code can read the current schedule value without a panel
        /// reference; it is reset to 0 when the panel is destroyed.
        /// </summary>
        public static int m_pointNum;
        private static byte m_goddessSurplusHP;
    }
}
