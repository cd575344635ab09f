/*
 * Shows a battle activity's kill and gather progress toward their targets, plus a countdown of the
 * remaining seconds, all fed by GS2U_KillPlayerNumber through SetData. SetData resets the h/m/s
 * fields from the server's remaining time, and OnUpdate then calls CountDown about once a second,
 * stepping those fields down locally until the next message resets them. On start, a coroutine
 * waits for MainPanel and places this panel's anchor next to its leave-copy-map button. Clicking
 * the background sends a kill-rank request.
 */
using Common;
using UnityEngine;
using System.Collections;
using Network.Messages;
using Network;
using System.Collections.Generic;
using Locale;
using Hud;
using UniScene;

namespace Daily{
    public class BattlePanel : UIScene
    {
        Network.NetMessageReg m_msgReg = null;
        float m_waitTime = 1.0f;
        UILabel m_killNum;
        UILabel m_gatherNum;
        UILabel m_countDown;

        int m_endTime;
        /// <summary>
        /// Time.time of the last countdown step. It starts at 0, so the first step comes once
        /// Time.time reaches m_waitTime and m_endTime is positive.
        /// </summary>
        float m_initTime;
        int m_hours;
        int m_minutes;
        int m_seconds;


        public void SetKillNum(int num)
        {
            // Writes only the raw number, replacing any "killed/needed" or completed text set by
            // SetData.
            m_killNum.text = num.ToString();
        }

        protected override void OnUIResLoaded()
        {
            m_killNum = rootGameObject.transform.FindChild("Anchor/Record/KillNum").GetComponent<UILabel>();
            m_gatherNum = rootGameObject.transform.FindChild("Anchor/Record_2/KillNum").GetComponent<UILabel>();
            m_countDown = rootGameObject.transform.FindChild("Anchor/Record_1/KillNum").GetComponent<UILabel>();

            GameObject bg = rootGameObject.transform.FindChild("Anchor/Bg").gameObject;
            UIEventListener.Get(bg).onClick +=OnClick;
        }
 
        protected override void OnStart()
        {
            Root.coro.StartCoroutine(UpdatePosition());
        }
        public void SetData(GS2U_KillPlayerNumber msg)
        {
            // Reaching the target shows the completed text and plays the effect at the origin on
            // the UI top layer. This happens on every message that still meets the target, not
            // only the first one.
            if(msg.m_killNumber >= msg.m_needKill)
            {
                m_killNum.text = TextManager.GetText_S(Locale.TextDef.common_CompletedStr);
                VFXManager.Instance.PlayAt("ui/vfx_25_46", new UnityEngine.Vector3(0, 0, 0), LayerUtils.UITop);
            }
            else
            {
                m_killNum.text = msg.m_killNumber + "/" + msg.m_needKill;
            }

            if(msg.m_gatherNumber >= msg.m_needGatherNumber)
            {
                m_gatherNum.text = TextManager.GetText_S(Locale.TextDef.common_CompletedStr);
                VFXManager.Instance.PlayAt("ui/vfx_25_46", new UnityEngine.Vector3(0, 0, 0), LayerUtils.UITop);
            }
            else
            {
                m_gatherNum.text = msg.m_gatherNumber + "/" + msg.m_needGatherNumber;
            }

            // The countdown label is not written here; it changes only on the next CountDown step.
            m_endTime = (int)msg.m_remainSecond;
            GetCountDownTime(m_endTime);
        }

        /// <summary>
        /// Steps h/m/s down by one second and shows hours (when any remain), minutes and seconds.
        /// </summary>
        void CountDown()
        {
            if (m_endTime<=0)
            {
                return;
            }
            // Remaining seconds and the h/m/s fields are decremented separately, and h/m/s borrow
            // like a clock: 1:00:00 becomes 0:59:59, and 2:00 becomes 1:59.
            m_endTime--;
            if (m_seconds <= 0)
            {
                if (m_minutes <= 0)
                {
                    if (m_hours <= 0)
                    {
                        return;
                    }
                    m_hours--;
                    m_minutes = 59;
                    m_seconds = 59;
                }
                else
                {
                    m_minutes--;
                    m_seconds = 59;
                }
            }
            else
            {
                m_seconds--;
            }

            // Hours appear only while above zero, and minutes are then unpadded; for example, a
            // step from 1:05 shows "1:04".
            string time = m_hours > 0 ? "{0}:{1:D2}:{2:D2}" : "{1}:{2:D2}";
            m_countDown.text = string.Format(time, m_hours, m_minutes, m_seconds);
        }

        void GetCountDownTime(int time)
        {
            // Splits m_endTime, which SetData has just set, into parts: 3725 gives 1 h, 2 min and
            // 5 s.
            m_hours = m_endTime / 3600;
            m_minutes = m_endTime % 3600 / 60;
            m_seconds = m_endTime % 3600 % 60;
        }

        public override void OnUpdate()
        {
            // Steps at most once per frame, so a frame longer than m_waitTime still advances only
            // one second.
            if ((m_endTime > 0) && Time.time - m_initTime >= m_waitTime)
            {
                m_initTime = Time.time;
                CountDown();
            }
        }
 
        protected override void OnPreDestroy()
        {
            if (m_msgReg != null)
            {
                m_msgReg.Dispose();
                m_msgReg = null;
            }
        }

        void OnClick(GameObject go)
        {
            // Sent on each background click; no fields are set on the request.
            U2GS_KillRank msg = new U2GS_KillRank();
            Networker.Instance.SendMessage(msg);
        }

        IEnumerator UpdatePosition()
        {
            // Polls every 0.1 s, with no limit, until a MainPanel scene is found, because the
            // leave button lives on it.
            yield return new WaitForSeconds(0.1f);
            MainPanel m_mainPanel = UIManager.Instance.FindUISceneByType<MainPanel>(false);
            while (m_mainPanel == null)
            {      
                 yield return new WaitForSeconds(0.1f);
                 m_mainPanel = UIManager.Instance.FindUISceneByType<MainPanel>(false);
            }

            if (m_mainPanel != null)
            {
                GameObject leaveButton = m_mainPanel.activityPanel.buttonLeaveCopyMap;
                if (leaveButton != null)
                {
                    // The fixed screen-space offsets (130 right, 220 down) are divided by the UI
                    // root's pixel size adjustment before the point is converted back to world
                    // space for the anchor.
                    float scale = UIRoot.GetPixelSizeAdjustment(rootGameObject);
                    Vector3 worldPos = UICamera.currentCamera.WorldToScreenPoint(leaveButton.transform.position);
                    worldPos.x = worldPos.x - -130 / scale;//偏移特效 用 鼠标拖动查看
                    worldPos.y = worldPos.y - 220 / scale;
                    rootTransform.Find("Anchor").position = UICamera.currentCamera.ScreenToWorldPoint(worldPos);
                }
            }
        }
    }
}
