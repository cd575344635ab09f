/*
 * Drives the rune screen end to end through a running game: each test feeds the client fake server
 * messages carrying runes, opens the panel, clicks bag cells, tips buttons and tabs, then checks
 * labels, toggles and the requests the client sends. The private helpers seed the bag during world
 * entry, so the panel opens onto eight cells already filled. Tests find cells by rune UID where
 * the bag's order matters. After each request the test broadcasts the server's acknowledgement
 * itself, and RunUntil waits for the screen to catch up. The last test reaches rune recipes
 * through the item-making menu instead.
 */
using System.Collections.Generic;
using Network.Messages;
using Rune;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Rune jobs.</summary>
    [Collection("game")]
    public class RuneTests
    {
        /// <summary>
        /// One fixture instance is shared by every test class in the "game" collection, so a single
        /// running game serves all these tests. Each test therefore enters the world again itself,
        /// through OpenPanel or EnterWorld.
        /// </summary>
        private readonly GameFixture m_game;

        public RuneTests(GameFixture game)
        {
            m_game = game;
        }


        /// <summary>The bag of eight cells and the runes, as the server sends them while the role's
        /// first map loads (from the role screen), then the rune screen from the System menu.</summary>
        private void OpenPanel(GS2U_RuneInfoList runes)
        {
            // The grid size and the rune list are broadcast inside the EnterWorld callback, so
            // they arrive while the map is loading. Current and maximum set to 8 give the eight
            // usable cells that the wait below checks for.
            m_game.EnterWorld(() =>
            {
                m_game.Server.Broadcast(new GS2U_RuneGrid { m_playerGridCurr = 8, m_playerGridMax = 8, m_petGridCurr = 8, m_petGridMax = 8 });
                m_game.Server.Broadcast(runes);
            });
            // Half a second lets the new world settle before the System menu is used.
            m_game.Host.Seconds(0.5f);
            CharacterTestHelpers.Menu<RunePanel>(m_game, "Rune");
            Transform grid = m_game.Host.Find("RunePanel/BgBag/Grid").transform;
            // This waits for up to 3 for the bag to build all eight cells. On failure the message
            // carries the count actually reached and the errors the fixture collected.
            Assert.True(m_game.Host.RunUntil(() => grid.childCount == 8, 3), "bag cells: " + grid.childCount + CharacterTestHelpers.Errors(m_game));
            // Two more frames let the cells fill in their rune contents before the tests read
            // them.
            m_game.Host.Frames(2);
        }

        /// <summary>
        /// Builds two runes of different kinds sharing one position. Position 0 leaves both in the
        /// bag, as EquipTheRecommendedRunes needs; position 1 has both worn, as RemoveAllRunes
        /// needs. Only the first rune carries a base property.
        /// </summary>
        private void Runes(ushort pos)
        {
            var list = new GS2U_RuneInfoList();
            list.m_runeList.Add(new RuneInfo { m_runeUID = 7001, m_runeID = 100001, m_pos = pos, m_level = 1 });
            list.m_runeList.Add(new RuneInfo { m_runeUID = 7003, m_runeID = 100002, m_pos = pos, m_level = 1 });
            list.m_runeList[0].m_baseProps.Add(new BaseProp { m_prop = 135, m_value = 100 });
            OpenPanel(list);
        }

        /// <summary>Two bag runes of one kind (for a forge the first with a random property, and a guard rune of another type); the given tab shown.</summary>
        private void TwoBagRunes(string tab)
        {
            // Both bag runes share rune ID 100001, which makes them the same kind. The tab name
            // picks the extras: "Cast" gives the first rune two random properties and adds a third
            // rune, 7003, of ID 100002. "Melt" gives the first rune exp and properties.
            var list = new GS2U_RuneInfoList();
            var first = new RuneInfo { m_runeUID = 7001, m_runeID = 100001, m_level = 1 };
            if (tab == "Cast")
            {
                first.m_randProps.Add(new RandProp { m_indexNumber = 3, m_prop = new PropInfo { m_prop = 135, m_value = 120 } });
                first.m_randProps.Add(new RandProp { m_indexNumber = 4, m_prop = new PropInfo { m_prop = 136, m_value = 30 } });
            }
            list.m_runeList.Add(first);
            if (tab == "Melt")
            {
                first.m_exp = 50;
                first.m_baseProps.Add(new BaseProp { m_prop = 135, m_value = 100 });
                first.m_randProps.Add(new RandProp { m_indexNumber = 3, m_prop = new PropInfo { m_prop = 136, m_value = 30 } });
            }
            // Exp is set only for "Melt": 50 on the first rune and 60 on this one, the figures
            // SmeltRunes expects on its progress label.
            var second = new RuneInfo { m_runeUID = 7002, m_runeID = 100001, m_level = 1, m_exp = tab == "Melt" ? 60u : 0u };
            second.m_randProps.Add(new RandProp { m_indexNumber = 4, m_prop = new PropInfo { m_prop = 137, m_value = 10 } }); // it can go on the Forge page
            list.m_runeList.Add(second);
            if (tab == "Cast") // a guard rune, of another type
            {
                var guard = new RuneInfo { m_runeUID = 7003, m_runeID = 100002, m_level = 1 };
                guard.m_randProps.Add(new RandProp { m_indexNumber = 4, m_prop = new PropInfo { m_prop = 137, m_value = 10 } });
                list.m_runeList.Add(guard);
            }
            OpenPanel(list);
            // The tab is clicked only after OpenPanel has confirmed the eight cells, so the page
            // opens over a filled bag.
            CharacterTestHelpers.Click(m_game, "RunePanel/Tab/" + tab);
        }

        private void ClickBagRune(int index)
        {
            // The frames before and after let the previous click and this one take effect before
            // anything is read.
            m_game.Host.Frames(2);
            Transform grid = m_game.Host.Find("RunePanel/BgBag/Grid").transform;
            // A runeUID of 0 marks an empty cell. Asserting this first gives a clear failure
            // rather than a click that does nothing.
            Assert.True(grid.GetChild(index).GetComponent<RuneBagItem>().runeUID != 0, "empty bag cell " + index);
            // UICamera.Notify sends OnClick straight to the cell's object, without going through a
            // pointer raycast.
            UICamera.Notify(grid.GetChild(index).gameObject, "OnClick", null);
            m_game.Host.Frames(2);
        }

        /// <summary>The bag cell holding a rune (the bag puts better runes first).</summary>
        private int BagIndex(ulong uid)
        {
            // This is a linear scan that returns the first cell showing the UID, or -1. Passing -1
            // on to ClickBagRune makes GetChild throw.
            Transform grid = m_game.Host.Find("RunePanel/BgBag/Grid").transform;
            for (int i = 0; i < grid.childCount; i++)
                if (grid.GetChild(i).GetComponent<RuneBagItem>().runeUID == uid) return i;
            return -1;
        }

        [Fact]
        public void ForgeARune()
        {
            // Three runes are set up, with the Forge (Cast) page already showing.
            TwoBagRunes("Cast");
            CharacterTestHelpers.Click(m_game, "RunePanel/Pages/Cast/BackBtn"); // the Forge tab tapped directly: Back shows the Role tab, whose bag rune's tips offer to forge it
            Assert.True(m_game.Host.Find("RunePanel/Tab/Player").GetComponent<UIToggle>().value, CharacterTestHelpers.Errors(m_game));
            ClickBagRune(BagIndex(7001));
            Assert.Equal("Forge", m_game.Label("RuneTips/BtnCast/Label"));
            CharacterTestHelpers.Click(m_game, "RuneTips/BtnCast");
            Assert.True(m_game.Host.Find("RunePanel/Tab/Cast").GetComponent<UIToggle>().value);
            // The page's second slot is clicked before bag runes are offered to it.
            CharacterTestHelpers.Click(m_game, "RunePanel/Pages/Cast/LeftRuneItem2");
            ClickBagRune(BagIndex(7003)); // the guard rune is refused with the tip, worded for the forge as for the smelt
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.DescribeScreens().Contains("Only a rune of the same type as the chosen one can be put in."), 3), m_game.Host.DescribeScreens() + CharacterTestHelpers.Errors(m_game));
            ClickBagRune(BagIndex(7002));
            // The forge costs 200 gold (rune_smeltcost, the material's quality 0), red while the hero has none; a forge is refused with the tip.
            Assert.Equal("[ff0000]200[-]", m_game.Label("RunePanel/Pages/Cast/LblCost"));
            // Mark records the current length of the server log. The check two lines down then
            // looks only at what the refused forge sent, which must include no U2GS_RuneCast.
            int mark = m_game.Mark();
            CharacterTestHelpers.Click(m_game, "RunePanel/Pages/Cast/BtnDo");
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.DescribeScreens().Contains("Not enough gold."), 3), m_game.Host.DescribeScreens() + CharacterTestHelpers.Errors(m_game));
            Assert.DoesNotContain("U2GS_RuneCast", m_game.ServerLog.Substring(mark));
            // Syncing 500 gold covers the 200 cost. The wait that follows holds until the local
            // persistent data shows it; otherwise the next click would be refused again.
            var gold = new GS2U_PropSync { m_code = GameUtil.GetLocalPlayer().code };
            gold.m_props.Add(new PropSyncItem { m_type = (int)RolebaseAttribute.Gold, m_value = 500 });
            m_game.Server.Broadcast(gold);
            Assert.True(m_game.Host.RunUntil(() => PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Gold) == 500, 5), CharacterTestHelpers.Errors(m_game));
            // Sends asserts that the click produces a U2GS_RuneCast request.
            CharacterTestHelpers.Sends(m_game, "U2GS_RuneCast", () => CharacterTestHelpers.Click(m_game, "RunePanel/Pages/Cast/BtnDo"));
            var ack = new GS2U_RuneCastAck();
            var cast = new RuneInfo { m_runeUID = 7001, m_runeID = 100001, m_level = 1 };
            // With m_calcType 1, the value 0.05 is shown as a rate, "5%". The property without it
            // shows its 30 as plain "30"; the last assertion checks both.
            cast.m_randProps.Add(new RandProp { m_indexNumber = 3, m_prop = new PropInfo { m_prop = 140, m_value = 0.05f, m_calcType = 1 } }); // a rate
            cast.m_randProps.Add(new RandProp { m_indexNumber = 4, m_prop = new PropInfo { m_prop = 136, m_value = 30 } }); // points
            ack.m_runeList.Add(cast);
            ack.m_runeList.Add(new RuneInfo { m_runeUID = 7002, m_runeID = 100001, m_level = 1 });
            m_game.Server.Broadcast(ack);
            // This waits for the acknowledgement to redraw the forged rune's property names, which
            // arrive as one newline-joined label.
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("RunePanel/Pages/Cast/SpAtt1/Lbl2") == "Hit\nPhysical attack\n", 5),
                m_game.Label("RunePanel/Pages/Cast/SpAtt1/Lbl2") + CharacterTestHelpers.Errors(m_game));
            Assert.Equal("5%\n30\n", m_game.Label("RunePanel/Pages/Cast/SpAtt1/Lbl3"));
        }

        [Fact]
        public void SmeltRunes()
        {
            TwoBagRunes("Melt");
            // Switching to the Role tab makes bag clicks open a rune's tips.
            CharacterTestHelpers.Click(m_game, "RunePanel/Tab/Player");
            ClickBagRune(BagIndex(7002)); // the rune smelted away below is first put on the Forge page, then Back
            CharacterTestHelpers.Click(m_game, "RuneTips/BtnCast");
            CharacterTestHelpers.Click(m_game, "RunePanel/Pages/Cast/BackBtn");
            Assert.True(m_game.Host.Find("RunePanel/Tab/Player").GetComponent<UIToggle>().value); // a bag rune's tips offer to smelt into it
            // Bag cell 0 holds the rune that grows, and cell 1, clicked after the Smelt tab opens,
            // is the one eaten.
            ClickBagRune(0);
            Assert.Equal("Smelt", m_game.Label("RuneTips/BtnMelt/Label"));
            CharacterTestHelpers.Click(m_game, "RuneTips/BtnMelt");
            Assert.True(m_game.Host.Find("RunePanel/Tab/Melt").GetComponent<UIToggle>().value);
            ClickBagRune(1);
            // The rune's own 50 exp plus the eaten rune's 60 makes 110, which passes the 100
            // needed. That is why the level labels below move from 1 to 2.
            Assert.Equal("50[00ff00](+60)[-]/100", m_game.Label("RunePanel/Pages/Melt/SpProgress/Label")); // the eaten rune's exp lifts it to level 2
            Assert.Equal("1", m_game.Label("RunePanel/Pages/Melt/LevelUp/Cur"));
            Assert.Equal("2", m_game.Label("RunePanel/Pages/Melt/LevelUp/Next"));
            // The growing rune's properties, with their values at level 2.
            Transform props = m_game.Host.Find("RunePanel/Pages/Melt/SpAtt/List").transform;
            // Each row's description and value labels are joined with one space for the
            // comparison.
            Assert.Equal("Health 100[00ff00]▶110[-]", props.GetChild(0).Find("LblDesc").GetComponent<UILabel>().text + " " + props.GetChild(0).Find("LblValue").GetComponent<UILabel>().text);
            Assert.Equal("Physical attack 30[00ff00]▶33[-]", props.GetChild(1).Find("LblDesc").GetComponent<UILabel>().text + " " + props.GetChild(1).Find("LblValue").GetComponent<UILabel>().text);
            CharacterTestHelpers.Sends(m_game, "U2GS_RuneMelt", () => CharacterTestHelpers.Click(m_game, "RunePanel/Pages/Melt/BtnDo"));
            var ack = new GS2U_RuneMeltAck(); // the second rune is eaten, the first grows
            ack.m_deleteUIDs.Add(7002);
            ack.m_runeList.Add(new RuneInfo { m_runeUID = 7001, m_runeID = 100001, m_level = 2 });
            m_game.Server.Broadcast(ack);
            Transform grid = m_game.Host.Find("RunePanel/BgBag/Grid").transform;
            // After the acknowledgement, the first cell must show level 2. The second cell's empty
            // level label shows that rune 7002 has gone.
            Assert.True(m_game.Host.RunUntil(() => grid.GetChild(0).Find("LblLv").GetComponent<UILabel>().text == "LV.2", 5), CharacterTestHelpers.Errors(m_game));
            Assert.Equal("", grid.GetChild(1).Find("LblLv").GetComponent<UILabel>().text); // the eaten rune left the bag
            // Errors are counted first, so ErrorsSince reports only errors raised by Back while
            // the Forge page still refers to the deleted rune 7002.
            int errors = m_game.GameErrors.Length; // Back forgets the eaten rune put on the Forge page
            CharacterTestHelpers.Click(m_game, "RunePanel/Pages/Melt/BackBtn");
            Assert.True(m_game.Host.Find("RunePanel/Tab/Player").GetComponent<UIToggle>().value);
            Assert.Equal("", m_game.ErrorsSince(errors));
            Assert.Equal("", m_game.Label("RunePanel/Pages/Cast/LeftRuneItem1/LblLv")); // the Forge page's slot is empty
        }

        [Fact]
        public void EquipTheRecommendedRunes()
        {
            // Both runes start in the bag.
            Runes(0);
            ClickBagRune(0); // one rune, from its tips
            Assert.Equal("Inlay", m_game.Label("RuneTips/BtnXQ/Label"));
            CharacterTestHelpers.Sends(m_game, "RuneEmbedOn", () => CharacterTestHelpers.Click(m_game, "RuneTips/BtnXQ"));
            // The bag's recommended-inlay button must also send an inlay request, not just the
            // single rune's tips button.
            CharacterTestHelpers.Sends(m_game, "RuneEmbedOn", () => CharacterTestHelpers.Click(m_game, "RunePanel/BgBag/BtnTJXQ"));
            // The acknowledgement puts both runes on at position 1, and both worn slots must then
            // show LV.1.
            var on = new GS2U_RuneEmbedOnAck();
            on.m_runeList.Add(new RuneInfo { m_runeUID = 7001, m_runeID = 100001, m_pos = 1, m_level = 1 });
            on.m_runeList.Add(new RuneInfo { m_runeUID = 7003, m_runeID = 100002, m_pos = 1, m_level = 1 });
            m_game.Server.Broadcast(on);
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("RunePanel/Pages/Player/LeftRuneItem2/LblLv") == "LV.1", 5), CharacterTestHelpers.Errors(m_game));
            Assert.Equal("LV.1", m_game.Label("RunePanel/Pages/Player/LeftRuneItem1/LblLv"));
        }

        [Fact]
        public void RemoveAllRunes()
        {
            // Both runes start worn, so the no-rune tip is hidden.
            Runes(1);
            const string NoRune = "RunePanel/Pages/Player/LblNoRuneTips";
            Assert.False(m_game.Host.Find(NoRune).activeInHierarchy); // the worn runes' properties in its place
            CharacterTestHelpers.Click(m_game, "RunePanel/Pages/Player/LeftRuneItem1"); // one rune, from its tips
            Assert.Equal("Take off", m_game.Label("RuneTips/BtnXX/Label"));
            CharacterTestHelpers.Sends(m_game, "U2GS_RuneEmbedOff", () => CharacterTestHelpers.Click(m_game, "RuneTips/BtnXX"));
            // The bag's take-all-off button must also send a take-off request.
            CharacterTestHelpers.Sends(m_game, "U2GS_RuneEmbedOff", () => CharacterTestHelpers.Click(m_game, "RunePanel/BgBag/BtnQBXX"));
            var off = new GS2U_RuneEmbedOffAck();
            off.m_runeList.Add(new RuneInfo { m_runeUID = 7001, m_runeID = 100001, m_pos = 0, m_level = 1 });
            off.m_runeList.Add(new RuneInfo { m_runeUID = 7003, m_runeID = 100002, m_pos = 0, m_level = 1 });
            m_game.Server.Broadcast(off);
            // The acknowledgement returns both runes to position 0, which empties the first worn
            // slot.
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("RunePanel/Pages/Player/LeftRuneItem1/LblLv") == "", 5), CharacterTestHelpers.Errors(m_game));
            Assert.Equal("LV.1", m_game.Host.Find("RunePanel/BgBag/Grid").transform.GetChild(1).Find("LblLv").GetComponent<UILabel>().text); // both back in the bag
            // Once nothing is worn, the tip label replaces the property list.
            Assert.True(m_game.Host.Find(NoRune).activeInHierarchy);
            Assert.Equal("No runes put in yet.", m_game.Label(NoRune));
        }

        [Fact]
        public void ComposeARune()
        {
            // The world is entered without rune messages, because this test uses only the
            // item-making menu.
            m_game.EnterWorld();
            CharacterTestHelpers.Menu<ResourceMakePanel>(m_game, "ResourceMake_Item");
            CharacterTestHelpers.Click(m_game, "ResourceMakePanel/PublicUI/TogglesOffset/Toggles/Runes");
            const string List = "ResourceMakePanel/PanelOffset/Content/Runes/ItemList/Panel/List/";
            // This waits for the header row "p_2" to be named before it is clicked, since the list
            // fills in after the Runes toggle.
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(List + "p_2/Name") == "Rune stones", 3), m_game.Host.DescribeScreens() + CharacterTestHelpers.Errors(m_game));
            CharacterTestHelpers.Click(m_game, List + "p_2"); // the header opens its recipes
            Assert.Equal("Force Rune Stone", m_game.Label(List + "3/Name"));
            Assert.Equal("Guard Rune Stone", m_game.Label(List + "4/Name"));
            CharacterTestHelpers.Click(m_game, List + "4");
            // The red 0 of 3 shows a needed material the hero does not hold.
            Assert.Equal("[ff0000]0[-]/3", m_game.Label("ResourceMakePanel/PanelOffset/Content/Runes/Detail/NeedMaterial/0/Item(Clone)/Num"));
            // The panel is closed so the shared game is not left with it open.
            CharacterTestHelpers.Click(m_game, "ResourceMakePanel/PublicUI/TopLeft/Close");
        }
    }
}
