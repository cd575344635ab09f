using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>
/// Background music, ambient sound, speech and sound effects by name. It keeps what plays on
/// which channel: one background music, one ambient, and numbered channels for speech and
/// effects (PlaySpeech returns the channel; StopChannel stops it). Volumes are static so that
/// the voice screens can lower and restore them; masterVolumeScale scales everything (cut-scenes
/// and the login set it to 0). Mute silences all while keeping the volumes. This build renders
/// no audio: the played names and channels are kept and logged.
/// </summary>
public class SoundSystem : Singleton<SoundSystem>
{
    public static float bgMusicVolume = 1f;
    public static float otherMusicVolume = 1f;
    public static float masterVolumeScale = 1f;

    private static AudioClip s_emptyAudioClip;
    /// <summary>The clip given for a sound whose asset is missing.</summary>
    public static AudioClip emptyAudioClip
    {
        get
        {
            if (s_emptyAudioClip == null)
                s_emptyAudioClip = AudioClip.Create("empty", 0, 1, 44100, false);
            return s_emptyAudioClip;
        }
    }

    private string m_bgMusic;
    private string m_ambient;
    private bool m_muted;
    private int m_nextChannel = 1;
    /// <summary>Playing channel to the sound it plays, and whether it plays once.</summary>
    private readonly Dictionary<int, string> m_channels = new Dictionary<int, string>();
    private readonly Dictionary<int, bool> m_channelOnce = new Dictionary<int, bool>();
    private readonly HashSet<string> m_prepared = new HashSet<string>();

    public string CurrentBGMusic { get { return m_bgMusic; } }
    public string CurrentAmbient { get { return m_ambient; } }
    public bool IsMuted { get { return m_muted; } }

    /// <summary>Plays a background music (the same one keeps playing); an empty name stops it.</summary>
    public void PlayBGMusic(string name)
    {
        if (m_bgMusic == name)
            return;
        m_bgMusic = string.IsNullOrEmpty(name) ? null : name;
        Log("bg music " + (m_bgMusic ?? "(none)"));
    }

    /// <summary>Plays an ambient sound loop; an empty name stops it.</summary>
    public void PlayAmbient(string name)
    {
        if (m_ambient == name)
            return;
        m_ambient = string.IsNullOrEmpty(name) ? null : name;
        Log("ambient " + (m_ambient ?? "(none)"));
    }

    /// <summary>Loads a sound ahead of playing it; keep holds it loaded after use.</summary>
    public void PrepareSound(string name, bool keep)
    {
        if (!string.IsNullOrEmpty(name))
            m_prepared.Add(name);
    }

    /// <summary>Plays a sound effect once on a channel of its own and returns the channel.</summary>
    public int Play(string name)
    {
        return StartChannel(name, true);
    }

    /// <summary>Plays a speech once and returns its channel (-1 when there is nothing to play).</summary>
    public int PlaySpeech(string name)
    {
        return StartChannel(name, true);
    }

    private int StartChannel(string name, bool once)
    {
        if (string.IsNullOrEmpty(name))
            return -1;
        int channel = m_nextChannel++;
        m_channels[channel] = name;
        m_channelOnce[channel] = once;
        Log("play " + name + " on channel " + channel);
        return channel;
    }

    public void StopChannel(int channel)
    {
        m_channels.Remove(channel);
        m_channelOnce.Remove(channel);
    }

    /// <summary>Stops the channels of a kind (the one-shot sounds, or every channel).</summary>
    public void Stop(UniSound.ChannelPlayType type)
    {
        bool onlyOnce = type == UniSound.ChannelPlayType.Once;
        List<int> stop = new List<int>();
        foreach (KeyValuePair<int, bool> kv in m_channelOnce)
        {
            if (!onlyOnce || kv.Value)
                stop.Add(kv.Key);
        }
        for (int i = 0; i < stop.Count; i++)
        {
            StopChannel(stop[i]);
        }
    }

    /// <summary>Silences or restores every sound.</summary>
    public void Mute(bool mute)
    {
        m_muted = mute;
    }

    /// <summary>The volume sounds of the background (true) or the others play at now.</summary>
    public float GetEffectiveVolume(bool background)
    {
        if (m_muted)
            return 0f;
        return (background ? bgMusicVolume : otherMusicVolume) * masterVolumeScale;
    }

    private void Log(string text)
    {
        if (!m_muted && masterVolumeScale > 0f)
            Debug.Log("[sound] " + text);
    }
}
