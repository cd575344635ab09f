using System;
using System.Collections.Generic;
using System.IO;
using Network.Messages;
using UnityEngine;

namespace Network
{
    /// <summary>
    /// The client's one connection to a server: the login server first, then the game server, at
    /// m_ip:m_port. The wire format is written down in Framing.cs: each message is a frame of
    /// UInt32 length (2 + body), UInt16 MessageType id, then the body.
    ///
    /// AsyncConnect opens the connection in the background; isConnected tells when it is up.
    /// SendMessage queues a message; Reflush (and every Update) writes the queue out. Frames
    /// received are queued by the reader thread and Update, on the main thread, decodes them with
    /// MessageFactory.Create and hands each message to the handlers NetMessageReg registered for
    /// its id, or to defaultHandler when there are none. AddSkipFrame pauses that dispatch for a
    /// number of Updates (messages wait in the queue), ClearSkipFrame resumes it. Status changes
    /// (Connected, ConnectFailed, Disconnected) reach onStateChanged from Update too, and
    /// Sig.NetCondition's NetConditionChanged after it.
    /// </summary>
    public class Networker
    {
        private static readonly Networker s_instance = new Networker();

        public static Networker Instance { get { return s_instance; } }

        public static Networker sharedInstance { get { return s_instance; } }

        public string m_ip = "127.0.0.1";
        public int m_port;

        /// <summary>
        /// The address used before the last switch, kept to fall back to it.
        /// </summary>
        public string m_lastIP;
        public int m_lastPort;

        /// <summary>
        /// Logs every message sent and received.
        /// </summary>
        public bool logMessageEnable;

        /// <summary>
        /// Gets messages that no registered handler takes; returns whether it handled them.
        /// </summary>
        public Func<BaseMessage, bool> defaultHandler;

        public event SocketClient.NetStatusChanged onStateChanged;

        private SocketClient m_socket;
        private readonly List<byte[]> m_sendQueue = new List<byte[]>();
        private readonly Dictionary<MessageType, List<NetMessageHandler>> m_handlers = new Dictionary<MessageType, List<NetMessageHandler>>();
        private readonly HashSet<string> m_tracingMsgs = new HashSet<string>();
        private int m_skipFrames;
        private bool m_factoryReady;

        public bool isConnected
        {
            get { return m_socket != null && m_socket.isConnected; }
        }

        public SocketClient.Status status
        {
            get { return m_socket == null ? SocketClient.Status.None : m_socket.status; }
        }

        /// <summary>
        /// Drops any current connection (without notifying) and starts connecting to m_ip:m_port.
        /// </summary>
        public void AsyncConnect()
        {
            EnsureFactory();
            if (m_socket != null)
            {
                m_socket.Close(false);
            }
            lock (m_sendQueue)
            {
                m_sendQueue.Clear();
            }
            m_socket = new SocketClient(m_ip, m_port);
            Debug.Log("Networker: connecting to " + m_ip + ":" + m_port);
            m_socket.BeginConnect();
        }

        /// <summary>
        /// Closes the connection. With notify, onStateChanged hears Disconnected if it was up.
        /// Messages already received stay queued until ClearRecvQueue.
        /// </summary>
        public void Disconnect(bool notify = true)
        {
            if (m_socket == null)
            {
                return;
            }
            bool wasConnected = m_socket.isConnected;
            m_socket.Close(false);
            lock (m_sendQueue)
            {
                m_sendQueue.Clear();
            }
            if (notify && wasConnected)
            {
                RaiseStateChanged(SocketClient.Status.Disconnected);
            }
        }

        /// <summary>
        /// Queues a message for the server; false (and nothing queued) when not connected.
        /// </summary>
        public bool SendMessage(BaseMessage msg)
        {
            if (msg == null)
            {
                return false;
            }
            if (!isConnected)
            {
                Debug.LogWarning("Networker: not connected, dropped " + msg.GetType().Name);
                return false;
            }
            byte[] frame = Framing.Encode(msg);
            if (logMessageEnable || m_tracingMsgs.Contains(msg.GetType().Name))
            {
                Debug.Log("Networker: send " + msg.GetType().Name + " (" + (frame.Length - Framing.HeaderSize) + " bytes)");
            }
            lock (m_sendQueue)
            {
                m_sendQueue.Add(frame);
            }
            return true;
        }

        public bool SendMessage<T>(T msg) where T : BaseMessage
        {
            return SendMessage((BaseMessage)msg);
        }

        /// <summary>
        /// Writes out every queued message now.
        /// </summary>
        public void Reflush()
        {
            List<byte[]> frames;
            lock (m_sendQueue)
            {
                if (m_sendQueue.Count == 0)
                {
                    return;
                }
                frames = new List<byte[]>(m_sendQueue);
                m_sendQueue.Clear();
            }
            SocketClient socket = m_socket;
            if (socket == null)
            {
                return;
            }
            using (MemoryStream all = new MemoryStream())
            {
                foreach (byte[] frame in frames)
                {
                    all.Write(frame, 0, frame.Length);
                }
                socket.Send(all.GetBuffer(), 0, (int)all.Length);
            }
        }

