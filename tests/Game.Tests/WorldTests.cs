using System;
using Xunit;

namespace Game.Tests
{
    /// <summary>World, combat and interaction jobs (JOBS.md rows 10-23).</summary>
    [Collection("game")]
    public class WorldTests
    {
        private readonly GameFixture m_game;

        public WorldTests(GameFixture game)
        {
            m_game = game;
            World.Enter(game);
        }

        [Fact]
        public void Explore()
        {
            System.IO.File.WriteAllText("/tmp/jobsC/explore.txt", m_game.Host.DescribeScreens() + "\n---- errors\n" + m_game.GameErrors + "\n---- server\n" + m_game.ServerLog);
        }
    }

    /// <summary>Takes the game into the world once (as the player does), for the job tests.</summary>
    internal static class World
    {
        public static void Enter(GameFixture game)
        {
            var h = game.Host;
            if (h.Find("MainPanel") != null && h.Find("LoadingPanel") == null) return;
            h.RunUntil(() => h.Find("ServerListPanel/Bottom/Offset/EnterGame") != null, 20);
            h.Seconds(2);
            h.Click("ServerListPanel/Bottom/Offset/Agree");
            h.Click("ServerListPanel/Bottom/Offset/EnterGame");
            h.RunUntil(() => h.Find("CreatePlayerPanel") != null || h.Find("SelectPlayerPanel") != null, 20);
            if (h.Find("CreatePlayerPanel") != null)
            {
                h.Seconds(2);
                h.Click("CreatePlayerPanel/CGBG/TopRight/SkipButton");
                h.Seconds(2);
                h.Click("CreatePlayerPanel/CareerPanel/Center/Careers/Warrior/Male");
                h.Seconds(2);
                h.Type("CreatePlayerPanel/DIYPanel/Bottom/Player_Name/Input", "Hero");
                h.Click("CreatePlayerPanel/DIYPanel/BottomRight/Next");
                h.RunUntil(() => h.Find("SelectPlayerPanel") != null, 20);
                h.Seconds(2);
            }
            h.Click("SelectPlayerPanel/BottomRight/EnterButton");
            h.RunUntil(() => h.Find("MainPanel") != null, 30);
            h.RunUntil(() => h.Find("LoadingPanel") == null, 15);
            h.Seconds(1);
        }
    }
}
