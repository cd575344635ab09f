using System.Collections.Generic;
using Common;
using UnityEngine;

/// <summary>
/// Message boxes of the login and connection flow, one per level (a level is a kind of event:
/// queue position, line change, disconnection, ...). Get opens or refreshes the box of a level;
/// a box stays until its level is closed, unless closeOnClick closes it after a button.
/// </summary>
public class LeveledMessageBox : UIScene
{
    public const string ResPath = "UI/Panel/LeveledMessageBox";

    /// <summary>
    /// Levels the login ticker uses for its own boxes.
    /// </summary>
    public enum ControlMessageBoxLevel
    {
        LML_LOG = 10,
        LML_NETCONN = 1000,
    }

    private static readonly Dictionary<int, LeveledMessageBox> s_boxes = new Dictionary<int, LeveledMessageBox>();

    private int m_level;
    private string m_text = string.Empty;
    private string m_buttonOneName;
    private string m_buttonTwoName;
    private UIEventListener.VoidDelegate m_buttonOne;
    private UIEventListener.VoidDelegate m_buttonTwo;
    private bool m_closeOnClick;

    private UILabel m_label;
    private GameObject m_buttonOneObj;
    private GameObject m_buttonTwoObj;

    public int level
    {
        get { return m_level; }
    }

    public string text
    {
        get { return m_text; }
    }

    public override UISceneType sceneType
    {
        get { return UISceneType.Top; }
    }

    /// <summary>
    /// Shows msg in the box of this level with one or two buttons (a button with no name is
    /// hidden). With closeOnClick a button click also closes the box. playAnime is the closing
    /// animation switch of the box.
    /// </summary>
    public static LeveledMessageBox Get(int level, string msg, string buttonOneName, UIEventListener.VoidDelegate buttonOne, string buttonTwoName, UIEventListener.VoidDelegate buttonTwo, bool closeOnClick = false, bool playAnime = false)
    {
        LeveledMessageBox box;
        if (!s_boxes.TryGetValue(level, out box) || box == null || box.hasClosed)
        {
            box = UIManager.Instance.OpenScene<LeveledMessageBox>(ResPath, true, true);
            if (box == null)
            {
                return null;
            }
            s_boxes[level] = box;
        }
        box.m_level = level;
        box.m_text = msg ?? string.Empty;
        box.m_buttonOneName = buttonOneName;
        box.m_buttonTwoName = buttonTwoName;
        box.m_buttonOne = buttonOne;
        box.m_buttonTwo = buttonTwo;
        box.m_closeOnClick = closeOnClick;
        box.Apply();
        return box;
    }

    /// <summary>
    /// A box with msg and a confirm button that closes it (development messages).
    /// </summary>
    public static LeveledMessageBox LogMessageBox(string msg)
    {
        return Get((int)ControlMessageBoxLevel.LML_LOG, msg, Locale.TextManager.GetText_S(Locale.TextDef.C_4), null, null, null, true, false);
    }

    public static void CloseLeveledMessageBox(int level)
    {
        LeveledMessageBox box;
        if (s_boxes.TryGetValue(level, out box))
        {
            s_boxes.Remove(level);
            if (box != null && !box.hasClosed)
            {
                UIManager.Instance.CloseScene(box);
            }
        }
    }

    public static void CloseAllLeveledMessageBox(bool playAnime = false)
    {
        List<int> levels = new List<int>(s_boxes.Keys);
        for (int i = 0; i < levels.Count; i++)
        {
            CloseLeveledMessageBox(levels[i]);
        }
    }

    /// <summary>
    /// The open box of a level, or null.
    /// </summary>
    public static LeveledMessageBox Find(int level)
    {
        LeveledMessageBox box;
        return s_boxes.TryGetValue(level, out box) && box != null && !box.hasClosed ? box : null;
    }

    protected override void OnUIResLoaded()
    {
        m_label = GetChildComponent<UILabel>("Anchor/Offset/Label");
        Transform one = rootTransform.Find("Anchor/Offset/Button");
        Transform two = rootTransform.Find("Anchor/Offset/Button2");
        m_buttonOneObj = one != null ? one.gameObject : null;
        m_buttonTwoObj = two != null ? two.gameObject : null;
        if (m_buttonOneObj != null)
        {
            UIEventListener.Get(m_buttonOneObj).onClick = delegate (GameObject go) { OnButton(go, m_buttonOne); };
        }
        if (m_buttonTwoObj != null)
        {
            UIEventListener.Get(m_buttonTwoObj).onClick = delegate (GameObject go) { OnButton(go, m_buttonTwo); };
        }
        Apply();
    }

    protected override void OnPreDestroy()
    {
        LeveledMessageBox box;
        if (s_boxes.TryGetValue(m_level, out box) && box == this)
        {
            s_boxes.Remove(m_level);
        }
    }

    private void OnButton(GameObject go, UIEventListener.VoidDelegate action)
    {
        if (action != null)
        {
            action(go);
        }
        if (m_closeOnClick && !hasClosed)
        {
            CloseLeveledMessageBox(m_level);
        }
    }

    private void Apply()
    {
        if (!hasLoaded)
        {
            return;
        }
        if (m_label != null)
        {
            m_label.text = m_text;
        }
        SetButton(m_buttonOneObj, m_buttonOneName, "Anchor/Offset/Button/Label");
        SetButton(m_buttonTwoObj, m_buttonTwoName, "Anchor/Offset/Button2/Label");
    }

    private void SetButton(GameObject button, string name, string labelPath)
    {
        if (button == null)
        {
            return;
        }
        button.SetActive(!string.IsNullOrEmpty(name));
        UILabel label = GetChildComponent<UILabel>(labelPath);
        if (label != null)
        {
            label.text = name ?? string.Empty;
        }
    }
}
