using System;
using UnityEngine;
using Common;

/// <summary>
/// The voice recording hint: while the finger is down it shows the seconds left (Playing), a
/// "release to cancel" hint when the finger moved away (Option), and closes itself shortly after
/// the recording ended (Succeeded), failed or was cancelled.
/// </summary>
public class AudioRecordPanel : UIScene
{
    public const string ResPath = "UI/Panel/AudioRecordPanel";
    public const float EndShowSeconds = 0.5f;

    public enum TState
    {
        Record,
        Playing,
        Option,
        Succeeded,
        Failed,
        Cancel,
    }

    private TState m_state = TState.Record;
    private float m_startTime;
    private int m_maxSeconds;
    private float m_endTime = -1f;

    public TState state
    {
        get { return m_state; }
        set
        {
            m_state = value;
            if (value == TState.Succeeded || value == TState.Failed || value == TState.Cancel)
            {
                m_endTime = Time.time + EndShowSeconds;
            }
            ShowState();
        }
    }

    /// <summary>Starts the hint for a recording of at most maxSeconds.</summary>
    public static AudioRecordPanel Open(int maxSeconds)
    {
        AudioRecordPanel panel = SysPanelUtil.Open<AudioRecordPanel>(ResPath);
        panel.m_maxSeconds = maxSeconds;
        panel.m_startTime = Time.time;
        panel.m_endTime = -1f;
        panel.state = TState.Playing;
        return panel;
    }

    public static void Close()
    {
        SysPanelUtil.Close<AudioRecordPanel>();
    }

    private void ShowState()
    {
        if (rootTransform == null)
        {
            return;
        }
        foreach (TState s in Enum.GetValues(typeof(TState)))
        {
            Transform stateNode = rootTransform.Find(s.ToString());
            if (stateNode != null) stateNode.gameObject.SetActive(s == m_state);
        }
    }

    protected override void OnUIResLoaded()
    {
        ShowState();
    }

    public override void OnUpdate()
    {
        if (m_endTime > 0f)
        {
            if (Time.time >= m_endTime) Close();
            return;
        }
        int left = Mathf.Max(0, m_maxSeconds - (int)(Time.time - m_startTime));
        SysPanelUtil.SetText(this, "Playing/Time", left.ToString());
        if (left == 0 && m_state == TState.Playing)
        {
            state = TState.Succeeded;
        }
    }
}
