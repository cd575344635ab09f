using System;
using System.IO;
using System.Text;
using GameServer;
using LauncherHost;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// One game for all the tests, as a player runs it: the stand-in servers on this machine, on
    /// free ports that a settings file of the test's own points both sides at, and the program
    /// started from Start through the launcher's host.
    /// The engine is one per process, so every test that drives the game is in the "game"
    /// collection and they run one after another.
    /// </summary>
    public sealed class GameFixture : IDisposable
    {
        public readonly string Root;
        public readonly Server Server;
        public readonly GameHost Host;
        private readonly StringWriter m_serverLog = new StringWriter();
        private readonly StringBuilder m_gameLog = new StringBuilder();

        public GameFixture()
        {
            Root = FindRoot();
            string data = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(data);
            int http = FreePort(), login = FreePort(), game = FreePort();
            string settings = Path.Combine(data, "settings.txt");
            File.WriteAllText(settings, "account=tester\nserverListUrl=http://127.0.0.1:" + http + "/serverlist\n"
                + "httpPort=" + http + "\nloginPort=" + login + "\ngamePort=" + game + "\n");
            Server.LogWriter = TextWriter.Synchronized(m_serverLog);
            Server = new Server(Settings.Load(settings));
            Server.Start();
            UnityEngine.Application.logMessageReceived += OnGameLog;
            Host = new GameHost { Output = new StringWriter() };
            UnityEngine.EngineLoop.SettingsFile = settings;
            Host.Boot(Path.Combine(Root, "assets"), data);
        }

        private void OnGameLog(string condition, string stackTrace, UnityEngine.LogType type)
        {
            if (type == UnityEngine.LogType.Exception || type == UnityEngine.LogType.Error)
                m_gameLog.Append('[').Append(type).Append("] ").AppendLine(condition).AppendLine(stackTrace);
        }

        /// <summary>The errors and exceptions the game logged so far (each with its stack).</summary>
        public string GameErrors
        {
            get { return m_gameLog.ToString(); }
        }

        /// <summary>All the server logged so far (every message it got and sent).</summary>
        public string ServerLog
        {
            get { lock (Server.LogLock) return m_serverLog.ToString(); }
        }

        /// <summary>Where the server log stands now: take it before the click whose message a test awaits.</summary>
        public int Mark()
        {
            return ServerLog.Length;
        }

        /// <summary>
        /// Runs the game until the server has got a message of this type (logged as
        /// "-> TypeName field=value ...") after the mark; false after maxSeconds.
        /// </summary>
        public bool WaitForClientMessage(string typeName, int mark, float maxSeconds = 10f)
        {
            return Host.RunUntil(() => ServerLog.IndexOf("-> " + typeName + " ", mark, StringComparison.Ordinal) >= 0
                || ServerLog.IndexOf("-> " + typeName + Environment.NewLine, mark, StringComparison.Ordinal) >= 0, maxSeconds);
        }

        private static int FreePort()
        {
            System.Net.Sockets.TcpListener l = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            l.Start();
            int port = ((System.Net.IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        private static string FindRoot()
        {
            for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
            {
                if (File.Exists(Path.Combine(d.FullName, "Game.sln"))) return d.FullName;
            }
            throw new DirectoryNotFoundException("Game.sln not found above " + AppContext.BaseDirectory);
        }

        public void Dispose()
        {
            Server.Stop();
        }
    }

    [CollectionDefinition("game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
