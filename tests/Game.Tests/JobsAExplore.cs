using System;
using Xunit;

namespace Game.Tests
{
    public static class JobsAWorld
    {
        public static void Dump(GameFixture g, string what)
        {
            System.IO.File.AppendAllText("/tmp/jobsA/explore.txt", "==== " + what + "\n" + g.Host.DescribeScreens() + "---- host\n" + g.Host.Output + "\n---- errors\n" + g.GameErrors + "\n---- server\n" + g.ServerLog + "\n");
        }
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
            Dump(g, "world");
        }
    }

    [Collection("game")]
    public class JobsAExplore
    {
        private readonly GameFixture m_game;
        public JobsAExplore(GameFixture game) { m_game = game; }

        [Fact]
        public void Explore()
        {
            var h = m_game.Host;
            h.RunUntil(() => h.Find("CreatePlayerPanel") != null || h.Find("SelectPlayerPanel") != null, 30);
            h.Seconds(1);
            int e0 = m_game.GameErrors.Length;
            var opens = new (string, Action)[] {
                ("Chat", () => ChatPanel.Open()),
                ("ChatLaba", () => ChatPanel.Open(true)),
                ("Insert", () => InsertPanel.Open()),

                ("NewFriends", () => NewFriendsPanel.Open()),
                ("PushFriend", () => PushFriendPanel.Open()),
                ("Friends", () => FriendsPanel.Open()),
                ("TeamHall", () => NewTeamHallPanel.Open()),
                ("TeamRecommend", () => NewTeamRecommendPanel.Open()),
                ("NewTeam", () => NewTeamPanel.Open()),
                ("Team", () => TeamPanel.Open()),
                ("Photo", () => PhotoSelectPanel.Open()),
            };
            foreach (var (name, open) in opens)
            {
                string ex = "";
                try { open(); } catch (Exception x) { ex = x.ToString(); }
                h.Frames(5);
                string errs = m_game.GameErrors.Substring(e0);
                e0 = m_game.GameErrors.Length;
                System.IO.File.AppendAllText("/tmp/jobsA/open.txt", "==== " + name + "\n" + ex + "\n" + errs + "\n" + h.DescribeScreens() + "\n");
            }
        }
    }
}
