using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniScene
{
    /// <summary>Messages of the scene (posted by triggers, states and the UI, handled by the scene and its entities).</summary>
    public enum MessageId
    {
        UnDefine = 0,
        EnterScene,
        RefleshObject,
        DeleteObject,
        PickNPC,
        PickPlayer,
        LaunchScript,
        PlayAnimation,
        Teleport,
        RequestRevive,
    }

    /// <summary>
    /// A scene message: its id, sender and receiver ids, and values written in order (Write)
    /// and read back in the same order (Read).
    /// </summary>
    public class Message : Common.BitMsger.BaseMessage
    {
        /// <summary>Arguments given to a message in a map's data (text, converted when read).</summary>
        public class Params
        {
            public List<string> values = new List<string>();
        }

        public MessageId msgId;
        public uint fromId;
        public uint toId;
        public float delay;
        readonly List<object> m_data = new List<object>();
        int m_readPos;

        public void Write<T>(T value)
        {
            m_data.Add(value);
        }

        public T Read<T>()
        {
            if (m_readPos >= m_data.Count)
                return default(T);
            object v = m_data[m_readPos++];
            if (v is T)
                return (T)v;
            try
            {
                if (typeof(T).IsEnum)
                    return (T)Enum.Parse(typeof(T), Convert.ToString(v));
                return (T)Convert.ChangeType(v, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return default(T);
            }
        }

        public void ResetRead()
        {
            m_readPos = 0;
        }

        /// <summary>
        /// The message id named `messageId` (UnDefine when unknown); the comma separated `args`
        /// become the parameters.
        /// </summary>
        public static MessageId Parse(ref Params param, string messageId, string args)
        {
            if (param == null)
                param = new Params();
            param.values.Clear();
            if (!string.IsNullOrEmpty(args))
            {
                foreach (string a in args.Split(','))
                    param.values.Add(a.Trim());
            }
            MessageId id;
            if (!string.IsNullOrEmpty(messageId) && Enum.TryParse(messageId.Trim(), true, out id))
                return id;
            return MessageId.UnDefine;
        }

        /// <summary>Writes the parameters into the message.</summary>
        public static void SendParams(Message msg, Params param)
        {
            if (msg == null || param == null) return;
            for (int i = 0; i < param.values.Count; ++i)
                msg.Write(param.values[i]);
        }
    }

    /// <summary>
    /// The queue of scene messages: PostMessage queues a message to be delivered after a delay;
    /// each scene update delivers the due ones to the scene (BaseScene.HandleGameMessage).
    /// </summary>
    public class Messenger
    {
        static Messenger s_shared;
        public static Messenger sharedInstance { get { return s_shared ?? (s_shared = new Messenger()); } }

        readonly List<Message> m_queue = new List<Message>();

        public int Count { get { return m_queue.Count; } }

        public Message PostMessage(MessageId id, float delay = 0f)
        {
            Message msg = new Message();
            msg.msgId = id;
            msg.delay = delay;
            m_queue.Add(msg);
            return msg;
        }

        public void Update(float dt, BaseScene scene)
        {
            if (m_queue.Count == 0) return;
            List<Message> due = null;
            for (int i = m_queue.Count - 1; i >= 0; --i)
            {
                Message m = m_queue[i];
                m.delay -= dt;
                if (m.delay <= 0)
                {
                    (due ?? (due = new List<Message>())).Insert(0, m);
                    m_queue.RemoveAt(i);
                }
            }
            if (due == null || scene == null) return;
            for (int i = 0; i < due.Count; ++i)
                scene.HandleGameMessage(due[i]);
        }

        public void Clear()
        {
            m_queue.Clear();
        }
    }
}
