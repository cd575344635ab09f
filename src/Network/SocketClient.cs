/*
 * Holds one TCP connection. The connect and all reads run on a background thread, and sends run on
 * the caller's thread. The background thread connects and sets Connected, then loops reading
 * frames into received until the stream ends or fails, and then closes. Status changes are queued
 * in statusChanges for the owner to drain on its own thread. m_lock guards the client, stream and
 * closed flag, so a Close from any thread and a connect that is just finishing cannot both keep
 * the socket. Once closed, an instance stays closed, and connecting again needs a new instance.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Network.Messages;

namespace Network
{
    /// <summary>
    /// One TCP connection to a server. Connect runs in the background; a reader thread splits the
    /// stream into frames (see Framing) and queues them, and status changes are queued too, so
    /// the owner (Networker) takes both on the main thread. Writes happen on the caller's thread.
    /// </summary>
    public class SocketClient
    {
        public enum Status
        {
            None,
            Connecting,
            Connected,
            ConnectFailed,
            Disconnected,
        }

        public delegate void NetStatusChanged(Status status);

        public struct Frame
        {
            public MessageType id;
            public byte[] body;
        }

        private readonly object m_lock = new object();
        private TcpClient m_client;
        private NetworkStream m_stream;
        private Thread m_readThread;
        /// <summary>
        /// Volatile because the background thread writes it while other threads read it through
        /// status, isConnected and Send.
        /// </summary>
        private volatile Status m_status = Status.None;
        /// <summary>
        /// Set once by Close and never cleared. SetStatus and the connect path check it under
        /// m_lock.
        /// </summary>
        private bool m_closed;

        public readonly string host;
        public readonly int port;
        public readonly ConcurrentQueue<Frame> received = new ConcurrentQueue<Frame>();
        public readonly ConcurrentQueue<Status> statusChanges = new ConcurrentQueue<Status>();

        /// <summary>
        /// Why the connection failed or ended, when it did.
        /// </summary>
        public string lastError { get; private set; }

        public Status status { get { return m_status; } }

        public bool isConnected { get { return m_status == Status.Connected; } }

        public SocketClient(string host, int port)
        {
            this.host = host;
            this.port = port;
        }

        public void BeginConnect()
        {
            // Queued before the thread starts, so it comes before any Connected or ConnectFailed
            // of this attempt.
            SetStatus(Status.Connecting);
            Thread thread = new Thread(ConnectAndRead);
            // As a background thread, a connect or read that is blocked does not keep the process
            // alive.
            thread.IsBackground = true;
            thread.Name = "SocketClient " + host + ":" + port;
            m_readThread = thread;
            thread.Start();
        }

        private void ConnectAndRead()
        {
            TcpClient client = new TcpClient();
            try
            {
                client.NoDelay = true;
                client.Connect(host, port);
            }
            catch (Exception e)
            {
                client.Dispose();
                lastError = e.Message;
                SetStatus(Status.ConnectFailed);
                return;
            }

            // Close may have run while Connect was blocked. In that case the new socket is
            // disposed and Connected is never reported.
            lock (m_lock)
            {
                if (m_closed)
                {
                    client.Dispose();
                    return;
                }
                m_client = client;
                m_stream = client.GetStream();
            }
            SetStatus(Status.Connected);

            try
            {
                MessageType id;
                byte[] body;
                // When ReadFrame returns false, the loop ends normally and the end is recorded as
                // a close by the server.
                while (Framing.ReadFrame(m_stream, out id, out body))
                {
                    Frame frame;
                    frame.id = id;
                    frame.body = body;
                    received.Enqueue(frame);
                }
                lastError = "closed by the server";
            }
            catch (Exception e)
            {
                lastError = e.Message;
            }
            // Both a clean end and a read error close with notify, so a connection that was up
            // reports Disconnected, and the guard in Close makes that happen only once.
            Close(true);
        }

        /// <summary>
        /// Writes whole frames. A failed write closes the connection and reports it.
        /// </summary>
        public bool Send(byte[] data, int offset, int count)
        {
            NetworkStream stream;
            lock (m_lock)
            {
                stream = m_stream;
            }
            // Returns false without writing when the connection is not up, for example before
            // Connected or after any Close.
            if (stream == null || m_status != Status.Connected)
            {
                return false;
            }
            try
            {
                stream.Write(data, offset, count);
                return true;
            }
            catch (Exception e)
            {
                lastError = e.Message;
                Close(true);
                return false;
            }
        }

        /// <summary>
        /// Closes the connection. With notify, a connection that was up reports Disconnected.
        /// </summary>
        public void Close(bool notify)
        {
            bool wasConnected;
            lock (m_lock)
            {
                if (m_closed)
                {
                    return;
                }
                m_closed = true;
                // Read under the lock, so only the single caller that passes the closed check
                // decides whether to notify.
                wasConnected = m_status == Status.Connected;
                if (m_client != null)
                {
                    try { m_client.Close(); } catch (Exception) { }
                }
                m_client = null;
                m_stream = null;
            }
            // A close during Connecting also sets Disconnected but queues nothing. For example,
            // Close(true) while connecting leaves the status at Disconnected with no event, and
            // the connect thread then finds m_closed and disposes its socket.
            if (wasConnected || m_status == Status.Connecting)
            {
                m_status = Status.Disconnected;
                if (notify && wasConnected)
                {
                    statusChanges.Enqueue(Status.Disconnected);
                }
            }
        }

        private void SetStatus(Status value)
        {
            lock (m_lock)
            {
                // After Close, a late Connected or ConnectFailed from the background thread is
                // dropped, so the status stays Disconnected.
                if (m_closed)
                {
                    return;
                }
                m_status = value;
            }
            statusChanges.Enqueue(value);
        }
    }
}
