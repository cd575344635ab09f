using System.Linq;
using Network.Messages;
using TaskSys;
using Xunit;

namespace Game.Tests
{
    /// <summary>Task jobs (JOBS.md rows 111-117): tasks 1 (main thread) and 2 (branch) of the config.</summary>
    [Collection("game")]
    public class TaskTests
    {
        private readonly GameFixture m_game;

        public TaskTests(GameFixture game)
        {
            m_game = game;
            JobsB.Begin(game);
        }

        /// <summary>The server sends the player's two tasks (the list the game gets on entering the world).</summary>
        private void SendTasks()
        {
            GS2U_TaskList list = new GS2U_TaskList();
            list.m_list.Add(new taskInfo { m_taskID = 1, m_curNumber = 0, m_maxNumber = 1 });
            list.m_list.Add(new taskInfo { m_taskID = 2, m_curNumber = 1, m_maxNumber = 3 });
            m_game.Server.Broadcast(list);
        }

        private void See(string path, string text)
        {
            bool seen = m_game.Host.RunUntil(() => m_game.Label(path) == text, 5);
            Assert.True(seen, path + " shows \"" + m_game.Label(path) + "\", not \"" + text + "\"; errors:\n" + JobsB.Errors(m_game) + "\nscreens:\n" + m_game.Host.DescribeScreens());
        }

        [Fact]
        public void Job111_TaskListAndBook()
        {
            SendTasks();
            See("TaskTipsPanel/Anchor/TaskRoot/1/Name", "[a6ff7aff][Main] [-]The Elder's Call");
            See("TaskTipsPanel/Anchor/TaskRoot/2/Name", "[29caffff][Other] [-]Slime Trouble");
            JobsB.Click(m_game, "TaskTipsPanel/Anchor/TaskBtn");
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("TaskPanel"), 5), JobsB.Errors(m_game));
            See("TaskPanel/PublicUI/TogglesOffset/Toggles/3/SubList/SubToggle(Clone)/Name", "Slime Trouble");
            JobsB.Click(m_game, "TaskPanel/PanelOffset/Bg/Close");
        }
    }
}
