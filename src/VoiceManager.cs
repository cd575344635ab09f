using System;
using System.Collections.Generic;
using UnityEngine;
using Common;
using Network;
using Network.Messages;
using PelnoTra;
using MoPhoGames.USpeak.Core;

/// <summary>
/// Chat voice messages. A recorded clip (compressed bytes) is kept under "roleID_key", announced
/// in chat as an Audio node (key, length, sender) and queued for VoicePanel to upload in blocks
/// (U2GS_ChatVoice). A voice node received from someone else records its length (AddRecvsLen);
/// playing it asks the server for the clip (U2GS_ReqChatVoice) unless it is already here, and the
/// blocks that come back (GS2U_RespChatVoice) are put together before it plays.
/// </summary>
public class VoiceManager : Singleton<VoiceManager>
{
    /// <summary>A voice clip and the progress of its upload or download in blocks.</summary>
    public class ChatAudio
    {
        public byte[] m_data = new byte[0];
        /// <summary>Block being sent.</summary>
        public int m_cur;
        /// <summary>Blocks received so far.</summary>
        public int m_index;
        /// <summary>Number of blocks.</summary>
        public byte m_count;
        /// <summary>Length in seconds.</summary>
        public float m_time;
        /// <summary>True once every block is here.</summary>
        public bool m_complete;
        internal List<byte>[] m_blocks;
    }

    /// <summary>A clip waiting to be uploaded.</summary>
    public struct TAudioKey
    {
        public ChatChannel m_channel;
        public ulong m_roleID;
        public uint m_key;
    }

    /// <summary>Seconds the player waits between two voice messages.</summary>
    public int KVoiceInternal = 10;

    private readonly Dictionary<string, ChatAudio> m_audios = new Dictionary<string, ChatAudio>();
    private readonly Dictionary<string, float> m_recvLens = new Dictionary<string, float>();
    private readonly Queue<TAudioKey> m_sendQueue = new Queue<TAudioKey>();
    /// <summary>Clips asked from the server, with the object to play them at.</summary>
    private readonly Dictionary<string, GameObject> m_waitPlay = new Dictionary<string, GameObject>();
    private uint m_nextKey = 1;
    private string m_lastPlayed;
    private NetMessageReg m_msgReg;

    public int audioSendCount { get { return m_sendQueue.Count; } }

    /// <summary>The key of the clip played last ("roleID_key").</summary>
    public string LastPlayed { get { return m_lastPlayed; } }

    public override void Initialize()
    {
        base.Initialize();
        if (m_msgReg == null)
        {
            m_msgReg = new NetMessageReg(new[]
            {
                NetMessageReg.Bind<GS2U_RespChatVoice>(OnNetMessage),
            });
        }
    }

    public override void Uninitialize()
    {
        base.Uninitialize();
        if (m_msgReg != null)
        {
            m_msgReg.Dispose();
            m_msgReg = null;
        }
        m_audios.Clear();
        m_recvLens.Clear();
        m_sendQueue.Clear();
        m_waitPlay.Clear();
    }

    private static string AudioKey(ulong roleID, uint key)
    {
        return string.Format("{0}_{1}", roleID, key);
    }

    public ChatAudio GetAudioByKey(string key)
    {
        ChatAudio audio;
        return m_audios.TryGetValue(key, out audio) ? audio : null;
    }

