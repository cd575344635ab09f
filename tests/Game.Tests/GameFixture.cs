using System;
using System.IO;
using System.Reflection;
using System.Text;
using GameServer;
using LauncherHost;
using Xunit;

[assembly: Game.Tests.NoGameErrors]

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

        /// <summary>The one game of this process (the engine is one per process).</summary>
        public static GameFixture Current;

        /// <summary>Where the game's error log stood when the running test began.</summary>
        public int ErrorMark;

        public GameFixture()
        {
            Current = this;
            Root = FindRoot();
            string data = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(data);
            int http = FreePort(), login = FreePort(), game = FreePort();
            string settings = Path.Combine(data, "settings.txt");
            File.WriteAllText(settings, "account=tester\nserverListUrl=http://127.0.0.1:" + http + "/serverlist\n"
                + "httpPort=" + http + "\nloginPort=" + login + "\ngamePort=" + game + "\n");
            // The server places the NPCs of the map files beside its settings, as beside assets/settings.txt.
            Directory.CreateDirectory(Path.Combine(data, "MapInfo"));
            foreach (string xml in Directory.GetFiles(Path.Combine(Root, "assets", "MapInfo"), "*.xml"))
                File.Copy(xml, Path.Combine(data, "MapInfo", Path.GetFileName(xml)));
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
            if (type == UnityEngine.LogType.Exception || type == UnityEngine.LogType.Error || type == UnityEngine.LogType.Warning)
                m_gameLog.Append('[').Append(type).Append("] ").AppendLine(condition).AppendLine(stackTrace);
        }

        /// <summary>The errors, exceptions and warnings the game logged so far (each with its stack).</summary>
        public string GameErrors
        {
            get { return m_gameLog.ToString(); }
        }

        /// <summary>The exceptions and failed message handlers the game logged after the mark, each with its stack.</summary>
        public string ErrorsSince(int mark)
        {
            StringBuilder sb = new StringBuilder();
            string[] lines = GameErrors.Substring(Math.Min(mark, GameErrors.Length)).Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                if (!lines[i].StartsWith("[Exception]") && !lines[i].StartsWith("[Error] Networker")) continue;
                for (int j = i; j < Math.Min(i + 6, lines.Length); j++) sb.AppendLine(lines[j]);
            }
            return sb.ToString();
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

        /// <summary>What EnterWorld saw on its first way in (null until it passed there): the
        /// server name on the server list, whether the create-role screen opened, and the name of
        /// the role the role screen showed selected (when the account had one).</summary>
        public string SeenServerName;
        public bool SeenCreateScreen;
        public string SeenSelectedRole;

        /// <summary>The text of the label at a path inside an open screen ("Panel/child/path"), or null.</summary>
        public string Label(string path)
        {
            UnityEngine.GameObject go = Host.Find(path);
            UILabel label = go == null ? null : go.GetComponent<UILabel>();
            return label == null ? null : label.text;
        }

        public bool IsOpen(string panelType)
        {
            foreach (UIScene scene in Host.OpenScreens()) if (scene.GetType().Name == panelType) return true;
            return false;
        }

        public bool InWorld
        {
            get { return IsOpen("MainPanel") && !IsOpen("LoadingPanel") && PelnoTra.LocalPlayerRoot.player != null; }
        }

        /// <summary>
        /// Takes the game from wherever it is to the world, as a player does: server list (agree,
        /// enter), then the create-role screen (a Warrior named "Hero") when the account has no
        /// role, or the role list (enter with the selected role); returns once MainPanel is up
        /// and the local player is in the map. Throws, with the screens, when a step doesn't come.
        /// With whileLoading, the way goes through the role screens (back to login first, as after a
        /// drop, when in the world) and whileLoading runs once the role's first map is loading.
        /// </summary>
        public void EnterWorld(Action whileLoading = null)
        {
            if (InWorld && whileLoading == null)
            {
                CloseScreens();
                return;
            }
            if (InWorld)
            {
                Server.Command("drop");
                Expect(() => IsOpen("ReconnectTipsPanel"), 10, "the reconnect tips after a drop");
                Host.Click("ReconnectTipsPanel/Btn1");
                Expect(() => Host.Find("ServerListPanel/Bottom/Offset/EnterGame") != null, 20, "the server list after going back to login");
            }
            Expect(() => InWorld || IsOpen("CreatePlayerPanel") || IsOpen("SelectPlayerPanel")
                || Host.Find("ServerListPanel/Bottom/Offset/EnterGame") != null, 30, "a start screen");
            if (!InWorld && !IsOpen("CreatePlayerPanel") && !IsOpen("SelectPlayerPanel"))
            {
                Expect(() => !string.IsNullOrEmpty(Label("ServerListPanel/Bottom/Offset/Server")), 10, "a server on the list");
                if (SeenServerName == null) SeenServerName = Label("ServerListPanel/Bottom/Offset/Server");
                UIToggle agree = Host.Find("ServerListPanel/Bottom/Offset/Agree").GetComponent<UIToggle>();
                if (!agree.value) Host.Click("ServerListPanel/Bottom/Offset/Agree");
                Host.Click("ServerListPanel/Bottom/Offset/EnterGame");
                Expect(() => InWorld || IsOpen("CreatePlayerPanel") || IsOpen("SelectPlayerPanel"), 30, "the role screens after logging in");
            }
            if (IsOpen("CreatePlayerPanel"))
            {
                SeenCreateScreen = true;
                if (Host.Find("CreatePlayerPanel/CGBG/TopRight/SkipButton") != null) Host.Click("CreatePlayerPanel/CGBG/TopRight/SkipButton");
                Expect(() => Host.Find("CreatePlayerPanel/CareerPanel/Center/Careers/Warrior/Male") != null, 10, "the careers");
                Host.Click("CreatePlayerPanel/CareerPanel/Center/Careers/Warrior/Male");
                Expect(() => Host.Find("CreatePlayerPanel/DIYPanel/BottomRight/Next") != null, 10, "the look and name page");
                Host.Type("CreatePlayerPanel/DIYPanel/Bottom/Player_Name/Input", "Hero");
                int mark = Mark();
                Host.Click("CreatePlayerPanel/DIYPanel/BottomRight/Next");
                Expect(() => ServerLog.IndexOf("game <- GS2U_UserPlayerList", mark, StringComparison.Ordinal) >= 0, 10, "the role list after creating Hero");
            }
            else if (IsOpen("SelectPlayerPanel"))
            {
                Host.Frames(2);
                if (SeenSelectedRole == null) SeenSelectedRole = Label("SelectPlayerPanel/Anchor/Name");
                Host.Click("SelectPlayerPanel/BottomRight/EnterButton");
            }
            if (whileLoading != null)
            {
                Expect(() => IsOpen("LoadingPanel"), 30, "the first map loading");
                whileLoading();
            }
            Expect(() => InWorld, 60, "MainPanel in the world");
        }

        /// <summary>Closes every screen that an earlier test left open: all but the main screen's own.</summary>
        public void CloseScreens()
        {
            foreach (UIScene scene in Host.OpenScreens())
            {
                string n = scene.GetType().Name;
                if (n != "MainPanel" && n != "HUDPanel" && n != "ForceChangePanel" && n != "TaskTipsPanel" && n != "TeamFasterPanel") Common.UIManager.Instance.CloseScene(scene, true);
            }
            Host.Frames(3);
        }

        private void Expect(Func<bool> cond, float seconds, string what)
        {
            if (!Host.RunUntil(cond, seconds))
                throw new InvalidOperationException("EnterWorld: no " + what + " after " + seconds + " s. Screens:\n"
                    + Host.DescribeScreens() + "Game errors:\n" + GameErrors);
        }

        internal static int FreePort()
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

    /// <summary>
    /// The check every test ends with: it fails when the game logged an exception or a failed
    /// message handler while the test ran (its class's start included).
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Method)]
    public sealed class NoGameErrorsAttribute : Xunit.Sdk.BeforeAfterTestAttribute
    {
        public override void Before(MethodInfo methodUnderTest)
        {
        }

        public override void After(MethodInfo methodUnderTest)
        {
            GameFixture game = GameFixture.Current;
            if (game == null) return;
            string errors = game.ErrorsSince(game.ErrorMark);
            game.ErrorMark = game.GameErrors.Length;
            if (errors.Length > 0) throw new Xunit.Sdk.XunitException("The game logged errors during " + methodUnderTest.Name + ":\n" + errors);
        }
    }

    [CollectionDefinition("game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
