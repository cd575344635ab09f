/*
 * Push-to-talk voice chat button: pressing it checks microphone permission, mutes game music and
 * starts recording after half a second; releasing it stops the microphone, checks length and drag
 * distance, then compresses the clip, hands it to VoiceManager and starts a send cooldown.
 * Permission results come back through a PlatformInterface event and are matched to this instance
 * by a mark string that also carries the press state. Update drives the cooldown fill, ends
 * recordings that run past 12 seconds or lose the microphone, and passes one queued send at a time
 * from VoiceManager to a coroutine that uploads it in blocks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Locale;
using MoPhoGames.USpeak.Core;
using UnityEngine;

/// <summary>
/// 语音面板
/// </summary>
public class VoicePanel : MonoBehaviour
{
    /// <summary>
    /// Prefix of the permission request mark; Start appends Time.fixedTime, and OnPressVoiceCore
    /// ignores results whose mark does not contain it.
    /// </summary>
    private string MARK_VOICEPANEL = "VoicePanel";

    /// <summary>
    /// Recording limits in seconds: Update ends a take after 12 s, and EndAudio discards takes of 2
    /// s or less.
    /// </summary>
    public const int KMaxVoiceLen = 12;
    public const int KMinVoiceLen = 2;

    /// <summary>
    /// Size in bytes of the chunk sent in each U2GS_ChatVoice message.
    /// </summary>
    private const int KVoiceBlockLen = 10240;
    /// <summary>
    /// Sample rate in Hz requested from Microphone.Start.
    /// </summary>
    private const int KFrequency = 16000;

    /// <summary>
    /// Cooldown length in seconds after a sent clip; Start replaces it with
    /// VoiceManager.KVoiceInternal.
    /// </summary>
    private int m_KVoiceInternal = 10;

    /// <summary>
    /// 语音发送冷却计时
    /// </summary>
    private float s_voiceCD = 0;

    /// <summary>
    /// 是否关闭语音
    /// </summary>
    private bool m_soundSwitch = false;

    /// <summary>
    /// 是否正在录音
    /// </summary>
    private bool m_isRecording = false;

    /// <summary>
    /// 语音片段
    /// </summary>
    private AudioClip m_audioClip;

    /// <summary>
    /// 聊天频道UI
    /// </summary>
    private UILabel m_labelChannel;

    /// <summary>
    /// 录音起始时间
    /// </summary>
    private float m_recordStartTime;

    /// <summary>
    /// 语音录制状态界面
    /// </summary>
    private AudioRecordPanel m_arpState;

    /// <summary>
    /// 语音CD显示
    /// </summary>
    public UISprite m_voiceCD;

    /// <summary>
    /// 是否正在发送
    /// </summary>
    private bool m_isAudioSending;

    /// <summary>
    /// Drag accumulated since recording started; past m_voiceIconWidth, the take is cancelled on
    /// release.
    /// </summary>
    private Vector2 m_move = Vector2.zero;
    public float m_voiceIconWidth = 50f;
    /// <summary>
    /// Set once a granted permission result arrives, so later presses skip the platform request;
    /// cleared on each release.
    /// </summary>
    private bool m_VoicePermission = false;

    private float oldBgMusicVolume;
    private float oldOtherMusicVolume;
    /// <summary>
    /// True only between a muting PauseSound(true) and the matching restore, so a restore with no
    /// prior mute leaves the volumes alone.
    /// </summary>
    private bool m_soundPaused = false;

    void Start()
    {
        UIEventListener eventListener = UIEventListener.Get(gameObject);
        eventListener.onPress += OnPressVoice;
        eventListener.onDrag += OnMove;

        Transform cdTransform = transform.FindChild("CD");
        m_voiceCD = ReferenceEquals(cdTransform, null) ? null : cdTransform.GetComponent<UISprite>();

        // The cancel distance is 80 percent of the CD sprite's width, so a width of 60 gives 48;
        // without a CD child the inspector value stays.
        UISprite voiceIcon = ReferenceEquals(cdTransform, null) ? null : cdTransform.GetComponent<UISprite>();
        m_voiceIconWidth = ReferenceEquals(voiceIcon, null) ? m_voiceIconWidth : voiceIcon.width * 0.8f;

        if (m_voiceCD != null)
        {
            m_voiceCD.fillAmount = 0;
        }

        m_KVoiceInternal = Singleton<VoiceManager>.Instance.KVoiceInternal;

        MARK_VOICEPANEL += Time.fixedTime;
        // Permission results are delivered to OnPressVoiceCore, which OnPressVoice also calls
        // directly once permission is known.
        PlatformInterface.AddRequestPermissionEvent(OnPressVoiceCore);
    }

    public void OnDestroy()
    {
        PlatformInterface.RemoveRequestPermissionEvent(OnPressVoiceCore);
        // A start still waiting on its 0.5 second timer is cancelled, and any active recording and
        // the music mute are ended.
        TimerUtil.RemoveTimeOut(timerIdStartRecord);
        if (m_isRecording)
        {
            m_isRecording = false;
            Microphone.End("");
        }
        PauseSound(false);
    }

    void Update()
    {
        // CD检测
        if (s_voiceCD > 0)
        {
            s_voiceCD -= Time.deltaTime;
            s_voiceCD = s_voiceCD < 0 ? 0 : s_voiceCD;
            // Fill is the remaining fraction of the cooldown: 4 s left of 10 gives 0.4.
            float t = s_voiceCD / m_KVoiceInternal;
            if (m_voiceCD)
                m_voiceCD.fillAmount = t;
        }

        // 语音确认检测
        if (m_audioClip != null)
        {
            // m_audioClip is set only between StartRecord and EndAudio, so these checks run only
            // during a take.
            if (Time.time - m_recordStartTime > KMaxVoiceLen)
            {
                EndAudio();
            }
            else if (!Microphone.IsRecording(null))
            {
                // A microphone that stops on its own before the time limit is reported, and the
                // take is ended.
                string showStr =
                    Locale.TextManager.GetText_S(TextDef.chat_audio_record_disable);
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, showStr);
                EndAudio();
            }
        }

        // 语音发送检测
        if (m_isAudioSending)
        {
            // Only one upload runs at a time; the next queued clip is taken after the coroutine
            // clears m_isAudioSending.
            return;
        }
        else if (Singleton<VoiceManager>.Instance.audioSendCount == 0)
        {
            return;
        }

        m_isAudioSending = true;

        VoiceManager.TAudioKey key;
        // The front key is removed from VoiceManager's queue, and its clip is uploaded by a
        // coroutine started on Common.Root.coro.
        Singleton<VoiceManager>.Instance.PopSendAudoiFront(out key);
        Common.Root.coro.StartCoroutine(SendAudioCoroutine(key.m_channel, key.m_roleID, key.m_key));
    }

    // 语音发送
    IEnumerator SendAudioCoroutine(ChatChannel channel, ulong roleID, uint key)
    {
        VoiceManager.ChatAudio audio = null;

        // The do/while(false) lets break skip the upload for an unknown key while still reaching
        // the reset of m_isAudioSending.
        do
        {
            string audioKey = string.Format("{0}_{1}", roleID, key);
            audio = Singleton<VoiceManager>.Instance.GetAudioByKey(audioKey);
            if (audio == null)
            {
                break;
            }

            audio.m_cur = 0;
            audio.m_index = 0;
            // The block count rounds up: a 25000-byte clip gives 2 full blocks plus a remainder,
            // so 3 blocks, the last one 4520 bytes.
            audio.m_count = (byte) (audio.m_data.Length/KVoiceBlockLen);
            if (audio.m_data.Length%KVoiceBlockLen != 0)
            {
                ++audio.m_count;
            }

            Network.Messages.U2GS_ChatVoice msg = new Network.Messages.U2GS_ChatVoice();
            msg.m_key = key;
            msg.m_channel = (sbyte) channel;
            msg.m_playerID = roleID;
            msg.m_count = audio.m_count;

            while (audio.m_cur < audio.m_count)
            {
                int begin = audio.m_cur*KVoiceBlockLen;
                int len = KVoiceBlockLen;
                if (begin + len > audio.m_data.Length)
                {
                    len = audio.m_data.Length - begin;
                }

                // Message indices start at 1, while m_cur starts at 0.
                msg.m_index = (byte) (audio.m_cur + 1);
                msg.m_data = new List<byte>(len);
                for (int i = begin, end = begin + len; i < end; ++i)
                {
                    msg.m_data.Add(audio.m_data[i]);
                }
                Network.Networker.Instance.SendMessage(msg);

                ++audio.m_cur;

                // Blocks are sent 0.1 s apart.
                yield return new WaitForSeconds(0.1f);
            }
        } while (false);

        m_isAudioSending = false;

        yield break;
    }

    // 语音静音控制
    void PauseSound(bool pause)
    {
        if (pause)
        {
            // Current volumes are saved before muting so that a later restore can bring them back.
            oldBgMusicVolume = SoundSystem.bgMusicVolume;
            oldOtherMusicVolume = SoundSystem.otherMusicVolume;

            SoundSystem.bgMusicVolume = 0;
            SoundSystem.otherMusicVolume = 0;
            m_soundPaused = true;
        }
        else if (m_soundPaused)
        {
            SoundSystem.bgMusicVolume = oldBgMusicVolume;
            SoundSystem.otherMusicVolume = oldOtherMusicVolume;
            m_soundPaused = false;
        }
    }

    // 语音移动
    public void OnMove(GameObject go, Vector2 delta)
    {
        // Zero deltas are ignored; otherwise the drag is accumulated, and the record panel shows
        // Failed while the total exceeds the cancel distance and Succeeded once it comes back
        // within it.
        if (Vector2.Distance(delta, Vector2.zero) != 0.0f)
        {
            m_move += delta;
            if (m_arpState != null)
            {
                m_arpState.state = (m_move.magnitude > m_voiceIconWidth) ? AudioRecordPanel.TState.Failed : AudioRecordPanel.TState.Succeeded;
            }
        }
    }

    // 语音按下
    public void OnPressVoice(GameObject go, bool state)
    {
        // The mark carries this instance's prefix and the press state, for example
        // "VoicePanel3.5/true", so the asynchronous result knows whether it answers a press or a
        // release.
        string voiceMark = MARK_VOICEPANEL + "/" + (state ? "true" : "false");
        if (m_VoicePermission)
        {
            // Once permission is known, the result handler is called directly as if permission had
            // been granted.
            OnPressVoiceCore(true, PlatformInterface.AndroidPermission_RecordAudio, voiceMark);
            return;
        }

        PlatformInterface.RequestPermission(PlatformInterface.AndroidPermission_RecordAudio, voiceMark);
    }

    private void OnPressVoiceCore(bool value, string permission, string mark)
    {
        // Results for other permissions or other marks are ignored.
        if (permission != PlatformInterface.AndroidPermission_RecordAudio)
            return;

        if (!mark.Contains(MARK_VOICEPANEL))
            return;

        if (!value)
        {
            Singleton<SinglePanelMgr>.Instance.MessagePanel(
               MsgType.SystemMsg,
               Singleton<TextManager>.Instance.GetText(TextDef.unauthorized_mic));
            return;
        }

        // The mark must split into exactly two parts: the prefix and the state word.
        string[] marks = mark.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
        if (marks == null)
            return;

        if (marks.Length != 2)
            return;

        m_VoicePermission = true;
        bool state = marks[1] == "true";
        if (state)   // 按下
        {
            // 语音发送冷却中，停止语音发送
            if (s_voiceCD > 0)
            {
                // A press during cooldown only shows a message built from the cooldown length and
                // the unit text.
                string showStr =
                    Locale.TextManager.GetText_S(TextDef.chat_audio_cd) +
                    m_KVoiceInternal +
                    Locale.TextManager.GetText_S(TextDef.B_4);
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, showStr);
                return;
            }

            // Recording starts after 0.5 s; the timer ID is kept so that a release or destroy
            // before then can cancel it.
            if (PlatformHelper.DeviceSetting.hasAudioRecordPermission(""))
            {
                PauseSound(true);
                timerIdStartRecord= TimerUtil.SetTimeOut(0.5f, StartRecord);
            }

        }
        else  // 释放
        {
            // A release ends any take and clears m_VoicePermission, so the next press goes through
            // the permission request again.
            EndAudio();
            m_VoicePermission = false;
        }
    }

    int timerIdStartRecord;
    void StartRecord()
    {
        m_isRecording = true;
        foreach (string device in Microphone.devices)
        {
            // Device names are only logged; recording uses the default device.
            Common.ULogFile.sharedInstance.Log(device);
        }
        m_audioClip = null;
        // Records a non-looping clip of KMaxVoiceLen seconds at KFrequency.
        m_audioClip = Microphone.Start("", false, KMaxVoiceLen, KFrequency);
        m_recordStartTime = Time.time;
        // The start time, drag and record panel are reset for each take, and the panel is given
        // the maximum length.
        m_move = Vector2.zero;
        m_arpState = AudioRecordPanel.Open(KMaxVoiceLen);


    }

    /// <summary>
    /// 结束语音录制
    /// </summary>
    private void EndAudio()
    {

        // The pending start timer is removed and sound is restored if it was muted, even when no
        // recording is in progress.
        TimerUtil.RemoveTimeOut(timerIdStartRecord);
        PauseSound(false);
        // A release within the 0.5 second delay reaches here with no clip and records nothing.
        if (m_audioClip != null && m_isRecording)
        {
            m_isRecording = false;

            Microphone.End("");

            float time = Time.time - m_recordStartTime;
            // Duration is capped at 12 s.
            time = time > KMaxVoiceLen ? KMaxVoiceLen : time;

            if (time > KMinVoiceLen)
            {
                // 拖动位置检测
                if (m_move.magnitude > m_voiceIconWidth)
                {
                    // Dragged too far: the take is dropped without sending and without starting
                    // the cooldown.
                    string outTimeStr = Locale.TextManager.GetText_S(TextDef.chat_audio_cancel);
                    Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, outTimeStr);
                }
                else
                {
                    int compareSize = 0;
                    // The clip is compressed with USpeak in wide band mode and handed to
                    // VoiceManager with its duration; the cooldown starts only after a send.
                    byte[] data = USpeakAudioClipCompressor.CompressAudioClip(m_audioClip, ref compareSize, BandMode.Wide, 1.00F);
                    Singleton<VoiceManager>.Instance.SendAudio(ref data, time);
                    s_voiceCD = m_KVoiceInternal;
                }
                // The record panel is closed only for takes longer than the minimum; a too-short
                // take leaves it open, showing Failed.
                AudioRecordPanel.Close();
            }
            else
            {
                string shortTimeStr = Locale.TextManager.GetText_S(TextDef.chat_audio_record_too_short);
                // The too-short text is formatted with the minimum length.
                shortTimeStr = System.String.Format(shortTimeStr, KMinVoiceLen);
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, shortTimeStr);
                if (m_arpState != null)
                {
                    m_arpState.state = AudioRecordPanel.TState.Failed;
                }
            }
            // Clearing the clip and panel state stops the Update checks for this take.
            m_audioClip = null;
            m_arpState = null;
        }
    }
}