    /// <summary>
    /// Keeps a recorded clip of the local player, announces it on the current chat channel and
    /// queues it for upload.
    /// </summary>
    public void SendAudio(ref byte[] data, float time)
    {
        if (data == null || data.Length == 0)
            return;
        ulong roleID = LPersistentData.props == null ? 0 : LPersistentData.props.GetBaseProp<ulong>(RolebaseAttribute.RoleID);
        uint key = m_nextKey++;
        ChatAudio audio = new ChatAudio();
        audio.m_data = data;
        audio.m_time = time;
        audio.m_complete = true;
        m_audios[AudioKey(roleID, key)] = audio;

        TAudioKey sendKey = new TAudioKey();
        sendKey.m_channel = ChatManager.Instance.m_sendChannel;
        sendKey.m_roleID = roleID;
        sendKey.m_key = key;
        m_sendQueue.Enqueue(sendKey);

        ChatNode node = new ChatNode();
        node.m_type = (int)TNodeType.Audio;
        node.m_param1 = key.ToString();
        node.m_param2 = time.ToString(System.Globalization.CultureInfo.InvariantCulture);
        node.m_param3 = roleID.ToString();
        ChatManager.Instance.SendChatMsg(new List<ChatNode> { node });
    }

    /// <summary>Takes the next clip to upload off the queue.</summary>
    public void PopSendAudoiFront(out TAudioKey key)
    {
        key = m_sendQueue.Count > 0 ? m_sendQueue.Dequeue() : new TAudioKey();
    }

    /// <summary>Records the length of a voice message seen in chat.</summary>
    public void AddRecvsLen(string key, float length)
    {
        m_recvLens[key] = length;
    }

    /// <summary>The length of a voice message seen in chat (0 when unknown).</summary>
    public float GetRecvsLen(string key)
    {
        float length;
        return m_recvLens.TryGetValue(key, out length) ? length : 0f;
    }

    /// <summary>Plays a voice message; it is fetched from the server first when not here.</summary>
    public void PlayAudio(ulong roleID, uint key, GameObject go)
    {
        string audioKey = AudioKey(roleID, key);
        ChatAudio audio = GetAudioByKey(audioKey);
        if (audio != null && audio.m_complete)
        {
            Play(audioKey, audio, go);
            return;
        }
        m_waitPlay[audioKey] = go;
        U2GS_ReqChatVoice msg = new U2GS_ReqChatVoice();
        msg.m_key = key;
        msg.m_playerID = roleID;
        Networker.Instance.SendMessage(msg);
    }

    private void Play(string audioKey, ChatAudio audio, GameObject go)
    {
        m_lastPlayed = audioKey;
        AudioClip clip = USpeakAudioClipCompressor.DecompressAudioClip(audio.m_data, 0, 1, false, BandMode.Wide, 1.0f);
        float length = audio.m_time > 0 ? audio.m_time : GetRecvsLen(audioKey);
        AudioPlayPanel.Open(clip, length > 0 ? length : clip.length, go);
    }

    /// <summary>One block of a requested clip; the clip plays once all blocks are here.</summary>
    void OnNetMessage(GS2U_RespChatVoice msg)
    {
        string audioKey = AudioKey(msg.m_playerID, msg.m_key);
        ChatAudio audio = GetAudioByKey(audioKey);
        if (audio == null || audio.m_complete)
        {
            audio = new ChatAudio();
            audio.m_count = msg.m_count;
            audio.m_time = GetRecvsLen(audioKey);
            audio.m_blocks = new List<byte>[Math.Max(1, (int)msg.m_count)];
            m_audios[audioKey] = audio;
        }
        int index = msg.m_index - 1;
        if (index < 0 || index >= audio.m_blocks.Length)
            return;
        if (audio.m_blocks[index] == null)
            audio.m_index++;
        audio.m_blocks[index] = msg.m_data ?? new List<byte>();
        if (audio.m_index < audio.m_blocks.Length)
            return;
        List<byte> all = new List<byte>();
        for (int i = 0; i < audio.m_blocks.Length; i++)
        {
            all.AddRange(audio.m_blocks[i]);
        }
        audio.m_data = all.ToArray();
        audio.m_blocks = null;
        audio.m_complete = true;
        GameObject go;
        if (m_waitPlay.TryGetValue(audioKey, out go))
        {
            m_waitPlay.Remove(audioKey);
            Play(audioKey, audio, go);
        }
    }
}
