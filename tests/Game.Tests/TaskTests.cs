/*
 * Tests the client's task features end to end against the shared game fixture. Each step has the
 * fake server broadcast a message or run a command, then lets the host run frames until the
 * screen, a label or the player's position matches. Client requests are checked by taking a log
 * mark before the click, waiting for the named message after that mark, and then matching text in
 * the server log from the mark on. The fixture's world, tasks and guild state carry over between
 * tests, so tests remove the tasks, NPCs and objects they add, and several end by moving back to
 * map 1 at (20, 20).
 */
using System.Linq;
using Network.Messages;
using TaskSys;
using Xunit;

namespace Game.Tests
{
    /// <summary>Task jobs: tasks 1 (main thread) and 2 (branch) of the config.</summary>
    [Collection("game")]
    public class TaskTests
    {
        /// <summary>
        /// Shared by every test in the "game" collection, not rebuilt per test. Any task, guild
        /// membership, level or map a test leaves behind is still there when the next test starts.
        /// </summary>
        private readonly GameFixture m_game;

        public TaskTests(GameFixture game)
        {
            m_game = game;
            // xUnit creates a new instance for every test, so Begin runs before each test body
            // against the same fixture.
            GuildTestHelpers.Begin(game);
        }

        /// <summary>The server sends the player's two tasks (the list the game gets on entering the world).</summary>
        private void SendTasks()
        {
            GS2U_TaskList list = new GS2U_TaskList();
            // Task 1 at 0 of 1 is still under way, which gives its book button the label Go rather
            // than Hand in. Task 2 is part done at 1 of 3.
            list.m_list.Add(new taskInfo { m_taskID = 1, m_curNumber = 0, m_maxNumber = 1 });
            list.m_list.Add(new taskInfo { m_taskID = 2, m_curNumber = 1, m_maxNumber = 3 });
            // Broadcast rather than Command, because the message is built as an object with a
            // list.
            m_game.Server.Broadcast(list);
        }

        private void See(string path, string text)
        {
            // Polls through the host's frame loop instead of reading once, because the label only
            // changes after the client handles the broadcast. A limit of 5 bounds the wait.
            bool seen = m_game.Host.RunUntil(() => m_game.Label(path) == text, 5);
            // The failure text reads the label again and adds the collected errors and a
            // description of open screens, so a timeout shows what was on screen instead.
            Assert.True(seen, path + " shows \"" + m_game.Label(path) + "\", not \"" + text + "\"; errors:\n" + GuildTestHelpers.Errors(m_game) + "\nscreens:\n" + m_game.Host.DescribeScreens());
        }

