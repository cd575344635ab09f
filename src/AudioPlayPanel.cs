/*
 * Both Open overloads go through Show, which opens the panel, sets the end time and moves the
 * panel onto the anchor. Then, if they have a clip, they play it on one AudioSource kept on the
 * panel's object, added the first time it is needed. OnUpdate stops the sound and closes the panel
 * once the end time is reached.
 */
using System;
using UnityEngine;
using Common;

/// <summary>
/// Plays a voice message (a clip, or a recorded file by its path) next to the message it belongs
/// to, showing a playing mark for its length.
/// </summary>
public class AudioPlayPanel : UIScene
{
    public const string ResPath = "UI/Panel/AudioPlayPanel";

    private float m_endTime;
    private AudioSource m_source;

    public static AudioPlayPanel Open(AudioClip clip, float length, GameObject anchor)
    {
        AudioPlayPanel panel = Show(length, anchor);
        if (clip != null)
        {
            if (panel.m_source == null) panel.m_source = panel.gameObject.AddComponent<AudioSource>();
            panel.m_source.clip = clip;
            panel.m_source.Play();
        }
        return panel;
    }

    public static AudioPlayPanel Open(string audioPath, float length, GameObject anchor)
    {
        AudioPlayPanel panel = Show(length, anchor);
        // An empty path, or a path Resources cannot load as a clip, leaves the panel silent but
        // still shown for its length.
        if (!string.IsNullOrEmpty(audioPath))
        {
            AudioClip clip = Resources.Load(audioPath) as AudioClip;
            if (clip != null)
            {
                if (panel.m_source == null) panel.m_source = panel.gameObject.AddComponent<AudioSource>();
                panel.m_source.clip = clip;
                panel.m_source.Play();
            }
        }
        return panel;
    }

    private static AudioPlayPanel Show(float length, GameObject anchor)
    {
        AudioPlayPanel panel = SysPanelUtil.Open<AudioPlayPanel>(ResPath);
        // A length of zero or less still shows the mark for 0.1 s: at Time.time 10 with length 0,
        // the panel closes at 10.1.
        panel.m_endTime = Time.time + Mathf.Max(0.1f, length);
        if (anchor != null && panel.rootTransform != null)
        {
            panel.rootTransform.position = anchor.transform.position;
        }
        return panel;
    }

    public static void Close()
    {
        SysPanelUtil.Close<AudioPlayPanel>();
    }

    public override void OnUpdate()
    {
        if (Time.time >= m_endTime)
        {
            if (m_source != null) m_source.Stop();
            Close();
        }
    }
}
