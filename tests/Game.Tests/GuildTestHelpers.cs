using System;
using System.Reflection;
using Xunit;

namespace Game.Tests
{
    /// <summary>Small helpers of the guild, copy and daily job tests.</summary>
    internal static class GuildTestHelpers
    {
        private static int s_errors;

        /// <summary>Starts a test: later failures show only the errors logged from here on.</summary>
        public static void Begin(GameFixture f)
        {
            f.EnterWorld();
            s_errors = f.GameErrors.Length;
        }

        /// <summary>The first lines of each exception the game logged since Begin.</summary>
        public static string Errors(GameFixture f)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            string[] lines = f.GameErrors.Substring(Math.Min(s_errors, f.GameErrors.Length)).Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                if (!lines[i].StartsWith("[Exception]") && !(lines[i].StartsWith("[Error]") && !lines[i].Contains("archive"))) continue;
                for (int j = i; j < Math.Min(i + 4, lines.Length); j++) sb.AppendLine(lines[j]);
            }
            return sb.ToString();
        }

        /// <summary>Runs act (a click or an Open) and waits for the server to get the message.</summary>
        public static void Sends(GameFixture f, string message, Action act)
        {
            int mark = f.Mark();
            act();
            bool got = f.WaitForClientMessage(message, mark, 5f);
            if (!got) Dump(f, "no " + message);
            Assert.True(got, message + " not sent; errors:\n" + Errors(f));
        }

        /// <summary>The server raises the hero to this level (a property sync of the local player).</summary>
        public static void SetLevel(GameFixture f, int level)
        {
            Network.Messages.GS2U_PropSync sync = new Network.Messages.GS2U_PropSync { m_code = GameUtil.GetLocalPlayer().code };
            sync.m_props.Add(new Network.Messages.PropSyncItem { m_type = (int)RolebaseAttribute.Level, m_value = level });
            f.Server.Broadcast(sync);
            Assert.True(f.Host.RunUntil(() => GameUtil.GetLocalPlayer().GetProp_Level() == level, 5));
        }

        /// <summary>Calls a static method of a game type the tests can't name (an internal screen), e.g. its Open.</summary>
        public static object Call(string typeName, string method, params object[] args)
        {
            Type t = typeof(UIScene).Assembly.GetType(typeName, true);
            foreach (MethodInfo m in t.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance | BindingFlags.NonPublic))
            {
                if (m.Name == method && m.GetParameters().Length == args.Length) return m.Invoke(m.IsStatic ? null : args[0], m.IsStatic ? args : null);
            }
            throw new MissingMethodException(typeName, method);
        }

        /// <summary>Clicks path (it must be there and active).</summary>
        public static void Click(GameFixture f, string path)
        {
            f.Host.Frames(2);
            Assert.True(f.Host.Click(path), "no active " + path + "; errors:\n" + Errors(f) + "\nscreens:\n" + f.Host.DescribeScreens());
        }

        /// <summary>Writes the screens, errors and server log to /tmp/jobsB for a look.</summary>
        public static void Dump(GameFixture f, string what)
        {
            System.IO.Directory.CreateDirectory("/tmp/jobsB");
            System.IO.File.AppendAllText("/tmp/jobsB/explore.txt", "==== " + what + "\n" + f.Host.DescribeScreens()
                + "---- errors\n" + f.GameErrors + "\n---- server\n" + f.ServerLog + "\n");
        }
    }
}