        [Fact]
        public void TaskListAndBook()
        {
            SendTasks();
            // Tips rows are named by task id, so row 1 is task 1 whatever its position. The name
            // carries a bracketed prefix tag before the plain title.
            See("TaskTipsPanel/Anchor/TaskRoot/1/Name", "[a6ff7aff][Main] [-]The Elder's Call");
            See("TaskTipsPanel/Anchor/TaskRoot/2/Name", "[29caffff][Other] [-]Slime Trouble");
            GuildTestHelpers.Click(m_game, "TaskTipsPanel/Anchor/TaskBtn");
            // The book opens only after the click is processed, so the panel is waited for rather
            // than asserted at once.
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("TaskPanel"), 5), GuildTestHelpers.Errors(m_game));
            // The Other task is listed under toggle group 3, and its row holds the plain title
            // without the prefix tag.
            See("TaskPanel/PublicUI/TogglesOffset/Toggles/3/SubList/SubToggle(Clone)/Name", "Slime Trouble");
            See("TaskPanel/PanelOffset/Switch/Main/GetBtn/Lab", "Go"); // the elder's call, under way: go to him
            // The trailing '#' takes a cell index appended by the loop below, for example
            // "…Item(Clone)#1" for the second of the same-named clones.
            const string Rewards = "TaskPanel/PanelOffset/Switch/Main/ItemGird/Item(Clone)#"; // two experience books, and a warrior's cap
            // Exactly two reward cells: the experience books share one cell and the cap has the
            // other.
            Assert.Equal(2, m_game.Host.Find("TaskPanel/PanelOffset/Switch/Main/ItemGird").transform.childCount);
            foreach (var (cell, name) in new[] { ("0", "Experience Book"), ("1", "Leather Cap") })
            {
                GuildTestHelpers.Click(m_game, Rewards + cell);
                See("ItemTips/Anchor/Offset/Top/Name", name);
                GuildTestHelpers.Click(m_game, "ItemTips/Anchor/Offset/ButtonClose");
                // Waiting for the tips to close before the next cell's click keeps that click from
                // landing on the open tips.
                Assert.True(m_game.Host.RunUntil(() => !m_game.IsOpen("ItemTips"), 5));
            }
            // Check markers of the Main task's row (group 2) and the Other task's row (group 3).
            // The later asserts read their active state to see which row is selected.
            const string Main = "TaskPanel/PublicUI/TogglesOffset/Toggles/2/SubList/SubToggle(Clone)/Check", Other = "TaskPanel/PublicUI/TogglesOffset/Toggles/3/SubList/SubToggle(Clone)/Check";
            Assert.True(m_game.Host.Find(Main).activeInHierarchy); // only the task shown is lit
            Assert.False(m_game.Host.Find(Other).activeInHierarchy);
            // Clicking the group header selects its first task. The title and the lit marker both
            // move to Slime Trouble, and the Main marker goes dark.
            GuildTestHelpers.Click(m_game, "TaskPanel/PublicUI/TogglesOffset/Toggles/3"); // the Other tab opens its first task
            See("TaskPanel/PanelOffset/Switch/Main/TaskTitle", "Slime Trouble");
            Assert.True(m_game.Host.Find(Other).activeInHierarchy);
            Assert.False(m_game.Host.Find(Main).activeInHierarchy);
            // The book is closed before the map change so that the later clicks reach the tips
            // rows.
            GuildTestHelpers.Click(m_game, "TaskPanel/PanelOffset/Bg/Close");
            ToMap(2, 40, 40); // the server moves the player to the meadow
            // Marks taken before a click make Substring(mark) hold only the lines logged after it.
            // A leftover TransferMap from an earlier step can then not satisfy a later assert.
            int mark = m_game.Mark();
            GuildTestHelpers.Click(m_game, "TaskTipsPanel/Anchor/TaskRoot/1"); // the elder is in town: the call teleports there
            // Clicking task 1 while on map 2 must request a transfer to map 1; the test then plays
            // the server's part by moving the player there itself.
            Assert.True(m_game.WaitForClientMessage("U2GS_TransferMap", mark), GuildTestHelpers.Errors(m_game));
            Assert.Contains("U2GS_TransferMap m_mapId=1", m_game.ServerLog.Substring(mark));
            PelnoTra.LocalPlayer hero = ToMap(1, 50, 40); // and walks on to the elder (map 1's Npc_1)
            // The same mark as before the click, so the route started on map 2 must carry on after
            // the change and walk to the NPC. The limit is 20, longer than the usual 5, to allow
            // the walk.
            Assert.True(m_game.WaitForClientMessage("U2GS_TriggerTaskBuff", mark, 20), GuildTestHelpers.Errors(m_game) + " at " + hero.position2d);
            Assert.Contains("U2GS_TriggerTaskBuff m_taskID=1", m_game.ServerLog.Substring(mark));
            // The player must stop within 4 units of (24, 20), the NPC's spot on map 1.
            Assert.True((hero.position2d - new UnityEngine.Vector2(24, 20)).magnitude < 4, "at " + hero.position2d);
            mark = m_game.Mark();
            GuildTestHelpers.Click(m_game, "TaskTipsPanel/Anchor/TaskRoot/2"); // the slimes are in the meadow
            Assert.True(m_game.WaitForClientMessage("U2GS_TransferMap", mark), GuildTestHelpers.Errors(m_game));
            Assert.Contains("U2GS_TransferMap m_mapId=2", m_game.ServerLog.Substring(mark));
            hero = ToMap(2, 20, 20);
            // The slime task has no talk step here: the route only walks to within 4 units of (40,
            // 40) on map 2.
            Assert.True(m_game.Host.RunUntil(() => (hero.position2d - new UnityEngine.Vector2(40, 40)).magnitude < 4, 20), GuildTestHelpers.Errors(m_game) + " at " + hero.position2d);
            // This move comes from the server and not from a route, so nothing is pending. The
            // next click must plan a fresh route from map 1.
            hero = ToMap(1, 50, 40); // a move the route did not ask for: a later click walks to the elder
            mark = m_game.Mark();
            GuildTestHelpers.Click(m_game, "TaskTipsPanel/Anchor/TaskRoot/1");
            Assert.True(m_game.WaitForClientMessage("U2GS_TriggerTaskBuff", mark, 20), GuildTestHelpers.Errors(m_game) + " at " + hero.position2d);
            // Already on the right map, the click walks straight to the NPC and sends no transfer
            // request.
            Assert.DoesNotContain("U2GS_TransferMap", m_game.ServerLog.Substring(mark));
            m_game.Server.Command("GS2U_DeleteAcceptTask m_taskID=1"); // the call taken away ends its walk
            // Deleting the accepted task removes its tips row. The click routing above relied on
            // that row existing.
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find("TaskTipsPanel/Anchor/TaskRoot/1") == null, 5), GuildTestHelpers.Errors(m_game));
            // Task 5 is added alone by an accept message, not a full list, and gets its own row
            // with the Hunt prefix.
            m_game.Server.Broadcast(new GS2U_AcceptTask { m_info = new taskInfo { m_taskID = 5, m_curNumber = 0, m_maxNumber = 3 } });
            See("TaskTipsPanel/Anchor/TaskRoot/5/Name", "[29caffff][Hunt] [-]Boar Hunt");
            mark = m_game.Mark();
            GuildTestHelpers.Click(m_game, "TaskTipsPanel/Anchor/TaskRoot/5"); // the boars are in the Old Forest (map 3)
            Assert.True(m_game.WaitForClientMessage("U2GS_TransferMap", mark), GuildTestHelpers.Errors(m_game));
            Assert.Contains("U2GS_TransferMap m_mapId=3", m_game.ServerLog.Substring(mark));
            hero = ToMap(3, 10, 10);
            // After the transfer to map 3, the route walks on to within 4 units of (40, 44).
            Assert.True(m_game.Host.RunUntil(() => (hero.position2d - new UnityEngine.Vector2(40, 44)).magnitude < 4, 20), GuildTestHelpers.Errors(m_game) + " at " + hero.position2d);
            m_game.Server.Command("GS2U_DeleteAcceptTask m_taskID=5");
            // Ends on map 1 at (20, 20) so the next test starts from the same spot.
            ToMap(1, 20, 20); // back where a new hero starts
        }

        /// <summary>The server moves the player to a map and spot; the player once there.</summary>
        private PelnoTra.LocalPlayer ToMap(int mapId, int x, int y)
        {
            // The route's map change completes only on EnterScene, which can fire after the player
            // object appears. The wait therefore needs this flag as well as the map id and a local
            // player.
            bool entered = false; // the scene's EnterScene, which ends a route's map change, comes after the player
            Game.SigDef.EnterScene onEnter = id => entered = true;
            // Subscribed before the command is sent, so an EnterScene raised while the command is
            // handled is not missed.
            Game.Sig.scene.slot_EnterScene += onEnter;
            m_game.Server.Command("Any_ChangeMap m_mapId=" + mapId + " m_x=" + x + " m_y=" + y + " m_lineID=1");
            bool there = m_game.Host.RunUntil(() => entered && m_game.InWorld && PelnoTra.WorldState.activeScene.mapId == mapId && GameUtil.GetLocalPlayer() != null, 15);
            // Unsubscribed before the assert, so a timed-out wait does not leave the handler
            // attached to the shared signal.
            Game.Sig.scene.slot_EnterScene -= onEnter;
            Assert.True(there, GuildTestHelpers.Errors(m_game));
            // Callers take this returned player rather than keeping one fetched before the move.
            return GameUtil.GetLocalPlayer();
        }

        private void SetProp(RolebaseAttribute prop, int value)
        {
            // Addressed to the local player by its code, carrying one property item.
            GS2U_PropSync sync = new GS2U_PropSync { m_code = GameUtil.GetLocalPlayer().code };
            sync.m_props.Add(new PropSyncItem { m_type = (int)prop, m_value = value });
            m_game.Server.Broadcast(sync);
            // Waits until the client's stored base property equals the value, so the following
            // steps see the new value.
            Assert.True(m_game.Host.RunUntil(() => PelnoTra.LPersistentData.props.GetBaseProp<int>(prop) == value, 5));
        }

        [Fact]
        public void GiveUpAHunt()
        {
            // Task 4, the wolf hunt, at 1 of 5 is the running hunt that the second Go below must
            // give up.
            GS2U_TaskList list = new GS2U_TaskList(); // the player is on the wolf hunt
            list.m_list.Add(new taskInfo { m_taskID = 1, m_curNumber = 0, m_maxNumber = 1 });
            list.m_list.Add(new taskInfo { m_taskID = 4, m_curNumber = 1, m_maxNumber = 5 });
            m_game.Server.Broadcast(list);
            See("TaskTipsPanel/Anchor/TaskRoot/4/Name", "[29caffff][Hunt] [-]Wolf Hunt");
            GS2U_InitLifeSkillList skills = new GS2U_InitLifeSkillList();
            skills.m_infos.Add(new LifeSkillInfo { m_type = (int)LifeSkillType.Fishing, m_level = 1 });
            // Hunting at level 2 and three uses left, together with spirit 10 below, are the
            // conditions under which Go is available for the hunting pages.
            skills.m_infos.Add(new LifeSkillInfo { m_type = (int)LifeSkillType.Hunting, m_level = 2 });
            m_game.Server.Broadcast(skills);
            GS2U_LifeSkillCanUseCount count = new GS2U_LifeSkillCanUseCount();
            // Type 6 is hunting with three uses. Its count is set back to 0 at the end of the
            // test.
            count.m_listNew.Add(new lifeSkillCanUseCount { m_type = 6, m_count = 3 }); // hunting: three uses, none used
            count.m_listNew.Add(new lifeSkillCanUseCount { m_type = 4, m_count = 0 });
            m_game.Server.Broadcast(count);
            SetProp(RolebaseAttribute.PriProp_SpiritValue, 10);
            m_game.Host.Seconds(1.6f);
            GuildTestHelpers.Click(m_game, "MainPanel/BottomLeft/System");
            // The Fishing entry in the main menu opens the life-skill panel, where the Hunting tab
            // is chosen next.
            GuildTestHelpers.Click(m_game, "MainMenuPanel/Anchor/Grid/Fishing");
            GuildTestHelpers.Click(m_game, "LifeSkillPanel/PublicUI/TogglesOffset/Toggles/Hunting"); // the wolf hunt page: Go carries the hunt on
            See("LifeSkillPanel/PanelOffset/Normal/Info/Name", "Wolf Pelt");
            int mark = m_game.Mark();
            // On the page of the hunt already running, Go simply continues it: a transfer to map 2
            // with no message box, and the panel closes.
            GuildTestHelpers.Click(m_game, "LifeSkillPanel/PanelOffset/Pages/Hunting/Go");
            Assert.True(m_game.WaitForClientMessage("U2GS_TransferMap", mark), GuildTestHelpers.Errors(m_game) + m_game.Host.DescribeScreens());
            Assert.Contains("m_mapId=2", m_game.ServerLog.Substring(mark)); // off to the wolves' meadow, no box
            Assert.False(m_game.IsOpen("MessageBoxPanel") || m_game.IsOpen("LifeSkillPanel"));
            // Back in town before opening the boar page, so the next Go is judged from map 1.
            ToMap(1, 20, 20);
            m_game.Host.Seconds(1.6f);
            GuildTestHelpers.Click(m_game, "MainPanel/BottomLeft/System");
            GuildTestHelpers.Click(m_game, "MainMenuPanel/Anchor/Grid/Fishing");
            GuildTestHelpers.Click(m_game, "LifeSkillPanel/PublicUI/TogglesOffset/Toggles/Hunting");
            GuildTestHelpers.Click(m_game, "LifeSkillPanel/PanelOffset/SubList/List/1"); // the boar hunt page
            // The page shows ":3" as its count, matching the three uses broadcast above.
            See("LifeSkillPanel/PanelOffset/Pages/Hunting/Num", ":3");
            GuildTestHelpers.Click(m_game, "LifeSkillPanel/PanelOffset/Pages/Hunting/Go");
            // Go on a different hunt while task 4 is running asks first instead of starting at
            // once.
            See("MessageBoxPanel/Anchor/Offset/Label", "You are on another hunt. Give it up and start this one?");
            mark = m_game.Mark();
            GuildTestHelpers.Click(m_game, "MessageBoxPanel/Anchor/Offset/Button");
            // Confirming sends DropTask for task 4 and then UseLifeSkill for the new hunt. Both
            // are matched after the same mark.
            Assert.True(m_game.WaitForClientMessage("U2GS_DropTask", mark), GuildTestHelpers.Errors(m_game));
            Assert.Contains("U2GS_DropTask m_taskID=4", m_game.ServerLog.Substring(mark));
            Assert.True(m_game.WaitForClientMessage("U2GS_UseLifeSkill", mark), GuildTestHelpers.Errors(m_game)); // and the boar hunt begins
            // Cleanup: the hunt task, spirit, use count and skill level are put back. The same
            // message objects are edited and broadcast again.
            m_game.Server.Command("GS2U_DeleteAcceptTask m_taskID=4");
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find("TaskTipsPanel/Anchor/TaskRoot/4") == null, 5), GuildTestHelpers.Errors(m_game));
            SetProp(RolebaseAttribute.PriProp_SpiritValue, 0);
            count.m_listNew[0].m_count = 0;
            m_game.Server.Broadcast(count);
            skills.m_infos[1].m_level = 1;
            m_game.Server.Broadcast(skills);
        }

        [Fact]
        public void SubmitATask()
        {
            GS2U_TaskList list = new GS2U_TaskList(); // the elder's call is done
            // Task 1 at 1 of 1 is complete, which turns the book button into Hand in.
            list.m_list.Add(new taskInfo { m_taskID = 1, m_curNumber = 1, m_maxNumber = 1 });
            list.m_list.Add(new taskInfo { m_taskID = 2, m_curNumber = 1, m_maxNumber = 3 });
            m_game.Server.Broadcast(list);
            See("TaskTipsPanel/Anchor/TaskRoot/1/Name", "[a6ff7aff][Main] [-]The Elder's Call");
            GuildTestHelpers.Click(m_game, "TaskTipsPanel/Anchor/TaskBtn");
            const string main = "TaskPanel/PanelOffset/Switch/Main/";
            See(main + "TaskTitle", "The Elder's Call");
            // The target line ends with the progress "(1/1)" after two spaces.
            See(main + "TaskTarget", "Talk to the elder  (1/1)");
            See(main + "GetBtn/Lab", "Hand in");
            int mark = m_game.Mark();
            GuildTestHelpers.Click(m_game, main + "GetBtn");
            Assert.True(m_game.WaitForClientMessage("U2GS_SumbitTask", mark), GuildTestHelpers.Errors(m_game));
            // Handing in from the book sends m_code=0, with no NPC code.
            Assert.Contains("U2GS_SumbitTask m_code=0 m_taskID=1", m_game.ServerLog.Substring(mark));
            // The server both marks task 1 complete and removes it from the accepted list. The row
            // disappears only after the delete.
            m_game.Server.Command("GS2U_AddNewCompleteTask m_taskID=1");
            m_game.Server.Command("GS2U_DeleteAcceptTask m_taskID=1");
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find("TaskTipsPanel/Anchor/TaskRoot/1") == null, 5), GuildTestHelpers.Errors(m_game));
            See("TaskTipsPanel/Anchor/TaskRoot/2/Name", "[29caffff][Other] [-]Slime Trouble");
            GuildTestHelpers.Click(m_game, "TaskPanel/PanelOffset/Bg/Close");
            // Task 2 is raised to 3 of 3 so that clicking it routes to the hand-in NPC instead of
            // the hunting spot.
            m_game.Server.Broadcast(new GS2U_UpdateTask { m_info = new taskInfo { m_taskID = 2, m_curNumber = 3, m_maxNumber = 3 } });
            ToMap(1, 50, 40); // the slimes driven out, the hero in town: the meadow's warden takes the errand
            mark = m_game.Mark();
            GuildTestHelpers.Click(m_game, "TaskTipsPanel/Anchor/TaskRoot/2");
            Assert.True(m_game.WaitForClientMessage("U2GS_TransferMap", mark), GuildTestHelpers.Errors(m_game));
            Assert.Contains("U2GS_TransferMap m_mapId=2", m_game.ServerLog.Substring(mark));
            PelnoTra.LocalPlayer hero = ToMap(2, 20, 20);
            // Measured from the mark before the click: the route must transfer to map 2, walk to
            // the NPC and submit by itself.
            Assert.True(m_game.WaitForClientMessage("U2GS_SumbitTask", mark, 20), GuildTestHelpers.Errors(m_game) + " at " + hero.position2d);
            // A hand-in on arrival carries a nonzero NPC code, unlike the book's m_code=0. The
            // regex accepts any such code.
            Assert.Matches("U2GS_SumbitTask m_code=[1-9]\\d* m_taskID=2", m_game.ServerLog.Substring(mark)); // to the warden there
            // The player must stop within 4 units of (34, 36) on map 2.
            Assert.True((hero.position2d - new UnityEngine.Vector2(34, 36)).magnitude < 4, "at " + hero.position2d);
            m_game.Server.Command("GS2U_DeleteAcceptTask m_taskID=2");
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find("TaskTipsPanel/Anchor/TaskRoot/2") == null, 5), GuildTestHelpers.Errors(m_game));
            // Task 4 arrives already at 5 of 5, so its tab shows Hand in at once.
            m_game.Server.Broadcast(new GS2U_AcceptTask { m_info = new taskInfo { m_taskID = 4, m_curNumber = 5, m_maxNumber = 5 } });
            GuildTestHelpers.Click(m_game, "TaskTipsPanel/Anchor/TaskBtn"); // the wolves hunted: hand the hunt in from its tab
            // Toggle group 1 lists hunt tasks, so the title switches to Wolf Hunt.
            GuildTestHelpers.Click(m_game, "TaskPanel/PublicUI/TogglesOffset/Toggles/1");
            See(main + "TaskTitle", "Wolf Hunt");
            See(main + "GetBtn/Lab", "Hand in");
            mark = m_game.Mark();
            GuildTestHelpers.Click(m_game, main + "GetBtn");
            Assert.True(m_game.WaitForClientMessage("U2GS_SumbitTask", mark), GuildTestHelpers.Errors(m_game));
            Assert.Contains("U2GS_SumbitTask m_code=0 m_taskID=4", m_game.ServerLog.Substring(mark));
            m_game.Server.Command("GS2U_DeleteAcceptTask m_taskID=4");
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find("TaskTipsPanel/Anchor/TaskRoot/4") == null, 5), GuildTestHelpers.Errors(m_game));
            // Handing in the hunt also opens the life-skill result panel with Hunting as its type.
            See("LifeSkillResultPanel/Type", "Hunting"); // the catch: a wolf pelt
            // The grid must hold the item cell named Item10052.
            Assert.NotNull(m_game.Host.Find("LifeSkillResultPanel/Grid/Item10052"));
            GuildTestHelpers.Click(m_game, "LifeSkillResultPanel/BtnClose");
            // The result panel is closed first, then the book.
            GuildTestHelpers.Click(m_game, "TaskPanel/PanelOffset/Bg/Close");
            ToMap(1, 20, 20); // back where a new hero starts
        }

        [Fact]
        public void TalkToAnNpc()
        {
            GS2U_TaskList list = new GS2U_TaskList(); // the elder's call, answered, and his slime errand
            // Task 1 is done (1 of 1) and task 2 untouched (0 of 3). Both are listed as options in
            // the dialogue.
            list.m_list.Add(new taskInfo { m_taskID = 1, m_curNumber = 1, m_maxNumber = 1 });
            list.m_list.Add(new taskInfo { m_taskID = 2, m_curNumber = 0, m_maxNumber = 3 });
            m_game.Server.Broadcast(list);
            // The NPCs are placed at offsets (4, 3) and (3, 8) from the player's current spot, so
            // the test does not depend on where the player stands.
            UnityEngine.Vector2 at = GameUtil.GetLocalPlayer().position2d; // the elder and the merchant stand nearby
            m_game.Server.Broadcast(new GS2U_NpcList { m_npc_list = new System.Collections.Generic.List<LookInfoNpc> {
                new LookInfoNpc { m_code = 5001, m_id = 1, m_x = at.x + 4, m_y = at.y + 3 },
                new LookInfoNpc { m_code = 5002, m_id = 2, m_x = at.x + 3, m_y = at.y + 8 } } });
            // NPC entities are found under the active scene's entity root by their code, for
            // example Npc_5001.
            string elder = "[Scene]" + PelnoTra.WorldState.activeScene.name + "/[Entities]/Npc_5001";
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find(elder) != null, 5), GuildTestHelpers.Errors(m_game));
            int mark = m_game.Mark();
            // Host.Click returns whether the click hit the entity.
            Assert.True(m_game.Host.Click(elder));
            Assert.True(m_game.WaitForClientMessage("U2GS_TalkToNpc", mark), GuildTestHelpers.Errors(m_game));
            Assert.Contains("m_code=5001", m_game.ServerLog.Substring(mark));
            // A result of 1 from the server opens the dialogue for NPC 5001.
            m_game.Server.Command("GS2U_TalkToNpcResult m_code=5001 m_result=1");
            See("NewNpcDialoguePanel/Anchor/Name", "Elder Rowan");
            See("NewNpcDialoguePanel/Anchor/Words", "Welcome to Riverside Town, traveller.");
            // Options are numbered rows that use the same prefix-tagged names as the tips rows.
            See("NewNpcDialoguePanel/Anchor/Options/1/Name", "[a6ff7aff][Main] [-]The Elder's Call");
            See("NewNpcDialoguePanel/Anchor/Options/2/Name", "[29caffff][Other] [-]Slime Trouble");
            mark = m_game.Mark();
            // Choosing the finished task submits it with m_code=0 and closes the dialogue at once.
            GuildTestHelpers.Click(m_game, "NewNpcDialoguePanel/Anchor/Options/1"); // the call answered: hand it in
            Assert.True(m_game.WaitForClientMessage("U2GS_SumbitTask", mark), GuildTestHelpers.Errors(m_game));
            Assert.Contains("U2GS_SumbitTask m_code=0 m_taskID=1", m_game.ServerLog.Substring(mark));
            Assert.False(m_game.IsOpen("NewNpcDialoguePanel"));
            m_game.Server.Command("GS2U_DeleteAcceptTask m_taskID=1");
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find("TaskTipsPanel/Anchor/TaskRoot/1") == null, 5), GuildTestHelpers.Errors(m_game));
            GS2U_BroadcastDisapear gone = new GS2U_BroadcastDisapear();
            // Both NPCs are removed by code, so later tests do not find them in the scene.
            gone.m_code.AddRange(new ulong[] { 5001, 5002 });
            m_game.Server.Broadcast(gone);
        }

        [Fact]
        public void HandInItems()
        {
            GS2U_TaskList list = new GS2U_TaskList(); // Mira wants two elixirs
            list.m_list.Add(new taskInfo { m_taskID = 1, m_curNumber = 0, m_maxNumber = 1 });
            // Task 8 needs 2 of an item and starts at 0.
            list.m_list.Add(new taskInfo { m_taskID = 8, m_curNumber = 0, m_maxNumber = 2 });
            m_game.Server.Broadcast(list);
            // Puts a stack of 2 of item 10032 into the bag, enough for the task's 2.
            m_game.Server.Broadcast(new GS2U_AddNormalItemToBag { m_itemInfo = new NormalItemInfo { m_itemUID = 11401, m_itemID = 10032, m_number = 2, m_containerType = 1, m_index = 12 } });
            UnityEngine.Vector2 at = GameUtil.GetLocalPlayer().position2d;
            // NPCs are placed near the player, as in TalkToAnNpc.
            m_game.Server.Broadcast(new GS2U_NpcList { m_npc_list = new System.Collections.Generic.List<LookInfoNpc> {
                new LookInfoNpc { m_code = 5001, m_id = 1, m_x = at.x + 4, m_y = at.y + 3 },
                new LookInfoNpc { m_code = 5002, m_id = 2, m_x = at.x + 3, m_y = at.y + 4 } } });
            See("TaskTipsPanel/Anchor/TaskRoot/8/Name", "[29caffff][Other] [-]Elixirs for Mira");
            // With the items in the bag, the task click opens the hand-in panel.
            GuildTestHelpers.Click(m_game, "TaskTipsPanel/Anchor/TaskRoot/8"); // go and hand them in
            See("TaskHandinPanel/ItemList/Item(Clone)/Name", "Great Experience Elixir");
            // The count label shows held over required, 2 of 2, inside a bracketed tag pair.
            See("TaskHandinPanel/ItemList/Item(Clone)/label", "[00ff00]2[-]/2");
            See("TaskHandinPanel/handinBtn/Label", "Submit");
            // The list's "Item" row is the hidden template, and shown rows are its "(Clone)"
            // copies.
            Assert.False(m_game.Host.Find("TaskHandinPanel/ItemList/Item").activeSelf); // the row template stays hidden
            int mark = m_game.Mark();
            GuildTestHelpers.Click(m_game, "TaskHandinPanel/handinBtn");
            Assert.True(m_game.WaitForClientMessage("U2GS_RequestHandIn", mark), GuildTestHelpers.Errors(m_game));
            // The request sends the count 2, the item id 10032 and task 8, with any NPC code.
            Assert.Matches("U2GS_RequestHandIn m_itemCount=2 m_itemID=10032 m_npcCode=\\d+ m_taskID=8", m_game.ServerLog.Substring(mark)); // to Mira
            Assert.True(m_game.Host.RunUntil(() => !m_game.IsOpen("TaskHandinPanel"), 5));
            m_game.Server.Command("GS2U_DeleteGoods m_itemUID=11401");
            // Waits until the bag count for item 10032 is 0, so the next click sees an empty bag.
            Assert.True(m_game.Host.RunUntil(() => Goods.BackpackInfoManager.Instance.GetItemCountInBag(10032) == 0, 5));
            // With no items held, the same click opens the shop instead of the hand-in panel.
            GuildTestHelpers.Click(m_game, "TaskTipsPanel/Anchor/TaskRoot/8"); // no elixirs left: the shop that sells them opens
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("NewShopPanel"), 5), m_game.Host.DescribeScreens() + GuildTestHelpers.Errors(m_game));
            Assert.False(m_game.IsOpen("TaskHandinPanel"));
            m_game.Server.Broadcast(new GS2U_UpdateTask { m_info = new taskInfo { m_taskID = 8, m_curNumber = 2, m_maxNumber = 2 } });
            // Progress is set to 2 of 2 and then the task is deleted, which removes the row.
            m_game.Server.Command("GS2U_DeleteAcceptTask m_taskID=8"); // Mira takes the elixirs: the task is done
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find("TaskTipsPanel/Anchor/TaskRoot/8") == null, 5), GuildTestHelpers.Errors(m_game));
        }

        [Fact]
        public void UseATaskObject()
        {
            // Two lanterns at offsets (2, 3) and (7, 3) from the player. Both use id 3 but have
            // different codes.
            UnityEngine.Vector2 at = GameUtil.GetLocalPlayer().position2d; // the server places two lanterns for the task
            m_game.Server.Broadcast(new GS2U_TaskUseItemList { m_useItemlist = new System.Collections.Generic.List<MissionObjInfo> {
                new MissionObjInfo { m_code = 11701, m_id = 3, m_x = at.x + 2, m_y = at.y + 3 },
                new MissionObjInfo { m_code = 11702, m_id = 3, m_x = at.x + 7, m_y = at.y + 3 } } });
            // Usable objects are found by code under the scene's entity root, as NPCs are.
            string lantern = "[Scene]" + PelnoTra.WorldState.activeScene.name + "/[Entities]/UseableObject_11701";
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find(lantern) != null, 5), GuildTestHelpers.Errors(m_game));
            int mark = m_game.Mark();
            // Clicking the nearer lantern first walks there and then starts the use action.
            Assert.True(m_game.Host.Click(lantern)); // walk there and light it: the bar fills first
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("TaskActionUI"), 5), GuildTestHelpers.Errors(m_game));
            const string bar = "TaskActionUI/Anchor/Offset/ReadBar";
            // The bar must be seen active and below 1, which shows it filling over time rather
            // than appearing full.
            Assert.True(m_game.Host.RunUntil(() => { UnityEngine.GameObject b = m_game.Host.Find(bar); return b != null && b.activeInHierarchy && b.GetComponent<UIProgressBar>().value < 1f; }, 5), "the bar does not fill; " + GuildTestHelpers.Errors(m_game));
            Assert.True(m_game.WaitForClientMessage("U2GS_UseItemObj", mark), GuildTestHelpers.Errors(m_game));
            // Once the use message is sent, the bar must hide. A full bar left on screen fails
            // here.
            Assert.True(m_game.Host.RunUntil(() => !m_game.Host.Find(bar).activeInHierarchy, 5), "the full bar stays shown"); // the read over, the bar goes
            // The escort part of the same UI stays inactive for a plain object use.
            Assert.False(m_game.Host.Find("TaskActionUI/AnchorBottom/ProtectionTaskUI").activeSelf); // no escort: only the bar shows
            Assert.Contains("U2GS_UseItemObj m_code=11701", m_game.ServerLog.Substring(mark));
            GS2U_BroadcastDisapear gone = new GS2U_BroadcastDisapear(); // the lit lantern and the other one are taken away
            // Both lanterns are removed, and the test waits until the clicked one leaves the
            // scene.
            gone.m_code.AddRange(new ulong[] { 11701, 11702 });
            m_game.Server.Broadcast(gone);
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find(lantern) == null, 5), GuildTestHelpers.Errors(m_game));
        }

        /// <summary>The server's loop-task state: (task id, state) pairs, 0 doing, 1 done.</summary>
        private void LoopTasks(int state, params int[] idState)
        {
            // state is passed through as the message's top-level state. idState is read as (task
            // id, state) pairs, so it must have an even length, because an odd one makes idState[i
            // + 1] run past the end.
            GS2U_SyncStateLoopTask sync = new GS2U_SyncStateLoopTask { m_state = state };
            for (int i = 0; i < idState.Length; i += 2)
                sync.m_list.Add(new LoopTaskStateInfo { m_state = idState[i + 1], m_task = new taskInfo { m_taskID = idState[i], m_curNumber = 0, m_maxNumber = 3 } });
            m_game.Server.Broadcast(sync);
        }

        [Fact]
        public void GuildLoopTaskStars()
        {
            ToMap(1, 20, 20); // in town
            SendTasks();
            // Level 30, guild 7 and the guild form are set up before the loop task can be
            // requested from the guild panel.
            GuildTestHelpers.SetLevel(m_game, 30);
            m_game.Server.Broadcast(new GS2U_JoinGuild_Sync { m_guildID = 7, m_guildName = "Knights" });
            m_game.Server.Broadcast(new GS2U_OpenGuildForm { m_guildID = 7, m_guildName = "Knights", m_guildLevel = 1, m_guildTitle = 9, m_memberNumber = 3, m_maxMemberNumber = 20 });
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("MyGuildPanel"), 5), GuildTestHelpers.Errors(m_game));
            GuildTestHelpers.Click(m_game, "MyGuildPanel/BtnGH");
            // Sends wraps the confirm click and expects a RequestAcceptLoopTask request to come
            // out of it.
            GuildTestHelpers.Sends(m_game, "U2GS_RequestAcceptLoopTask", () => GuildTestHelpers.Click(m_game, "MessageBoxPanel/Anchor/Offset/Button"));
            m_game.Server.Broadcast(new GS2U_AcceptTask { m_info = new taskInfo { m_taskID = 102, m_curNumber = 0, m_maxNumber = 3 } });
            int mark = m_game.Mark();
            // Loop task 102 routes like other tasks: a transfer to map 2, then a walk to within 4
            // units of (60, 30).
            GuildTestHelpers.Click(m_game, "TaskTipsPanel/Anchor/TaskRoot/102"); // the patrol's wolves are in the meadow
            Assert.True(m_game.WaitForClientMessage("U2GS_TransferMap", mark), GuildTestHelpers.Errors(m_game));
            Assert.Contains("U2GS_TransferMap m_mapId=2", m_game.ServerLog.Substring(mark));
            PelnoTra.LocalPlayer hero = ToMap(2, 20, 20);
            Assert.True(m_game.Host.RunUntil(() => (hero.position2d - new UnityEngine.Vector2(60, 30)).magnitude < 4, 20), GuildTestHelpers.Errors(m_game) + " at " + hero.position2d);
            // The sync opens the task book on the guild page for the patrol, with 101 marked done
            // and 102 doing.
            LoopTasks(2, 101, 1, 102, 0); // one errand done, the patrol taken: the task book opens on it
            const string page = "TaskPanel/PanelOffset/Switch/Guild/RightBottom/TaskContent/";
            See(page + "honor", "Guild Patrol");
            See(page + "levelUpBtn/Label", "Add a star");
            See("TaskPanel/PanelOffset/Switch/Guild/Below/giveUpbtn/Label", "Give up");
            // The ten-loop strip shows the level's two reward items, each opening its tips.
            const string ten = "TaskPanel/PanelOffset/Switch/Guild/RightHead/RewardTen/Rewards/";
            // The ten-loop strip's path without its trailing slash is the strip itself, which must
            // be shown.
            Assert.True(m_game.Host.Find(ten.TrimEnd('/')).activeInHierarchy, GuildTestHelpers.Errors(m_game));
            string[] names = { "Experience Book", "Small Health Potion" };
            for (int i = 0; i < 2; i++)
            {
                // Each reward slot holds one child cell, clicked by that child's own name.
                Assert.Equal(1, m_game.Host.Find(ten + "Item" + i).transform.childCount);
                GuildTestHelpers.Click(m_game, ten + "Item" + i + "/" + m_game.Host.Find(ten + "Item" + i).transform.GetChild(0).name);
                // The predicate reads i during this RunUntil call, so it sees the current index.
                Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("ItemTips") && m_game.Label("ItemTips/Anchor/Offset/Top/Name") == names[i], 5), m_game.Host.DescribeScreens() + GuildTestHelpers.Errors(m_game));
                GuildTestHelpers.Click(m_game, "ItemTips/Anchor/Offset/ButtonClose");
            }
            // The third slot is empty, so the strip holds only the two rewards.
            Assert.Equal(0, m_game.Host.Find(ten + "Item2").transform.childCount);
            mark = m_game.Mark();
            GuildTestHelpers.Click(m_game, page + "refrashBtn"); // the day's free refresh
            Assert.True(m_game.WaitForClientMessage("U2GS_RequestOperateLoopTask", mark), GuildTestHelpers.Errors(m_game));
            // The first refresh request carries the FreeRefrash operation for task 102.
            Assert.Contains("m_opType=" + (int)eGuildTaskOperateType.FreeRefrash + " m_taskID=102", m_game.ServerLog.Substring(mark));
            GuildTestHelpers.Click(m_game, page + "refrashBtn"); // again at once: the refresh cools down
            // A second press straight away sends nothing new. Its cooldown text is searched for in
            // the screen description, with a limit of 1.
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.DescribeScreens().Contains("Refreshing too fast; try again in a moment."), 1), m_game.Host.DescribeScreens());
            GuildTestHelpers.Click(m_game, page + "levelUpBtn");
            See("MessageBoxPanel/Anchor/Offset/Label", "Raise the task one star for 20 diamonds?");
            mark = m_game.Mark();
            GuildTestHelpers.Click(m_game, "MessageBoxPanel/Anchor/Offset/Button");
            Assert.True(m_game.WaitForClientMessage("U2GS_RequestOperateLoopTask", mark), GuildTestHelpers.Errors(m_game));
            // Confirming the box sends the LevelUp operation for task 102.
            Assert.Contains("m_opType=" + (int)eGuildTaskOperateType.LevelUp + " m_taskID=102", m_game.ServerLog.Substring(mark));
            // The star list has one child besides the stars: 3 children minus 1 gives the two
            // stars.
            Assert.Equal(2, m_game.Host.Find(page + "honor/itemList").transform.childCount - 1); // two stars
            m_game.Server.Command("GS2U_DeleteAcceptTask m_taskID=102"); // the server swaps in the three-star errand
            m_game.Server.Broadcast(new GS2U_AcceptTask { m_info = new taskInfo { m_taskID = 101, m_curNumber = 0, m_maxNumber = 3 } });
            LoopTasks(3, 101, 0);
            See(page + "honor", "Guild Supplies");
            // After the swap to task 101, the list must reach 4 children, which is three stars.
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find(page + "honor/itemList").transform.childCount - 1 == 3, 5), GuildTestHelpers.Errors(m_game));
            GuildTestHelpers.Click(m_game, "TaskPanel/PanelOffset/Bg/Close");
            m_game.Server.Command("GS2U_DeleteAcceptTask m_taskID=101");
            // Guild id 0 takes the player out of the guild, and level 1 with the move to town
            // undoes the rest of the setup.
            m_game.Server.Broadcast(new GS2U_JoinGuild_Sync { m_guildID = 0 });
            GuildTestHelpers.SetLevel(m_game, 1);
            ToMap(1, 20, 20); // back where a new hero starts
        }
    }
}
