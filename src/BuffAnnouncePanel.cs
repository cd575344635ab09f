/*
 * Shows buff announcements one at a time, keeping them queued in m_list. SetInfo builds an entry
 * from config and calls ShowAnnounce when nothing is showing. ShowAnnounce slides a label in, and
 * the tween's completion calls TipIn. TipIn starts a timer that OnUpdate compares with the head
 * entry's time. CloseAnnounce then slides the label out, and TipOut drops the head entry and
 * either shows the next one or closes the panel when the queue is empty. The labels are clones of
 * a hidden template, reused in a ring of three.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuffAnnouncePanel : UIScene
{
    /// <summary>
    /// Wraps one cloned label together with the tween component that OnUIResLoaded gave the
    /// template.
    /// </summary>
    private class Info
    {
        public UILabel lab;
        public BuffInfoTween labTween;

        public Info(Transform trs)
        {
            lab = trs.GetComponent<UILabel>();
            labTween = trs.GetComponent<BuffInfoTween>();
        }
    }

    public class BuffAnnounceInfo
    {
        public string str = "";
        public float time = 0;
        public BuffAnnounceInfo(string _str = "" , float _time = 0)
        {
            this.str = _str;
            this.time = _time;
        }
    }

    /// <summary>
    /// Size of the label ring, so a fourth announcement reuses the first clone.
    /// </summary>
    private const int maxCount = 3;

    private Transform m_offset;

    private UISprite m_background;

    private GameObject m_panel;

    private GameObject m_describe;

    private List<BuffAnnounceInfo> m_list = new List<BuffAnnounceInfo>();

    private bool m_isShowing = false;

    private Info[] infos = new Info[maxCount];

    private int index = 0;

    private Info m_curInfo;

    private float m_timer;

    private bool m_starTimer = false;

    /// <summary>
    /// Reuses an existing panel by reactivating it, otherwise opens a new one from its resource
    /// path.
    /// </summary>
    public static BuffAnnouncePanel Open()
    {
        BuffAnnouncePanel panel = Common.UIManager.Instance.FindUISceneByType<BuffAnnouncePanel>(false);
        if (panel == null)
        {
            panel = Common.UIManager.Instance.OpenScene<BuffAnnouncePanel>("UI/Panel/UIToos/BuffAnnouncePanel", false, true);
        }
        else
        {
            panel.gameObject.SetActive(true);
        }

        return panel;
    }

    public static void Close()
    {
        BuffAnnouncePanel panel = Common.UIManager.Instance.FindUISceneByType<BuffAnnouncePanel>(false);
        if (panel != null)
        {
            Common.UIManager.Instance.CloseScene(panel, true);
        }
    }

    protected override void OnUIResLoaded()
    {
        base.OnUIResLoaded();

        m_offset = this._rootTransform.FindChild("Anchor/Offset");
        m_background = m_offset.FindChild("BackGround").GetComponent<UISprite>();
        m_panel = m_offset.FindChild("Panel").gameObject;

        m_describe = m_offset.FindChild("Panel/Describe").gameObject;
        // Added before any clone is made, so every clone carries a BuffInfoTween for the Info
        // constructor to read; the template itself stays hidden.
        m_describe.AddComponent<BuffInfoTween>();
        m_describe.SetActive(false);
    }

    protected override void OnStart()
    {
        base.OnStart();
    }

    public override void OnUpdate()
    {
        base.OnUpdate();

        if (m_starTimer)
        {
            m_timer += Time.deltaTime;
            // Only the head entry is timed, because it is the one on screen; its time is in
            // seconds.
            if (m_timer >= this.m_list[0].time)
            {
                CloseAnnounce();
            }
        }
    }

    protected override void OnPreDestroy()
    {
        base.OnPreDestroy();
    }

    public void SetInfo(Database.CfgBuffAnnounce cfg ,int state , string name)
    {
        // A state other than 1, 2 or 3 keeps this empty entry with a time of 0, and that entry is
        // still queued.
        BuffAnnounceInfo info = new BuffAnnounceInfo();
        switch (state)
        {
            case 1:
                // Config times are in milliseconds, so 2500 becomes 2.5 seconds.
                info = new BuffAnnounceInfo(string.Format(cfg.Msg_1, name), cfg.ShowTime_1 / 1000f);
                break;
            case 2:
                info = new BuffAnnounceInfo(string.Format(cfg.Msg_2, name), cfg.ShowTime_2 / 1000f);
                break;
            case 3:
                // State 3 reads the fourth message and the fourth show time.
                info = new BuffAnnounceInfo(string.Format(cfg.Msg_4, name), cfg.ShowTime_4 / 1000f);
                break;
            default:
                break;
        }

        if (this.m_list.Count > 0)
        {
            // Cuts every queued entry, the one on screen included, to one second so a new
            // announcement is not held back by long ones; if the current entry has already shown
            // longer than that, OnUpdate closes it on the next frame.
            for (int i = 0; i < m_list.Count; i++)
            {
                m_list[i].time = 1;
            }
        }
        
        this.m_list.Add(info);
        
        if (!m_isShowing)
        {
            ShowAnnounce();
        }
    }

    public void ShowAnnounce()
    {
        if (this.m_list.Count == 0)
        {
            return;
        }

        var info = this.m_list[0];

        // Wraps to the first slot after the third, so an index of 3 becomes 0.
        index = index >= maxCount ? 0 : index;
        var labelInfo = infos[index];
        if (labelInfo == null)
        {
            // Clones the hidden template under the panel, which is why the label is activated
            // below.
            labelInfo = new Info(NGUITools.AddChild(m_panel.gameObject, m_describe.gameObject).transform);
            infos[index] = labelInfo;
        }
        ++index;

        labelInfo.lab.gameObject.SetActive(true);
        labelInfo.lab.text = info.str;

        var tween = labelInfo.labTween;
        tween.fromAlp = 0;
        tween.toAlp = 1;
        tween.duringTime = 0.5F;
        // Starts left of centre by half the background's width plus half the label's: a 400-wide
        // background and a 200-wide label give x = -300.
        tween.fromPos = new Vector3(-1 * (m_background.width / 2 + labelInfo.lab.width / 2), 0, 0);
        tween.toPos = Vector3.zero;

        var fun = new BuffInfoTween.Fucn(TipIn);
        tween.Play(fun);

        this.m_curInfo = labelInfo;

        m_isShowing = true;
    }

    private void CloseAnnounce()
    {
        if (m_curInfo == null)
        {
            return;
        }

        var tween = m_curInfo.labTween;
        tween.fromAlp = 1F;
        tween.toAlp = 0;
        tween.duringTime = 0.5F;
        tween.fromPos = Vector3.zero;
        // Mirrors the entry path, ending the same distance to the right.
        tween.toPos = new Vector3(m_background.width / 2 + m_curInfo.lab.width / 2, 0, 0);

        var fun = new BuffInfoTween.Fucn(TipOut);
        tween.Play(fun);

        // Stops the timer so OnUpdate does not restart the out tween every frame.
        this.m_starTimer = false;
    }

    private void TipIn()
    {
        this.m_starTimer = true;
        this.m_timer = 0;
    }

    private void TipOut()
    {
        // The count check lets TipOut run safely even when the queue is already empty.
        if (this.m_list.Count > 0)
        {
            this.m_list.RemoveAt(0);
        }

        if (this.m_list.Count <= 0)
        {
            Close();
            return;
        }

         ShowAnnounce();
    }
}
