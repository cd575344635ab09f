/*
 * Drives the game client through its closet screen as xUnit tests: the shared fixture's fake
 * server broadcasts messages, the host advances frames, and helper clicks on scene paths stand in
 * for taps. Assertions then read labels, active flags and the server log. Each test marks the log
 * position before a click so that later searches see only the messages sent after it. Tests in the
 * "game" collection share one fixture, so each one resets the screen state before it starts.
 */
using System.Collections.Generic;
using Network.Messages;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Closet jobs, from the main screen's system menu.</summary>
    [Collection("game")]
    public class ClosetTests
    {
        /// <summary>
        /// Prefix for paths under the closet's right-hand anchor; sub-paths such as "Time" or
        /// "UnLock" are appended to it.
        /// </summary>
        private const string Right = "ClosetPanel/PanelOffset/AnchorRight/";
        private readonly GameFixture m_game;

        /// <summary>
        /// xUnit builds a new instance for each test, so this runs before every test: the hero is
        /// in the world with no screens open, whatever the previous test left behind.
        /// </summary>
        public ClosetTests(GameFixture game)
        {
            m_game = game;
            // The world has to be entered before the screens are closed, because entering can open
            // them.
            m_game.EnterWorld();
            HomeTestHelpers.CloseAll(game);
        }

        /// <summary>The server lists the owned pieces (101 for ever, 102 for a day), then the closet opens from the menu.</summary>
        private List<GameObject> OpenCloset()
        {
            GS2U_FashionList list = new GS2U_FashionList();
            list.m_datas.Add(new FashionInfo { m_fashionID = 101, m_time = 0 });
            list.m_datas.Add(new FashionInfo { m_fashionID = 102, m_time = 86400 });
            m_game.Server.Broadcast(list);
            // Gives the client frames to take in the list before the menu opens the closet, so the
            // rows reflect the owned pieces.
            m_game.Host.Frames(5);
            HomeTestHelpers.Menu(m_game, "Closet");
            List<GameObject> rows = null;
            // The lambda reassigns rows on every poll, so the list returned is the one that met
            // the count of 2; on timeout the failure message carries the game's errors.
            Assert.True(m_game.Host.RunUntil(() => (rows = HomeTestHelpers.Rows(m_game, Right + "Panel/ItemGrid")).Count == 2, 5), HomeTestHelpers.Errors(m_game));
            return rows;
        }

        /// <summary>Whether each row's Selected mark is lit.</summary>
        private static string Lit(List<GameObject> rows)
        {
            // Joins one bool per row in grid order, so two rows with only the first marked give
            // "True False".
            return string.Join(" ", rows.ConvertAll(r => r.transform.Find("Selected").gameObject.activeSelf.ToString()));
        }

        [Fact]
        public void WearAFashionPiece()
        {
            List<GameObject> rows = OpenCloset();
            Assert.Equal("Frost Blade", rows[0].transform.Find("Name").GetComponent<UILabel>().text);
            // Row 0 is the timed piece (Frost Blade, id 102), so its Limit mark shows.
            Assert.True(rows[0].transform.Find("Limit").gameObject.activeSelf);
            HomeTestHelpers.ClickObject(m_game, rows[0].transform.Find("Btn").gameObject);
            Assert.Equal("True False", Lit(rows)); // the piece picked alone is lit
            // The second period row shows the owned piece's remaining time. 86400 s is exactly a
            // day, so once the countdown has ticked below it the label reads 0d 23h 59m.
            HomeTestHelpers.ClickObject(m_game, HomeTestHelpers.Rows(m_game, Right + "TimeLimit/Grid")[1]);
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(Right + "Time") == "0d 23h 59m left", 3), m_game.Label(Right + "Time")); // a day, counting down
            // Another piece picked after the timed one: its time is no longer counted down, and
            // Dress wears the piece picked.
            Assert.Equal("Rose Blade", rows[1].transform.Find("Name").GetComponent<UILabel>().text);
            HomeTestHelpers.ClickObject(m_game, rows[1].transform.Find("Btn").gameObject);
            // Rose Blade (id 101) is owned for ever, so the countdown label is hidden for it.
            Assert.False(m_game.Host.Find(Right + "Time").activeInHierarchy);
            Assert.Equal("False True", Lit(rows));
            // The log position taken here limits the search below to messages sent by the Dress
            // click.
            int mark = m_game.Mark();
            Assert.Equal("Wear", m_game.Label(Right + "Btn/Dress/Label"));
            HomeTestHelpers.Click(m_game, Right + "Btn/Dress");
            Assert.True(m_game.WaitForClientMessage("U2GS_OperateFashion", mark), HomeTestHelpers.Errors(m_game));
            // The wear request names piece 101, the one picked last, with its flag set to True.
            Assert.Contains("m_fashionID=101 m_flag=True", m_game.ServerLog.Substring(mark));
            // The server confirms the wear; the client then swaps the Dress button for Undress.
            m_game.Server.Broadcast(new GS2U_FashionResult { m_fashionID = 101, m_type = 1, m_value = 1 });
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find(Right + "Btn/Undress").activeSelf && !m_game.Host.Find(Right + "Btn/Dress").activeSelf, 3), HomeTestHelpers.Errors(m_game));
            Assert.Equal("Take off", m_game.Label(Right + "Btn/Undress/Label"));
            // The collections preview lists the owned pieces of each collection.
            HomeTestHelpers.Click(m_game, "ClosetPanel/PublicUI/TopLeft/Switch");
            const string Preview = "ClosetPanel/PanelOffset/PreView/";
            Assert.True(m_game.Host.RunUntil(() => HomeTestHelpers.Rows(m_game, Preview + "ItemList").Count == 2, 3), HomeTestHelpers.Errors(m_game));
            Assert.Equal(new[] { "Blade Pair", "Frost Set" }, HomeTestHelpers.Rows(m_game, Preview + "CollectionList").ConvertAll(r => r.GetComponent<UILabel>().text));
            // The color markup around "Collected" is part of the label text, so it is compared
            // verbatim.
            Assert.Equal("[6fbf00]Collected[-]", HomeTestHelpers.Rows(m_game, Preview + "ItemList")[0].transform.Find("label").GetComponent<UILabel>().text);
            Assert.Equal("Physical attack +20", m_game.Label(Preview + "Label/C/content"));
            // The first collection and its first piece, shown, are alone lit.
            Assert.Equal("True False", Lit(HomeTestHelpers.Rows(m_game, Preview + "CollectionList")));
            Assert.Equal("True False", Lit(HomeTestHelpers.Rows(m_game, Preview + "ItemList")));
            // Only errors logged after this point are checked, through Substring at the end of the
            // test.
            int errors = m_game.GameErrors.Length;
            HomeTestHelpers.Click(m_game, Preview + "Return/ReturnBtn");
            Assert.Equal("Wardrobe", m_game.Label("ClosetPanel/PublicUI/TopLeft/PageName"));
            // Left by Return, the collections open again at the first tap on the switch.
            HomeTestHelpers.Click(m_game, "ClosetPanel/PublicUI/TopLeft/Switch");
            Assert.Equal("Collections", m_game.Label("ClosetPanel/PublicUI/TopLeft/PageName"));
            Assert.True(m_game.Host.Find("ClosetPanel/PanelOffset/PreView").activeSelf);
            HomeTestHelpers.Click(m_game, "ClosetPanel/PublicUI/TopLeft/Switch"); // a further tap closes them
            Assert.Equal("Wardrobe", m_game.Label("ClosetPanel/PublicUI/TopLeft/PageName"));
            // An empty tail means the Return and switch taps logged no game error.
            Assert.Equal("", m_game.GameErrors.Substring(errors));
        }

        [Fact, NoGameErrors]
        public void BuyAFashionPieceForEver()
        {
            // An empty list means nothing is owned, yet the grid still lists both pieces.
            m_game.Server.Broadcast(new GS2U_FashionList());
            m_game.Host.Frames(5);
            HomeTestHelpers.Menu(m_game, "Closet");
            List<GameObject> periods = null;
            // Waiting on the period grid also waits for the item grid, which the next line checks
            // at once.
            Assert.True(m_game.Host.RunUntil(() => (periods = HomeTestHelpers.Rows(m_game, Right + "TimeLimit/Grid")).Count == 2, 5), HomeTestHelpers.Errors(m_game));
            Assert.Equal(2, HomeTestHelpers.Rows(m_game, Right + "Panel/ItemGrid").Count);
            // The page's title and the switch to the collections are named from the start.
            Assert.Equal("Wardrobe", m_game.Label("ClosetPanel/PublicUI/TopLeft/PageName"));
            Assert.Equal("Collections", m_game.Label("ClosetPanel/PublicUI/TopLeft/PageNameSmall"));
            Assert.Equal("Permanent", periods[0].transform.Find("Label").GetComponent<UILabel>().text);
            Assert.Equal("Wardrobe score +10", periods[0].transform.Find("reward").GetComponent<UILabel>().text);
            Assert.Equal("7 days", periods[1].transform.Find("Label").GetComponent<UILabel>().text);
            // UnLock stays hidden until a period is picked.
            Assert.False(m_game.Host.Find(Right + "UnLock").activeSelf); // no period picked yet
            HomeTestHelpers.ClickObject(m_game, periods[0]);
            Assert.True(m_game.Host.Find(Right + "UnLock").activeSelf, HomeTestHelpers.Errors(m_game));
            // Frost picked after Rose's Permanent: UnLock waits for Frost's own period, whose cost
            // (50 of item 4, none held) shows red, and UnLock then sends nothing.
            GameObject frost = HomeTestHelpers.Rows(m_game, Right + "Panel/ItemGrid").Find(r => r.transform.Find("Name").GetComponent<UILabel>().text == "Frost Blade");
            HomeTestHelpers.ClickObject(m_game, frost.transform.Find("Btn").gameObject);
            // Picking another piece clears the picked period, so UnLock hides again.
            Assert.False(m_game.Host.Find(Right + "UnLock").activeSelf);
            HomeTestHelpers.ClickObject(m_game, HomeTestHelpers.Rows(m_game, Right + "TimeLimit/Grid")[0]);
            // The red markup flags that the 0 held falls short of the 50 needed.
            Assert.Equal("[ff0000]0[-]/50", m_game.Label(Right + "Conditional/Consume/List/tmp/num"));
            int mark = m_game.Mark();
            Assert.Equal("Buy", m_game.Label(Right + "UnLock/Label"));
            HomeTestHelpers.Click(m_game, Right + "UnLock");
            // With a 1 s limit the wait is expected to fail: a Buy without enough items sends no
            // request.
            Assert.False(m_game.WaitForClientMessage("U2GS_BuyFashion", mark, 1f), HomeTestHelpers.Errors(m_game));
            // The only other row is Rose Blade, piece 101.
            GameObject rose = HomeTestHelpers.Rows(m_game, Right + "Panel/ItemGrid").Find(r => r != frost);
            HomeTestHelpers.ClickObject(m_game, rose.transform.Find("Btn").gameObject);
            HomeTestHelpers.ClickObject(m_game, HomeTestHelpers.Rows(m_game, Right + "TimeLimit/Grid")[0]);
            mark = m_game.Mark();
            HomeTestHelpers.Click(m_game, Right + "UnLock");
            Assert.True(m_game.WaitForClientMessage("U2GS_BuyFashion", mark), HomeTestHelpers.Errors(m_game));
            // The Permanent period is sent as time 0, the same value the owned list uses for a
            // piece kept for ever.
            Assert.Contains("m_fashionID=101 m_time=0", m_game.ServerLog.Substring(mark));
            m_game.Server.Broadcast(new GS2U_FashionResult { m_fashionID = 101, m_type = 0, m_value = 0 });
            // Once the server reports the purchase, the piece counts as owned and UnLock hides.
            Assert.True(m_game.Host.RunUntil(() => !m_game.Host.Find(Right + "UnLock").activeSelf, 3), HomeTestHelpers.Errors(m_game));
            Assert.True(m_game.Host.Find(Right + "Btn/Dress").activeInHierarchy); // the piece bought can be worn
            // The other piece, not owned, picked next: no Dress for it.
            HomeTestHelpers.ClickObject(m_game, frost.transform.Find("Btn").gameObject);
            Assert.False(m_game.Host.Find(Right + "Btn/Dress").activeInHierarchy, HomeTestHelpers.Errors(m_game));
        }

        [Fact]
        public void UpgradeTheWardrobe()
        {
            // The sync carries the local player's code so that it applies to the hero.
            GS2U_PropSync wardrobe = new GS2U_PropSync { m_code = GameUtil.GetLocalPlayer().code };
            wardrobe.m_props.Add(new PropSyncItem { m_type = (int)RolebaseAttribute.PriProp_ClosetLevel, m_value = 0 });
            // Score 60 at level 0 gives the 60/50 shown below, which allows an upgrade.
            wardrobe.m_props.Add(new PropSyncItem { m_type = (int)RolebaseAttribute.PriProp_ClosetScore, m_value = 60 });
            m_game.Server.Broadcast(wardrobe);
            var refines = new GS2U_EquipRefineLevel(); // the refine levels sent on entering: the earrings' (type 2) is no wardrobe level
            refines.m_equipRefines.Add(new EquipRefineLevel { m_type = 1, m_level = 3 });
            refines.m_equipRefines.Add(new EquipRefineLevel { m_type = 2, m_level = 1 });
            m_game.Server.Broadcast(refines);
            OpenCloset();
            Assert.Equal("Wardrobe score 60/50", m_game.Label("ClosetPanel/PanelOffset/AnchorCenter/LevelUp/Label"));
            HomeTestHelpers.Click(m_game, "ClosetPanel/PanelOffset/AnchorCenter/LevelUp");
            Assert.Equal("0 level", m_game.Label("ClosetPanel/PanelOffset/LevelUp/level"));
            Assert.Equal("60/50", m_game.Label("ClosetPanel/PanelOffset/LevelUp/score/score"));
            Assert.Equal("Upgrade", m_game.Label("ClosetPanel/PanelOffset/LevelUp/levelup/Label"));
            Assert.Equal("Health", m_game.Label("ClosetPanel/PanelOffset/LevelUp/backB/ItemA/Name")); // each stat row names its stat
            Assert.Equal("Magic defense", m_game.Label("ClosetPanel/PanelOffset/LevelUp/backB/ItemE/Name"));
            // Sends asserts that the Upgrade click puts the level-up request in the server log.
            HomeTestHelpers.Sends(m_game, "U2GS_FashionRoomLevelUp", () => HomeTestHelpers.Click(m_game, "ClosetPanel/PanelOffset/LevelUp/levelup"));
            m_game.Server.Broadcast(new GS2U_FashionRoomLevelUp { m_roomLevel = 1 });
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("ClosetPanel/PanelOffset/LevelUp/level") == "1 level", 3), HomeTestHelpers.Errors(m_game));
            // Removing the score entry leaves a sync that carries only the level, now 1. The score
            // stays 60 and the goal rises to 100, so the label reads 60/100.
            wardrobe.m_props.RemoveAt(1);
            wardrobe.m_props[0].m_value = 1;
            m_game.Server.Broadcast(wardrobe);
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("ClosetPanel/PanelOffset/LevelUp/score/score") == "60/100", 3), HomeTestHelpers.Errors(m_game));
            // Once the closet is closed, the popup no longer answers battle property changes.
            HomeTestHelpers.Click(m_game, "ClosetPanel/PanelOffset/Back/Close");
            // The error count is taken after the closet closes, so only errors raised by the
            // battle properties below are counted.
            int errors = m_game.GameErrors.Length;
            GS2U_BattlePropList props = new GS2U_BattlePropList { m_code = GameUtil.GetLocalPlayer().code };
            props.m_battleProp.Add(new BattleProp { m_index = (int)AllBattleProp.PriProp_HP, m_value = 300 });
            props.m_battleProp.Add(new BattleProp { m_index = (int)AllBattleProp.PriProp_PhysicalAttack, m_value = 30 });
            m_game.Server.Broadcast(props);
            // Ten frames give the client time to handle the broadcast before the error tail is
            // checked.
            m_game.Host.Frames(10);
            Assert.Equal("", m_game.GameErrors.Substring(errors));
        }
    }
}
