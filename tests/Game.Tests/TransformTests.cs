/*
 * Drives the running game client against a scripted server to check the goddess transform page and
 * the marriage panel. Each test broadcasts server messages and waits with RunUntil until the UI
 * shows them. It then clicks controls and checks what the client sends back and how the next
 * server answer is drawn. The game is one live session held by GameFixture, so each test undoes
 * what it changed before it ends: it restores props, deletes the extra role and re-enters the
 * world, or breaks the marriage.
 */
using Network.Messages;
using Xunit;

namespace Game.Tests
{
    /// <summary>Goddess transform and marriage.</summary>
    [Collection("game")]
    public class TransformTests
    {
        /// <summary>
        /// Every goddess-page label and button path is built on this prefix, so a change to the
        /// panel hierarchy is fixed here once.
        /// </summary>
        private const string Page = "TransformPanel/PageGoddess/";
        /// <summary>
        /// The fixture is the live game session; its Server, Host and log are used by every step
        /// below.
        /// </summary>
        private readonly GameFixture m_game;

        public TransformTests(GameFixture game)
        {
            m_game = game;
            // xUnit builds a new instance for every test, so each test starts in the world. That
            // matters because UpgradeAGoddessCard leaves for the role screen and comes back.
            m_game.EnterWorld();
        }


        private void SetProps(int level, int energy)
        {
            // Sends one prop sync for the local player's code carrying both level and Liveness
            // (the goddess energy). The wait checks only the level, so if the level is already the
            // requested value it passes at once, without proof that the energy has arrived.
            var sync = new GS2U_PropSync { m_code = GameUtil.GetLocalPlayer().code };
            sync.m_props.Add(new PropSyncItem { m_type = (int)RolebaseAttribute.Level, m_value = level });
            sync.m_props.Add(new PropSyncItem { m_type = (int)RolebaseAttribute.PriProp_Liveness, m_value = energy });
            m_game.Server.Broadcast(sync);
            Assert.True(m_game.Host.RunUntil(() => GameUtil.GetLocalPlayer().GetProp_Level() == level, 5));
        }

