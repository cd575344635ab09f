using System;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Takes the game to the world as a player does (server list, new role "Hero", enter), once;
    /// stands in until the fixture's own EnterWorld lands (an instance method, which then wins).
    /// </summary>
    public static class JobsAWorld
    {
        private static bool s_tried;
        public static void EnterWorld(this GameFixture g)
        {
            var h = g.Host;
            if (h.Find("MainPanel") != null || s_tried) return;
            s_tried = true;
            h.RunUntil(() => h.Find("ServerListPanel/Bottom/Offset/EnterGame") != null, 20);
            h.Seconds(1);
            h.Click("ServerListPanel/Bottom/Offset/Agree");
            h.Click("ServerListPanel/Bottom/Offset/EnterGame");
            h.RunUntil(() => h.Find("CreatePlayerPanel") != null || h.Find("SelectPlayerPanel") != null, 20);
            if (h.Find("CreatePlayerPanel") != null)
            {
                h.Seconds(1);
                h.Click("CreatePlayerPanel/CGBG/TopRight/SkipButton");
                h.Seconds(1);
                h.Click("CreatePlayerPanel/CareerPanel/Center/Careers/Warrior/Male");
                h.Seconds(1);
                h.Type("CreatePlayerPanel/DIYPanel/Bottom/Player_Name/Input", "Hero");
                h.Click("CreatePlayerPanel/DIYPanel/BottomRight/Next");
                h.RunUntil(() => h.Find("SelectPlayerPanel") != null, 20);
            }
            h.Seconds(1);
            h.Click("SelectPlayerPanel/BottomRight/EnterButton");
            h.RunUntil(() => h.Find("MainPanel") != null, 30);
            h.RunUntil(() => h.Find("LoadingPanel") == null, 15);
            h.Seconds(1);
        }
    }
}