        /// <summary>
        /// Drops the messages received and not yet dispatched.
        /// </summary>
        public void ClearRecvQueue()
        {
            SocketClient socket = m_socket;
            if (socket == null)
            {
                return;
            }
            SocketClient.Frame frame;
            while (socket.received.TryDequeue(out frame))
            {
            }
        }

        /// <summary>
        /// Pauses message dispatch for the next count Updates (int.MaxValue: until ClearSkipFrame).
        /// </summary>
        public void AddSkipFrame(int count)
        {
            if (count <= 0)
            {
                return;
            }
            long total = (long)m_skipFrames + count;
            m_skipFrames = total > int.MaxValue ? int.MaxValue : (int)total;
        }

        public void ClearSkipFrame()
        {
            m_skipFrames = 0;
        }

        /// <summary>
        /// Names of message classes (separated by commas, semicolons or spaces) to log when sent or
        /// received, even while logMessageEnable is off.
        /// </summary>
        public void SetTracingMsgs(string names)
        {
            m_tracingMsgs.Clear();
            if (string.IsNullOrEmpty(names))
            {
                return;
            }
            foreach (string name in names.Split(new[] { ',', ';', ' ', '|' }, StringSplitOptions.RemoveEmptyEntries))
            {
                m_tracingMsgs.Add(name.Trim());
            }
        }

        /// <summary>
        /// Main-thread step: reports status changes, sends the queue, then (unless paused)
        /// dispatches every message received so far.
        /// </summary>
        public void Update(float deltaTime)
        {
            SocketClient socket = m_socket;
            if (socket == null)
            {
                return;
            }

            SocketClient.Status change;
            while (socket.statusChanges.TryDequeue(out change))
            {
                if (change == SocketClient.Status.Connecting)
                {
                    continue;
                }
                if (change == SocketClient.Status.ConnectFailed)
                {
                    Debug.LogWarning("Networker: connect to " + socket.host + ":" + socket.port + " failed: " + socket.lastError);
                }
                else if (change == SocketClient.Status.Disconnected)
                {
                    Debug.Log("Networker: disconnected from " + socket.host + ":" + socket.port + ": " + socket.lastError);
                }
                RaiseStateChanged(change);
                if (socket != m_socket)
                {
                    return;
                }
            }

            Reflush();

            if (m_skipFrames > 0)
            {
                if (m_skipFrames != int.MaxValue)
                {
                    m_skipFrames--;
                }
                return;
            }

            SocketClient.Frame frame;
            while (m_skipFrames == 0 && socket == m_socket && socket.received.TryDequeue(out frame))
            {
                Dispatch(frame);
            }
            MessageFactory.ClearCacheNewFlag();
            Reflush();
        }

        internal void AddHandler(MessageType id, NetMessageHandler handler)
        {
            if (handler == null)
            {
                return;
            }
            List<NetMessageHandler> list;
            if (!m_handlers.TryGetValue(id, out list))
            {
                list = new List<NetMessageHandler>();
                m_handlers.Add(id, list);
            }
            list.Add(handler);
        }

        internal void RemoveHandler(MessageType id, NetMessageHandler handler)
        {
            List<NetMessageHandler> list;
            if (m_handlers.TryGetValue(id, out list))
            {
                list.Remove(handler);
                if (list.Count == 0)
                {
                    m_handlers.Remove(id);
                }
            }
        }

        /// <summary>
        /// Decodes one frame and hands the message to its handlers, else to defaultHandler.
        /// </summary>
        private void Dispatch(SocketClient.Frame frame)
        {
            EnsureFactory();
            BaseMessage msg;
            try
            {
                msg = Framing.DecodeFromServer(frame.id, frame.body);
            }
            catch (Exception e)
            {
                Debug.LogError("Networker: cannot decode " + frame.id + ": " + e.Message);
                return;
            }
            if (msg == null)
            {
                Debug.LogWarning("Networker: no decoder for message " + frame.id);
                return;
            }
            if (logMessageEnable || m_tracingMsgs.Contains(msg.GetType().Name))
            {
                Debug.Log("Networker: recv " + msg.GetType().Name + " (" + frame.body.Length + " bytes)");
            }

            List<NetMessageHandler> list;
            if (m_handlers.TryGetValue(frame.id, out list) && list.Count > 0)
            {
                // A handler may add or remove handlers, so the dispatch runs over a copy.
                NetMessageHandler[] handlers = list.ToArray();
                foreach (NetMessageHandler handler in handlers)
                {
                    try
                    {
                        handler(msg);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("Networker: handler of " + msg.GetType().Name + " failed: " + e);
                    }
                }
                return;
            }

            if (defaultHandler != null)
            {
                try
                {
                    defaultHandler(msg);
                }
                catch (Exception e)
                {
                    Debug.LogError("Networker: default handler of " + msg.GetType().Name + " failed: " + e);
                }
            }
        }

        private void RaiseStateChanged(SocketClient.Status state)
        {
            SocketClient.NetStatusChanged handlers = onStateChanged;
            if (handlers != null)
            {
                handlers(state);
            }
            Game.Sig.NetCondition.emit_NetConditionChanged(state);
        }

        private void EnsureFactory()
        {
            if (!m_factoryReady)
            {
                m_factoryReady = true;
                MessageFactory.Initialize();
            }
        }
    }
}
