/*
 * Drives the game's daily-activity screens end to end against a running client: each xUnit fact
 * scripts server messages through the fixture's fake server, clicks UI paths, and asserts on
 * labels, active objects and the messages the client logs as sent. All facts share one fixture, so
 * each one mostly starts and ends with Home to close screens left behind. Helpers carry the common
 * steps: Counts pushes daily counters and waits for them, Row finds a daily-list row by its name
 * label, See and Tip poll for text, and ToMap moves the player and waits for the new scene. Mark
 * with ServerLog.Substring limits a check to messages logged after a point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Network.Messages;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// In xUnit, tests in the same collection share one GameFixture instance and run one after
    /// another, so each fact here sees whatever client state, level, map and open screens the
    /// previous fact left.
    /// </summary>
    [Collection("game")]
    public class DailyTests
    {
        /// <summary>
        /// The one fixture for the whole collection: it holds the client host, the fake server, the
        /// server log and the error list that every helper below reads.
        /// </summary>
        private readonly GameFixture m_game;

        /// <summary>
        /// xUnit builds a new DailyTests for every fact, so this constructor runs before each test,
        /// not once.
        /// </summary>
        public DailyTests(GameFixture game)
        {
            m_game = game;
            // Runs before the wait below, so the helper's setup happens whether or not a hero is
            // already placed in the world.
            GuildTestHelpers.Begin(game);
            // After another test's map change the world is entered before the hero is placed on it.
            Assert.True(m_game.Host.RunUntil(() => GameUtil.GetLocalPlayer() != null, 10), m_game.Host.DescribeScreens());
        }

        /// <summary>
        /// Callers pass the name of the message the action should make the client send, for example
        /// Sends("U2GS_EnterCopyMap", () =&gt; Click(map + "btn")); the check itself is left to the
        /// helper.
        /// </summary>
        private void Sends(string message, Action act)
        {
            GuildTestHelpers.Sends(m_game, message, act);
        }

        /// <summary>
        /// Thin wrapper that binds the fixture. The few steps that call m_game.Host.Click directly
        /// do so where they need its bool result or want no wrapping around the click.
        /// </summary>
        private void Click(string path)
        {
            GuildTestHelpers.Click(m_game, path);
        }

        /// <summary>
        /// The scenes Home leaves open, matched against the exact runtime type name of each scene;
        /// any other scene, however it was opened, gets closed.
        /// </summary>
        private static readonly string[] WorldScreens = { "MainPanel", "HUDPanel", "ForceChangePanel", "TaskTipsPanel", "TeamFasterPanel" };

        /// <summary>Closes what an earlier test left open (or hidden), so the test starts on the main screen.</summary>
        private void Home()
        {
            // Iterates a copy of the manager's list because CloseScene runs inside the loop;
            // enumerating the manager's own list while scenes are closed could disturb the
            // enumeration.
            foreach (UIScene scene in new List<UIScene>(Common.UIManager.Instance.scenes))
            {
                // Null entries are skipped. Array.IndexOf returns -1 for a name not in
                // WorldScreens, so only screens outside the main-world set are closed.
                if (scene != null && Array.IndexOf(WorldScreens, scene.GetType().Name) < 0) Common.UIManager.Instance.CloseScene(scene, true);
            }
            // Two frames let the closes take effect before the caller clicks into the main screen.
            m_game.Host.Frames(2);
        }

        private void See(string path, string text)
        {
            // Polls up to 5 for the label to read exactly the text; the comparison is ordinal
            // string equality, so a trailing space or different case counts as a miss.
            bool seen = m_game.Host.RunUntil(() => m_game.Label(path) == text, 5);
            // On a miss the path is dumped before the assert throws, so the dump's output comes
            // ahead of the failure message.
            if (!seen) GuildTestHelpers.Dump(m_game, path);
            // The failure message reads the label again after the wait, so it shows the last text
            // seen, then the game errors and the open screens.
            Assert.True(seen, path + " shows \"" + m_game.Label(path) + "\", not \"" + text + "\"; errors:\n" + GuildTestHelpers.Errors(m_game) + "\nscreens:\n" + m_game.Host.DescribeScreens());
        }

        /// <summary>
        /// Takes flat triples (counter type, id, value). The length must be a nonzero multiple of
        /// three: a partial triple indexes past the end in the loop, and an empty call fails at
        /// typeIdValue[n - 3].
        /// </summary>
        private void Counts(params int[] typeIdValue)
        {
            GS2U_SendPlayerDailyCountList list = new GS2U_SendPlayerDailyCountList();
            // Each pass reads one triple: i, i + 1 and i + 2, so Counts(1, 2003, 1, 106, 2003, 1)
            // builds two entries, (1, 2003, 1) and (106, 2003, 1).
            for (int i = 0; i < typeIdValue.Length; i += 3)
                list.m_playerDailyCountList.Add(new PlayerDailyCount { m_dailyType = (uint)typeIdValue[i], m_dailyID = typeIdValue[i + 1], m_dailyValue = typeIdValue[i + 2] });
            // All entries go out in one list message, so the client applies them together.
            m_game.Server.Broadcast(list);
            // n is captured so the lambda below reads the last triple only.
            int n = typeIdValue.Length;
            // Waits only on the last triple, on the assumption that the earlier ones in the same
            // message are applied by then. For the call above it polls until
            // GetDailyCounter((TDailyCounter)106, 2003) returns 1.
            Assert.True(m_game.Host.RunUntil(() => Daily.DailyManager.Instance.GetDailyCounter((Daily.TDailyCounter)typeIdValue[n - 3], typeIdValue[n - 2]) == typeIdValue[n - 1], 5));
        }

        private void OpenDaily()
        {
            // The daily list is opened from the main screen's top-right button, so callers run
            // Home first to have the main screen on top.
            Click("MainPanel/TopRight/PlayMethod");
        }

        /// <summary>
        /// Path prefix of the daily list's instantiated row container; Unity names an instantiated
        /// copy with a "(Clone)" suffix. The trailing slash lets callers append child names
        /// directly.
        /// </summary>
        private const string DailyList = "NewDailyPanel/PanelOffset/daily/DailyList(Clone)/";

        [Fact]
        public void DailyListJoin()
        {
            // Starts from the main screen so the PlayMethod button is clickable.
            Home();
            Counts(1, 2003, 1, 106, 2003, 1); // one entry of the exp map used, one bought (counter 106, as the copy screens read it)
            OpenDaily();
            // Row returns the path with its trailing slash, so "times/playCount/value" and "btn"
            // can be appended directly.
            string map = Row("Exp Map");
            // The counter set just above must already be applied, since Counts waited for it
            // before the list opened.
            See(map + "times/playCount/value", "3/4");
            See("NewDailyPanel/PublicUI/TopLeft/PageName", "Daily");
            See("NewDailyPanel/PublicUI/TogglesOffset/Toggles/2/Name", "Limited");
            // The template sits among the rows but must stay inactive; an active template would
            // show an extra blank row.
            Assert.False(m_game.Host.Find(DailyList + "tmp").activeSelf); // the row template stays hidden
            // Only the row's existence is checked here; Row fails the test itself when no row has
            // that name.
            Assert.NotNull(Row("Exp Copy"));
            // Lit counts rows whose "select" child is active; summing both grids checks exactly
            // one lit row across the daily and athletics lists.
            Assert.Equal(1, Lit(DailyList + "dailys/grid") + Lit(DailyList + "athletics/grid")); // the activity shown alone is lit
            // Joining from the row's own button is expected to send the enter request without an
            // intermediate screen.
            Sends("U2GS_EnterCopyMap", () => Click(map + "btn"));
            Home();
            // The level is saved here and restored further down, because the level change below is
            // visible to every later test in the collection.
            int level = GameUtil.GetLocalPlayer().GetProp_Level();
            // Level 12 is high enough for both timed activities checked below to list.
            GuildTestHelpers.SetLevel(m_game, 12); // the timed activities that run, each with its "open" badge
            // Runs phase 1, then phase 0. Each pass waits for the DailyManager to hold the phase
            // before opening the list, so the list is built from the new state.
            for (int phase = 1; phase >= 0; phase--) // the server opens the dance, then ends it: its row goes
            {
                // Server.Command takes the message in its "Name field=value" text form; here it
                // sets activity 22's phase.
                m_game.Server.Command("GS2U_ActivityState m_activityID=22 m_phase=" + phase);
                // Waits on the manager's state, not the UI, so the check after the list opens is
                // not racing the message.
                Assert.True(m_game.Host.RunUntil(() => Daily.DailyManager.Instance.GetActivityState((Daily.ActivityType)22).m_phase == phase, 5));
                OpenDaily();
                Click("NewDailyPanel/PublicUI/TogglesOffset/Toggles/2");
                // Badges joins "row badge,badge" per active row with "; ". With phase 1 both rows
                // show badge "1"; with phase 0 only the BattleRoyale row is left.
                Assert.True(m_game.Host.RunUntil(() => Badges() == (phase == 1 ? "BattleRoyale 1; SquareDance 1" : "BattleRoyale 1"), 5), Badges() + GuildTestHelpers.Errors(m_game));
                Home();
            }
            // After this, no timed activity remains open, so the Limited tab is expected to list
            // none.
            m_game.Server.Command("GS2U_ActivityState m_activityID=25 m_phase=0"); // the battle royale ends too: the tab is empty, Join does nothing
            // Activity 25 is confirmed closed in the manager before the tab opens.
            Assert.True(m_game.Host.RunUntil(() => Daily.DailyManager.Instance.GetActivityState((Daily.ActivityType)25).m_phase == 0, 5));
            OpenDaily();
            Click("NewDailyPanel/PublicUI/TogglesOffset/Toggles/2");
            // An empty string means no active row under the grid at all.
            Assert.True(m_game.Host.RunUntil(() => Badges() == "", 5), Badges());
            // Both positions are taken before the click: the error count for ErrorsSince and the
            // log position for the Substring check.
            int errors = m_game.GameErrors.Length, mark = m_game.Mark();
            // Host.Click is used directly so the Join click is made with no expected message.
            m_game.Host.Click("NewDailyPanel/PanelOffset/limit/LimitList(Clone)/awards/btn");
            m_game.Host.Frames(10);
            // An empty string means no game error was logged after the click.
            Assert.Equal("", m_game.ErrorsSince(errors));
            // Every log line after the mark that contains "-> " fails the test unless it is a
            // heartbeat, so the Join button must send nothing.
            Assert.DoesNotContain(m_game.ServerLog.Substring(mark).Split('\n'), l => l.Contains("-> ") && !l.Contains("-> U2GS_HeartBeat "));
            Home();
            // Both activities are reopened and the level restored before the next section, so it
            // starts from the same state as the earlier part of this test.
            m_game.Server.Command("GS2U_ActivityState m_activityID=25 m_phase=1");
            m_game.Server.Command("GS2U_ActivityState m_activityID=22 m_phase=1"); // the dance open again, as the table has it
            // Puts back the level saved above, for the tests that follow.
            GuildTestHelpers.SetLevel(m_game, level);

            // The server ends the battle royale while its row is picked: Join tells its times, not a level, and sends nothing.
            OpenDaily();
            // Opens the Limited tab, the third toggle, indexed 2.
            Click("NewDailyPanel/PublicUI/TogglesOffset/Toggles/2");
            // Picks the BattleRoyale row by clicking its background, so the Join button acts on
            // that activity.
            Click("NewDailyPanel/PanelOffset/limit/LimitList(Clone)/dailys/grid/BattleRoyale/BG");
            // The activity is ended after it was picked, so the picked row is now for a closed
            // activity.
            m_game.Server.Command("GS2U_ActivityState m_activityID=25 m_phase=0");
            // Waits on DailyServerActive, the same check the Join path is expected to make, before
            // clicking.
            Assert.True(m_game.Host.RunUntil(() => !Daily.DailyManager.DailyServerActive(Daily.DailyType.BattleRoyale), 5));
            // Log position taken before the click so only messages caused by this Join are
            // checked.
            int closed = m_game.Mark();
            // Join on a closed activity is expected to show its opening times, checked by the Tip
            // below.
            Click("NewDailyPanel/PanelOffset/limit/LimitList(Clone)/awards/btn");
            // Tip matches the whole quoted text, so the trailing space has to be part of the
            // expected string.
            Tip("Open: Daily 00:00-23:59. "); // its sessions (the text leaves a space for a next line)
            // Neither the sign-up request nor the enter request may appear after the mark.
            Assert.False(m_game.ServerLog.Substring(closed).Contains("-> U2GS_AliveMaxForce") || m_game.ServerLog.Substring(closed).Contains("-> U2GS_EnterCopyMap"));
            m_game.Server.Command("GS2U_ActivityState m_activityID=25 m_phase=1"); // open again, as the table has it
            // The activity is reopened and confirmed active, leaving the shared state as the next
            // test expects it.
            Assert.True(m_game.Host.RunUntil(() => Daily.DailyManager.DailyServerActive(Daily.DailyType.BattleRoyale), 5));
            Home();
        }

        /// <summary>Each timed activity's row with the state badge it shows.</summary>
        private string Badges()
        {
            // For each active row under the grid it writes the row's name, a space and the names
            // of the active children of its "Type" child, comma-joined. A row with no "Type" child
            // falls back to an empty sequence, so it still appears, as "Name " with a trailing
            // space.
            return string.Join("; ", m_game.Host.Find("NewDailyPanel/PanelOffset/limit/LimitList(Clone)/dailys/grid").transform.Cast<UnityEngine.Transform>().Where(r => r.gameObject.activeSelf).Select(r => r.name + " " + string.Join(",", (r.Find("Type")?.Cast<UnityEngine.Transform>() ?? Enumerable.Empty<UnityEngine.Transform>()).Where(b => b.gameObject.activeSelf).Select(b => b.name))));
        }

        /// <summary>The rows of a list whose select mark is lit.</summary>
        private int Lit(string grid)
        {
            // Counts only active rows whose "select" child exists and is active. The null test
            // comes first, so a row with no select child is skipped, not thrown on.
            return m_game.Host.Find(grid).transform.Cast<UnityEngine.Transform>().Count(r => r.gameObject.activeSelf && r.Find("select") != null && r.Find("select").gameObject.activeSelf);
        }

        /// <summary>The path of the daily list's row that shows this activity.</summary>
        private string Row(string name)
        {
            // Null means no match yet; the poll below stops once it is set.
            string row = null;
            // RunUntil repeats the whole scan up to 5, which covers a list still being filled when
            // the screen opens.
            m_game.Host.RunUntil(() =>
            {
                // Scans rows 0 to 19 of both grids; a row past index 19 is not found.
                for (int i = 0; i < 20 && row == null; i++)
                {
                    // Rows are addressed by index as their object names, "dailys/grid/0" and so
                    // on.
                    if (m_game.Label(DailyList + "dailys/grid/" + i + "/name") == name) row = DailyList + "dailys/grid/" + i + "/";
                    // Both grids are checked at the same index before the loop stops, so if both
                    // match at one index the athletics row wins.
                    if (m_game.Label(DailyList + "athletics/grid/" + i + "/name") == name) row = DailyList + "athletics/grid/" + i + "/";
                }
                // True ends the poll early.
                return row != null;
            }, 5);
            // The path returned ends with "/" so callers append child names.
            if (row != null) return row;
            // Assert.Fail throws, so a missing row ends the test with the open screens and game
            // errors in the message.
            Assert.Fail("no row " + name + "; screens:\n" + m_game.Host.DescribeScreens() + GuildTestHelpers.Errors(m_game));
            // Reached only if Assert.Fail returns; it is there so every path returns a value.
            return null;
        }

        /// <summary>
        /// Sets one base property on the local player the way the server would, then waits for the
        /// client's stored value to match.
        /// </summary>
        private void SetProp(RolebaseAttribute prop, int value)
        {
            // Addressed by the local player's code, so the sync applies to the hero.
            GS2U_PropSync sync = new GS2U_PropSync { m_code = GameUtil.GetLocalPlayer().code };
            // The enum value is cast to int as the property type id.
            sync.m_props.Add(new PropSyncItem { m_type = (int)prop, m_value = value });
            m_game.Server.Broadcast(sync);
            // Polls the persistent props through GetBaseProp<int>; the same value is compared, so
            // a value the client clamps or rejects fails the test.
            Assert.True(m_game.Host.RunUntil(() => PelnoTra.LPersistentData.props.GetBaseProp<int>(prop) == value, 5));
        }

        [Fact]
        public void DailyCopyEnterAndBuy()
        {
            Home();
            // Gold is set so the purchase below can be paid.
            SetProp(RolebaseAttribute.Gold, 100);
            OpenDaily();
            // Row is searched only after the list is open; the row's "btn" opens the entry screen
            // instead of entering at once.
            Click(Row("Exp Copy") + "btn");
            See("DailyEnterPanel/PublicUI/TopLeft/PageName", "Exp Copy");
            // Entry count as used-of-total; BuyCount holds purchases left.
            See("DailyEnterPanel/PanelOffset/Bottom1/Count/Label", "2/2");
            See("DailyEnterPanel/PanelOffset/Bottom1/Count/BuyCount", "2");
            See("DailyEnterPanel/PanelOffset/Bottom1/Des/Label", "Layer 1; next layer: none (top layer).");
            Assert.False(m_game.Host.Find("DailyEnterPanel/PanelOffset/Bottom2").activeSelf); // the other kinds' pages stay hidden
            // The add button asks to buy an entry through a message box.
            Click("DailyEnterPanel/PanelOffset/Bottom1/Count/AddBtn");
            See("MessageBoxPanel/Anchor/Offset/Label", "Buy one more entry for 10 gold? Purchases left today: 2.");
            // Confirming the box is expected to send the buy request.
            Sends("U2GS_buy_action_count", () => Click("MessageBoxPanel/Anchor/Offset/Button"));
            // Waits on the last triple, counter 106 for 2004 reaching 1. Afterwards Count reads
            // 3/3 and BuyCount 1 where they read 2/2 and 2, so one bought entry adds one to both
            // sides and takes one purchase away.
            Counts(1, 2004, 0, 106, 2004, 1); // the server counts the entry bought: the open screen redraws
            // The entry screen stays open, so it must redraw on the counter message alone.
            See("DailyEnterPanel/PanelOffset/Bottom1/Count/Label", "3/3");
            See("DailyEnterPanel/PanelOffset/Bottom1/Count/BuyCount", "1");
            // The single-player enter sends the enter request from the entry screen.
            Sends("U2GS_EnterCopyMap", () => Click("DailyEnterPanel/PanelOffset/Bottom1/Single"));
            // Row is looked up again because the list behind the entry screen rebuilt; a path kept
            // from earlier could point to a stale row.
            See(Row("Exp Copy") + "times/playCount/value", "3/3"); // the daily list under it redrew too
            Home();
        }

        [Fact]
        public void GuardGoddessEnterAndBuy()
        {
            Home();
            SetProp(RolebaseAttribute.Gold, 100);
            // The counters are set before the list opens, so the goddess screen starts from both
            // entries used and none bought.
            Counts(1, 2005, 2, 106, 2005, 0); // both entries of the day used, none bought
            OpenDaily();
            // The row's button opens the goddess screen, not the generic entry screen.
            Click(Row("Guard Goddess") + "btn");
            // 0/2 with two used and none bought; the screen shows entries left, not used.
            See("GuardGoddessPanel/PanelOffset/Time", "Entries left today: 0/2");
            Assert.Contains("\"Normal: Goddess Shrine\"", m_game.Host.DescribeScreens());
            Assert.Contains("\"Hard: Goddess Shrine\"", m_game.Host.DescribeScreens());
            // The row template, filled with the last row's words, is not seen; the rows the carousel lays out are.
            Assert.Equal(0f, m_game.Host.Find("GuardGoddessPanel/PanelOffset/Item").GetComponent<UIWidget>()?.alpha ?? 1f);
            // Counts toggles under the carousel whose widget alpha is above zero, that is, the
            // rows it laid out and shows; two are expected, one per difficulty.
            Assert.Equal(2, m_game.Host.Find("GuardGoddessPanel/PanelOffset/List/Offset").GetComponentsInChildren<UIToggle>().Count(r => r.GetComponent<UIWidget>().alpha > 0));
            See("GuardGoddessPanel/PanelOffset/ButtonOpen/Label", "Buy entries");
            // With no entries left, the open button reads "Buy entries" and starts a purchase.
            Click("GuardGoddessPanel/PanelOffset/ButtonOpen");
            See("MessageBoxPanel/Anchor/Offset/Label", "Buy one more entry for 10 gold? Purchases left today: 2.");
            Sends("U2GS_buy_action_count", () => Click("MessageBoxPanel/Anchor/Offset/Button"));
            // A single triple, so Counts waits directly on counter 106 for 2005 reaching 1; the
            // left count goes from 0/2 to 1/2 without reopening the screen.
            Counts(106, 2005, 1); // the server counts the entry bought: the open screen redraws
            See("GuardGoddessPanel/PanelOffset/Time", "Entries left today: 1/2");
            // Closing and reopening shows the screen builds from counters on open too, not only on
            // updates.
            Home();
            // Used 1 and bought 1; reopened, the screen shows 2/2 left.
            Counts(1, 2005, 1, 106, 2005, 1);
            OpenDaily();
            Click(Row("Guard Goddess") + "btn");
            See("GuardGoddessPanel/PanelOffset/Time", "Entries left today: 2/2");
            // Picking the Hard row moves the pick there: one row lit, and Enter asks for its map.
            UnityEngine.GameObject rows = m_game.Host.Find("GuardGoddessPanel/PanelOffset/List/Offset");
            // The row has no fixed path, so the label with the Hard text is found and OnClick is
            // sent to its parent, the row, through UICamera.Notify as a tap would.
            UICamera.Notify(rows.GetComponentsInChildren<UILabel>().First(l => l.text == "Hard: Goddess Shrine").transform.parent.gameObject, "OnClick", null);
            // Two frames for the toggle change to settle before counting.
            m_game.Host.Frames(2);
            // Exactly one toggle is on after the pick, so the earlier pick was cleared.
            Assert.Equal(1, rows.GetComponentsInChildren<UIToggle>().Count(t => t.value));
            int mark = m_game.Mark();
            Sends("U2GS_EnterCopyMap", () => Click("GuardGoddessPanel/PanelOffset/ButtonOpen"));
            // The enter request must name the Hard map, proving the open button follows the pick.
            Assert.Contains("m_copyMapID=2006", m_game.ServerLog.Substring(mark));
            // The fail message needs no fields; its arrival alone opens the result screen.
            m_game.Server.Broadcast(new GS2U_CopymapFailed()); // the goddess falls: the result says so and leaves
            See("GoddessCopyResultPanel/Anchor/Title", "Copy failed");
            See("GoddessCopyResultPanel/Anchor/BtnQuit/Label", "Leave");
            // Leaving from the result screen sends the leave request.
            Sends("U2GS_LeaveCopyMap", () => Click("GoddessCopyResultPanel/Anchor/BtnQuit"));
            Home();
        }

        /// <summary>
        /// Path prefix shared by the trials checks; "Atrribute" is the object's name as spelled in
        /// the scene.
        /// </summary>
        private const string Trials = "BraveTrialsPanel/PanelOffset/Offset/";

        /// <summary>A rankings button: the rankings open on the activity's tab, ask for its list and show the server's two entries.</summary>
        private void Ranks(string button, int type, string tab, string shown)
        {
            // Clicking the rankings button must send the request with this activity's rank type.
            Sends("U2GS_RequestRank m_type=" + type, () => Click(button));
            // SingleOrDefault returns null when no tab is on and throws when more than one is, so
            // both cases fail the test.
            UIToggle lit = m_game.Host.Find("RankPanel/PublicUI/TogglesOffset/Toggles").GetComponentsInChildren<UIToggle>().SingleOrDefault(t => t.value);
            // The lit tab's "Name" label must read the activity's tab name.
            Assert.True(lit != null && lit.transform.Find("Name").GetComponent<UILabel>().text == tab, "no " + tab + " tab lit; errors:\n" + GuildTestHelpers.Errors(m_game));
            // The reply uses the same type, narrowed to a byte as the message field takes it.
            GS2U_SendRank rank = new GS2U_SendRank { m_type = (byte)type };
            rank.m_datas.Add(new RankInfo { m_rankSort = 1, m_name = "Ann", m_roleID = 901, m_rankValue1 = 3, m_rankValue2 = 45, m_career = 101, m_race = 1, m_sex = 0 });
            rank.m_datas.Add(new RankInfo { m_rankSort = 2, m_name = "Bob", m_roleID = 902, m_rankValue1 = 2, m_rankValue2 = 80, m_career = 101, m_race = 1, m_sex = 1 });
            // Two entries in rank order; shown is the expected text of the rows they produce.
            m_game.Server.Broadcast(rank);
            // The grid is fetched once after the broadcast; it must already exist by then.
            UnityEngine.Transform grid = m_game.Host.Find("RankPanel/PanelOffset/Rank/List/Grid").transform;
            // Builds one string per active row from its Name, Bg/Power and Value labels,
            // space-separated, rows joined by "; ", so the expected text fixes both order and
            // format.
            Func<string> rows = () => string.Join("; ", Enumerable.Range(0, grid.childCount).Select(i => grid.GetChild(i)).Where(r => r.gameObject.activeSelf)
                .Select(r => r.Find("Name").GetComponent<UILabel>().text + " " + r.Find("Bg/Power").GetComponent<UILabel>().text + " " + r.Find("Value").GetComponent<UILabel>().text));
            // Up to 15 to cover the list building; the failure message shows the rows as last
            // read.
            Assert.True(m_game.Host.RunUntil(() => rows() == shown, 15), "rows: " + rows() + "; errors:\n" + GuildTestHelpers.Errors(m_game));
            // No logged error may name the rankings screen.
            Assert.DoesNotContain("RankPanel", GuildTestHelpers.Errors(m_game));
        }

        /// <summary>Opens the brave trials from the daily list; the server answers the floors.</summary>
        private void OpenTrials(int cur, int record, int maxReward)
        {
            // Each trials test starts from the main screen, opens the list, raises power and opens
            // the trials.
            Home();
            OpenDaily();
            // Power 1000 puts the hero above the floors' recommended power, which the hint text
            // reports.
            SetProp(RolebaseAttribute.PriProp_PlayerForce, 1000); // above the floors' recommended power
            // The trials button must ask the server for the trial state before showing anything.
            Sends("U2GS_WarriorTrialInit", () => Click(Row("Brave Trials") + "btn"));
            // Only cur, record and maxReward vary per caller; max 2 floors, one try used and 30
            // coins are fixed.
            m_game.Server.Broadcast(new GS2U_InitWarriorTrialAck { m_cur = cur, m_record = record, m_max = 2, m_maxReward = maxReward, m_curCount = 1, m_coin = 30 });
        }

        [Fact]
        public void BraveTrialsChallenge()
        {
            // Current floor 2, best 2, no first-kill award claimed.
            OpenTrials(2, 2, 0);
            See(Trials + "LeftPanel/Atrribute/List/0/Value", "2/2");
            // With the current floor at 2 the time reads 02:30; with floor 1 it reads 02:05, so
            // the label follows the current floor.
            See(Trials + "RightPanel/time/value", "02:30");
            See("BraveTrialsPanel/PublicUI/TopLeft/PageName", "Trials");
            See(Trials + "LeftPanel/BOSSname", "Goblin King (first-kill award)");
            See(Trials + "LeftPanel/Hint/text0", "Your power is above the recommended power.");
            // Floor 2's reward list has two entries.
            Assert.Equal(2, m_game.Host.Find(Trials + "RightPanel/Reward").transform.childCount);
            Assert.Equal("Challenge", m_game.Label(Trials + "RightPanel/Atrribute/btnCheckPoint/Label"));
            // Challenge sends the begin request.
            Sends("U2GS_BeginWarriorTrial", () => Click(Trials + "RightPanel/Atrribute/btnCheckPoint"));
            // Power 0 drops the hero below floor 2's recommended power.
            SetProp(RolebaseAttribute.PriProp_PlayerForce, 0); // a new role's power: below floor 2's 600
            // The same ack again, without maxReward, so the screen redraws from the new power.
            m_game.Server.Broadcast(new GS2U_InitWarriorTrialAck { m_cur = 2, m_record = 2, m_max = 2, m_curCount = 1, m_coin = 30 });
            // Same label as before, now with the below-power wording.
            See(Trials + "LeftPanel/Hint/text0", "Your power is below the recommended power.");
            // Rank type 10 is expected to light the Trials tab.
            Ranks(Trials + "RightPanel/btnTheCharts", 10, "Trials", "Ann Record Floor 3, 45 s; Bob Record Floor 2, 80 s");
            Home();
        }

        [Fact]
        public void BraveTrialsFirstKillAndSweep()
        {
            // Current floor 1, best 2, no first kill claimed yet.
            OpenTrials(1, 2, 0);
            // The first-kill popup waits for its icon: a tap opens it with the floor's awards.
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(Trials + "RightPanel/time/value") == "02:05", 5));
            // The popup must stay hidden until its icon is tapped. "Frist" below is the object's
            // name as it stands.
            Assert.False(m_game.Host.Find(Trials + "MAPInfoBasePanel/FirstAward").activeSelf);
            // The tap on the icon opens the first-kill popup.
            Click(Trials + "LeftPanel/Frist/sprite");
            See(Trials + "MAPInfoBasePanel/FirstAward/Label", "First kill of floor 1");
            Assert.Equal("Claim", m_game.Label(Trials + "MAPInfoBasePanel/FirstAward/Get/Label"));
            // More than one child under Award, so the floor's awards are listed.
            Assert.True(m_game.Host.Find(Trials + "MAPInfoBasePanel/FirstAward/Award").transform.childCount > 1);
            // Claim sends the first-kill reward request.
            Sends("U2GS_WarriorFirstKillReward_Request", () => Click(Trials + "MAPInfoBasePanel/FirstAward/Get"));
            // The ack with maxReward 1 marks floor 1 claimed, so the popup moves on to floor 2.
            m_game.Server.Broadcast(new GS2U_WarriorFirstKillReward_Ack { m_isOK = true, m_maxReward = 1 });
            See(Trials + "MAPInfoBasePanel/FirstAward/Label", "First kill of floor 2");
            // The claimed awards open the item show screen.
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("ItemShowPanel"), 5), GuildTestHelpers.Errors(m_game));
            // A few frames for its grid to lay out its items.
            m_game.Host.Frames(3);
            Assert.True(m_game.Host.Find("ItemShowPanel/Grid/Item10001") != null, m_game.Host.DescribeScreens());
            Assert.True(m_game.Host.Find("ItemShowPanel/Grid/Item10002") != null, GuildTestHelpers.Errors(m_game) + m_game.Host.DescribeScreens());
            // Tapping the background closes the item show.
            Click("ItemShowPanel/Bg");
            foreach (Goods.ContainerType bag in new[] { Goods.ContainerType.Item_Location_Bag, Goods.ContainerType.Item_Location_Equip_Bag })
                m_game.Server.Broadcast(new GS2U_InitItem { m_bagType = (int)bag, m_maxNum = 40, m_openNum = 40 }); // room for the sweep's loot
            // Sweep is offered on the trials screen.
            Assert.Equal("Sweep", m_game.Label(Trials + "RightPanel/Atrribute/btnSweepCheckPoint/Label"));
            // The first tap opens the clear screen, not the sweep itself.
            Click(Trials + "RightPanel/Atrribute/btnSweepCheckPoint");
            See("CopyClearPanel/Anchor/Offset/Title/Label", "Trial Tower");
            Assert.Equal("Sweep", m_game.Label("CopyClearPanel/Anchor/Offset/warriortrialBtn/btnSweep/Label"));
            int sweep = m_game.Mark();
            // The clear screen's sweep button sends the sweep request.
            Sends("U2GS_SweepWarriorTrial", () => Click("CopyClearPanel/Anchor/Offset/warriortrialBtn/btnSweep"));
            Assert.Contains("m_mapID=210", m_game.ServerLog.Substring(sweep)); // the floor's map, as a byte carries it
            // A result that comes back later than the loop's 0.1 s step still leads on to the next floor.
            m_game.Host.Seconds(0.5f);
            // The auto-deal ack for copy 210 is expected to make the client send the next sweep
            // request; it comes half a second after the sweep started.
            Sends("U2GS_SweepWarriorTrial", () => m_game.Server.Broadcast(new GS2U_RequestAutoDealAck { m_copyMapID = 210, m_isSuccess = true }));
            // Success with the current floor at 2 moves the time label to floor 2's 02:30.
            m_game.Server.Broadcast(new GS2U_SweepWarriorTrialSuccess { m_cur = 2, m_record = 2, m_coin = 40 });
            See(Trials + "RightPanel/time/value", "02:30");
            Home();
        }

        /// <summary>Waits for a floating tip (or any screen text) that reads so.</summary>
        private void Tip(string text)
        {
            // DescribeScreens quotes each text, so wrapping the text in quotes matches a whole
            // label, not part of a longer one.
            bool seen = m_game.Host.RunUntil(() => m_game.Host.DescribeScreens().Contains("\"" + text + "\""), 5);
            // On failure the message lists the game errors and every open screen's texts.
            Assert.True(seen, "no tip \"" + text + "\"; errors:\n" + GuildTestHelpers.Errors(m_game) + "\nscreens:\n" + m_game.Host.DescribeScreens());
        }

        [Fact]
        public void BraveTrialsFloors()
        {
            Home();
            // Mission 1 with 120 seconds opens the countdown on floor 1.
            m_game.Server.Command("GS2U_InitWarriorTrialMissionInfo m_missionID=1 m_time=120"); // the first floor starts
            // Path prefix of the countdown panel's score block.
            const string count = "WarriorTrialCountdownPanel/Anchor/Score/";
            See(count + "Schedule", "Floor 1");
            // A success on the first floor asks whether to go on.
            m_game.Server.Command("GS2U_WarriorTrialSuccess m_result=true");
            See("ConfirmPanel/LblDesc", "Floor cleared! Go on to the next floor?");
            // No leaves the copy instead of going on.
            Sends("U2GS_LeaveCopyMap", () => Click("ConfirmPanel/BtnNo"));
            // In the trial's copy (210) OK lifts the floor's platform and asks for the next floor.
            m_game.Server.Command("Any_ChangeMap m_mapId=210 m_x=20 m_y=20 m_lineID=1");
            // Waits up to 15 for the world to be entered on map 210 with a local player; the
            // arguments differ from ToMap only in order.
            Assert.True(m_game.Host.RunUntil(() => m_game.InWorld && PelnoTra.WorldState.activeScene.mapId == 210 && GameUtil.GetLocalPlayer() != null, 15));
            // The floor starts again, now inside copy 210.
            m_game.Server.Command("GS2U_InitWarriorTrialMissionInfo m_missionID=1 m_time=120");
            See(count + "Schedule", "Floor 1");
            m_game.Server.Command("GS2U_WarriorTrialSuccess m_result=true");
            See("ConfirmPanel/LblDesc", "Floor cleared! Go on to the next floor?");
            // Log position taken before OK so the wait below sees only this click's messages.
            int mark = m_game.Mark();
            // Inside copy 210, OK asks for the next floor.
            Click("ConfirmPanel/BtnOk");
            // The go-on request must carry map 210.
            Assert.True(m_game.WaitForClientMessage("U2GS_GoonCopyMap m_mapID=210", mark, 5f), GuildTestHelpers.Errors(m_game));
            m_game.Server.Command("Any_ChangeMap m_mapId=210 m_x=20 m_y=20 m_lineID=1");
            // Mission 2 with 150 seconds is the last floor of the two.
            m_game.Server.Command("GS2U_InitWarriorTrialMissionInfo m_missionID=2 m_time=150"); // the last floor
            See(count + "Schedule", "Floor 2");
            m_game.Server.Command("GS2U_WarriorTrialSuccess m_result=true");
            // After the last floor the box says the trial is complete.
            See("ConfirmPanel/LblDesc", "The trial is complete!");
            // OK then sends the completion request.
            Sends("U2GS_CompleteWarriorTrail", () => Click("ConfirmPanel/BtnOk"));
            m_game.Server.Command("Any_ChangeMap m_mapId=1 m_x=20 m_y=20 m_lineID=1");
            // Back on map 1 with a player before Home, so later tests start in town.
            Assert.True(m_game.Host.RunUntil(() => m_game.InWorld && PelnoTra.WorldState.activeScene.mapId == 1 && GameUtil.GetLocalPlayer() != null, 15));
            Home();
        }

        [Fact]
        public void FieldBoss()
        {
            Home();
            // Two bosses: 3 on map 2, 4 on map 3.
            GS2U_InitWildBossInfo bosses = new GS2U_InitWildBossInfo();
            bosses.m_bossInfoList.Add(new WildBossInfo { m_bossID = 3, m_mapID = 2 });
            bosses.m_bossInfoList.Add(new WildBossInfo { m_bossID = 4, m_mapID = 3 });
            // The boss list goes out before the counters, so the screen opened below has both.
            m_game.Server.Broadcast(bosses);
            // Counter id 0 takes the value 1; the screen then shows 2/3 award counts, so one of
            // three awards is used.
            Counts((int)Daily.TDailyCounter.DailyType_WildBossEveryDayMust, 0, 1); // one boss reward taken today
            OpenDaily();
            // The row's button opens the boss screen on the first boss.
            Click(Row("Field Boss") + "btn");
            const string boss = "WildBossPanel/PanelOffset/";
            // The first boss in the list is the one shown on open.
            See(boss + "CurBoss/BossName/Label", "Goblin Scout");
            See(boss + "getAwardCount/Name", "2/3");
            See(boss + "KillBossCount/Name", "5/5");
            // The second boss is listed by name somewhere on the screen.
            Assert.Contains("\"Goblin King\"", m_game.Host.DescribeScreens());
            // The boss shown (the scout) is the only one lit in the list.
            Assert.Equal(1, m_game.Host.Find(boss + "BossList/List/Offset").transform.Cast<UnityEngine.Transform>().Count(r => r.gameObject.activeSelf && r.Find("Select").gameObject.activeSelf));
            // The shown boss has two rewards.
            Assert.Equal(2, m_game.Host.Find(boss + "Reward/List").transform.childCount);
            // The challenge button reads "Challenge" while the boss is up.
            Assert.Equal("Challenge", m_game.Label(boss + "ButtonChallenge/Label"));
            // The server sends the info again, the king's next appearance an hour away: the open screen counts down to it.
            int sent = m_game.GameErrors.Length;
            // Replaces the second boss with one whose refresh time is 3600 seconds after the
            // server time, so the boss is dead and due back in an hour.
            bosses.m_bossInfoList[1] = new WildBossInfo { m_bossID = 4, m_mapID = 3, m_refreshTime = GameTime.GetCurServeTime + 3600 };
            // The same message object goes out again with the changed second entry.
            m_game.Server.Broadcast(bosses);
            // The king's row is found by its Name label among the active rows.
            UnityEngine.Transform king = m_game.Host.Find(boss + "BossList/List/Offset").transform.Cast<UnityEngine.Transform>().First(r => r.gameObject.activeSelf && r.Find("Name").GetComponent<UILabel>().text == "Goblin King");
            // An hour away shows as "00:59:" once at least a second has gone; the check needs the
            // countdown to have started ticking.
            Assert.True(m_game.Host.RunUntil(() => king.Find("State").GetComponent<UILabel>().text.StartsWith("00:59:"), 5), king.Find("State").GetComponent<UILabel>().text);
            // A pending refresh also shows the row's dead mark.
            Assert.True(king.Find("Dead").gameObject.activeSelf);
            // No game error was logged since the second boss message.
            Assert.Equal("", m_game.ErrorsSince(sent));
            // Challenge moves to the shown boss's map, sending the transfer request.
            Sends("U2GS_DigTransferMap", () => Click(boss + "ButtonChallenge")); // flying to the scout's meadow
            Home();
            // In the fight (the scout beside the player, on its hatred list) the server names the boss's
            // target: its panel shows it, and a tap on it selects the target.
            ulong me = GameUtil.GetLocalPlayer().code;
            // Monster and player below are placed around the hero's current position.
            UnityEngine.Vector2 at = GameUtil.GetLocalPlayer().position2d;
            // The monster spawns 2 right and 1 up of the hero, close enough for the fight setup.
            m_game.Server.Broadcast(new GS2U_MonsterList { m_monster_list = new List<LookInfoMonster> { new LookInfoMonster { m_code = 61301, m_id = 3, m_x = at.x + 2, m_y = at.y + 1 } } });
            // Waits until the scene knows the entity before the hate message refers to it.
            Assert.True(m_game.Host.RunUntil(() => PelnoTra.WorldState.activeScene.FindEntity(61301) != null, 5), GuildTestHelpers.Errors(m_game));
            // Operation 0 puts the monster on the hero's hatred list.
            m_game.Server.Broadcast(new GS2U_HateInfo { m_code = me, m_hateCode = 61301, m_opreate = 0 });
            // Error count taken before the target notice.
            int errs = m_game.GameErrors.Length;
            // The name is sent in underscore form and shown as given.
            m_game.Server.Command("GS2U_NoticeWildBossTarget m_isTeam=true m_name=Goblin_Scout m_targetCode=61301");
            // A team target opens the target panel with the name.
            See("WildBossTarget/Offset/Name", "Goblin_Scout");
            // A team target shows the icon at full scale.
            Assert.Equal(UnityEngine.Vector3.one, m_game.Host.Find("WildBossTarget/Offset/Icon").transform.localScale); // fought by a team
            // Tapping the panel selects the target, which the head frame names.
            Click("WildBossTarget/Offset/BG");
            // The head frame shows the monster's own name with a space, not the notice's
            // underscore form, so selection goes by the target code.
            See("MainPanel/TopLeft/OtherHeadOffset/Name", "Goblin Scout");
            // The boss turns on another player, alone, beside the player: the open panel shows her, and a tap selects her.
            m_game.Server.Command("GS2U_LookInfoPlayer m_code=2111 m_roleID=2111 m_name=Ann m_career=101 m_race=1 m_sex=2 m_level=20 m_servername=Local m_x=" + (at.x + 1) + " m_y=" + at.y);
            // The player entity must exist before the notice names it.
            Assert.True(m_game.Host.RunUntil(() => PelnoTra.WorldState.activeScene.FindEntity(2111) != null, 5), GuildTestHelpers.Errors(m_game));
            // A lone player as target.
            m_game.Server.Command("GS2U_NoticeWildBossTarget m_isTeam=false m_name=Ann m_targetCode=2111");
            // The already open panel redraws for the new target.
            See("WildBossTarget/Offset/Name", "Ann");
            // A lone target hides the icon by scaling it to zero.
            Assert.Equal(UnityEngine.Vector3.zero, m_game.Host.Find("WildBossTarget/Offset/Icon").transform.localScale);
            Click("WildBossTarget/Offset/BG");
            // The tap now selects the player.
            See("MainPanel/TopLeft/OtherHeadOffset/Name", "Ann");
            // Operation 2 with no hate code ends the fight; the panel closes on its own.
            m_game.Server.Broadcast(new GS2U_HateInfo { m_code = me, m_opreate = 2 }); // out of the fight: the panel closes itself
            // Up to 8 for the close.
            Assert.True(m_game.Host.RunUntil(() => !m_game.IsOpen("WildBossTarget"), 8), GuildTestHelpers.Errors(m_game));
            // No game error since the fight began.
            Assert.Equal("", m_game.ErrorsSince(errs));
            // Both entities are removed so later tests do not see them.
            m_game.Server.Broadcast(new GS2U_BroadcastDisapear { m_code = new List<ulong> { 61301, 2111 } });
            Home();
        }

        [Fact]
        public void FieldBossOwnerFollowsTheServer()
        {
            Home();
            // The scout comes into view: the game asks who owns it, and the server names Ann.
            UnityEngine.Vector2 at = GameUtil.GetLocalPlayer().position2d;
            // Log position taken before the monster arrives.
            int mark = m_game.Mark();
            // Code 61302 is a different monster from the one in FieldBoss.
            m_game.Server.Broadcast(new GS2U_MonsterList { m_monster_list = new List<LookInfoMonster> { new LookInfoMonster { m_code = 61302, m_id = 3, m_x = at.x + 2, m_y = at.y + 1 } } });
            // Its coming into view alone makes the client ask the server about the boss.
            Assert.True(m_game.WaitForClientMessage("U2GS_QueryMapBossInfo", mark), GuildTestHelpers.Errors(m_game));
            // The answer names a lone owner.
            m_game.Server.Command("GS2U_MapBossInfo m_code=61302 m_isTeam=false m_name=Ann");
            // The answer opens the owner panel.
            See("WildBossBelongToPanel/Offset/Name", "Ann");
            // The owner changes to a team: the open panel shows the new owner.
            m_game.Server.Command("GS2U_MapBossInfo m_code=61302 m_isTeam=true m_name=Bob");
            // The same code with a new owner redraws the open panel.
            See("WildBossBelongToPanel/Offset/Name", "Bob");
            // A team owner shows the icon at full scale, as in the target panel.
            Assert.Equal(UnityEngine.Vector3.one, m_game.Host.Find("WildBossBelongToPanel/Offset/Icon").transform.localScale);
            // Removing the monster is expected to close the owner panel.
            m_game.Server.Broadcast(new GS2U_BroadcastDisapear { m_code = new List<ulong> { 61302 } });
            Assert.True(m_game.Host.RunUntil(() => !m_game.IsOpen("WildBossBelongToPanel"), 5), GuildTestHelpers.Errors(m_game));
            Home();
        }

        [Fact]
        public void DarkLandCampAndRank()
        {
            Home();
            // Mark taken before opening, since the list itself sends the request.
            int mark = m_game.Mark();
            OpenDaily();
            // Opening the list asks for the player's dark-land state.
            Assert.True(m_game.WaitForClientMessage("U2GS_SelfDarkness", mark), GuildTestHelpers.Errors(m_game));
            // The reply says a camp must be chosen first.
            m_game.Server.Broadcast(new GS2U_SelfDarkness { m_isNeedSelectCamp = true });
            // A few frames for the list to take in the reply.
            m_game.Host.Frames(5);
            // Join then opens camp selection instead of entering.
            Sends("U2GS_OpenSelectCamp", () => Click(Row("Dark Land") + "btn"));
            // The server's camp update.
            m_game.Server.Command("GS2U_DarknessCamp m_camp=2");
            // With no camp needed, Join enters.
            m_game.Server.Broadcast(new GS2U_SelfDarkness { m_isNeedSelectCamp = false }); // the camp is chosen: Join enters the land
            int join = m_game.Mark();
            // The same button now sends the enter request.
            Click(Row("Dark Land") + "btn");
            Assert.True(m_game.WaitForClientMessage("U2GS_EnterCopyMap", join), GuildTestHelpers.Errors(m_game));
            // The request carries the land's copy id 2501.
            Assert.Contains("m_copyMapID=2501", m_game.ServerLog.Substring(join));
            // ToMap 2501 is the land copy entered above.
            ToMap(2501); // the server takes the player into the land: the camp chosen before is kept
            // The map's warning tip shows on entry.
            Tip("Careful: players can attack you on this map."); // where two camps fight
            GS2U_DarknessRank rank = new GS2U_DarknessRank();
            rank.m_camp1.Add(new DarknessPlayerRank { m_rank = 1, m_roleName = "Ann", m_roleLevel = 30, m_integral = 500, m_mapPos = 2 });
            rank.m_camp1.Add(new DarknessPlayerRank { m_rank = 2, m_roleName = "Cid", m_roleLevel = 25, m_integral = 400, m_mapPos = 1 });
            // The hero is found by role id, not name; the hero's camp is camp 2.
            rank.m_camp2.Add(new DarknessPlayerRank { m_rank = 1, m_roleName = "Hero", m_roleLevel = 1, m_integral = 300, m_mapPos = 0, m_roleID = PelnoTra.LPersistentData.lpRoleId });
            rank.m_camp2.Add(new DarknessPlayerRank { m_rank = 2, m_roleName = "Bob", m_roleLevel = 20, m_integral = 100, m_mapPos = 1 });
            // Both camps' rankings in one message.
            m_game.Server.Broadcast(rank);
            // Path prefix of the rank screen's content.
            const string list = "DarkLandRankPanel/Anchor/Content/";
            // The hero's camp, camp 2 in the message, shows under List1, the first tab after the
            // Option/0 tab.
            See(list + "List1/0/Name", "Hero"); // the player's camp shows first
            // mapPos 0 reads "Waiting"; mapPos 1 reads "Layer 1" on the next row.
            See(list + "List1/0/Pos", "Waiting");
            See(list + "List1/1/Name", "Bob");
            See(list + "List1/1/Pos", "Layer 1");
            See(list + "My/Name", "Hero"); // the player's own row
            // The toggle for List1 is on.
            Assert.True(m_game.Host.Find("DarkLandRankPanel/Anchor/Option/1").GetComponent<UIToggle>().value); // on the own camp's tab
            Assert.True(m_game.Host.Find("DarkLandRankPanel/Anchor/Option/1/Checkmark").activeInHierarchy); // it alone is lit
            // The other two tabs' checkmarks are off, so only one tab shows lit.
            Assert.False(m_game.Host.Find("DarkLandRankPanel/Anchor/Option/0/Checkmark").activeInHierarchy || m_game.Host.Find("DarkLandRankPanel/Anchor/Option/2/Checkmark").activeInHierarchy);
            // The Option/0 tab shows the other camp's list, List0.
            Click("DarkLandRankPanel/Anchor/Option/0"); // the other camp's tab shows its list alone
            See(list + "List0/1/Name", "Cid");
            // The previous tab's toggle goes off.
            Assert.False(m_game.Host.Find("DarkLandRankPanel/Anchor/Option/1").GetComponent<UIToggle>().value);
            Assert.True(m_game.Host.Find("DarkLandRankPanel/Anchor/Option/0/Checkmark").activeInHierarchy);
            Assert.False(m_game.Host.Find("DarkLandRankPanel/Anchor/Option/1/Checkmark").activeInHierarchy);
            // The previous list is hidden, so one camp list shows at a time.
            Assert.False(m_game.Host.Find(list + "List1").activeSelf);
            // Back to map 1 before Home, so the next test starts in town.
            ToMap(1);
            Home();
        }

        [Fact]
        public void DateDungeon()
        {
            Home();
            OpenDaily();
            // The row's button opens the date dungeon screen.
            Click(Row("Date Dungeon") + "btn");
            // Path prefix of the date dungeon content.
            const string date = "DateUndergroundCity/PanelOffset/Anchor/Offset/";
            // Dungeons are listed under keys 1 to 3.
            See(date + "List/DragPanel/1/name", "Moonlit Maze");
            See(date + "List/DragPanel/2/name", "Crate Garden");
            // Each dungeon shows its required level.
            See(date + "List/DragPanel/1/neetLevel", "Level 1");
            // The reward text belongs to the first dungeon, the one picked on open.
            See(date + "rewardGr/txtdis_0", "Find the way out together.");
            // The dungeon picked (the maze, whose reward shows) is the only one lit.
            string[] lit = new[] { "1", "2", "3" }.Where(n => m_game.Host.Find(date + "List/DragPanel/" + n + "/Select").activeSelf).ToArray();
            // Joined names of lit entries; "1" means only the first dungeon's Select mark is
            // active.
            Assert.Equal("1", string.Join(",", lit));
            Assert.Equal("Enter", m_game.Label(date + "enterBtn/Label"));
            // Without a team, Enter opens the team hall.
            Click(date + "enterBtn"); // no team yet: the team hall opens for this dungeon
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("NewTeamHallPanel"), 5), GuildTestHelpers.Errors(m_game));
            Home();
        }

        /// <summary>The server places the date game's two props (crates or targets) beside the player.</summary>
        private void Props(int npcId)
        {
            // Two props of the same npc id at fixed spots.
            GS2U_NpcList props = new GS2U_NpcList();
            // ToMap places the hero at (20, 20), so this first prop sits one unit away, against
            // the hero, and is the one pushed.
            props.m_npc_list.Add(new LookInfoNpc { m_code = 9701, m_id = npcId, m_x = 21, m_y = 20 });
            // The second prop is far off at (30, 30).
            props.m_npc_list.Add(new LookInfoNpc { m_code = 9702, m_id = npcId, m_x = 30, m_y = 30 });
            m_game.Server.Broadcast(props);
        }

        [Fact]
        public void DateGames()
        {
            Home();
            // ToMap with the crate garden's map.
            ToMap(2008); // the crate garden
            // Crates take npc id 20.
            Props(20);
            // The game begins now and ends in 120 seconds, with score 0.
            m_game.Server.Command("GS2U_DatePushBox_Welcome_Sync m_score=0 m_timeForBegin=0 m_timeForEnd=120");
            // Path prefix of the score block.
            const string box = "DatePushBoxPanel/Anchor/missTextInfo/Offset/0/";
            See(box + "curIntegral", "0");
            const string left = "DatePushBoxPanel/Anchor/Time/countDown/txt"; // the game's own time label counts down the game's two minutes
            // 120 seconds reads 02:00; the check also takes 01:59 in case a second passes before
            // the read.
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(left) == "02:00" || m_game.Label(left) == "01:59", 3), m_game.Label(left));
            // The tutorial opens for the first push game.
            See("TheTutorialPanel/tittle", "How to push crates"); // the first push box game explains itself
            See("TheTutorialPanel/txtdescription", "Walk into a crate to push it. Push every crate into a circle before the time runs out; each one scores.");
            int mark = m_game.Mark();
            // No input is made: the hero standing against the crate placed by Props makes the
            // client send the push request.
            Assert.True(m_game.WaitForClientMessage("U2GS_DatePushBox_Request", mark), GuildTestHelpers.Errors(m_game)); // the player stands against a crate: it is pushed
            // The pushed crate is code 9701, the one beside the hero.
            Assert.Contains("m_code=9701", m_game.ServerLog.Substring(mark));
            // The success removes the crate and sets the score to 120.
            m_game.Server.Command("GS2U_DatePushBox_Succeed_Sync m_code=9701 m_isDelete=true m_score=120");
            // The popup shows the score gained.
            See("EggRewardPanel/Text", "Crate delivered! +120 points");
            See(box + "curIntegral", "120");
            // Game id 2 ends; the reward screen names the crate garden.
            m_game.Server.Command("GS2U_DateLink_GameEnd_Sync m_id=2 m_score=120 m_time=30"); // the crate game ends
            See("DateRewardPanel/Anchor/Offset/txtName", "Crate Garden");
            See("DateRewardPanel/Anchor/Offset/txtTitle", "Date rewards");
            ToMap(2009); // the pool
            // Targets take npc id 21.
            Props(21);
            m_game.Server.Command("GS2U_DatePoolShooting_Welcome_Sync m_score=0 m_timeForBegin=0 m_timeForEnd=120");
            GS2U_Date_ResetPoolShooting_Sync round = new GS2U_Date_ResetPoolShooting_Sync();
            // Two lane positions for the round.
            round.m_listPoolShootingPosIndex.AddRange(new byte[] { 1, 2 });
            // The round message alone leads the client to send the round-over message once the
            // targets have swum their lanes.
            Sends("U2GS_DateShooting_Over", () => m_game.Server.Broadcast(round)); // the targets swim their lanes, then the round is over
            m_game.Host.Seconds(2.5f); // 2 s after the round is over, the targets hide
            // Both targets hit, score 250.
            m_game.Server.Command("GS2U_Date_RefreshSocre_Sync m_hitA=true m_hitB=true m_score=250");
            See("EggRewardPanel/Text", "Targets hit: 2. +250 points"); // one wording for 0, 1 and 2 hits
            // The score block of the pool game has its own path.
            See("DatePoolParty/Anchor/missTextInfo/Offset/0/curIntegral", "250");
            // Game id 3 ends; the reward screen names the pool.
            m_game.Server.Command("GS2U_DateLink_GameEnd_Sync m_id=3 m_score=250 m_time=30");
            See("DateRewardPanel/Anchor/Offset/txtName", "Starlit Pool");
            // Rows reads zero while the screen is missing, so the wait covers both opening and
            // filling.
            Assert.True(m_game.Host.RunUntil(() => Rows("DateRewardPanel/Anchor/Offset/tfRewards") == 2, 5), GuildTestHelpers.Errors(m_game)); // both score tiers reached
            // The reward screen's out button leaves the copy.
            Sends("U2GS_LeaveCopyMap", () => Click("DateRewardPanel/Anchor/Offset/outBtn"));
            // Back to town before Home.
            ToMap(1);
            Home();
        }

        [Fact]
        public void MaterialAndMoneyCopies()
        {
            Home();
            OpenDaily();
            // Mark before the money copy click.
            int mark = m_game.Mark();
            // The money copy row enters at once, with no entry screen.
            Click(Row("Money Copy") + "btn");
            Assert.True(m_game.WaitForClientMessage("U2GS_EnterCopyMap", mark), GuildTestHelpers.Errors(m_game));
            // The request names copy 2401.
            Assert.Contains("m_copyMapID=2401", m_game.ServerLog.Substring(mark));
            // The material copy row opens the entry screen's material page instead.
            Click(Row("Material Copy") + "btn");
            // Path prefix of the material copy list.
            const string copies = "DailyEnterPanel/PanelOffset/MaterialCopy/CopyList/";
            See(copies + "Item_0/Background/Name", "Lv.1 Herb Garden");
            See(copies + "Item_1/Background/Name", "Lv.1 Ore Pit");
            // An entry above the hero's level is covered by its cloud.
            Assert.True(m_game.Host.Find(copies + "cloud_2").activeSelf); // the copies above the hero's level stay under their clouds
            // Picking the second entry changes the description below.
            Click(copies + "Item_1");
            See("DailyEnterPanel/PanelOffset/Bottom1/Des/Label", "Keep the miners safe in the pit; every wave cleared yields ore.");
            // Both the add button and the purchase count are hidden, so material entries can't be
            // bought.
            Assert.False(m_game.Host.Find("DailyEnterPanel/PanelOffset/Bottom1/Count/AddBtn").activeSelf || m_game.Host.Find("DailyEnterPanel/PanelOffset/Bottom1/Count/BuyCount").activeSelf); // no entries to buy here
            See("DailyEnterPanel/PanelOffset/Bottom1/Team/Label", "Find team");
            // Without a team, Find team opens the team hall on this copy.
            Click("DailyEnterPanel/PanelOffset/Bottom1/Team"); // no team yet: the team hall opens with this copy picked
            // Path prefix inside the team hall.
            const string hall = "NewTeamHallPanel/PanelOffset/NewTeamHallPanel/";
            // Entry 529 of the hall's copy list is picked.
            See(hall + "left/copy/panel/grid/529/select/flag/Label", "【1 level】Ore Pit");
            // Mark reused for the team request.
            mark = m_game.Mark();
            Click(hall + "rightBottom/creatTeamBtn");
            // Creating the team sends operation 1 for copy 529; the wait checks the log text, not
            // a message helper.
            Assert.True(m_game.Host.RunUntil(() => m_game.ServerLog.Substring(mark).Contains("U2GS_TeamOp m_operateType=1 m_operatedID=529"), 5), GuildTestHelpers.Errors(m_game)); // a team for the ore pit
            // finishChapter 3 means three waves held.
            m_game.Server.Broadcast(new GS2U_MaterialCopyMapResult { m_copyMapID = 529, m_finishChapter = 3 }); // three waves of the ore pit held
            // Path prefix of the result's pass page.
            const string pass = "MaterialCopyResultPanel/Pass/";
            See(pass + "Reword/passSuccess", "Challenge complete!");
            // The waves label shows finishChapter.
            See(pass + "dekaronLevel_0", "Waves cleared: 3");
            // Reward rows are named by item id; the three waves give 2 of 10010 and 3 of 10011.
            See(pass + "Reword/RewordList/Grid/10010/Num", "2"); // its rune stones
            See(pass + "Reword/RewordList/Grid/10011/Num", "3");
            // The out button leaves the copy.
            Sends("U2GS_LeaveCopyMap", () => Click("MaterialCopyResultPanel/Background/out"));
            Home();
        }

        [Fact]
        public void ASecondCopyResultRestartsItsCountdownAndShowsOnlyItsRewards()
        {
            Home();
            const string pass = "MaterialCopyResultPanel/Pass/";
            // The first result, three waves.
            m_game.Server.Broadcast(new GS2U_MaterialCopyMapResult { m_copyMapID = 529, m_finishChapter = 3 });
            // Its rewards are shown before the wait.
            See(pass + "Reword/RewordList/Grid/10011/Num", "3");
            // Six seconds into the first result's countdown.
            m_game.Host.Seconds(6);
            // A second result arrives while the screen is open.
            m_game.Server.Broadcast(new GS2U_MaterialCopyMapResult { m_copyMapID = 529, m_finishChapter = 1 }); // the open result screen shows the next one
            // The waves label follows the second result.
            See(pass + "dekaronLevel_0", "Waves cleared: 1");
            m_game.Host.Seconds(5);
            // Six plus five is eleven seconds after the first result, past ten, yet the screen is
            // open: the countdown restarted at the second result, now five seconds in.
            Assert.True(m_game.IsOpen("MaterialCopyResultPanel")); // its ten seconds count from the second result
            // One wave gives one of 10010.
            Assert.Equal("1", m_game.Label(pass + "Reword/RewordList/Grid/10010/Num"));
            // The 10011 row from the first result is gone, not just hidden.
            Assert.Null(m_game.Host.Find(pass + "Reword/RewordList/Grid/10011")); // the first result's rewards are gone
            // The out button leaves the copy.
            Sends("U2GS_LeaveCopyMap", () => Click("MaterialCopyResultPanel/Background/out"));
            Home();
        }

        [Fact]
        public void BattleRoyaleSignUp()
        {
            Home();
            OpenDaily();
            // The Limited tab, third toggle.
            Click("NewDailyPanel/PublicUI/TogglesOffset/Toggles/2"); // the timed activities: the battle royale runs, found by its activity row
            // Path prefix of the Limited list.
            const string limit = "NewDailyPanel/PanelOffset/limit/LimitList(Clone)/";
            // The battle royale row is picked on open, so its description shows.
            See(limit + "awards/desc/value", "The last one standing in the Old Forest wins.");
            Assert.Equal("Join", m_game.Label(limit + "awards/btn/label"));
            // Find returns null, so no row exists for the dark land.
            Assert.Null(m_game.Host.Find(limit + "dailys/grid/GCDarkLand")); // the Dark Land entry has no timed activity
            // The row's name is a sprite, not a label.
            Assert.Equal("ActiveName_BattleRoyale", m_game.Host.Find(limit + "dailys/grid/BattleRoyale/Name").GetComponent<UISprite>().spriteName); // its name
            // Join opens the entry screen, which asks for the top power.
            Sends("U2GS_AliveMaxForce_Request", () => Click(limit + "awards/btn")); // the entry screen asks for the top power
            // The reward grid builds two rows, one per rank in the reward table.
            Assert.True(m_game.Host.RunUntil(() => Rows("BattleRoyaleEnterPanel/Anchor/Offset/Content/award/panel/grid") == 2, 5), GuildTestHelpers.Errors(m_game));
            // The reply fills the top-power label.
            m_game.Server.Broadcast(new GS2U_AliveMaxForce_Ack { m_maxForce = 48250 });
            See("BattleRoyaleEnterPanel/Anchor/Offset/Content/maxForce/value", "48250");
            Tip("No. 1"); // the two ranks of the reward table
            Tip("No. 2");
            // Path of the rules panel.
            const string help = "BattleRoyaleEnterPanel/Anchor/Offset/Content/itemHelpPanel";
            // The rules panel stays hidden until its button.
            Assert.False(m_game.Host.Find(help).activeSelf); // the rules wait for their button
            Click("BattleRoyaleEnterPanel/Anchor/Offset/Content/ruleBtn");
            // Opening is checked directly, with no wait, so the button acts within the click.
            Assert.True(m_game.Host.Find(help).activeSelf);
            Assert.StartsWith("Sign up on the sign-up map", m_game.Label(help + "/Content/Label"));
            // The close button hides it again.
            Click(help + "/Content/CloseButton");
            Assert.False(m_game.Host.Find(help).activeSelf);
            // Path of the match button.
            const string match = "BattleRoyaleEnterPanel/Anchor/Offset/Content/matchBtn";
            Assert.Equal("Match", m_game.Label(match + "/Label"));
            // An empty equipment list leaves the hero unarmed.
            m_game.Server.Broadcast(new GS2U_InitEquip()); // no weapon worn: the game's tip
            // A few frames for the equipment to apply.
            m_game.Host.Frames(5);
            // Match while unarmed shows the weapon tip and signs up nothing.
            Click(match);
            Tip("Equip a weapon before signing up.");
            GS2U_InitEquip worn = new GS2U_InitEquip();
            // One item in container 6, slot 0, as the worn weapon.
            worn.m_equipList.Add(new EquipItemInfo { m_itemUID = 9301, m_itemID = 40101, m_containerType = 6, m_index = 0, m_quality = 0 });
            m_game.Server.Broadcast(worn);
            // Frames for the worn item to apply.
            m_game.Host.Frames(5);
            // Armed, match sends the sign-up request.
            Sends("U2GS_AliveApply_Request", () => Click(match)); // signed up on the sign-up map, the town
            // The ack confirms the sign-up.
            m_game.Server.Broadcast(new GS2U_AliveApply_Ack());
            ulong me = GameUtil.GetLocalPlayer().code;
            // Buff 2 added with flag 0, level 1 and an end time; it is kept on the hero while a
            // second match is tried.
            m_game.Server.Broadcast(new GS2U_BuffInfo { m_code = me, m_buffID = 2, m_buffUID = 57, m_flag = 0, m_level = 1, m_endTime = 60000 }); // a buff in town keeps the sign-up
            // Frames for the buff to apply.
            m_game.Host.Frames(5);
            Click(match);
            // A second match after signing up shows this tip.
            Tip("You have already signed up.");
            // Flag 1 with the same buff id and uid removes it.
            m_game.Server.Broadcast(new GS2U_BuffInfo { m_code = me, m_buffID = 2, m_buffUID = 57, m_flag = 1 });
            // The equipment is cleared again, leaving the hero unarmed for later tests.
            m_game.Server.Broadcast(new GS2U_InitEquip());
            // Rank type 15 lights the Battle Royale tab.
            Ranks("BattleRoyaleEnterPanel/Anchor/Offset/Content/rank", 15, "Battle Royale", "Ann Score 3; Bob Score 2");
            Home();
        }

        [Fact]
        public void BattlefieldKills()
        {
            Home();
            // Kills 3 of 10, gathers 1 of 5, 600 seconds left.
            m_game.Server.Command("GS2U_KillPlayerNumber m_killNumber=3 m_needKill=10 m_gatherNumber=1 m_needGatherNumber=5 m_remainSecond=600");
            See("BattlePanel/Anchor/Record/KillNum", "3/10");
            See("BattlePanel/Anchor/Record_2/KillNum", "1/5");
            // 600 seconds reads 10:00 at first; See polls until two ticks pass and it reads 9:58,
            // which checks both the format and the per-second tick.
            See("BattlePanel/Anchor/Record_1/KillNum", "9:58"); // the time left ticks down each second
            // Tapping the panel's background asks for the kill ranking.
            Sends("U2GS_KillRank", () => Click("BattlePanel/Anchor/Bg"));
            // The hero's own place and kills travel with the list.
            GS2U_KillRank rank = new GS2U_KillRank { m_rankPos = 2, m_killCount = 3 };
            rank.m_rankList.Add(new BattleInfo { m_rankPos = 1, m_name = "Ann", m_killCount = 7 });
            rank.m_rankList.Add(new BattleInfo { m_rankPos = 2, m_name = "Hero", m_killCount = 3 });
            m_game.Server.Broadcast(rank);
            // Inside this method, Rows names this path prefix, not the Rows(string) helper below.
            const string Rows = "BattleRankPanel/Anchor/Rank/List/Grid/";
            // Rows are named by rank position, "1", "2", and so on.
            See(Rows + "1/Name", "Ann");
            See(Rows + "1/Value", "7");
            See(Rows + "2/Name", "Hero");
            See(Rows + "2/Value", "3");
            // The own place goes in the info block's Name label.
            See("BattleRankPanel/Anchor/Info/Name", "2"); // the own place
            See("BattleRankPanel/Anchor/Info/KillCount", "3");
            // The same message object goes out again with one more entry.
            rank.m_rankList.Add(new BattleInfo { m_rankPos = 3, m_name = "Cid", m_killCount = 1 });
            m_game.Server.Broadcast(rank); // a longer list later adds its row
            // The longer list adds a third row.
            See(Rows + "3/Name", "Cid");
            // The first row still reads the same after the redraw.
            See(Rows + "1/Name", "Ann");
            // The template must stay inactive.
            Assert.False(m_game.Host.Find("BattleRankPanel/Anchor/Rank/RankItemClone").activeSelf); // the row template stays hidden
            Home();
            // On the boss ground, when the boss battle starts, its rank panel opens and fills from the server's ranks.
            ToMap(2701);
            // Error count taken before the boss battle starts.
            int errs = m_game.GameErrors.Length;
            // Flag 1 starts the battle, which opens the rank panel.
            m_game.Server.Command("GS2U_BossBattleState m_flag=1");
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("BossBattleRankPanel"), 5), GuildTestHelpers.Errors(m_game));
            GS2U_BossBattleRankResult ranks = new GS2U_BossBattleRankResult();
            ranks.m_rankList.Add(new BossRankInfo { m_name = "Ann", m_hurt = 900 });
            ranks.m_rankList.Add(new BossRankInfo { m_name = "Bob", m_hurt = 400 });
            // The guild list is separate from the player list.
            ranks.m_guildrankList.Add(new BossRankInfo { m_name = "Lions", m_hurt = 1300 });
            ranks.m_guildrankList.Add(new BossRankInfo { m_name = "Wolves", m_hurt = 500 });
            m_game.Server.Broadcast(ranks);
            // Path prefix of the boss rank panel.
            const string Boss = "BossBattleRankPanel/Anchor/Offset/";
            // Rows are indexed from 0 here.
            See(Boss + "List/0/Name", "Ann");
            See(Boss + "List/1/Name", "Bob");
            See(Boss + "List/1/Value", "400");
            // The hero is not in the list, so its own row names the hero with "Not ranked".
            See(Boss + "MyRank/Name", "Hero");
            See(Boss + "MyRank/Rank", "Not ranked");
            // The Family toggle switches the list to guilds.
            Click(Boss + "Toggles/Family");
            See(Boss + "List/0/Name", "Lions");
            See(Boss + "List/1/Name", "Wolves");
            // The hero has no guild, so its own row reads "No guild".
            See(Boss + "MyRank/Name", "No guild");
            // Shown on a boss ground with no arena.
            Assert.True(m_game.Host.Find("MainPanel/BottomLeft/System").activeInHierarchy); // no arena
            // Flag 0 ends the battle, which closes the panel.
            m_game.Server.Command("GS2U_BossBattleState m_flag=0"); // the battle is over
            Assert.True(m_game.Host.RunUntil(() => !m_game.IsOpen("BossBattleRankPanel"), 5), GuildTestHelpers.Errors(m_game));
            // No game error during the battle.
            Assert.Equal("", m_game.ErrorsSince(errs));
            ToMap(1);
            Home();
        }

        [Fact]
        public void QuizAnswer()
        {
            Home();
            // State 2 opens the quiz screen with 20 seconds per question.
            m_game.Server.Command("GS2U_SendAnswerData m_state=2 m_questionTime=20 m_roomID=0 m_waitTime=0"); // the quiz runs: its screen opens
            // Question 1 as the first in order.
            m_game.Server.Command("GS2U_AnswerQuestion m_questionID=1 m_index=1 m_second=20");
            // Path prefix of the quiz screen.
            const string quiz = "AllPeopleAnswerPanel/PanelOffset/";
            See(quiz + "center/Question", "Which town stands by the river?");
            See(quiz + "center/Question/QuestionIndex", "Question 1");
            // The question's award count.
            See(quiz + "center/Award", "2");
            // The answer is typed into the input field before the mark is taken.
            m_game.Host.Type(quiz + "rightBottom/Input/Input", "Riverside Town");
            int mark = m_game.Mark();
            Assert.Equal("Send", m_game.Label(quiz + "rightBottom/Input/ButtonSend/Label"));
            Click(quiz + "rightBottom/Input/ButtonSend");
            // Send must produce the answer message.
            Assert.True(m_game.WaitForClientMessage("U2GS_PlayerAnswer", mark), GuildTestHelpers.Errors(m_game));
            // The client judges the typed answer and sends m_isright=True.
            Assert.Contains("m_isright=True", m_game.ServerLog.Substring(mark));
            m_game.Server.Broadcast(new GS2U_PlayerAnswer { m_roleID = 5000003, m_roleName = "Ann", m_level = 12, m_answers = "Lakeside", m_career = 1, m_race = 1, m_sex = 1 });
            // The hero's answer is the first right one.
            m_game.Server.Broadcast(new GS2U_PlayerAnswer { m_roleID = PelnoTra.LPersistentData.lpRoleId, m_roleName = "Hero", m_level = 1, m_answers = "Riverside Town", m_isright = true, m_isFirstAnser = 1, m_career = 1, m_race = 1, m_sex = 1 });
            // Both answers show on screen, found by Tip's whole-text match.
            Tip("Lakeside"); // both answers show in the chat
            Tip("Riverside Town");
            // isFirstAnser 1 marks the hero's row with "No. 1".
            See(quiz + "right/panel/grid/meTmp(Clone)/Award/Answer", "No. 1"); // the first right answer
            GS2U_AnswerRank rank = new GS2U_AnswerRank();
            rank.m_rankList.Add(new ActivityAnswerRankData { m_name = "Hero", m_value = 20, m_rank = 1 });
            rank.m_rankList.Add(new ActivityAnswerRankData { m_name = "Ann", m_value = 10, m_rank = 2 });
            m_game.Server.Broadcast(rank);
            // The ranking grid builds two rows.
            Assert.True(m_game.Host.RunUntil(() => Rows(quiz + "left/copy/panel/grid") == 2, 5), GuildTestHelpers.Errors(m_game));
            Tip("Ann");
            // The reward list stays hidden while the quiz runs.
            Assert.False(m_game.Host.Find(quiz + "Award").activeSelf); // the reward list waits for the end
            // The next question replaces the first.
            m_game.Server.Command("GS2U_AnswerQuestion m_questionID=2 m_index=2 m_second=20");
            See(quiz + "center/Question", "What hides in the Old Forest?");
            // The own rank arrives in a separate message.
            m_game.Server.Broadcast(new GS2U_MyAnswerRank { m_myRank = new ActivityAnswerRankData { m_name = "Hero", m_rank = 1, m_scroe = 20 } });
            See(quiz + "left/meTmp/Score", "20"); // the own place
            // State 0 ends the quiz and shows the ranking's rewards.
            m_game.Server.Command("GS2U_SendAnswerData m_state=0 m_questionTime=0 m_roomID=0 m_waitTime=0"); // the quiz ends: the reward list of the ranking
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find(quiz + "Award").activeSelf, 5), GuildTestHelpers.Errors(m_game));
            // The question area hides once rewards show.
            Assert.False(m_game.Host.Find(quiz + "center").activeSelf);
            // Award rows share the name copyTmp(Clone); the "#0" and "#1" suffixes pick the first
            // and second of them.
            const string award = quiz + "Award/AwardList/copyTmp(Clone)";
            See(award + "#0/Name", "Hero");
            See(award + "#0/Score", "20");
            See(award + "#0/Item", "Diamond Pouch"); // allplayerquestion_reward: rank 1
            See(award + "#1/Name", "Ann");
            See(award + "#1/Score", "10");
            See(award + "#1/Item", "Experience Book"); // ranks 2 and 3
            // The hero's own reward row matches rank 1.
            See(quiz + "Award/meTmp/Item", "Diamond Pouch");
            Click(quiz + "Award/Close");
            // Close shuts the whole quiz screen.
            Assert.True(m_game.Host.RunUntil(() => !m_game.IsOpen("AllPeopleAnswerPanel"), 5), m_game.Host.DescribeScreens());
            Home();
        }

        private const string Arena = "ArenaPanel/PanelOffset/";

        /// <summary>Opens the arena from the daily list's athletics rows; it asks for the opponents, the server sends two.</summary>
        private void OpenArena()
        {
            // Each arena test starts from the list; the arena row is an athletics row.
            Home();
            OpenDaily();
            // Opening the arena asks for the opponent list.
            Sends("U2GS_RequestLadderTargetList", () => Click(Row("Arena") + "btn"));
            // Own rank 9, one challenge used of five.
            GS2U_LadderTargetList list = new GS2U_LadderTargetList { m_selfInfo = new SelfBattleInfo { m_ranksort = 9, m_cur_ChallengeTimes = 1, m_max_ChallengeTimes = 5 } };
            list.m_targetList.Add(new LadderTargetInfo { m_roleID = 5000000, m_name = "Rival", m_ranksort = 3, m_career = 1, m_race = 1, m_sex = 1 });
            list.m_targetList.Add(new LadderTargetInfo { m_roleID = 5000001, m_name = "Champion", m_ranksort = 1, m_career = 1, m_race = 1, m_sex = 1 });
            // Both opponents in one message.
            m_game.Server.Broadcast(list);
            // Opponent cards are named by role id; the wait ends once the second card's button
            // exists.
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find(Arena + "PlayerCardsShow/List/5000001/Button") != null, 5), GuildTestHelpers.Errors(m_game) + m_game.Host.DescribeScreens());
        }

        [Fact]
        public void ArenaChallenge()
        {
            OpenArena();
            Assert.Contains("\"Rival\"", m_game.Host.DescribeScreens());
            Assert.Contains("\"Champion\"", m_game.Host.DescribeScreens());
            See("ArenaPanel/PublicUI/TopLeft/PageName", "Arena");
            // Each card's button reads "Challenge".
            Assert.Equal("Challenge", m_game.Label(Arena + "PlayerCardsShow/List/5000000/Button/Label"));
            // The button opens a confirm box.
            Click(Arena + "PlayerCardsShow/List/5000000/Button");
            // Confirming sends the challenge request.
            Sends("U2GS_ChallengeByRoleID", () => Click("MessageBoxPanel/Anchor/Offset/Button"));
            // The second open builds the kept opponents and then the server's list: one box, one challenge.
            OpenArena();
            // The second open shows the same first card.
            Click(Arena + "PlayerCardsShow/List/5000000/Button");
            // Mark taken before the second confirm.
            int mark = m_game.Mark();
            Sends("U2GS_ChallengeByRoleID", () => Click("MessageBoxPanel/Anchor/Offset/Button"));
            m_game.Host.Seconds(0.5f);
            // Half a second later no second box is open.
            Assert.False(m_game.IsOpen("MessageBoxPanel"), m_game.Host.DescribeScreens());
            // Exactly one challenge request is logged after the mark, so the rebuilt cards did not
            // double the click handler.
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(m_game.ServerLog.Substring(mark), "U2GS_ChallengeByRoleID"));
            Home();
        }

        [Fact]
        public void ArenaRecord()
        {
            OpenArena();
            // StartsWith because the label carries a cooldown after "Refresh".
            Assert.StartsWith("Refresh", m_game.Label(Arena + "ContentsFrame/PlayerArenaInteraction/RefreshOpponent_Btn/Label")); // its cooldown reads "Refresh(2.3)"
            // The record page is hidden until its button.
            Assert.False(m_game.Host.Find(Arena + "SubPanel/BattleRecordPanel").activeSelf); // the record opens on its button
            Assert.Equal("Record", m_game.Label(Arena + "ContentsFrame/PlayerArenaInteraction/BattleRecord_Btn/Label"));
            // The record button asks for the record.
            Sends("U2GS_RequestRecord", () => Click(Arena + "ContentsFrame/PlayerArenaInteraction/BattleRecord_Btn"));
            GS2U_BattleNotes notes = new GS2U_BattleNotes();
            notes.m_notes.Add("You beat Rival and rose to rank 3.");
            notes.m_notes.Add("Champion beat you; your rank stays 9.");
            // Two notes in one message.
            m_game.Server.Broadcast(notes);
            // Each note shows as its own text.
            Tip("You beat Rival and rose to rank 3.");
            Tip("Champion beat you; your rank stays 9.");
            Home();
        }

        [Fact]
        public void ArenaKingWorship()
        {
            OpenArena();
            // Path of the first king card, keyed by role id.
            const string card = "ArenaKingWorshipPanel/PanelOffset/Card1/5000001/";
            // The worship screen is opened, closed and opened again before the one worship of the day.
            for (int open = 0; open < 2; open++)
            {
                // The second pass closes the screen first and opens it again.
                if (open > 0) Click("ArenaKingWorshipPanel/PublicUI/TopLeft/Close");
                // The worship button reads "Worship" on each pass.
                Assert.Equal("Worship", m_game.Label(Arena + "ContentsFrame/PlayerArenaInteraction/KingWorship_Btn/Label"));
                // Each open asks again for the king list.
                Sends("U2GS_RequestKingList", () => Click(Arena + "ContentsFrame/PlayerArenaInteraction/KingWorship_Btn"));
                // worshipCount 0 means none used today.
                GS2U_ReturnKingList kings = new GS2U_ReturnKingList { m_worshipCount = 0 }; // none used today
                kings.m_kingList.Add(new KingRole { m_roleID = 5000001, m_roleName = "Champion", m_ranksort = 1, m_worshipTimes = 12 });
                kings.m_kingList.Add(new KingRole { m_roleID = 5000002, m_roleName = "Runner", m_ranksort = 2, m_worshipTimes = 4 });
                m_game.Server.Broadcast(kings);
                // Both cards fill on each open.
                See(card + "Name", "Champion");
                See("ArenaKingWorshipPanel/PanelOffset/Card2/5000002/Name", "Runner");
            }
            // Mark taken after the second open, before the worship.
            int mark = m_game.Mark();
            // The card's own button reads "Worship".
            Assert.Equal("Worship", m_game.Label(card + "Button/Label"));
            // The card's button sends the worship request.
            Sends("U2GS_WorshipTarget", () => Click(card + "Button"));
            // One tap worships once, with no tip that none is left.
            m_game.Host.Seconds(0.5f);
            // The " -> U2GS_WorshipTarget " pattern with its spaces counts only whole sends of
            // that message; exactly one is logged after the mark.
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(m_game.ServerLog.Substring(mark), "-> U2GS_WorshipTarget "));
            // No tip that none is left appears after the one worship.
            Assert.DoesNotContain("No worship left today.", m_game.Host.DescribeScreens());
            // one worship a day: the cards grey out
            Assert.False(m_game.Host.Find("ArenaKingWorshipPanel/PanelOffset/Card2/5000002/Button").GetComponent<UnityEngine.BoxCollider>().enabled);
            // Home also closes the arena screens for later tests.
            Home();
        }

        [Fact]
        public void CrossArenaPrepare()
        {
            Home();
            GS2U_UpdateArenaTeamMember team = new GS2U_UpdateArenaTeamMember();
            // The hero leads a two-member team.
            team.m_members.Add(new ArenaTeamMemberInfo { m_roleID = PelnoTra.LPersistentData.lpRoleId, m_name = "Hero", m_level = 1, m_career = 1, m_force = 100, m_arenaVal = 50, m_isLeader = true });
            // The other member is ready.
            team.m_members.Add(new ArenaTeamMemberInfo { m_roleID = 77, m_name = "Ally", m_level = 12, m_career = 2, m_force = 90, m_arenaVal = 250, m_isPrepare = true });
            // The update opens the prepare screen on its own.
            m_game.Server.Broadcast(team); // the server's team update opens the prepare screen
            // Path prefix of the team page.
            const string prep = "ArenaPreparePanel/Anchor/TeamPrepare/";
            See(prep + "StartButton/Name", "Start");
            // Two friends in the answer to the client's friend request.
            GS2U_Friend2FormalReset_Sync friends = new GS2U_Friend2FormalReset_Sync { m_count = 2 }; // the friends it asked for, to invite
            foreach (var f in new[] { (id: 96ul, name: "Pal"), (id: 97ul, name: "Buddy") })
                friends.m_listInfo.Add(new Friend2InfoFormal { m_base = new Friend2InfoBase { m_code = f.id * 100, m_simple = new Friend2InfoSimple { m_id = f.id, m_name = f.name, m_level = 50, m_career = 1 } } });
            // Friend codes are id times 100, so the second friend's code is 9700 and its id 97.
            m_game.Server.Broadcast(friends);
            // "#1" is the second of the rows sharing the name FriendItem(Clone), here the second
            // friend.
            const string row = "ArenaPreparePanel/Anchor/Friends/List/FriendItem(Clone)#1/";
            See(row + "Name", "Buddy");
            See(row + "Button/Label", "Invite");
            int asked = m_game.Mark();
            // Invite sends the add request.
            Sends("U2GS_AddArenaTeamMember", () => Click(row + "Button"));
            // The request names the friend's id, 97, not the code 9700.
            Assert.Contains("m_id=97", m_game.ServerLog.Substring(asked));
            // The member's name and stage show on screen.
            Tip("Ally");
            Tip("Stage 3");
            // Start sends the start request.
            Sends("U2GS_StartArena", () => Click(prep + "StartButton"));
            // The match ack turns Start into Cancel.
            m_game.Server.Broadcast(new CrosArenaMatch { m_isMatch = true });
            See(prep + "StartButton/Name", "Cancel");
            // Cancel sends the match message back.
            Sends("CrosArenaMatch", () => Click(prep + "StartButton"));
            // The leader removes Ally; the server's answer takes her off the open screen.
            Click(prep + "TeamList/TeamItem(Clone)#1/CloseButton");
            // Mark taken before the remove confirm.
            int mark = m_game.Mark();
            // The confirm sends the delete request.
            Sends("DeleteArenaTeamMember", () => Click("MessageBoxPanel/Anchor/Offset/Button"));
            // "m_id=77 " with the space matches id 77 only, not an id that begins with 77.
            Assert.Contains("m_id=77 ", m_game.ServerLog.Substring(mark));
            // The server's delete answer takes the member off.
            m_game.Server.Broadcast(new DeleteArenaTeamMember { m_id = 77 });
            // Her slot is hidden by a zero scale, not removed; the wait reads the slot's scale.
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find(prep + "TeamList/TeamItem(Clone)#1").transform.localScale == UnityEngine.Vector3.zero, 5), GuildTestHelpers.Errors(m_game)); // her slot is hidden
            // The hero is still listed.
            Tip("Hero");
            // Deleting the hero's own id closes the prepare screen.
            m_game.Server.Broadcast(new DeleteArenaTeamMember { m_id = PelnoTra.LPersistentData.lpRoleId }); // out of the team: its screen closes
            Assert.True(m_game.Host.RunUntil(() => !m_game.IsOpen("ArenaPreparePanel"), 5), GuildTestHelpers.Errors(m_game));
            Home();
        }

        /// <summary>The rows a list shows (0 while its screen is not open).</summary>
        private int Rows(string path)
        {
            // Find gives null while the screen is closed.
            UnityEngine.GameObject list = m_game.Host.Find(path);
            // Counts every child, active or not, so a hidden template in the list would also
            // count.
            return list == null ? 0 : list.transform.childCount;
        }

        [Fact]
        public void CrossArenaRank()
        {
            Home();
            // One unit to the right of the hero.
            UnityEngine.Vector2 at = GameUtil.GetLocalPlayer().position2d + new UnityEngine.Vector2(1, 0);
            // Npc 8201 is placed there, as code 82010.
            m_game.Server.Broadcast(new GS2U_NpcList { m_npc_list = new List<LookInfoNpc> { new LookInfoNpc { m_code = 82010, m_id = 8201, m_x = at.x, m_y = at.y } } });
            // Scene objects are named by code, under the active scene's entities.
            string herald = "[Scene]" + PelnoTra.WorldState.activeScene.name + "/[Entities]/Npc_82010";
            // The npc must exist before it is clicked.
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find(herald) != null, 5), GuildTestHelpers.Errors(m_game));
            // Host.Click returns whether the object was hit; touching the npc asks for the
            // ranking.
            Sends("U2GS_RequestCrosArenaRanks", () => Assert.True(m_game.Host.Click(herald))); // the arena herald asks for the ranking
            // The server's answer alone opens the ranking screen.
            GS2U_CrosArenaBattleRanks ranks = new GS2U_CrosArenaBattleRanks(); // the ranking the server answers opens its screen
            ranks.m_ranks.Add(new CrosArenaBattleHighRank { m_roleID = 77, m_name = "Ally", m_servername = "North", m_arenaVal = 420 });
            ranks.m_ranks.Add(new CrosArenaBattleHighRank { m_roleID = PelnoTra.LPersistentData.lpRoleId, m_name = "Hero", m_servername = "South", m_arenaVal = 300 });
            m_game.Server.Broadcast(ranks);
            // The current ranking builds two rows.
            Assert.True(m_game.Host.RunUntil(() => Rows("ArenaRankPanel/Anchor/Content/CurArenaRank/Grid") == 2, 5), GuildTestHelpers.Errors(m_game));
            Tip("Ally");
            Tip("South");
            Tip("420");
            // The history page is hidden while the current ranking shows.
            Assert.False(m_game.Host.Find("ArenaRankPanel/Anchor/Content/HistoryArenaRank").activeInHierarchy); // the current ranking's tab is on
            Assert.Equal("Best ever", m_game.Label("ArenaRankPanel/Anchor/SwitchButton/HistoryArenaRank/Label"));
            // Switching to history asks again for ranks.
            Sends("U2GS_RequestCrosArenaRanks", () => Click("ArenaRankPanel/Anchor/SwitchButton/HistoryArenaRank"));
            // The current page hides while history shows.
            Assert.False(m_game.Host.Find("ArenaRankPanel/Anchor/Content/CurArenaRank").activeInHierarchy); // the history in its place
            GS2U_CrosArenaBattleHighRanks high = new GS2U_CrosArenaBattleHighRanks();
            high.m_ranks.Add(new CrosArenaBattleHighRank { m_roleID = 77, m_name = "Ally", m_servername = "North", m_arenaVal = 500, m_force = 900, m_time = GameTime.daysFrom + 1765000000 });
            high.m_ranks.Add(new CrosArenaBattleHighRank { m_roleID = 78, m_name = "Bob", m_servername = "West", m_arenaVal = 450, m_force = 800, m_time = GameTime.daysFrom + 1765100000 });
            // The history list has no hero entry.
            m_game.Server.Broadcast(high);
            // Without the hero in the list, the info reads this line.
            See("ArenaRankPanel/Anchor/Content/HistoryArenaRank/Info/Value", "You are not on this ranking yet.");
            Assert.True(m_game.Host.RunUntil(() => Rows("ArenaRankPanel/Anchor/Content/HistoryArenaRank/List/Grid") == 2, 5), GuildTestHelpers.Errors(m_game));
            Tip("Bob");
            // Switching back restores the current page.
            Click("ArenaRankPanel/Anchor/SwitchButton/CurArenaRank"); // back to the current ranking
            Assert.True(m_game.Host.Find("ArenaRankPanel/Anchor/Content/CurArenaRank").activeInHierarchy);
            Assert.False(m_game.Host.Find("ArenaRankPanel/Anchor/Content/HistoryArenaRank").activeInHierarchy);
            // Close shuts the ranking screen.
            Click("ArenaRankPanel/Anchor/ButtonClose");
            Assert.True(m_game.Host.RunUntil(() => !m_game.IsOpen("ArenaRankPanel"), 5));
            // A touch right after the last request is refused within 10 seconds.
            Assert.True(m_game.Host.Click(herald)); // touched again at once: the ranking is asked for at most once in 10 s
            Tip("Too fast; try again in a moment.");
            // After ten seconds the same npc asks again.
            m_game.Host.Seconds(10);
            Sends("U2GS_RequestCrosArenaRanks", () => Assert.True(m_game.Host.Click(herald))); // a second touch of the same herald asks again
        }

        /// <summary>The server moves the player to a map (a copy or back to town).</summary>
        private void ToMap(int mapId)
        {
            m_game.Server.Command("Any_ChangeMap m_mapId=" + mapId + " m_lineID=1 m_x=20 m_y=20");
            // activeScene is checked for null before its mapId, so a scene still loading does not
            // throw; up to 15 for the map change.
            Assert.True(m_game.Host.RunUntil(() => m_game.InWorld && PelnoTra.WorldState.activeScene != null && PelnoTra.WorldState.activeScene.mapId == mapId && GameUtil.GetLocalPlayer() != null, 15), GuildTestHelpers.Errors(m_game));
            // Five frames for the screens to settle on the new map.
            m_game.Host.Frames(5);
        }

        [Fact]
        public void LeaveAndExpItem()
        {
            Home();
            // Three seconds so the main screen's activity buttons exist before the copy.
            m_game.Host.Seconds(3); // a main screen opened again (by a full screen before) sets up its activity buttons 3 s later
            // A boss copy shows the leave button.
            ToMap(2007); // in a boss copy
            See("MainPanel/TopRight/ActivityOffset/LeaveCopyMap/Label", "Leave");
            // Two of item 10031 in bag slot 11.
            m_game.Server.Broadcast(new GS2U_AddNormalItemToBag { m_itemInfo = new NormalItemInfo { m_itemUID = 10401, m_itemID = 10031, m_number = 2, m_containerType = 1, m_index = 11 } });
            // Waits on the bag count, not the UI.
            Assert.True(m_game.Host.RunUntil(() => Goods.BackpackInfoManager.Instance.GetItemCountInBag(10031) == 2, 5));
            // The exp button asks for the mall info.
            Sends("U2GS_MallInfo", () => Click("MainPanel/TopRight/ActivityOffset/Expbutton"));
            // Item 10031 is priced in gold; 10032 in bind gold.
            GS2U_MallInfoList mall = new GS2U_MallInfoList { m_seed = 4 };
            mall.m_mallinfolist.Add(new MallInfo { m_db_id = 31, m_itemid = 10031, m_gold = 10, m_rebate = 100, m_mainmenu = 1, m_sortNumber = 1 });
            mall.m_mallinfolist.Add(new MallInfo { m_db_id = 32, m_itemid = 10032, m_bind_gold = 20, m_rebate = 100, m_mainmenu = 1, m_sortNumber = 2 });
            // The mall list fills the exp screen.
            m_game.Server.Broadcast(mall);
            // Path prefix of the exp grid, rows named by item id.
            const string exp = "UseExpPanel/Anchor/Offset/Information/grid/";
            See("UseExpPanel/Anchor/Offset/Background/Label", "Experience items");
            // An item in the bag reads "Use" with its count.
            See(exp + "10031/Buttonuse/Text", "Use"); // two in the bag
            See(exp + "10031/Icon/Label", "2");
            // An item not in the bag reads "Buy" with its price.
            See(exp + "10032/Buttonuse/Text", "Buy");
            // The bind-gold price of 20 is shown.
            See(exp + "10032/cost", "20");
            // Rebate 100 shows as 100%.
            See(exp + "10032/Exp", "100%");
            int mark = m_game.Mark();
            // Buy sends the purchase request.
            Click(exp + "10032/Buttonuse");
            Assert.True(m_game.WaitForClientMessage("U2GS_ItemBuyRequest", mark), GuildTestHelpers.Errors(m_game));
            // The request names mall entry 32, item 10032, one item and money type 6.
            Assert.Contains("m_db_id=32 m_itemid=10032 m_itemnum=1 m_moneytype=6", m_game.ServerLog.Substring(mark));
            // Close the exp screen.
            Click("UseExpPanel/Anchor/Offset/ButtonClose");
            // The two items are removed again for later tests.
            m_game.Server.Command("GS2U_DeleteGoods m_itemUID=10401");
            // Leave opens a confirm box.
            Click("MainPanel/TopRight/ActivityOffset/LeaveCopyMap");
            See("MessageBoxPanel/Anchor/Offset/Label", "Leave this copy?");
            // The confirm sends the leave request.
            Sends("U2GS_LeaveCopyMap", () => Click("MessageBoxPanel/Anchor/Offset/Button"));
            // Back to town.
            ToMap(1);
            Home();
        }

        [Fact]
        public void KingWarRankAndResult()
        {
            Home();
            // Map 4001, entered by the server.
            ToMap(4001); // the server takes the player into the throne war
            GS2U_ActivityMapRankData rank = new GS2U_ActivityMapRankData();
            // The larger value is sent second.
            rank.m_data.Add(new ActivityMapRankData { m_name = "Bob", m_value = 800 });
            rank.m_data.Add(new ActivityMapRankData { m_name = "Ann", m_value = 1200 });
            // One ranking message.
            m_game.Server.Broadcast(rank);
            // Path prefix of the world rank panel.
            const string list = "KingWarWorldRankPanel/Anchor/Offset/";
            // The list sorts by value: 1200 goes first and reads as "1.2K".
            See(list + "List/0/Name", "Ann"); // the most damage first
            See(list + "List/0/Value", "1.2K");
            See(list + "List/1/Name", "Bob");
            // The hero is not listed, so its own row reads "Not ranked".
            See(list + "MyRank/Rank", "Not ranked");
            // The personal tab is labelled "Player".
            Assert.Equal("Player", m_game.Label(list + "Toggles/Personal/Label"));
            // Mark taken after the rank message.
            int mark = m_game.Mark();
            // The client asks for the ranking again on its own.
            Assert.True(m_game.WaitForClientMessage("U2GS_RequestActivityMapRank", mark), GuildTestHelpers.Errors(m_game)); // asked again every second
            // The current culture is saved to be put back below.
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            // A clone, because the invariant culture itself is read-only.
            var comma = (System.Globalization.CultureInfo)System.Globalization.CultureInfo.InvariantCulture.Clone();
            comma.NumberFormat.NumberDecimalSeparator = ","; // a client whose decimal mark is a comma still gets the whole result
            // Setting CurrentCulture changes the running thread's culture, which number parsing
            // and formatting follow.
            System.Globalization.CultureInfo.CurrentCulture = comma;
            try
            {
                // The result message, parsed and shown under the comma culture.
                m_game.Server.Command("GS2U_KingBattleResult m_name=Ann m_days=3 m_isNewKing=true m_killNumOrHurt=1200 m_race=1 m_sex=1 m_career=101");
                // The result closes the world rank panel.
                Assert.True(m_game.Host.RunUntil(() => !m_game.IsOpen("KingWarWorldRankPanel"), 5), GuildTestHelpers.Errors(m_game));
                See("KingWarResultPanel/ModelShow/Bottom/Offset/Name", "Ann");
                // 1200 is shown whole, not cut at a decimal mark.
                See("KingWarResultPanel/ModelShow/Bottom/Offset/Hurt", "Total damage：1200");
                // "--" for a hero with no damage place.
                See("KingWarResultPanel/HurtStatistics/Center/SelfHurt/Rank", "--");
            }
            finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
            // The same ranking again, now for the result screen.
            m_game.Server.Broadcast(rank);
            Tip("1.2K"); // the damage ranking fills
            // The damage list builds two rows.
            Assert.True(m_game.Host.RunUntil(() => Rows("KingWarResultPanel/HurtStatistics/Center/List") == 2, 5));
            // Close leaves the copy.
            Sends("U2GS_LeaveCopyMap", () => Click("KingWarResultPanel/HurtStatistics/Center/Close"));
            // Back to town.
            ToMap(1);
            Home();
        }

        [Fact]
        public void SquareDance()
        {
            Home();
            // Path of the dance row's name sprite in the Limited list.
            const string dance = "NewDailyPanel/PanelOffset/limit/LimitList(Clone)/dailys/grid/SquareDance/Name";
            // level takes 1, then 12, then 23 ends the loop, so the check runs at one level below
            // the dance's and one above.
            for (int level = 1; level <= 12; level += 11) // the Limited tab lists the dance from its level 10
            {
                // Each pass sets its level before the list opens.
                GuildTestHelpers.SetLevel(m_game, level);
                OpenDaily();
                Click("NewDailyPanel/PublicUI/TogglesOffset/Toggles/2");
                // Frames for the tab to build.
                m_game.Host.Frames(5);
                // At level 1 Find returns null and ?. yields null; at 12 the row's sprite name is
                // read.
                Assert.Equal(level == 12 ? "ActiveName_SquareDance" : null, m_game.Host.Find(dance)?.GetComponent<UISprite>().spriteName);
                // Only at 12, with the row listed, exactly one Limited row is lit.
                if (level == 12) Assert.Equal(1, Lit("NewDailyPanel/PanelOffset/limit/LimitList(Clone)/dailys/grid")); // the limited activity shown alone is lit
                Home();
            }
            // Level 30 sets the dance's daily cap from its level row.
            GuildTestHelpers.SetLevel(m_game, 30); // a level above the sample's first rows: its day's cap comes from the level's row
            // Phase 2 starts the dance, which sends the break-dance request.
            Sends("U2GS_BreakDance", () => m_game.Server.Command("GS2U_ActivityState m_activityID=22 m_phase=2")); // the dance begins on the meadow
            OpenDaily();
            // The row's button sends the dance apply request.
            Sends("U2GS_ApplyDance", () => Click(Row("Square Dance") + "btn"));
            // Map 2, entered by the server.
            ToMap(2); // the server takes the dancer there
            // Rounds now down to midnight and adds 12 hours: for now = 86400 × d + 50000, noon =
            // 86400 × d + 43200.
            ulong now = GameTime.GetCurTime, noon = now - now % 86400 + 12 * 3600; // the dance runs all day: 12 h left at noon
            // The server time is set to noon.
            m_game.Server.Broadcast(new GS2U_SyncServerTime { m_time = (uint)noon });
            // The client clock must now read noon, within five seconds.
            Assert.True(m_game.Host.RunUntil(() => GameTime.GetCurTime >= noon && GameTime.GetCurTime < noon + 5, 3));
            // Four dances; 102 is the right one.
            GS2U_ActionList dances = new GS2U_ActionList { m_correctID = 102 };
            dances.m_danceIDs.AddRange(new uint[] { 101, 102, 103, 104 });
            // The list opens the dance screen.
            m_game.Server.Broadcast(dances);
            const string tsd = "TSDPanel/Anchor/";
            // Up to 5 for the dance screen to open.
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("TSDPanel"), 5), GuildTestHelpers.Errors(m_game));
            // The yellow button shows the right dance's sprite.
            Assert.Contains("yellowBtn/dance sprite Dance_Bliss", m_game.Host.DescribeScreens());
            // The day's dance exp bar reads 0 of its cap.
            See(tsd + "Bar/Label", "Dance experience today: 0/25K");
            // Twelve hours left at noon read "11:59:" once a second passes.
            Assert.StartsWith("11:59:", m_game.Label("MainPanel/TopRight/ActivityOffset/countDown/value")); // the main screen counts down the hours
            // The server time is put back to the real UTC now, so later tests have the true time.
            m_game.Server.Broadcast(new GS2U_SyncServerTime { m_time = (uint)System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() });
            // Mark taken after the clock reset.
            int mark = m_game.Mark();
            Click(tsd + "yellowBtn");
            // The yellow button sends the select request.
            Assert.True(m_game.WaitForClientMessage("U2GS_SelectDanceID", mark), GuildTestHelpers.Errors(m_game));
            // The request carries dance 102.
            Assert.Contains("m_danceID=102", m_game.ServerLog.Substring(mark));
            // A correct select answer sends the show request.
            Sends("U2GS_ShowAction", () => m_game.Server.Command("GS2U_SelectDanceID m_danceID=102 m_correct=true"));
            Assert.Equal("Leave", m_game.Label(tsd + "QuitBtn/Label"));
            // Leave sends the dance area message.
            Sends("U2GS_DanceArea", () => Click(tsd + "QuitBtn"));
            // The dance screen closes.
            Assert.True(m_game.Host.RunUntil(() => !m_game.IsOpen("TSDPanel"), 5));
            // Phase 0 ends the dance.
            m_game.Server.Command("GS2U_ActivityState m_activityID=22 m_phase=0");
            ToMap(1);
            // Level 1 is restored for later tests.
            GuildTestHelpers.SetLevel(m_game, 1);
            Home();
        }

        [Fact]
        public void PetBattleResult()
        {
            Home();
            // res 0 is a win with 120 exp and 300 coin.
            m_game.Server.Command("GS2U_PvpBattleResult m_res=0 m_exp=120 m_coin=300");
            // Path prefix of the result's points.
            const string win = "PetRoundBattleResultPanel/Anchor/Offset/Point/";
            See(win + "WinPoint/WinTitlePoint/WinTitle", "Victory!");
            See(win + "WinPoint/WinPrize/ExpPoint/Num", "120");
            See(win + "WinPoint/WinPrize/MoneyPoint/Num", "300");
            See(win + "BtnPoint/Quit_Button/Describel", "Leave");
            // Quit closes the result screen.
            Click(win + "BtnPoint/Quit_Button");
            Assert.True(m_game.Host.RunUntil(() => !m_game.IsOpen("PetRoundBattleResultPanel"), 5), GuildTestHelpers.Errors(m_game));

            // On another map (the world left and entered again), a battle: the server sets up a pet (camp 0)
            // and a monster (camp 1), the battle screen opens, then the PvE result comes and the result
            // screen shows it in place of the battle screen.
            ToMap(2);
            // Two units in the indexed field form: a pet in camp 0 with 500 hp, and a monster in
            // camp 1 with 120 hp, each at position 0. The same string starts each of the three
            // battles below.
            const string battle = "GS2U_TrunBattleInitList m_il[0].m_camp=0 m_il[0].m_hp=500 m_il[0].m_id=2 m_il[0].m_pos=0 m_il[0].m_type=1"
                + " m_il[1].m_camp=1 m_il[1].m_hp=120 m_il[1].m_id=1 m_il[1].m_pos=0 m_il[1].m_type=2";
            // The init opens the battle screen.
            m_game.Server.Command(battle);
            // The battle starts on turn 1.
            See("PetRoundBattlePanel/Anchor/Turn", "1");
            See("PetRoundBattlePanel/Anchor/Action", "sequence 2");
            // res 1 is a PvE loss.
            m_game.Server.Command("GS2U_PVEBattleResult m_res=1 m_exp=40 m_coin=50 m_score=1");
            See(win + "FailPoint/FailTitle", "Failed");
            See(win + "FailPoint/Describel", "Raise your pets' levels and stars, then try again.");
            See(win + "BtnPoint/Again_Button/Describel", "Try again");
            // The result replaces the battle screen.
            Assert.False(m_game.IsOpen("PetRoundBattlePanel"));
            // Quit closes the result.
            Click(win + "BtnPoint/Quit_Button");
            Assert.True(m_game.Host.RunUntil(() => !m_game.IsOpen("PetRoundBattleResultPanel"), 5), GuildTestHelpers.Errors(m_game));

            // A won PvE battle with two reward items: each shows in its slot under ItemPoint (the box named by the item id).
            m_game.Server.Command(battle);
            // A new battle starts from the same init.
            See("PetRoundBattlePanel/Anchor/Action", "sequence 2");
            // A PvE win with two items: 2 of 10031 and 5 of 10041.
            m_game.Server.Command("GS2U_PVEBattleResult m_res=0 m_exp=40 m_coin=50 m_score=2"
                + " m_itemList[0].m_id=10031 m_itemList[0].m_num=2 m_itemList[1].m_id=10041 m_itemList[1].m_num=5");
            // The win page shows the battle's exp.
            See(win + "WinPoint/WinPrize/ExpPoint/Num", "40");
            // Path prefix of the item slots.
            const string items = win + "WinPoint/WinPrize/ItemPoint/";
            // Slot 0 holds the box named by its item id.
            See(items + "0/10031/Num", "2");
            See(items + "1/10041/Num", "5");
            // Both count labels are enabled, not just set.
            Assert.True(m_game.Host.Find(items + "0/10031/Num").GetComponent<UILabel>().enabled && m_game.Host.Find(items + "1/10041/Num").GetComponent<UILabel>().enabled);
            // Tapping the box opens its item tip.
            Click(items + "0/10031");
            See("ItemTips/Anchor/Offset/Top/Name", "Experience Elixir"); // the box is the item's: its tip
            // Quit closes the result.
            Click(win + "BtnPoint/Quit_Button");
            Assert.True(m_game.Host.RunUntil(() => !m_game.IsOpen("PetRoundBattleResultPanel"), 5), GuildTestHelpers.Errors(m_game));

            // A PvP battle: its result waits for the battle's end too.
            m_game.Server.Command(battle);
            // A third battle from the same init.
            See("PetRoundBattlePanel/Anchor/Action", "sequence 2");
            // A PvP win arrives during the battle.
            m_game.Server.Command("GS2U_PvpBattleResult m_res=0 m_exp=60 m_coin=70");
            See(win + "WinPoint/WinTitlePoint/WinTitle", "Victory!");
            See(win + "WinPoint/WinPrize/ExpPoint/Num", "60");
            // It also replaces the battle screen.
            Assert.False(m_game.IsOpen("PetRoundBattlePanel"));
            // Quit closes the result.
            Click(win + "BtnPoint/Quit_Button");
            Assert.True(m_game.Host.RunUntil(() => !m_game.IsOpen("PetRoundBattleResultPanel"), 5), GuildTestHelpers.Errors(m_game));
            // No game error is left from the whole test.
            Assert.Equal("", GuildTestHelpers.Errors(m_game));
            // Back to town.
            ToMap(1);
        }
    }
}
