using System.Collections.Generic;
using System.Diagnostics;
using Network.Messages;

namespace Network
{
    /// <summary>
    /// Keeps the game-server connection alive and measures its round trip: while initialized and
    /// connected, Update sends U2GS_HeartBeat every Interval seconds carrying the client's clock,
    /// and the server's GS2U_HeartBeatAck echoes it back; latency is the last round trip in
    /// milliseconds (0 while unknown). Sig.Net's HeartBeatSent and HeartBeatReceived tell the
    /// rest of the game (SimpleNetDelay) about each beat.
    /// </summary>
    public class Heartbeater
    {
        /// <summary>
        /// Seconds between two heartbeats.
        /// </summary>
        public const float Interval = 5f;

        private static readonly Stopwatch s_clock = Stopwatch.StartNew();
        private static long s_lastSentMs = -1;
        private static bool s_sendNow = true;

        /// <summary>
        /// Last measured round trip in milliseconds; 0 until a heartbeat has been answered.
        /// </summary>
        public static int latency;

        private NetMessageReg m_msgReg;
        private bool m_enabled;

        public void Initialize(bool enable)
        {
            Uninitialize();
            m_enabled = enable;
            if (enable)
            {
                m_msgReg = new NetMessageReg(NetMessageReg.Bind<GS2U_HeartBeatAck>(OnHeartBeatAck));
                s_sendNow = true;
            }
        }

        public void Uninitialize()
        {
            m_enabled = false;
            if (m_msgReg != null)
            {
                m_msgReg.Dispose();
                m_msgReg = null;
            }
        }

        public void Update()
        {
            if (!m_enabled || !Networker.Instance.isConnected)
            {
                return;
            }
            long now = s_clock.ElapsedMilliseconds + 1;
            if (s_sendNow || s_lastSentMs < 0 || now - s_lastSentMs >= (long)(Interval * 1000))
            {
                s_sendNow = false;
                s_lastSentMs = now;
                U2GS_HeartBeat msg = new U2GS_HeartBeat();
                msg.m_clientTime = (ulong)now;
                if (Networker.Instance.SendMessage(msg))
                {
                    Game.Sig.Net.emit_HeartBeatSent();
                }
            }
        }

        /// <summary>
        /// Forgets the pending heartbeat and the measured latency (after a scene load or a
        /// reconnect), so the next Update starts afresh.
        /// </summary>
        public static void Clear()
        {
            latency = 0;
            s_lastSentMs = -1;
            s_sendNow = true;
        }

        /// <summary>
        /// The application came back from the background: beat at once to learn whether the
        /// connection survived.
        /// </summary>
        public static void onResume()
        {
            s_sendNow = true;
        }

        private void OnHeartBeatAck(GS2U_HeartBeatAck msg)
        {
            long now = s_clock.ElapsedMilliseconds + 1;
            long sent = (long)msg.m_clientTime;
            if (sent > 0 && sent <= now)
            {
                latency = (int)(now - sent);
                if (latency == 0)
                {
                    latency = 1;
                }
            }
            Game.Sig.Net.emit_HeartBeatReceived();
        }
    }
}
