using System;
using System.Reflection;
using Xunit;

namespace Game.Tests
{
    /// <summary>Small helpers of the recharge, activity, welfare and lottery job tests.</summary>
    internal static class WelfareTestHelpers
    {
        private static bool s_tried;

        /// <summary>The first lines of each exception the game logged.</summary>
        public static string Errors(GameFixture f)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            string[] lines = f.GameErrors.Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                if (!lines[i].StartsWith("[Exception]")) continue;
                for (int j = i; j < Math.Min(i + 4, lines.Length); j++) sb.AppendLine(lines[j]);
            }
            string s = sb.ToString();
            return s.Length > 4000 ? s.Substring(s.Length - 4000) : s;
        }

        /// <summary>Runs act (a click or an Open) and asserts the server got the message.</summary>
        public static void Sends(GameFixture f, string message, Action act)
        {
            int mark = f.Mark();
            act();
            Assert.True(f.WaitForClientMessage(message, mark, 5f), message + " not sent; screens:\n" + f.Host.DescribeScreens() + "errors:\n" + Errors(f));
        }

        /// <summary>Clicks path (it must be there and active).</summary>
        public static void Click(GameFixture f, string path)
        {
            f.Host.Frames(2);
            Assert.True(f.Host.Click(path), "no active " + path + "; screens:\n" + f.Host.DescribeScreens() + "errors:\n" + Errors(f));
        }

        /// <summary>Opens a screen and waits until it is shown.</summary>
        public static T Open<T>(GameFixture f, Action open) where T : UIScene
        {
            EnterWorld(f);
            open();
            Assert.True(f.Host.RunUntil(() => f.Host.Screen<T>() != null, 5), typeof(T).Name + " not shown; errors:\n" + Errors(f));
            f.Host.Frames(3);
            return f.Host.Screen<T>();
        }

        /// <summary>Closes the open screen of type T, if any, so the next Open starts it afresh.</summary>
        public static void Close<T>(GameFixture f) where T : UIScene
        {
            T panel = f.Host.Screen<T>();
            if (panel != null) Common.UIManager.Instance.CloseScene(panel, true);
            f.Host.Frames(3);
        }

        /// <summary>Takes the game to the world with MainPanel shown (once per process).</summary>
        public static void EnterWorld(GameFixture f)
        {
            var h = f.Host;
            if (h.Find("MainPanel") != null || s_tried) return;
            s_tried = true;
            MethodInfo enter = typeof(GameFixture).GetMethod("EnterWorld");
            if (enter != null)
            {
                enter.Invoke(f, new object[] { null });
                return;
            }
            h.RunUntil(() => h.Find("ServerListPanel/Bottom/Offset/EnterGame") != null, 30);
            h.Seconds(1);
            h.Click("ServerListPanel/Bottom/Offset/Agree");
            h.Click("ServerListPanel/Bottom/Offset/EnterGame");
            h.RunUntil(() => h.Find("CreatePlayerPanel") != null || h.Find("SelectPlayerPanel") != null, 20);
            h.Seconds(2);
            if (h.Find("CreatePlayerPanel") != null)
            {
                h.Click("CreatePlayerPanel/CGBG/TopRight/SkipButton");
                h.Seconds(2);
                h.Click("CreatePlayerPanel/CareerPanel/Center/Careers/Warrior/Male");
                h.Seconds(2);
                h.Type("CreatePlayerPanel/DIYPanel/Bottom/Player_Name/Input", "Hero");
                h.Click("CreatePlayerPanel/DIYPanel/BottomRight/Next");
                h.RunUntil(() => h.Find("SelectPlayerPanel") != null, 20);
                h.Seconds(1);
            }
            h.Click("SelectPlayerPanel/BottomRight/EnterButton");
            h.RunUntil(() => h.Find("MainPanel") != null, 30);
            h.RunUntil(() => h.Find("LoadingPanel") == null, 15);
            h.Seconds(1);
        }
    }
}
