using System;
using System.Collections.Generic;
using Xunit;

namespace Game.Tests
{
    /// <summary>Small helpers of the home, closet, shop, trade, recharge and activity job tests.</summary>
    internal static class HomeTestHelpers
    {
        private static readonly HashSet<string> s_keep = new HashSet<string> { "MainPanel", "HUDPanel", "ForceChangePanel", "TaskTipsPanel", "TeamFasterPanel" };

        /// <summary>The first lines of each exception the game logged.</summary>
        public static string Errors(GameFixture f)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            string[] lines = f.GameErrors.Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                if (!lines[i].StartsWith("[Exception]") && !lines[i].StartsWith("[Error] Networker")) continue;
                for (int j = i; j < Math.Min(i + 4, lines.Length); j++) sb.AppendLine(lines[j]);
            }
            string s = sb.ToString();
            return "screens:\n" + f.Host.DescribeScreens() + "errors:\n" + (s.Length > 4000 ? s.Substring(s.Length - 4000) : s);
        }

        /// <summary>Closes every screen a test may have left open, keeping the main screen's own.</summary>
        public static void CloseAll(GameFixture f)
        {
            foreach (UIScene scene in f.Host.OpenScreens())
                if (!s_keep.Contains(scene.GetType().Name)) Common.UIManager.Instance.CloseScene(scene, true);
            f.Host.Frames(3);
        }

        /// <summary>Opens the system menu from the main screen and clicks one of its functions.</summary>
        public static void Menu(GameFixture f, string function)
        {
            for (int i = 0; i < 3 && !f.IsOpen("MainMenuPanel"); i++)
            {
                f.Host.Click("MainPanel/BottomLeft/System");
                f.Host.RunUntil(() => f.IsOpen("MainMenuPanel"), 2);
            }
            Click(f, "MainMenuPanel/Anchor/Grid/" + function);
        }

        /// <summary>Runs act (a click) and asserts the server got the message.</summary>
        public static void Sends(GameFixture f, string message, Action act)
        {
            int mark = f.Mark();
            act();
            Assert.True(f.WaitForClientMessage(message, mark, 5f), message + " not sent; " + Errors(f));
        }

        /// <summary>Clicks path (it must be there and active).</summary>
        public static void Click(GameFixture f, string path)
        {
            f.Host.Frames(2);
            Assert.True(f.Host.Click(path), "no active " + path + "; " + Errors(f));
            f.Host.Frames(2);
        }

        /// <summary>Clicks an object found on the screen (a row of a list).</summary>
        public static void ClickObject(GameFixture f, UnityEngine.GameObject go)
        {
            Assert.True(go.activeInHierarchy, go.name + " not active; " + Errors(f));
            UICamera.Notify(go, "OnClick", null);
            f.Host.Frames(3);
        }

        /// <summary>The active children of the object at path (the rows of a list).</summary>
        public static List<UnityEngine.GameObject> Rows(GameFixture f, string path)
        {
            List<UnityEngine.GameObject> rows = new List<UnityEngine.GameObject>();
            UnityEngine.GameObject list = f.Host.Find(path);
            for (int i = 0; list != null && i < list.transform.childCount; i++)
                if (list.transform.GetChild(i).gameObject.activeSelf) rows.Add(list.transform.GetChild(i).gameObject);
            return rows;
        }

        /// <summary>True once a screen shows this text (a prompt or a label).</summary>
        public static bool Prompted(GameFixture f, string text)
        {
            return f.Host.RunUntil(() => f.Host.DescribeScreens().Contains("\"" + text + "\""), 3);
        }
    }
}
