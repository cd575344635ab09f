/*
 * Shows floating system prompts. Show opens the screen when it is not found and hands the text to
 * Add, which stamps each line with its expiry time and keeps only the newest MaxLines. Every
 * frame, OnUpdate drops the expired lines and rebuilds the label, or closes the screen once the
 * list is empty. Lines added before the view has loaded are kept in m_lines, and OnUIResLoaded
 * draws them when the label appears.
 */
using System.Collections.Generic;
using Common;
using UnityEngine;

/// <summary>
/// Floating system prompts (MsgType.SystemPrompt): the newest lines, each shown for
/// LineSeconds and then dropped; the screen closes when no line is left.
/// </summary>
public class SystemPromptPanel : UIScene
{
    public const string ResPath = "UI/Panel/SystemPromptPanel";
    public const float LineSeconds = 2.5f;
    public const int MaxLines = 3;

    private class Line
    {
        public string text;
        public float endTime;
    }

    private readonly List<Line> m_lines = new List<Line>();
    private UILabel m_label;

    public override UISceneType sceneType
    {
        get { return UISceneType.Top; }
    }

    /// <summary>
    /// Adds a prompt line, opening the screen when needed.
    /// </summary>
    public static void Show(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return;
        }
        SystemPromptPanel panel = UIManager.Instance.FindUISceneByType<SystemPromptPanel>(true);
        if (panel == null)
        {
            panel = UIManager.Instance.OpenScene<SystemPromptPanel>(ResPath, false, true);
        }
        if (panel != null)
        {
            panel.Add(text);
        }
    }

    /// <summary>
    /// Drops every line and closes the screen.
    /// </summary>
    public static void Clear()
    {
        SystemPromptPanel panel = UIManager.Instance.FindUISceneByType<SystemPromptPanel>(true);
        if (panel != null)
        {
            UIManager.Instance.CloseScene(panel);
        }
    }

    /// <summary>
    /// The lines on screen, oldest first.
    /// </summary>
    public List<string> lines
    {
        get
        {
            List<string> result = new List<string>();
            for (int i = 0; i < m_lines.Count; i++)
            {
                result.Add(m_lines[i].text);
            }
            return result;
        }
    }

    protected override void OnUIResLoaded()
    {
        m_label = GetChildComponent<UILabel>("Anchor/Label");
        Refresh();
    }

    private void Add(string text)
    {
        Line line = new Line();
        line.text = text;
        // The expiry is measured from the moment the line is added; for example, a line added at
        // Time.time 10 expires at 12.5.
        line.endTime = Time.time + LineSeconds;
        m_lines.Add(line);
        // The fourth line pushes out the oldest one: with A, B and C on screen, adding D leaves B,
        // C and D.
        if (m_lines.Count > MaxLines)
        {
            m_lines.RemoveAt(0);
        }
        Refresh();
    }

    public override void OnUpdate()
    {
        bool changed = false;
        // The loop walks backwards so that RemoveAt does not shift the next line into an index
        // that has already been checked.
        for (int i = m_lines.Count - 1; i >= 0; i--)
        {
            if (m_lines[i].endTime <= Time.time)
            {
                m_lines.RemoveAt(i);
                changed = true;
            }
        }
        // Once every line has expired, the screen closes; the next Show opens a fresh one.
        if (m_lines.Count == 0)
        {
            UIManager.Instance.CloseScene(this);
        }
        else if (changed)
        {
            Refresh();
        }
    }

    private void Refresh()
    {
        if (m_label != null)
        {
            // The lines property builds a new list on each call, so the oldest line is drawn at
            // the top.
            m_label.text = string.Join("\n", lines.ToArray());
        }
    }
}
