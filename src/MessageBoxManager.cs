using System.Collections.Generic;
using Common;
using UnityEngine;

/// <summary>
/// Shows the messages of SinglePanelMgr.MessagePanel. A system prompt floats for a moment
/// (SystemPromptPanel); any other message is a modal box (MessageBoxPanel). One box shows at a
/// time: a new box of higher priority takes the screen and puts the shown one back in the
/// queue, others wait in the queue by priority, then in arrival order. At login each step's box
/// takes the place of the last one of its priority.
/// </summary>
public class MessageBoxManager : Singleton<MessageBoxManager>
{
    /// <summary>
    /// One box: its kind, text, buttons, depth offset and priority; isNeedClose closes it after a
    /// button click; isMask shows the UI mask behind it.
    /// </summary>
    public class BoxInfo
    {
        public MsgType msgType;
        public string text;
        public ButtonInformation buttonOne;
        public ButtonInformation buttonTwo;
        public int depth;
        public MsgPriority priority;
        public bool isNeedClose;
        public bool isMask;
        /// <summary>
        /// Shown while the local player was dead; CloseDeadBox closes it on revival.
        /// </summary>
        public bool isDeadBox;
        /// <summary>
        /// Shown at login: the next login box of the same priority takes its place.
        /// </summary>
        public bool isLoginBox;
        internal int order;
    }

    private readonly List<BoxInfo> m_queue = new List<BoxInfo>();
    private BoxInfo m_current;
    private int m_order;

    /// <summary>
    /// The box on screen, or null.
    /// </summary>
    public BoxInfo current
    {
        get { return m_current; }
    }

    public int queuedCount
    {
        get { return m_queue.Count; }
    }

    public void SetParameters(MsgType msgType, string str, ButtonInformation btnOne = null, ButtonInformation btnTwo = null, int depth = 0, MsgPriority priority = MsgPriority.Low, bool isNeedClose = true, bool isMask = true)
    {
        if (msgType == MsgType.SystemPrompt)
        {
            SystemPromptPanel.Show(str);
            return;
        }
        BoxInfo info = new BoxInfo();
        info.msgType = msgType;
        info.text = str ?? string.Empty;
        info.buttonOne = btnOne;
        info.buttonTwo = btnTwo;
        info.depth = depth;
        info.priority = priority;
        info.isNeedClose = isNeedClose;
        info.isMask = isMask;
        PelnoTra.LocalPlayer lp = GameUtil.GetLocalPlayer();
        info.isDeadBox = lp != null && lp.IsDead();
        info.isLoginBox = AtLogin();
        info.order = m_order++;

        if (m_current != null && FindPanel() != null)
        {
            if (priority > m_current.priority)
            {
                Enqueue(m_current);
                Show(info);
            }
            else if (priority == m_current.priority && m_current.isLoginBox && info.isLoginBox)
            {
                Show(info);
            }
            else
            {
                Enqueue(info);
            }
            return;
        }
        Show(info);
    }

    private void Enqueue(BoxInfo info)
    {
        int index = m_queue.Count;
        for (int i = 0; i < m_queue.Count; i++)
        {
            if (info.priority > m_queue[i].priority || (info.priority == m_queue[i].priority && info.order < m_queue[i].order))
            {
                index = i;
                break;
            }
        }
        m_queue.Insert(index, info);
    }

    private static bool AtLogin()
    {
        if (GameSceneManager.sharedInstanceUnsafe == null || GameSceneManager.curScene == null)
        {
            return false;
        }
        return GameSceneManager.curScene.GetCurrentState() is LoginState;
    }

    private static MessageBoxPanel FindPanel()
    {
        return UIManager.Instance.FindUISceneByType<MessageBoxPanel>(true);
    }

    private void Show(BoxInfo info)
    {
        m_current = info;
        MessageBoxPanel panel = FindPanel();
        if (panel == null)
        {
            panel = UIManager.Instance.OpenScene<MessageBoxPanel>(MessageBoxPanel.ResPath, info.isMask, true);
        }
        else
        {
            panel.gameObject.SetActive(true);
        }
        if (panel == null)
        {
            m_current = null;
            return;
        }
        UIPanel uiPanel = panel.GetComponent<UIPanel>();
        if (uiPanel != null && info.depth != 0)
        {
            uiPanel.depth = info.depth;
        }
        panel.SetInfo(info);
    }

    private void ShowNext()
    {
        if (m_queue.Count > 0)
        {
            BoxInfo next = m_queue[0];
            m_queue.RemoveAt(0);
            Show(next);
        }
    }

    /// <summary>
    /// Closes the box on screen and shows the next queued one.
    /// </summary>
    public void CloseMessageBox(bool playAnime)
    {
        m_current = null;
        MessageBoxPanel panel = FindPanel();
        if (panel != null)
        {
            UIManager.Instance.CloseScene(panel, playAnime);
        }
        ShowNext();
    }

    /// <summary>
    /// Closes the box on screen and drops the queued ones.
    /// </summary>
    public void ClosePanel()
    {
        m_queue.Clear();
        m_current = null;
        MessageBoxPanel panel = FindPanel();
        if (panel != null)
        {
            UIManager.Instance.CloseScene(panel);
        }
    }

    /// <summary>
    /// Back to login: the role's boxes go with it, the one on screen and the queued ones.
    /// </summary>
    public void BackToLoginClearData()
    {
        ClosePanel();
    }

    /// <summary>
    /// On revival: drops the boxes that were opened while dead.
    /// </summary>
    public void CloseDeadBox()
    {
        m_queue.RemoveAll(b => b.isDeadBox);
        if (m_current != null && m_current.isDeadBox)
        {
            CloseMessageBox(false);
        }
    }

    /// <summary>
    /// Removes the floating prompts.
    /// </summary>
    public void ClearTipsMsg()
    {
        SystemPromptPanel.Clear();
    }
}
