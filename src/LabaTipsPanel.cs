/*
 * Shows a horizontally scrolling broadcast message with the sender's name above it. Messages queue
 * in m_label through SetInfo. SetPlayLabel takes the front message, builds a label from the
 * template and moves it into m_playLabel, and Playing slides it left each frame until it has left
 * the clip region. After that the next message starts, or the panel closes once nothing is
 * playing. The name is split across two labels that take turns tweening up and down. Visibility is
 * a static flag applied by scaling the shared root transform.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

public class LabaTipsPanel : UIScene
{
    /// <summary>
    /// Both are static, so SetPanelActive can be called before any instance exists. The flag is
    /// then applied once OnUIResLoaded stores the transform.
    /// </summary>
    private static bool m_isShow = true;
    private static Transform m_panelTrs = null;
    /// <summary>
    /// Width of the clip region, used for the start position and for the distance a message travels
    /// before it is removed.
    /// </summary>
    float m_panelWidth;
    #region 优化
    GameObject m_describe;
    GameObject m_panel;

    private UILabel m_Lab_1;
    private UILabel m_Lab_2;
    private TweenPosition m_tweenPos_1;
    private TweenPosition m_tweenPos_2;

    private float curtime = 0f;

    #endregion

    private float Curtime;

    /// <summary>
    /// 打开
    /// </summary>
    /// <returns></returns>
    public static LabaTipsPanel Open()
    {
        // An existing instance is only reactivated, so its queue and any message still scrolling
        // are kept.
        LabaTipsPanel scene = UIManager.Instance.FindUISceneByType<LabaTipsPanel>();
        if (scene == null)
        {
            scene = UIManager.Instance.OpenScene<LabaTipsPanel>("UI/Panel/UIToos/LabaTipsPanel", false);
        }
        else
        {
            scene.gameObject.SetActive(true);
        }
        return scene;
    }

    protected override void OnUIResLoaded()
    {
        Transform trans = rootTransform.FindChild("Anchor/Offset");
        m_panel = trans.FindChild("Panel").gameObject;
        m_panelWidth = m_panel.GetComponent<UIPanel>().baseClipRegion.z;
        m_describe = trans.FindChild("Panel/Describe").gameObject;
        m_panelTrs = trans;
        m_Lab_1 = trans.FindChild("NamePanel/Lab1").GetComponent<UILabel>();
        m_Lab_2 = trans.FindChild("NamePanel/Lab2").GetComponent<UILabel>();
        m_tweenPos_1 = trans.FindChild("NamePanel/Lab1").GetComponent<TweenPosition>();
        m_tweenPos_2 = trans.FindChild("NamePanel/Lab2").GetComponent<TweenPosition>();

        // Applies any visibility set earlier through SetPanelActive, hides the template, and
        // starts a message already queued before loading finished.
        UpdatePanelActive();
        m_describe.SetActive(false);
        SetPlayLabel();

    }

    /// <summary>
    /// Count finished tweens so each label switches direction every cycle.
    /// </summary>
    int actionCount1 = 0;
    int actionCount2 = 0;
    float speed = 0.5f;

    /// <summary>
    /// 名字滚动
    /// </summary>
    private void UpdateNamePanel()
    {
        // Lab1 waits 1 second, then rises from 0 to 30 in speed seconds, while Lab2 rises from -30
        // to 0. The result is that Lab2 pushes Lab1 out of view.
        m_tweenPos_1.ResetToBeginning();
        m_tweenPos_1.delay = 1;
        m_tweenPos_1.from = new Vector3(0f, 0f, 0f);
        m_tweenPos_1.to = new Vector3(0, 30, 0f);
        m_tweenPos_1.duration = speed;
        m_tweenPos_1.PlayForward();
        // EventDelegate.Set replaces any earlier finished handler; the counters are
        // reset per message in SetPlayLabel.
        EventDelegate.Set(m_tweenPos_1.onFinished, () =>
        {
            // After each finish Lab1 alternates: on even counts it comes back from -30 to 0, and
            // on odd counts it leaves from 0 to 30. Lab2 below does the opposite, so the two
            // labels keep swapping places.
            if (actionCount1 % 2 == 0)
            {
                m_tweenPos_1.delay = 1;
                m_tweenPos_1.from = new Vector3(0, -30, 0f);
                m_tweenPos_1.to = new Vector3(0f, 0f, 0f);
                m_tweenPos_1.ResetToBeginning();
                m_tweenPos_1.PlayForward();               
            }
            else
            {
                m_tweenPos_1.delay = 1;
                m_tweenPos_1.from = new Vector3(0f, 0f, 0f);
                m_tweenPos_1.to = new Vector3(0, 30, 0f);
                m_tweenPos_1.ResetToBeginning();
                m_tweenPos_1.PlayForward();
            }
            actionCount1++;
        });

        m_tweenPos_2.transform.localPosition = new Vector3(0, -30, 0f);
        m_tweenPos_2.ResetToBeginning();
        m_tweenPos_2.delay = 1;
        m_tweenPos_2.from = new Vector3(0, -30, 0f);
        m_tweenPos_2.to = new Vector3(0f, 0f, 0f);
        m_tweenPos_2.duration = speed;
        m_tweenPos_2.PlayForward();
        EventDelegate.Set(m_tweenPos_2.onFinished, () =>
        {
            if (actionCount2 % 2 == 1)
            {
                m_tweenPos_2.delay = 1;
                m_tweenPos_2.from = new Vector3(0, -30, 0f);
                m_tweenPos_2.to = new Vector3(0f, 0f, 0f);
                m_tweenPos_2.ResetToBeginning();
                m_tweenPos_2.PlayForward();
            }
            else
            {
                m_tweenPos_2.delay = 1;
                m_tweenPos_2.from = new Vector3(0f, 0f, 0f);
                m_tweenPos_2.to = new Vector3(0, 30, 0f);
                m_tweenPos_2.ResetToBeginning();
                m_tweenPos_2.PlayForward();
            }
            actionCount2++;
        });
    }

    public override void OnUpdate()
    {
        Playing();
    }

    protected override void OnPreDestroy()
    {
        base.OnPreDestroy();
    }

    class AddInfo
    {
        public float speed;
        public string name;
        public string str;
    }

    class PlayInfo
    {
        public Transform transPos;
        public float speed;
        public float curLength;
        public float strLength;
        public float x;
    }

    /// <summary>
    /// m_label holds waiting messages. m_playLabel holds the label currently scrolling, and
    /// SetPlayLabel adds one only when nothing is playing.
    /// </summary>
    List<AddInfo> m_label = new List<AddInfo>();
    List<PlayInfo> m_playLabel = new List<PlayInfo>();

    /// <summary>
    /// 设置面板显示或隐藏
    /// </summary>
    /// <param name="isShow"></param>
    public static void SetPanelActive(bool isShow)
    {
        // Only a change is applied. The panel is hidden by scaling it to zero rather than
        // deactivating it.
        if (m_isShow != isShow)
        {
            m_isShow = isShow;
            UpdatePanelActive();
        }
    }

    public void SetInfo(string name, string str, int times, bool addInHead, float speed)
    {
        // ss starts as null and gets "   " + str added times times. For example, times 2 gives "
        // str   str".
        string ss = null;
        for (int i = 0; i < times; i++)
        {
            ss += "   " + str;
        }
        AddInfo add = new AddInfo();
        add.str = ss;
        add.name = name;
        add.speed = speed;
        // With two or more queued, the new message goes right after the first waiting one.
        // Otherwise it is appended.
        if (addInHead && m_label.Count > 1)
        {
            m_label.Insert(1, add);
        }
        else
        {
            m_label.Add(add);
        }

        // Starts playback only when nothing is scrolling. Otherwise Playing picks the message up
        // when the current one finishes.
        if (m_playLabel.Count < 1)
        {
            SetPlayLabel();
        }
    }

    /// <summary>
    /// 显示或隐藏所有滚动消息
    /// </summary>
    static void UpdatePanelActive()
    {
        if (m_panelTrs != null)
        {
            m_panelTrs.localScale = m_isShow ? Vector3.one : Vector3.zero;
        }
    }

    void Playing()
    {
        for (int i = 0; i < m_playLabel.Count; i++)
        {
            PlayInfo info = m_playLabel[i];
            // Distance is added every frame, even after the label's transform is gone.
            info.curLength += Time.deltaTime * info.speed;
            if (info.transPos == null)
            {
                continue;
            }
            info.transPos.localPosition = new Vector3(info.x - info.curLength, 0, 0);
            // Example: a panel width of 400 and a text width of 180 give strLength 200. The label
            // starts at x 200 and is removed after travelling 600, at x -400, fully past the left
            // edge.
            if (info.curLength > info.strLength + m_panelWidth)
            {
                GameObject.Destroy(info.transPos.gameObject);
                m_playLabel.RemoveAt(0);
                SetPlayLabel();
                if (m_playLabel.Count == 0)
                {
                    UIManager.Instance.CloseScene(this, true);
                }
            }
        }
        if (m_playLabel.Count == 0)
        {
            SetPlayLabel();
        }
    }

    void SetPlayLabel()
    {
        // Does nothing until the UI is loaded or after the panel has closed. OnUIResLoaded calls
        // this again to start any message queued in the meantime.
        if (!hasLoaded || hasClosed)
        {
            return;
        }
        if (m_label.Count > 0)
        {
            GameObject g = NGUITools.AddChild(m_panel, m_describe);
            g.SetActive(true);
            // The content is parsed into nodes and their m_param1 text is joined into one string.
            // The nodes are then released and the list is cleared.
            List<ChatNode> listNode = HTMLUtilities.ParseFaceInTextNode(HTMLUtilities.ParseContent(m_label[0].str));
            string s = "";
            for (int i = 0; i < listNode.Count; i++)
            {
                s += listNode[i].m_param1;
            }
            for (int j = 0; j < listNode.Count; j++)
            {
                listNode[j].Release();
            }
            listNode.Clear();
            g.GetComponent<UILabel>().text = s;

            // A name without "[" is shown whole in the first label and the second is cleared.
            string[] strArray = m_label[0].name.Split('[');
            m_Lab_1.text = "";
            // 当玩家名称中包含有"["时
            if (strArray.Length >= 2)
            {
                // Everything before the last "[" goes to Lab1 and the rest to Lab2. Example:
                // "A[b[c" puts "A[b" in Lab1 and "[c" in Lab2.
                for (int i = 0; i < strArray.Length - 1; i++)
                {
                    if (i > 0)
                        m_Lab_1.text += "[";
                    m_Lab_1.text += strArray[i];
                }

                m_Lab_2.text = "[" + strArray[strArray.Length - 1];
            }
            else
            {
                m_Lab_1.text = m_label[0].name;
                m_Lab_2.text = "";
            }

            m_Lab_1.transform.localPosition = Vector3.zero;
            m_Lab_2.transform.localPosition = new Vector3(0, -30, 0);
            // The counters and label positions are reset for each message, so the swapping always
            // starts with Lab1 visible.
            actionCount1 = 0;
            actionCount2 = 0;
            UpdateNamePanel();

            // The 20 units of padding are added to the label width, giving the length that Playing
            // uses to decide when the text has gone.
            int width = 20;
            width += g.GetComponent<UILabel>().width;
            // Starts at half the clip width, which is the right edge of the visible area when it
            // is centred on the panel.
            Vector3 v = new Vector3(m_panelWidth / 2, 0, 0);
            g.transform.localPosition = v;
            PlayInfo play = new PlayInfo();
            play.transPos = g.transform;
            play.speed = m_label[0].speed;
            play.curLength = 0;
            play.strLength = width;
            play.x = v.x;
            m_playLabel.Add(play);
            m_label.RemoveAt(0);
            curtime = Time.time;
        }
    }
}