        [Fact]
        public void UpgradeAGoddessCard()
        {
            // The starting level is kept so the end of the first half can put it back with
            // SetProps(level, 0).
            int level = GameUtil.GetLocalPlayer().GetProp_Level();
            // Level 2 with 50 energy. The cost label later reads 50 held against 10 needed for the
            // next card level.
            SetProps(2, 50);
            m_game.Server.Broadcast(new GS2U_WakeInfoList()); // a new player: no card met yet
            CharacterTestHelpers.Menu<TransformPanel>(m_game, "TransformP");
            // The card list is drawn even when no card has been met, so Aurora already fills slot
            // 2 here.
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(Page + "List/2/LblName") == "Aurora", 5), CharacterTestHelpers.Errors(m_game));
            Assert.Equal("Complete the task The Elder's Call to meet Luna.", m_game.Label(Page + "TipInfo/Value"));
            Assert.Equal("Level up", m_game.Label(Page + "SpBg/BtnLevelUp/Label"));
            CharacterTestHelpers.Click(m_game, Page + "SpBg/BtnLevelUp");
            // With no awakened card, the level-up click only shows this prompt.
            Assert.Equal("Awaken the goddess first.", m_game.Label("SystemPromptPanel/Anchor/Label"));
            var cards = new GS2U_WakeInfoList(); // Luna awakened at level 1 (third passive locked), Aurora not yet
            cards.m_wakeInfoList.Add(new WakeInfo { m_cardID = 1, m_level = 1, m_activeProgress = 10000, m_unlockStateMax = 2 });
            cards.m_wakeInfoList.Add(new WakeInfo { m_cardID = 2, m_level = 1, m_unlockStateMax = 3 });
            m_game.Server.Broadcast(cards);
            // The fight button turns active only after the list with an awakened card arrives, so
            // waiting on it shows the new list has been applied.
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find(Page + "Btn/GoddessGoFight").activeSelf, 5), CharacterTestHelpers.Errors(m_game));
            Assert.Equal("Luna", m_game.Label(Page + "List/1/LblName"));
            Assert.Equal("Aurora", m_game.Label(Page + "List/2/LblName"));
            // Card 1 has m_unlockStateMax 2, so its third passive shows its unlock level instead
            // of a name.
            Assert.Equal("Unlocks at level 3", m_game.Label(Page + "SpBg/GoddessPassiveSkill_III/name"));
            Assert.Equal("Health", m_game.Label(Page + "SpBg/SpProperty1/LblName"));
            Assert.Equal("200", m_game.Label(Page + "SpBg/SpProperty1/SpNext/LblNextValue"));
            // Held energy, then the cost wrapped in NGUI colour markup.
            Assert.Equal("50/[4DD621FF]10[-]", m_game.Label(Page + "SpBg/SpCostPower/LblValue"));
            // The level-up click is expected to send U2GS_OnKeyUpWakeInfo. The client does not
            // raise the level itself.
            CharacterTestHelpers.Sends(m_game, "U2GS_OnKeyUpWakeInfo", () => CharacterTestHelpers.Click(m_game, Page + "SpBg/BtnLevelUp"));
            // Only the server's single-card update moves card 1 to level 2 and opens its third
            // passive (m_unlockStateMax 3).
            m_game.Server.Broadcast(new GS2U_WakeInfo { m_wakeInfo = new WakeInfo { m_cardID = 1, m_level = 2, m_activeProgress = 10000, m_unlockStateMax = 3 } });
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(Page + "SpBg/SpTitle2/LblLv") == "Level 2", 5), m_game.Label(Page + "SpBg/SpTitle2/LblLv") + CharacterTestHelpers.Errors(m_game));
            Assert.Equal("2", m_game.Label(Page + "List/1/LblLevel"));
            SetProps(20, 5); // level 3 costs 20 energy: from player level 20 the level-up shows the energy's sources
            CharacterTestHelpers.Click(m_game, Page + "SpBg/BtnLevelUp");
            // With 5 energy against a cost of 20 at player level 20, the click opens the item jump
            // panel for the energy instead of sending a request.
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("ItemJumpPanel/Anchor/Offset/ItemName") == "Goddess Energy", 5), m_game.Host.DescribeScreens() + CharacterTestHelpers.Errors(m_game));
            Assert.Equal("Daily List", m_game.Label("ItemJumpPanel/Anchor/Offset/Tips/Clone(Clone)/Label"));
            CharacterTestHelpers.Click(m_game, "ItemJumpPanel/Anchor/Offset/CloseBtn");
            CharacterTestHelpers.Click(m_game, "TransformPanel/ButtonClose");
            // Restores the original level and leaves energy at 0.
            SetProps(level, 0);

            // A Magician (a role made on the role screen, deleted after) has cards of her own: 5 and 6.
            StartTests.BackToRoleScreen(m_game);
            // Creates a new role through the role screens. Clicks wrapped in RunUntil are retried
            // until the control exists and accepts the click, because these screens load over
            // several frames.
            Assert.True(m_game.Host.Click("SelectPlayerPanel/Bottom/CreateButton"));
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Click("CreatePlayerPanel/CGBG/TopRight/SkipButton"), 10), m_game.Host.DescribeScreens());
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Click("CreatePlayerPanel/CareerPanel/Center/Careers/Magician/Female"), 10));
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find("CreatePlayerPanel/DIYPanel/BottomRight/Next") != null, 10));
            m_game.Host.Type("CreatePlayerPanel/DIYPanel/Bottom/Player_Name/Input", "Mage");
            Assert.True(m_game.Host.Click("CreatePlayerPanel/DIYPanel/BottomRight/Next"));
            // Entering the world as a new role is allowed up to 60, far above the usual 5.
            Assert.True(m_game.Host.RunUntil(() => m_game.InWorld, 60), m_game.Host.DescribeScreens());
            // The new role starts without the props set earlier, so level and energy are synced
            // again.
            SetProps(2, 50);
            cards = new GS2U_WakeInfoList();
            cards.m_wakeInfoList.Add(new WakeInfo { m_cardID = 5, m_level = 1, m_activeProgress = 10000, m_unlockStateMax = 3 });
            cards.m_wakeInfoList.Add(new WakeInfo { m_cardID = 6, m_level = 1, m_unlockStateMax = 3 });
            m_game.Server.Broadcast(cards);
            CharacterTestHelpers.Menu<TransformPanel>(m_game, "TransformP");
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(Page + "List/6/LblName") == "Aurora", 5), m_game.Host.DescribeScreens() + CharacterTestHelpers.Errors(m_game)); // drawn 0.1 s after the cards come
            // For this role the second card property is magic attack.
            Assert.Equal("Magic attack", m_game.Label(Page + "SpBg/SpProperty2/LblName"));
            // Mark notes where the server log stands; Substring(mark) then holds only what the
            // click sends.
            int mark = m_game.Mark();
            CharacterTestHelpers.Sends(m_game, "U2GS_OnKeyUpWakeInfo", () => CharacterTestHelpers.Click(m_game, Page + "SpBg/BtnLevelUp"));
            // The request names card 5, the awakened card of this role.
            Assert.Contains("U2GS_OnKeyUpWakeInfo m_cardID=5", m_game.ServerLog.Substring(mark));
            m_game.Server.Broadcast(new GS2U_WakeInfo { m_wakeInfo = new WakeInfo { m_cardID = 5, m_level = 2, m_activeProgress = 10000, m_unlockStateMax = 3 } });
            // Card 5 at level 2 shows 40 in its second property.
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(Page + "SpBg/SpProperty2/LblValue") == "40", 5), m_game.Label(Page + "SpBg/SpProperty2/LblValue") + CharacterTestHelpers.Errors(m_game));
            mark = m_game.Mark();
            CharacterTestHelpers.Sends(m_game, "U2GS_CallGoddess", () => CharacterTestHelpers.Click(m_game, Page + "Btn/GoddessGoFight"));
            Assert.Contains("U2GS_CallGoddess m_cardID=5", m_game.ServerLog.Substring(mark));
            // The server's active-skill message is shown as a system prompt naming the skill.
            m_game.Server.Broadcast(new GS2U_GoddessActiveSkill { m_skillID = 90001 });
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("SystemPromptPanel/Anchor/Label") == "Active skill: Goddess Light", 5), CharacterTestHelpers.Errors(m_game));
            // Back on the role screen the new role is the one selected. It is deleted, the
            // selection falls back to Hero, and the world is re-entered so later tests play as the
            // usual role.
            StartTests.BackToRoleScreen(m_game);
            Assert.Equal("Mage", m_game.Label("SelectPlayerPanel/Anchor/Name"));
            Assert.True(m_game.Host.Click("SelectPlayerPanel/Left/Delete"));
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Click("DeletePlayerPanel/Anchor/BtnOk"), 5), m_game.Host.DescribeScreens());
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("SelectPlayerPanel/Anchor/Name") == "Hero", 5), m_game.Host.DescribeScreens());
            m_game.EnterWorld();
        }

        [Fact]
        public void RaiseTheWeddingRingAndACoupleSkill()
        {
            // Sets the spouse, closeness 50 and a wedding day of the current game time.
            m_game.Server.Broadcast(new GS2U_MarriageBaseInfo_Sync { m_id = 777, m_name = "Ann", m_closeness = 50, m_weddingDay = (uint)GameTime.GetCurTime });
            // Two couple skills, ids 1 and 2, with no experience.
            var skills = new GS2U_MarriageSkill_Sync();
            skills.m_skillList.Add(new SkillInfoForMarraige { m_id = 1 });
            skills.m_skillList.Add(new SkillInfoForMarraige { m_id = 2 });
            m_game.Server.Broadcast(skills);
            // The ring sync is sent as a text command instead of a message object.
            m_game.Server.Command("GS2U_MarriageRingUp_Sync m_topNew=1 m_lvNew=1 m_expNew=0");
            Assert.True(m_game.Host.RunUntil(() => NewMarriageManager.Instance.skillInfo.Count == 2 && NewMarriageManager.Instance.ringInfo != null, 5), CharacterTestHelpers.Errors(m_game)); // the syncs of entering have come
            // The panel opens only once the manager holds both skills and the ring, so its first
            // drawing already has the data.
            CharacterTestHelpers.Menu<NewMarriagePanel>(m_game, "Marriage");
            const string P = "NewMarriagePanel/Anchor/";
            Assert.Equal("Ann", m_game.Label(P + "couplePanel/right/couple/wife/name"));
            Assert.Equal("Ring", m_game.Label(P + "Option/ring/Name"));
            Assert.StartsWith("Raise your closeness", m_game.Label(P + "couplePanel/right/couple/tips/tip"));
            CharacterTestHelpers.Click(m_game, P + "Option/ring");
            // The star value follows m_lvNew=1 from the ring sync.
            Assert.Equal("1", m_game.Label(P + "ringPanel/left/stage/star/starValue"));
            Assert.Equal("Health 100", m_game.Label(P + "ringPanel/right/props/panel/grid/0/label"));
            Assert.Equal("Physical attack 10", m_game.Label(P + "ringPanel/right/props/panel/grid/1/label"));
            Assert.Equal("Upgrade", m_game.Label(P + "ringPanel/right/upStar/updateBtn/Label"));
            // The upgrade click sends a request. The star changes only after the server's second
            // sync (level 2, exp 10) arrives.
            CharacterTestHelpers.Sends(m_game, "U2GS_MarriageRingUp", () => CharacterTestHelpers.Click(m_game, P + "ringPanel/right/upStar/updateBtn"));
            m_game.Server.Command("GS2U_MarriageRingUp_Sync m_topNew=1 m_lvNew=2 m_expNew=10");
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(P + "ringPanel/left/stage/star/starValue") == "2", 5), CharacterTestHelpers.Errors(m_game));
            CharacterTestHelpers.Click(m_game, P + "Option/skill");
            // The skill grid children are named by skill id, 1 and 2.
            Assert.Equal("Heart Link", m_game.Label(P + "skillPanel/left/panel/grid/1/name"));
            Assert.Equal("Shared Strength", m_game.Label(P + "skillPanel/left/panel/grid/2/name"));
            // The first skill is the one picked: it alone is lit.
            Assert.True(m_game.Host.Find(P + "skillPanel/left/panel/grid/1/select").activeSelf);
            Assert.False(m_game.Host.Find(P + "skillPanel/left/panel/grid/2/select").activeSelf);
            // Skill 1 has 0 experience of the 10 this display shows as needed.
            Assert.Equal("0/10", m_game.Label(P + "skillPanel/right/info/skill/progress/value"));
            CharacterTestHelpers.Sends(m_game, "U2GS_MarriageSkillUp", () => CharacterTestHelpers.Click(m_game, P + "skillPanel/right/updateBtn"));
            // The answer sets closeness to 45 and gives skill 1 exactly 10 experience, which the
            // label then shows as level 2.
            m_game.Server.Broadcast(new GS2U_MarriageSkillUp_Ack { m_closeness = 45, m_skill = new SkillInfoForMarraige { m_id = 1, m_exp = 10 } });
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(P + "skillPanel/right/info/skill/currentLv") == "2 level", 5), m_game.Label(P + "skillPanel/right/info/skill/currentLv") + CharacterTestHelpers.Errors(m_game));
            CharacterTestHelpers.Click(m_game, P + "skillPanel/ButtonClose");
            // Ends the marriage so later tests find the player single.
            m_game.Server.Command("GS2U_MarriageBreak_Ack");
        }
    }
}
