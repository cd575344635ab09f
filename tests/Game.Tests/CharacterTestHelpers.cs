using System;
using Xunit;

namespace Game.Tests
{
    /// <summary>Small helpers of the character, rune and pet job tests.</summary>
    internal static class CharacterTestHelpers
    {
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

        /// <summary>System on MainPanel, then a function of the menu; waits until the screen T is shown.</summary>
        public static void Menu<T>(GameFixture f, string function) where T : UIScene
        {
            for (int i = 0; i < 3 && !f.IsOpen("MainMenuPanel"); i++)
            {
                f.Host.Click("MainPanel/BottomLeft/System");
                f.Host.RunUntil(() => f.IsOpen("MainMenuPanel"), 2);
            }
            Click(f, "MainMenuPanel/Anchor/Grid/" + function);
            Assert.True(f.Host.RunUntil(() => f.Host.Screen<T>() != null, 5), typeof(T).Name + " not shown; errors:\n" + Errors(f));
            if (f.IsOpen("MainMenuPanel")) f.Host.Click("MainMenuPanel/Anchor/BtnClose"); // as a player leaves the menu
            f.Host.Frames(3);
        }
    }
}
