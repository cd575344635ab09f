using System.Collections.Generic;
using System.Linq;
using LauncherHost;
using Network.Messages;
using TaskSys;
using Xunit;

namespace Game.Tests
{
    /// <summary>Task jobs (JOBS.md rows 111-117): tasks 1 (main thread, done) and 2 (branch) of the config.</summary>
    [Collection("game")]
    public class TaskTests
    {
        private readonly GameFixture m_game;

        public TaskTests(GameFixture game)
        {
            m_game = game;
            game.EnterWorld();
            if (Task(1) == null || Task(2) == null)
            {
                GS2U_TaskList list = new GS2U_TaskList();
                list.m_list.Add(new taskInfo { m_taskID = 1, m_curNumber = 1, m_maxNumber = 1 });
                list.m_list.Add(new taskInfo { m_taskID = 2, m_curNumber = 0, m_maxNumber = 3 });
                game.Server.Broadcast(list);
                Host.RunUntil(() => Task(1) != null && Task(2) != null, 5);
            }
        }

        private GameHost Host { get { return m_game.Host; } }

        private static Task Task(int id)
        {
            return ((ITaskMangerInternal)TaskManager.Instance).TaskHeap.FirstOrDefault(t => t.ID == id);
        }

        [Fact]
        public void Job111_ViewTasks()
        {
            Assert.NotNull(TaskPanel.Open(Task(2), 1));
            Assert.True(Host.RunUntil(() => Host.Find("TaskPanel/PanelOffset/Switch/Main/TaskTitle") != null, 5), Host.DescribeScreens() + m_game.GameErrors);
            Assert.Contains("Slime Trouble", Host.DescribeScreens());
            TaskPanel.Close();
        }

        [Fact]
        public void Job112_TalkToAnNpc()
        {
            int mark = m_game.Mark();
            Game.Sig.npc.emit_NPCTalk(5001, 1);
            Assert.True(m_game.WaitForClientMessage("U2GS_TalkToNpc", mark), m_game.GameErrors);
        }

        [Fact]
        public void Job114_HandInItems()
        {
            var item = new NormalItemInfo { m_itemUID = 9002, m_itemID = 10002, m_number = 2, m_containerType = 1, m_index = 1 };
            m_game.Server.Broadcast(new GS2U_AddNormalItemToBag { m_itemInfo = item });
            Assert.True(Host.RunUntil(() => Goods.BackpackInfoManager.Instance.GetItemCountInBag(10002) >= 2, 5), m_game.GameErrors);
            Assert.NotNull(TaskHandinPanel.Open(new Dictionary<int, int> { { 10002, 2 } }, 2, 5001));
            Host.Frames(3);
            int mark = m_game.Mark();
            Assert.True(Host.Click("TaskHandinPanel/handinBtn"), Host.DescribeScreens() + m_game.GameErrors);
            Assert.True(m_game.WaitForClientMessage("U2GS_RequestHandIn", mark), m_game.ServerLog.Substring(mark) + m_game.GameErrors);
        }

        [Fact]
        public void Job115_GiveUpOrResetATask()
        {
            int mark = m_game.Mark();
            Task(2).Reset();
            Assert.True(m_game.WaitForClientMessage("U2GS_ResetTask", mark), m_game.GameErrors);
            Task(2).GiveUp();
            Assert.True(m_game.WaitForClientMessage("U2GS_DropTask", mark), m_game.GameErrors);
        }

        [Fact]
        public void Job117_CollectWithTheProgressBar()
        {
            Assert.NotNull(TaskActionUI.Open());
            int mark = m_game.Mark();
            TaskManager.GetInstance().RequestCollectionObj(6001);
            Assert.True(m_game.WaitForClientMessage("U2GS_CollectObj", mark), m_game.GameErrors);
        }
    }
}
