/*
 * Runs the game client against a scripted local server and checks world, combat and interaction
 * behaviour through the screen. Each fact feeds server messages in one of two ways: as text
 * through Server.Command, or as typed messages through Server.Broadcast. It then clicks UI objects
 * by hierarchy path through Host and polls with Host.RunUntil until a predicate holds or its
 * timeout runs out. Client-to-server traffic is checked by taking m_game.Mark() before an action,
 * then reading WaitForClientMessage or ServerLog.Substring(mark), so only messages sent after that
 * point count. All facts share one GameFixture through the "game" collection, so many facts undo
 * what they changed (entities, map, level, weapon, auto-fight) before they end.
 */
using System;
using System.Collections.Generic;
using Common;
using Network.Messages;
using PelnoTra;
using LauncherHost;
using Xunit;

namespace Game.Tests
{
    /// <summary>World, combat and interaction jobs.</summary>
    [Collection("game")]
    public class WorldTests
    {
        /// <summary>
        /// The fixture shared by every fact in the "game" collection; the game, its scene and the
        /// player persist from one fact to the next.
        /// </summary>
        private readonly GameFixture m_game;

        /// <summary>
        /// xUnit builds a new instance of this class for each fact, so EnterWorld runs before every
        /// fact, and every fact starts from the in-world state the fixture keeps.
        /// </summary>
        public WorldTests(GameFixture game)
        {
            m_game = game;
            game.EnterWorld();
        }

        /// <summary>
        /// Each access reads the fixture's host, so facts never hold their own copy.
        /// </summary>
        private GameHost Host { get { return m_game.Host; } }

        /// <summary>Clicks the first button of the message box the program shows (its "yes").</summary>
        private bool ConfirmMessageBox()
        {
            // Waits up to 5 for the box's first button to exist; the wait's result is ignored, so
            // a box that never opens shows up as Click returning false.
            Host.RunUntil(() => Host.Find("MessageBoxPanel/Anchor/Offset/Button") != null, 5);
            return Host.Click("MessageBoxPanel/Anchor/Offset/Button");
        }

        /// <summary>
        /// The local player is looked up in the active scene on each access, so after a map change
        /// it refers to the new scene's player; a Player value cached across ChangeMap would point
        /// at the old one.
        /// </summary>
        private PelnoTra.LocalPlayer Player { get { return PelnoTra.WorldState.activeScene.GetLocalPlayer(); } }

        /// <summary>The map's objects, as the scene shows them (from assets/MapInfo/map1_MapInfo.xml).</summary>
        private const string SceneObjects = "[ProgramRoot]/[SceneRoot]/[SceneObjects]/";

        /// <summary>
        /// Clicking the portal should stop the walk, send the teleport request, fly, and then
        /// accept the server's placement.
        /// </summary>
        [Fact]
        public void WalkThroughAPortal()
        {
            // Taken before the click, so the waits below only see the messages that this click
            // caused.
            int mark = m_game.Mark();
            // The portal's path is built under the scene-objects root from its trigger group and
            // name; Click returns false when no such object is found.
            Assert.True(Host.Click(SceneObjects + "[TransferTrigger]/Portal_1"), "no portal in the scene");
            Assert.True(m_game.WaitForClientMessage("U2GS_StopMove", mark), m_game.GameErrors);
            Assert.True(m_game.WaitForClientMessage("U2GS_Telesport", mark), m_game.GameErrors);
            // The flight lands beyond the arrival point; the server then places the player.
            Assert.True(Host.RunUntil(() => Player.fsm.GetCurrentState() is PelnoTra.Idle && Player.position2d.x > 60, 10), "the flight did not land");
            // The mask panel the portal opens must close on its own once the flight has landed.
            Assert.True(Host.RunUntil(() => !m_game.IsOpen("TransferTriggerMaskPanel"), 5), "the portal's mask stays");
            // The placement the server would send after a transfer: the player's own code with the
            // new cell (58, 59).
            m_game.Server.Broadcast(new Network.Messages.GS2U_TransferNewPos { m_code = Player.code, m_pos = new Network.Messages.TransferPosInfo { m_x = 58, m_y = 59 } });
            // The player must end on exactly the sent coordinates; the message shows the actual
            // position when it fails.
            Assert.True(Host.RunUntil(() => Player.position2d == new UnityEngine.Vector2(58, 59), 5), "at " + Player.position2d);
        }

        /// <summary>
        /// Checks the model's yaw at landing against the direction of the flight, measured from the
        /// model root's start and end positions.
        /// </summary>
        [Fact]
        public void ThePortalFlightLandsFacingItsWay()
        {
            Assert.True(Host.Click(SceneObjects + "[TransferTrigger]/Portal_1"), "no portal in the scene");
            // Waiting for the FlyTo state ensures that from is read once the flight has started.
            Assert.True(Host.RunUntil(() => Player.fsm.GetCurrentState() is PelnoTra.FlyTo, 10), "no flight");
            // The skin root is the drawn model, so its world position and yaw are what the player
            // sees.
            UnityEngine.Vector3 from = Player.skin.root.position;
            Assert.True(Host.RunUntil(() => Player.fsm.GetCurrentState() is PelnoTra.Idle && Player.position2d.x > 60, 10), "the flight did not land");
            // The flight's world displacement; only its x and z are used, so height changes do not
            // affect the heading.
            UnityEngine.Vector3 way = Player.skin.root.position - from;
            // Atan2(x, z) gives the yaw in degrees with 0 along +z and 90 along +x, the same
            // convention as eulerAngles.y; for example, a displacement of (3, 0, 3) gives 45.
            double expected = System.Math.Atan2(way.x, way.z) * 180 / System.Math.PI;
            // C#'s % keeps the dividend's sign, so turn lies in (-360, 360); the next two lines
            // fold it into [-180, 180]. For example, a yaw of 350 against an expected -5 gives
            // 355, which folds to -5.
            double turn = (Player.skin.root.eulerAngles.y - expected) % 360;
            if (turn > 180) turn -= 360;
            if (turn < -180) turn += 360;
            // Up to 10 degrees either way counts as facing the flight's direction.
            Assert.True(System.Math.Abs(turn) < 10, "lands facing " + Player.skin.root.eulerAngles.y + ", flew toward " + expected);
            Assert.True(Host.RunUntil(() => !m_game.IsOpen("TransferTriggerMaskPanel"), 5), "the portal's mask stays");
            // The same placement as in WalkThroughAPortal, so whichever of the two facts runs, the
            // player ends at (58, 59).
            m_game.Server.Broadcast(new Network.Messages.GS2U_TransferNewPos { m_code = Player.code, m_pos = new Network.Messages.TransferPosInfo { m_x = 58, m_y = 59 } });
            Assert.True(Host.RunUntil(() => Player.position2d == new UnityEngine.Vector2(58, 59), 5), "at " + Player.position2d);
        }

        /// <summary>
        /// Touching an NPC must send exactly one talk request, and the server's answer must open
        /// that NPC's dialogue.
        /// </summary>
        [Fact]
        public void TouchAnNpc_TalksOnceAndOpensItsDialogue()
        {
            // The NPCs are placed relative to wherever the previous facts left the player.
            UnityEngine.Vector2 at = Player.position2d;
            // Two NPCs: 5101 at (+10, +3) and 5102 at (+3, +10) from the player; only 5101 is
            // touched.
            m_game.Server.Broadcast(new Network.Messages.GS2U_NpcList { m_npc_list = new List<Network.Messages.LookInfoNpc> {
                new Network.Messages.LookInfoNpc { m_code = 5101, m_id = 1, m_x = at.x + 10, m_y = at.y + 3 },
                new Network.Messages.LookInfoNpc { m_code = 5102, m_id = 2, m_x = at.x + 3, m_y = at.y + 10 } } });
            // Scene entities are found under "[Scene]" plus the active scene's name, then
            // "[Entities]/" plus the kind and the code.
            string npc = "[Scene]" + PelnoTra.WorldState.activeScene.name + "/[Entities]/Npc_5101";
            Assert.True(Host.RunUntil(() => Host.Find(npc) != null, 5), m_game.GameErrors);
            int mark = m_game.Mark();
            Assert.True(Host.Click(npc));
            Assert.True(m_game.WaitForClientMessage("U2GS_TalkToNpc", mark), m_game.GameErrors);
            // The predicate is never true, so this just runs the game for the full timeout of 1,
            // which leaves time for any repeated talk request to reach the log.
            Host.RunUntil(() => false, 1);
            // Exactly one logged talk request for 5101 since the mark; a second request sent while
            // walking up to the NPC would make Assert.Single fail.
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(m_game.ServerLog.Substring(mark), "U2GS_TalkToNpc m_code=5101"));
            // Result 1 for code 5101 is the answer that opens its dialogue; the expected words
            // come from the game's NPC data.
            m_game.Server.Command("GS2U_TalkToNpcResult m_code=5101 m_result=1");
            Assert.True(Host.RunUntil(() => m_game.Label("NewNpcDialoguePanel/Anchor/Words") == "Welcome to Riverside Town, traveller.", 5), Host.DescribeScreens() + m_game.GameErrors);
            // Closed so that later facts do not start with the dialogue panel on screen.
            Host.Click("NewNpcDialoguePanel/Anchor/BtnClose");
        }

        /// <summary>
        /// Prefix of the skill bar's slot buttons; Skill_0 and Skill_1 follow the order of the slot
        /// list the server sends.
        /// </summary>
        private const string SkillBar = "MainPanel/BottomRight/SkillOffset/AllSkill/";

        /// <summary>The player's skills (a normal attack and two skills in two open active slots), and two monsters beside it (codes 7001 near, 7002 farther).</summary>
        private void SkillsAndMonsters()
        {
            // Opens skills 10101, 10102 and 20102 at level 1; 10101 is what the attack button
            // uses, as AttackAndCastASkill checks.
            foreach (int id in new[] { 10101, 10102, 20102 })
                m_game.Server.Command("GS2U_OpenSkill m_skillId=" + id + " m_level=1");
            // Two slots, 1 and 2, are opened as active slots, so only two skill buttons can show;
            // AttackAndCastASkill checks that Skill_2 stays hidden.
            GS2U_OpenSlotList open = new GS2U_OpenSlotList();
            open.m_slotList.Add(new OpenSlotInfo { m_slot = 1, m_type = (int)ChangeSlotType.CS_ACTIVE });
            open.m_slotList.Add(new OpenSlotInfo { m_slot = 2, m_type = (int)ChangeSlotType.CS_ACTIVE });
            m_game.Server.Broadcast(open);
            // The first entry fills Skill_0 and the second fills Skill_1; clicking Skill_0 below
            // must cast 10102.
            GS2U_InitiativeSkillSlotInfoList slots = new GS2U_InitiativeSkillSlotInfoList();
            slots.m_skillSlotList.Add(new SkillSlotInfo { m_skillID = 10102 });
            slots.m_skillSlotList.Add(new SkillSlotInfo { m_skillID = 20102 });
            m_game.Server.Broadcast(slots);
            // Monsters are placed from the player's current position. 7001 at (+3, +2) is about
            // 3.6 away, while 7002 at (+8, +6) is 10 away, so 7001 is the nearest.
            UnityEngine.Vector2 at = Player.position2d;
            m_game.Server.Broadcast(new GS2U_MonsterList { m_monster_list = new List<LookInfoMonster> {
                new LookInfoMonster { m_code = 7001, m_id = 1, m_x = at.x + 3, m_y = at.y + 2 },
                new LookInfoMonster { m_code = 7002, m_id = 2, m_x = at.x + 8, m_y = at.y + 6 } } });
            // Waits for the second monster to exist and for the Skill_1 button to show, which
            // means both slots and both broadcasts have been applied.
            Assert.True(Host.RunUntil(() => PelnoTra.WorldState.activeScene.FindEntity(7002) != null && Host.Find(SkillBar + "Skill_1/Button").activeInHierarchy, 5), Host.DescribeScreens() + m_game.GameErrors);
        }

        /// <summary>The player uses a skill on the monster: it walks up to it and casts (Spell, then UseSkill).</summary>
        private bool Casts(uint skillId, ulong target)
        {
            // Polls for up to 5 for the player's cached skill with this id to have the given
            // target while the player is in the Spell or UseSkill state. If the skill is not in
            // the cache or has no target, the predicate stays false, and a false return always
            // costs the full timeout.
            return Host.RunUntil(() => { PelnoTra.Skill s = Player.skillCache.skills.Find(k => k.skillId == skillId); return s != null && s.target != null && s.target.code == target
                && (Player.IsXState(UniScene.EntityState.Spell) || Player.IsXState(UniScene.EntityState.UseSkill)); }, 5);
        }

        /// <summary>
        /// The attack and a skill button must both cast on the nearest monster. The server's hit
        /// results must then update hp, and the attack button must not target a player on a peace
        /// map.
        /// </summary>
        [Fact]
        public void AttackAndCastASkill()
        {
            SkillsAndMonsters();
            // Skill_0 holds a slotted skill; Skill_2 stays hidden because only two active slots
            // were opened.
            Assert.True(Host.Find(SkillBar + "Skill_0/Button").activeInHierarchy);
            Assert.False(Host.Find(SkillBar + "Skill_2/Button").activeInHierarchy);
            try
            {
                // Attack uses the normal attack on the nearest monster: the player walks up to it and casts
                // (the client has no skill-use message; the server's answer follows below).
                Assert.True(Host.Click("MainPanel/BottomRight/SkillOffset/AttackButton"));
                // Attack must pick 7001, the nearer monster, with skill 10101.
                Assert.True(Casts(10101, 7001), Player.fsm.GetCurrentState() + m_game.GameErrors);
                // A skill button casts its skill once the attack is over.
                Assert.True(Host.RunUntil(() => Player.IsXState(UniScene.EntityState.Idle) && Player.skills.IsNotInGlobalCD(), 5));
                Assert.True(Host.Click(SkillBar + "Skill_0/Button"));
                Assert.True(Casts(10102, 7001), Player.fsm.GetCurrentState() + m_game.GameErrors);
                // The server's answer to the cast and its cooldown: the button shows the cooldown, its cover
                // taking the time left in milliseconds as the server sent it.
                m_game.Server.Command("GS2U_UseSkillToObject m_userCode=" + Player.code + " m_skillId=10102");
                m_game.Server.Command("GS2U_ReduceCD m_skillId=10102 m_cd=3000");
                // The Foreground sprite covers the button as the cooldown runs; a fill above 0
                // means the cover has started.
                Assert.True(Host.RunUntil(() => Host.Find(SkillBar + "Skill_0/Button/Foreground").GetComponent<UISprite>().fillAmount > 0, 3), m_game.GameErrors);
                // The component is looked up again on each call so that every poll reads the
                // button's current SkillCDShow; the failure message uses ?. because it can be
                // null.
                Func<SkillCDShow> cover = () => Host.Find(SkillBar + "Skill_0/Button").GetComponent<SkillCDShow>();
                // 3000 was sent, so a remaining time above 2000 shows the cover took the server's
                // milliseconds as sent, checked within the 3 allowed for the wait.
                Assert.True(Host.RunUntil(() => cover() != null && cover().skillCDRemainTime > 2000, 3), cover()?.skillCDRemainTime + m_game.GameErrors);
                // The results: the slime hits the hero for 15 (85%), two hits fell the wolf, the bash takes 20 of the slime's 120
                // and steals 10 back. Each keeps the hp left, and the hero's head bar reads it again once the next battle props redraw it.
                m_game.Server.Command("GS2U_AttackResult m_userCode=7001 m_targetCode=" + Player.code + " m_skillId=10101 m_damageHp[0]=-15 m_bhp_per=85 m_ahp_per=100");
                // Two damage entries of -200 each on 7002, with m_bhp_per=0 for the target.
                m_game.Server.Command("GS2U_AttackResult m_userCode=" + Player.code + " m_targetCode=7002 m_skillId=10102 m_damageHp[0]=-200 m_damageHp[1]=-200 m_bhp_per=0 m_ahp_per=85");
                // m_arList entry type 1 with value 10 is the stolen hp; m_ahp_per=95 is the
                // player's percent as the attacker after it.
                m_game.Server.Command("GS2U_AttackResult m_userCode=" + Player.code + " m_targetCode=7001 m_skillId=10102 m_damageHp[0]=-20 m_bhp_per=83 m_ahp_per=95 m_arList[0].m_type=1 m_arList[0].m_value=10");
                // The player's percent must end at 95, the attacker's after-percent from the last
                // result, not the 85 from the slime's hit.
                Assert.True(Host.RunUntil(() => Player.props.GetBaseProp<int>(RolebaseAttribute.HpPerecnt) == 95, 3), m_game.GameErrors);
                // Resending max hp as 100 makes the head bar redraw from the stored hp; 95 / 100
                // must still read as 0.95.
                m_game.Server.Broadcast(new GS2U_AllBattleProp { m_code = Player.code, m_battlePropInfo = { new BattlePropInfo { m_type = (int)AllBattleProp.PriProp_HP, m_value = 100 } } });
                // Ten frames give the head bar time to redraw from the new battle props before the
                // value is read.
                Host.Frames(10);
                Assert.Equal(0.95f, Host.Find("MainPanel/TopLeft/MyHeadOffset/BloodChange/Change").GetComponent<UIProgressBar>().value, 3);
                Assert.Equal(95, Player.props.GetBaseProp<int>(RolebaseAttribute.Hp));
                // The slime's stored hp: 120 - 20 = 100.
                Assert.Equal(100, PelnoTra.WorldState.activeScene.Find<Character>(7001).props.GetBaseProp<int>(RolebaseAttribute.Hp));
                // With the monsters gone, another player beside the player in town (a peace map) is no target.
                m_game.Server.Broadcast(new GS2U_BroadcastDisapear { m_code = new List<ulong> { 7001, 7002 } });
                // One unit to the player's right, so the other player is the nearest candidate.
                UnityEngine.Vector2 at = Player.position2d + new UnityEngine.Vector2(1, 0);
                // Another player, 2009, is spawned through the text form of the look-info message;
                // coordinates are passed as text.
                m_game.Server.Command("GS2U_LookInfoPlayer m_code=2009 m_roleID=2009 m_name=Ann m_career=101 m_race=1 m_sex=2 m_level=30 m_servername=Local m_x=" + at.x + " m_y=" + at.y);
                // Waits until 2009 exists, 7001 is gone, and the player is idle with the global
                // cooldown over, so that the attack click is not refused for a busy player.
                Assert.True(Host.RunUntil(() => PelnoTra.WorldState.activeScene.FindEntity(2009) != null && PelnoTra.WorldState.activeScene.FindEntity(7001) == null && Player.IsXState(UniScene.EntityState.Idle) && Player.skills.IsNotInGlobalCD(), 5), m_game.GameErrors);
                Assert.True(Host.Click("MainPanel/BottomRight/SkillOffset/AttackButton"));
                // Casts waits its full 5 and must never see 10101 aimed at 2009.
                Assert.False(Casts(10101, 2009), "attacked the other player" + m_game.GameErrors);
            }
            finally
            {
                // Runs even when an assertion fails: a hurt with m_hp_per=100 puts the player's
                // percent back to 100 for later facts.
                m_game.Server.Command("GS2U_BuffHurt m_code=" + Player.code + " m_buffID=1 m_buffUID=57 m_damageHp=5 m_hp_per=100");
                // Removes every entity this fact may have spawned; codes that are already gone are
                // listed too.
                m_game.Server.Broadcast(new GS2U_BroadcastDisapear { m_code = new List<ulong> { 7001, 7002, 2009 } });
                // The cleanup wait's result is ignored, so a cleanup that fails does not mask the
                // assertion that failed in the try block.
                Host.RunUntil(() => PelnoTra.WorldState.activeScene.FindEntity(7001) == null && PelnoTra.WorldState.activeScene.FindEntity(2009) == null, 3);
            }
        }

        /// <summary>
        /// Turning auto-fight on must make the player attack by itself, and turning it off must
        /// stop the fighting.
        /// </summary>
        [Fact]
        public void AutoFight()
        {
            SkillsAndMonsters();
            // The same button switches auto-fight both on and off.
            const string hangUp = "MainPanel/BottomRight/SkillOffset/OtherBtns/HangUp";
            try
            {
                // Auto fight on: the main screen shows it and the player attacks the nearest monster by itself.
                Assert.True(Host.Click(hangUp));
                // HangUpShow on the main screen is the sign that auto-fight is on.
                Assert.True(Host.RunUntil(() => Host.Find("MainPanel/Top/HangUpShow").activeInHierarchy, 3));
                // Auto-fight picks the nearest monster, 7001, with the normal attack 10101.
                Assert.True(Casts(10101, 7001), Player.fsm.GetCurrentState() + m_game.GameErrors);
                // Off again: the sign goes and the player stops fighting.
                Assert.True(Host.Click(hangUp));
                Assert.True(Host.RunUntil(() => !Host.Find("MainPanel/Top/HangUpShow").activeInHierarchy, 3));
                // After switching off, the player must return to Idle within 5.
                Assert.True(Host.RunUntil(() => Player.IsXState(UniScene.EntityState.Idle), 5));
                // Runs one more unit of time with no condition; the check after it proves the
                // player did not start fighting again.
                Host.RunUntil(() => false, 1);
                Assert.True(Player.IsXState(UniScene.EntityState.Idle));
            }
            finally
            {
                // Switches auto-fight off only if the sign still shows, since clicking the toggle
                // when it is off would turn it on for later facts.
                if (Host.Find("MainPanel/Top/HangUpShow").activeInHierarchy)
                    Host.Click(hangUp);
                // Removes the monsters SkillsAndMonsters added, whether or not the try block
                // finished.
                m_game.Server.Broadcast(new GS2U_BroadcastDisapear { m_code = new List<ulong> { 7001, 7002 } });
                Host.RunUntil(() => PelnoTra.WorldState.activeScene.FindEntity(7001) == null, 3);
            }
        }

        /// <summary>
        /// The first wait lets any cooldown from an earlier dash run out, then the player must be
        /// Idle before the dash starts.
        /// </summary>
        [Fact]
        public void Dash()
        {
            // A Warrior dashes its career's range (globalsetup knightrange 6) along its facing, at the roll speed.
            // Its 5 s cooldown counts from the last dash (the game's start at first).
            Host.RunUntil(() => UnityEngine.Time.time - PelnoTra.FSM.Dash.DashLogic.lastDashTime >= 5, 6);
            // It dashes from where it stands (not while still walking somewhere).
            Assert.True(Host.RunUntil(() => Player.IsXState(UniScene.EntityState.Idle), 10), Player.fsm.GetCurrentState() + m_game.GameErrors);
            // The dash should end 6 units along the facing: from (20, 20) facing (1, 0), the end
            // is (26, 20).
            UnityEngine.Vector2 end = Player.position2d + Player.GetFacingDirection2d() * 6;
            Assert.True(Host.Click("MainPanel/BottomRight/SkillOffset/Dash/Button"));
            // The Dash state must begin within 1 of the click, and Idle must follow within 2.
            Assert.True(Host.RunUntil(() => Player.IsXState(UniScene.EntityState.Dash), 1), Player.fsm.GetCurrentState() + m_game.GameErrors);
            Assert.True(Host.RunUntil(() => Player.IsXState(UniScene.EntityState.Idle), 2), Player.fsm.GetCurrentState() + m_game.GameErrors);
            // The landing must be within 0.01 of the computed end, so the dash has to cover its
            // full range along the facing held at the start.
            Assert.True((Player.position2d - end).magnitude < 0.01f, "at " + Player.position2d + ", not " + end);
            // A fill above 0 on the Foreground sprite is the dash cooldown cover.
            Assert.True(Host.Find("MainPanel/BottomRight/SkillOffset/Dash/Button/Foreground").GetComponent<UISprite>().fillAmount > 0);
            // Dashing again within the cooldown gets the game's tip.
            Assert.True(Host.Click("MainPanel/BottomRight/SkillOffset/Dash/Button"));
            // A second click inside the cooldown shows the system prompt's tip instead of dashing.
            Assert.True(Host.RunUntil(() => m_game.Label("SystemPromptPanel/Anchor/Label") == "Still cooling down, try again in a moment.", 2), Host.DescribeScreens());
        }

        [Fact]
        public void Dismount()
        {
            // The mount acknowledgement is sent with owner code 1000 and zeroed guest and pet
            // codes; the next line waits for the local player to be mounted.
            m_game.Server.Command("GS2U_OnMountPetAck m_ownerCode=1000 m_guestCode=0 m_petCode=0 m_petId=1");
            Assert.True(Host.RunUntil(() => PelnoTra.WorldState.activeScene.GetLocalPlayer().mounted, 5), m_game.GameErrors);
            int mark = m_game.Mark();
            // Clicking the Mount icon on the pet head while mounted must send the dismount
            // request.
            Assert.True(Host.Click("MainPanel/TopLeft/PetHeadOffset/Mount"), Host.DescribeScreens());
            Assert.True(m_game.WaitForClientMessage("U2GS_OffMountPet", mark), m_game.GameErrors);
            // The server's dismount acknowledgement places the player at (20, 20).
            m_game.Server.Command("GS2U_OffMountPetAck m_code=1000 m_x=20 m_y=20");
            Assert.True(Host.RunUntil(() => !PelnoTra.WorldState.activeScene.GetLocalPlayer().mounted, 5), m_game.GameErrors);
        }

        [Fact]
        public void GiveUpAGiantForm()
        {
            // Two buffs are given: buff 2 and buff 3, with different end times. The later time
            // checks expect one to read in seconds and the other in hours and minutes.
            m_game.Server.Command("GS2U_BuffInfo m_code=" + Player.code + " m_buffID=2 m_buffUID=55 m_flag=0 m_level=1 m_endTime=60000");
            m_game.Server.Command("GS2U_BuffInfo m_code=" + Player.code + " m_buffID=3 m_buffUID=56 m_flag=0 m_level=1 m_endTime=3900000");
            // The first icon of the buff grid at the player's head; it shows at scale one and
            // hides at scale zero.
            const string icon = "MainPanel/TopLeft/MyHeadOffset/buff/Grid/0";
            // A scale of one means the buff grid's first icon is shown.
            Assert.True(Host.RunUntil(() => Host.Find(icon).transform.localScale == UnityEngine.Vector3.one, 5), m_game.GameErrors);
            // Bleeding hurts take the hero's 100 hp to 80 (the server's 80%), then to 70%, then heal it whole: it keeps
            // each hp, and its head bar reads so live and again once the next battle props redraw it from the stored hp.
            const string hpBar = "MainPanel/TopLeft/MyHeadOffset/BloodChange/Change";
            // Each pair is an hp change and the percent left after it. Hp goes from 100 to 80 to
            // 70, and +30 brings it back to 100.
            foreach (var (change, left) in new[] { (-20, 80), (-10, 70), (30, 100) })
            {
                // Positive m_damageHp heals; the fact's last step uses +30.
                m_game.Server.Command("GS2U_BuffHurt m_code=" + Player.code + " m_buffID=1 m_buffUID=57 m_damageHp=" + change + " m_hp_per=" + left);
                // Waits for the percent to match the sent m_hp_per before reading hp and the bar.
                Assert.True(Host.RunUntil(() => Player.props.GetBaseProp<int>(RolebaseAttribute.HpPerecnt) == left, 3), m_game.GameErrors);
                // With max hp 100, the stored hp equals the percent, so 80, 70, then 100.
                Assert.Equal(left, Player.props.GetBaseProp<int>(RolebaseAttribute.Hp));
                // The live bar reads left / 100: 0.8, 0.7, then 1.
                Assert.Equal(left / 100f, Host.Find(hpBar).GetComponent<UIProgressBar>().value, 3);
                // Resending max hp 100 makes the bar redraw from the stored hp, which must give
                // the same value as the live update.
                m_game.Server.Broadcast(new GS2U_AllBattleProp { m_code = Player.code, m_battlePropInfo = { new BattlePropInfo { m_type = (int)AllBattleProp.PriProp_HP, m_value = 100 } } });
                Host.Frames(10);
                Assert.Equal(left / 100f, Host.Find(hpBar).GetComponent<UIProgressBar>().value, 3);
            }
            // A touch on the icon lists the buffs by name and effect.
            Assert.True(Host.Click(icon));
            // DescribeScreens lists the labels on screen with their text in quotes, so the buff
            // names and effects are matched with their quotes.
            Assert.True(Host.RunUntil(() => Host.DescribeScreens().Contains("\"Giant Form\"") && Host.DescribeScreens().Contains("\"Experience from monsters raised by 10%\""), 5), Host.DescribeScreens() + m_game.GameErrors);
            // Each shows the time it has left (a minute, an hour).
            Assert.True(Host.RunUntil(() => System.Text.RegularExpressions.Regex.Matches(Host.DescribeScreens(), "Buff\\(Clone\\)/time \"[0-9][^\"]*s\"").Count == 1, 3), Host.DescribeScreens());
            // Over an hour reads in hours and minutes, as the other times read.
            Assert.True(System.Text.RegularExpressions.Regex.IsMatch(Host.DescribeScreens(), "Buff\\(Clone\\)/time \"1h [0-9]+m\""), Host.DescribeScreens());
            // m_flag=1 drops buff 3, the same flag that drops buff 2 further down and hides the
            // icon.
            m_game.Server.Command("GS2U_BuffInfo m_code=" + Player.code + " m_buffID=3 m_buffUID=56 m_flag=1");
            Host.Click(icon);
            // A changed form keeps the player from fighting: starting auto-fight offers to give it up.
            Assert.True(Host.Click("MainPanel/BottomRight/SkillOffset/OtherBtns/HangUp"));
            // With buff 2 still on, starting auto-fight opens a message box instead of fighting.
            Assert.True(Host.RunUntil(() => m_game.Label("MessageBoxPanel/Anchor/Offset/Label") == "You are in a changed form. Give it up to fight?", 5), Host.DescribeScreens() + m_game.GameErrors);
            int mark = m_game.Mark();
            // Confirming must send a request to delete buff 2, which is the buff that blocks
            // fighting.
            Assert.True(ConfirmMessageBox());
            Assert.True(m_game.WaitForClientMessage("U2GS_DelBuff", mark), m_game.GameErrors);
            Assert.Contains("m_buffID=2", m_game.ServerLog.Substring(mark));
            // The server's confirmation that buff 2 is gone; with no buff left, the grid's first
            // icon drops to scale zero.
            m_game.Server.Command("GS2U_BuffInfo m_code=" + Player.code + " m_buffID=2 m_buffUID=55 m_flag=1");
            Assert.True(Host.RunUntil(() => Host.Find(icon).transform.localScale == UnityEngine.Vector3.zero, 5), m_game.GameErrors);
            // Giving up the form goes on to start the auto-fight that was asked for.
            Assert.True(Player.IsAutoFightOn());
            // Switched back off so that later facts do not start with auto-fight on.
            Host.Click("MainPanel/BottomRight/SkillOffset/OtherBtns/HangUp");
            Assert.True(Host.RunUntil(() => !Player.IsAutoFightOn(), 2));
        }

        [Fact]
        public void ReviveAfterDeath()
        {
            // Map 1 is the town, where the revival panel has no leave button.
            ChangeMap(1);
            // The death notice sets the revive type and the normal revive cooldown; the kill
            // message that follows names the killer.
            m_game.Server.Command("GS2U_PlayerDead m_code=" + Player.code + " m_revivaType=1 m_normalReviveCDTime=5");
            m_game.Server.Command("GS2U_Dead m_deadActorCode=" + Player.code + " m_killerCode=77 m_killerName=Wolf");
            // The revival panel has up to 8 to open after the two death messages.
            Assert.True(Host.RunUntil(() => m_game.IsOpen("RevivalPanel"), 8), Host.DescribeScreens() + m_game.GameErrors);
            Assert.True(Player.IsDead());
            Assert.Equal("Revive", m_game.Label("RevivalPanel/Anchor/BtnRevive/Label"));
            // In town there is no copy to leave: only Revive is offered.
            Assert.False(Host.Find("RevivalPanel/Anchor/BtnLeave").activeInHierarchy);
            int mark = m_game.Mark();
            // Clicking Revive must send the revive request; the panel stays until the server
            // answers.
            Assert.True(Host.Click("RevivalPanel/Anchor/BtnRevive"), Host.DescribeScreens());
            Assert.True(m_game.WaitForClientMessage("U2GS_RequestRevive", mark), m_game.GameErrors);
            // The revive answer gives full hp, 100 of 100, at (20, 20).
            m_game.Server.Command("GS2U_PlayerRevive m_curHp=100 m_maxHp=100 m_x=20 m_y=20");
            Assert.True(Host.RunUntil(() => !Player.IsDead(), 5), m_game.GameErrors);
            // The panel must close once the player is alive again.
            Assert.False(m_game.IsOpen("RevivalPanel"));
        }

        [Fact]
        public void ChangePkMode()
        {
            // A non-VIP's head shows the badge of knight level -1.
            Assert.Equal("vip0", Host.Find("MainPanel/TopLeft/MyHeadOffset/VIPIcon").GetComponent<UISprite>().spriteName);
            // Marked before the mode switcher is used, so that only this fact's mode request is
            // read.
            int mark = m_game.Mark();
            // The mode switcher starts closed: the mode button opens it, and it stays open for the pick.
            Assert.True(Host.Click("MainPanel/TopLeft/MyHeadOffset/SwitchNode/playermode_button"), Host.DescribeScreens());
            // Waits 1.5 so that the switcher has finished opening before its labels are read and
            // clicked.
            Host.Seconds(1.5f);
            Assert.Equal("Slaughter mode", m_game.Label("MainPanel/TopLeft/MyHeadOffset/SwitchNode/ModeChange/mode_button_2/Label"));
            // mode_button_2, labelled "Slaughter mode", must send PKFlag.TeamMode as the requested
            // mode.
            Assert.True(Host.Click("MainPanel/TopLeft/MyHeadOffset/SwitchNode/ModeChange/mode_button_2"), Host.DescribeScreens());
            Assert.True(m_game.WaitForClientMessage("U2GS_ChangePKMode_Request", mark), m_game.GameErrors);
            Assert.Contains("m_mode=" + (int)PKFlag.TeamMode, m_game.ServerLog.Substring(mark));
            // The server's answer with both mode fields set to TeamMode; the mode button's label
            // must follow it.
            m_game.Server.Command("GS2U_ResponseChangePKMode m_code=" + Player.code + " m_mode=" + (int)PKFlag.TeamMode + " m_pkMode=" + (int)PKFlag.TeamMode);
            string label = "MainPanel/TopLeft/MyHeadOffset/SwitchNode/playermode_button/mode_label";
            Assert.True(Host.RunUntil(() => m_game.Label(label) == "Slaughter mode", 5), m_game.Label(label) + m_game.GameErrors);
            // Back to peace, as the player started.
            Host.Click("MainPanel/TopLeft/MyHeadOffset/SwitchNode/playermode_button");
            // A few frames let the switcher open before mode_button_1 is clicked.
            Host.Frames(3);
            Host.Click("MainPanel/TopLeft/MyHeadOffset/SwitchNode/ModeChange/mode_button_1");
            // Mode 0 is confirmed, and the label must read "Peace mode", which leaves the player
            // as it started.
            m_game.Server.Command("GS2U_ResponseChangePKMode m_code=" + Player.code + " m_mode=0 m_pkMode=0");
            Assert.True(Host.RunUntil(() => m_game.Label(label) == "Peace mode", 5), m_game.Label(label));
        }

        /// <summary>
        /// Another player, Rival (code 2001, level 30, same server), stands beside the player; the
        /// player touches Rival in the world and then Rival's head on the main screen, which opens
        /// the player menu (RoleLookInfo).
        /// </summary>
        private void OpenRivalMenu()
        {
            // Sets the OpenInfo game setting bit to true through the same update message the
            // server uses for setting bits.
            m_game.Server.Broadcast(new Network.Messages.Any_UpdateBitVariant { m_updateVariantList = new List<Network.Messages.BitVariantInfo> { new Network.Messages.BitVariantInfo { m_bitIndex = (uint)GameSettingTagEnum.OpenInfo, m_bitValue = true } } });
            // One unit to the right, so the rival stands next to the player wherever the player
            // is.
            UnityEngine.Vector2 at = Player.position2d + new UnityEngine.Vector2(1, 0);
            m_game.Server.Command("GS2U_LookInfoPlayer m_code=2001 m_roleID=2001 m_name=Rival m_career=101 m_race=1 m_sex=1 m_level=30 m_servername=Local m_x=" + at.x + " m_y=" + at.y);
            // The remote player's entity path uses "RemotePlayer_" plus the code.
            string rival = "[Scene]" + PelnoTra.WorldState.activeScene.name + "/[Entities]/RemotePlayer_2001";
            Assert.True(Host.RunUntil(() => Host.Find(rival) != null, 5), m_game.GameErrors);
            Assert.True(Host.Click(rival));
            // Touching the rival in the world selects it, and the other-head panel then shows its
            // name.
            Assert.True(Host.RunUntil(() => m_game.Label("MainPanel/TopLeft/OtherHeadOffset/Name") == "Rival", 5), m_game.GameErrors);
            // Clicking that head opens the RoleLookInfo menu, which this helper waits for before
            // returning.
            Assert.True(Host.Click("MainPanel/TopLeft/OtherHeadOffset/Head"));
            Assert.True(Host.RunUntil(() => m_game.Label("RoleLookInfo/Offset/lab") == "Rival", 5), Host.DescribeScreens() + m_game.GameErrors);
        }

        /// <summary>The server moves the player to another map; returns once the player is in it.</summary>
        private void ChangeMap(int mapId)
        {
            // On the target map already, nothing is sent, so a caller can use this to make sure of
            // a map.
            if (PelnoTra.WorldState.activeScene.mapId == mapId) return;
            m_game.Server.Command("Any_ChangeMap m_mapId=" + mapId + " m_x=20 m_y=20 m_lineID=1");
            // Waits up to 15, checking InWorld, a non-null scene and a non-null player as well as
            // the map id, because while loading the scene or player may not exist yet.
            Assert.True(Host.RunUntil(() => m_game.InWorld && PelnoTra.WorldState.activeScene != null && PelnoTra.WorldState.activeScene.mapId == mapId && Player != null, 15), m_game.GameErrors);
        }

        /// <summary>
        /// Checks the other-head panel for an NPC, a pet and monsters, their hp bars after hurts,
        /// then the rival's menu, equipment, attribute window and equipment tips.
        /// </summary>
        [Fact]
        public void InspectAnotherPlayer()
        {
            // A touched NPC's head reads its name and its level (NPC 1, Elder Rowan, npc_level 50), a touched pet's its kind.
            ChangeMap(1);
            // The other-head panel that shows whatever entity is selected.
            const string head = "MainPanel/TopLeft/OtherHeadOffset/";
            // NPC 5001 is already part of map 1, so no message spawns it.
            Assert.True(Host.Click("[Scene]" + PelnoTra.WorldState.activeScene.name + "/[Entities]/Npc_5001"));
            Assert.True(Host.RunUntil(() => m_game.Label(head + "Name") == "Elder Rowan" && m_game.Label(head + "Level") == "50", 5), m_game.Label(head + "Name") + " " + m_game.Label(head + "Level") + m_game.GameErrors);
            UnityEngine.Vector2 at = Player.position2d;
            // Two pets owned by 2001, placed two units from the player on different axes.
            m_game.Server.Broadcast(new GS2U_PetList { m_pet_list = new List<LookInfoPet> {
                new LookInfoPet { m_code = 50101, m_host = 2001, m_id = 2, m_name = "Blaze", m_x = at.x + 2, m_y = at.y },
                new LookInfoPet { m_code = 50102, m_host = 2001, m_id = 1, m_name = "Snowy", m_x = at.x, m_y = at.y + 2 } } });
            string pet = "[Scene]" + PelnoTra.WorldState.activeScene.name + "/[Entities]/Pet_50101";
            Assert.True(Host.RunUntil(() => Host.Find(pet) != null, 5), m_game.GameErrors);
            Assert.True(Host.Click(pet));
            // Pet 50101 was sent with the name "Blaze", but the head must read "Fire Fox", its
            // kind, not the name in the message.
            Assert.True(Host.RunUntil(() => m_game.Label(head + "Name") == "Fire Fox", 5), m_game.Label(head + "Name") + m_game.GameErrors);
            // Prefix of the head's hp bar: Change is the bar and Num is the bar count.
            const string bar = head + "BloodChange/";
            // The pet's bar is full at its first selection.
            Assert.Equal(1f, Host.Find(bar + "Change").GetComponent<UIProgressBar>().value); // it came whole
            // A boss monster's (the Goblin King's) takes the boss layout, a plain one's (the slime's) not.
            // Each reads its level and a full hp bar; the king's stacks its hp over 5 bars (multiblood), the count shown.
            m_game.Server.Broadcast(new GS2U_MonsterList { m_monster_list = new List<LookInfoMonster> {
                new LookInfoMonster { m_code = 7004, m_id = 4, m_x = at.x - 2, m_y = at.y },
                new LookInfoMonster { m_code = 7001, m_id = 1, m_x = at.x, m_y = at.y - 2 } } });
            // Each tuple is the monster code, head name, head background sprite, level text and
            // bar count (null when no count shows). The Goblin King is visited twice: first with
            // all 5 bars, then after a hurt to 50%, when the count reads 3.
            foreach (var (code, name, bg, level, bars) in new[] { (7004, "Goblin King", "HeadBg_WorldBos", "15", "5"), (7001, "Green Slime", "HeadBg_Player", "1", null), (7004, "Goblin King", "HeadBg_WorldBos", "15", "3") })
            {
                // The monster's entity path uses "Monster_" plus the code.
                string monster = "[Scene]" + PelnoTra.WorldState.activeScene.name + "/[Entities]/Monster_" + code;
                Assert.True(Host.RunUntil(() => Host.Find(monster) != null, 5), m_game.GameErrors);
                Assert.True(Host.Click(monster));
                Assert.True(Host.RunUntil(() => m_game.Label(head + "Name") == name, 5), m_game.Label(head + "Name") + m_game.GameErrors);
                Assert.Equal(bg, Host.Find(head + "BG").GetComponent<UISprite>().spriteName);
                Assert.Equal(level, m_game.Label(head + "Level"));
                // The bar count shows only for a monster with several bars; the slime has none.
                Assert.Equal(bars != null, Host.Find(bar + "Num").activeSelf);
                if (bars != null)
                    Assert.Equal(bars, Host.Find(bar + "Num").GetComponent<UIArrayTexture>().text);
                // On the king's first visit, before any hurt.
                if (code == 7004 && bars == "5")
                {
                    // Five bars: the top one full, in the fifth bar's colour (blood_colour [1,2,3], the second).
                    Assert.Equal(1f, Host.Find(bar + "Change").GetComponent<UIProgressBar>().value);
                    // A full king shows its top bar in the sprite named HP_Boss_2.
                    Assert.Equal("HP_Boss_2", Host.Find(bar + "Change").GetComponent<UISprite>().spriteName);
                }
                else if (code == 7001)
                {
                    // The slime is full when first selected, before the hurts below.
                    Assert.Equal(1f, Host.Find(bar + "Change").GetComponent<UIProgressBar>().value);
                    // A bleeding hurt takes the king to 50% (two and a half bars of five), then the slime to 40%:
                    // the shown bar follows, and reads so again when each is tapped anew.
                    m_game.Server.Command("GS2U_BuffHurt m_code=7004 m_buffID=1 m_buffUID=2 m_damageHp=-4000 m_hp_per=50");
                    m_game.Server.Command("GS2U_BuffHurt m_code=7001 m_buffID=1 m_buffUID=1 m_damageHp=-72 m_hp_per=40");
                    // The slime is the selection at this point, so the shown bar must move to its
                    // 0.4.
                    Assert.True(Host.RunUntil(() => System.Math.Abs(Host.Find(bar + "Change").GetComponent<UIProgressBar>().value - 0.4f) < 0.001f, 3), Host.Find(bar + "Change").GetComponent<UIProgressBar>().value + m_game.GameErrors);
                    // Each keeps the hp the hurt left it (8000 - 4000, 120 - 72).
                    Assert.Equal(4000, PelnoTra.WorldState.activeScene.Find<Character>(7004).props.GetBaseProp<int>(RolebaseAttribute.Hp));
                    // 120 - 72 = 48, which is also 40% of 120, matching m_hp_per.
                    Assert.Equal(48, PelnoTra.WorldState.activeScene.Find<Character>(7001).props.GetBaseProp<int>(RolebaseAttribute.Hp));
                }
                else
                    Assert.True(System.Math.Abs(Host.Find(bar + "Change").GetComponent<UIProgressBar>().value - 0.5f) < 0.001f, "" + Host.Find(bar + "Change").GetComponent<UIProgressBar>().value);
            }
            // Selecting the slime again after the king must read its stored 40%, not the king's
            // value.
            Assert.True(Host.Click("[Scene]" + PelnoTra.WorldState.activeScene.name + "/[Entities]/Monster_7001"));
            Assert.True(Host.RunUntil(() => m_game.Label(head + "Name") == "Green Slime", 5), m_game.Label(head + "Name") + m_game.GameErrors);
            Assert.True(System.Math.Abs(Host.Find(bar + "Change").GetComponent<UIProgressBar>().value - 0.4f) < 0.001f, "" + Host.Find(bar + "Change").GetComponent<UIProgressBar>().value);
            // Removes both pets and both monsters so that the rival steps start with only the
            // rival added.
            m_game.Server.Broadcast(new GS2U_BroadcastDisapear { m_code = new List<ulong> { 50101, 50102, 7004, 7001 } });
            Assert.True(Host.RunUntil(() => PelnoTra.WorldState.activeScene.FindEntity(7001) == null && PelnoTra.WorldState.activeScene.FindEntity(7004) == null
                && PelnoTra.WorldState.activeScene.FindEntity(50101) == null && PelnoTra.WorldState.activeScene.FindEntity(50102) == null, 3), m_game.GameErrors);
            // The rival is added and its menu opened; the other-head bar now shows the rival.
            OpenRivalMenu();
            // The rival's head bar is full at its first selection.
            Assert.Equal(1f, Host.Find(bar + "Change").GetComponent<UIProgressBar>().value); // Rival's head: whole
            // The menu's buttons say what they do.
            Assert.Equal("View info", m_game.Label("RoleLookInfo/Offset/BtnInfo/LookInfo/Label"));
            Assert.Equal("Add friend", m_game.Label("RoleLookInfo/Offset/BtnInfo/InviteFriend/Label"));
            // Rival puts on a sword (it has no off-hand): Rival's model draws it, the warrior's default off-hand gone.
            var rivalSkin = PelnoTra.WorldState.activeScene.Find<Player>(2001).skin;
            // The visible-equipment broadcast puts item 40101 on the rival.
            m_game.Server.Command("GS2U_BroadcastVisibleEquipOn m_code=2001 m_equip.m_equipID=40101");
            Assert.True(Host.RunUntil(() => rivalSkin.GetPath(UniScene.SkinComponentsType.RightHand) == "Prefab/role/sword_01", 5), rivalSkin.GetPath(UniScene.SkinComponentsType.RightHand) + m_game.GameErrors);
            // With the sword on, no left-hand model path is set.
            Assert.Null(rivalSkin.GetPath(UniScene.SkinComponentsType.LeftHand));
            int mark = m_game.Mark();
            // View info must send a request for the rival's role id 2001.
            Assert.True(Host.Click("RoleLookInfo/Offset/BtnInfo/LookInfo"), Host.DescribeScreens());
            Assert.True(m_game.WaitForClientMessage("U2GS_LookRPInfo_Request", mark), m_game.GameErrors);
            Assert.Contains("m_roleID=2001", m_game.ServerLog.Substring(mark));
            // The look result for role 2001. m_propValues 500 and 60 become the rows keyed 135 and
            // 136 below, and m_playerKillValue 7 is the kill value shown.
            var look = new Network.Messages.GS2U_LookRPInfo_Result { m_roleID = 2001, m_roleName = "Rival", m_career = 101, m_race = 1, m_sex = 1, m_level = 30, m_head = 1, m_playerKillValue = 7, m_propValues = new List<float> { 500, 60 } };
            // Each tuple is the item uid, item id, slot index, property key and value. The sword
            // in slot 0 has key 136, the same key as the physical attack row, with 20; the armour
            // in slot 3 has key 138 with 10.
            foreach (var (uid, id, slot, key, value) in new[] { (9601UL, 40101u, (byte)0, 136, 20f), (9602UL, 40201u, (byte)3, 138, 10f) }) // a sword and an armour
            {
                // Container type 6 with the slot as index; the equipment view's cell 0 is the
                // sword.
                var piece = new Network.Messages.EquipItemInfo { m_itemUID = uid, m_itemID = id, m_containerType = 6, m_index = slot };
                piece.m_equipProps.Add(new Network.Messages.EquipProp { m_propType = 1, m_propKey = key, m_propValue = value });
                look.m_equips.Add(piece);
            }
            // Sending the result with no request pending opens the attribute window for the rival.
            m_game.Server.Broadcast(look);
            Assert.True(Host.RunUntil(() => m_game.Label("CheckOtherAttributePanel/Attribute_Content/RoleMessage/Role_Name/Label") == "Rival", 5), Host.DescribeScreens() + m_game.GameErrors);
            Assert.Equal("7", m_game.Label("CheckOtherAttributePanel/Attribute_Content/killValue/value"));
            // The window's tabs say which page they open.
            Assert.Equal("Attributes", m_game.Label("CheckOtherPanel/Tabs/RoleAttribute/Label"));
            Assert.Equal("Fashion", m_game.Label("CheckOtherPanel/Tabs/Fashion/Label"));
            string rows = "CheckOtherAttributePanel/Attribute_Content/AttributeInfo/List/";
            // Each attribute row is named by its key and has Name and Value labels.
            Assert.Equal("Health 500", m_game.Label(rows + "135/Name") + " " + m_game.Label(rows + "135/Value"));
            Assert.Equal("Physical attack 60", m_game.Label(rows + "136/Name") + " " + m_game.Label(rows + "136/Value"));
            // Rival's sword's tips give its power, weighted for the viewer's career (physical attack 20, 2 a point).
            Assert.True(Host.Click("CheckOtherAttributePanel/Attribute_Content/RoleEquipment/Equipment/0"), Host.DescribeScreens());
            // Clicking equipment cell 0 opens the tips for the sword, item 40101.
            Assert.True(Host.RunUntil(() => m_game.Label("EquipTips/Anchor/Offset/Top/Name") == "Training Sword", 5), Host.DescribeScreens() + m_game.GameErrors);
            // The shown force is 20 physical attack × 2 = 40.
            Assert.Equal("40", Host.Find("EquipTips/Anchor/Offset/EquipForce/Force").GetComponent<UIArrayTexture>().text);
            // Closed so that later facts start without the window.
            Host.Click("CheckOtherPanel/BtnClose");
        }

        /// <summary>A looked-at mage's Fashion tab lists the owned set with the mage's own icons (fashion Icon [warrior, mage, ranger]).</summary>
        [Fact]
        public void InspectAMagesFashion()
        {
            // Owned fashions 101 and 103, each with m_time 1, are sent first so that they are
            // present when the look result opens the window.
            var owned = new GS2U_LookRPInfo_Fashion();
            foreach (int id in new[] { 101, 103 }) owned.m_datas.Add(new LookFashionData { m_fashionID = id, m_time = 1 });
            m_game.Server.Broadcast(owned);
            // Career 202 with no equipment; the window opens without any request from the client.
            m_game.Server.Broadcast(new GS2U_LookRPInfo_Result { m_roleID = 2002, m_roleName = "Mira", m_career = 202, m_race = 1, m_sex = 0, m_level = 30, m_head = 1 });
            Assert.True(Host.RunUntil(() => m_game.IsOpen("CheckOtherAttributePanel"), 5), m_game.GameErrors);
            Assert.True(Host.Click("CheckOtherPanel/Tabs/Fashion"), Host.DescribeScreens());
            // Row 0 of the cloth grid; it must name "Rose Hood", and its head and cloth cells'
            // data must carry icons 12 and 22, which the loop checks through the cells'
            // UICustomDataHolder.
            const string row = "CheckOtherFashionPanel/single/items/cloth/panel/grid/0/";
            Assert.True(Host.RunUntil(() => m_game.Label(row + "Label") == "Rose Hood", 5), Host.DescribeScreens() + m_game.GameErrors);
            // The icon each piece's cell holds (the item atlas is art, not here).
            foreach (var (part, icon) in new[] { ("head", 12), ("cloth", 22) })
                Assert.Equal(icon, ((Fashion.FashionData)Host.Find(row + "Grid/" + part + "/BG").GetComponent<UICustomDataHolder>().data).Icon);
            // Closed so that later facts start without the window.
            Host.Click("CheckOtherPanel/BtnClose");
        }

        [Fact]
        public void ChallengeToADuel()
        {
            // The player is raised to level 30 for the duel steps and put back to level 1 at the
            // end.
            m_game.Server.Command("GS2U_PlayerLevelUp m_code=" + Player.code + " m_level=30");
            Assert.True(Host.RunUntil(() => Player.GetProp_Level() == 30, 5));
            // Duels are fought where players may fight (map 3), not in town.
            ChangeMap(3);
            OpenRivalMenu();
            int mark = m_game.Mark();
            // Invite to duel must send the duel request with the rival's code 2001.
            Assert.True(Host.Click("RoleLookInfo/Offset/BtnInfo/InviteDuel"), Host.DescribeScreens());
            Assert.True(m_game.WaitForClientMessage("U2GS_BattleLearn", mark), m_game.GameErrors);
            Assert.Contains("m_code=2001", m_game.ServerLog.Substring(mark));
            // No answer comes; once the invite interval is over a second invite goes.
            Host.Seconds(PelnoTra.RolePropertyComponent.RequestDuelInterval + 0.5f);
            // The menu is opened again because the first invite left it.
            OpenRivalMenu();
            mark = m_game.Mark();
            Assert.True(Host.Click("RoleLookInfo/Offset/BtnInfo/InviteDuel"), Host.DescribeScreens());
            Assert.True(m_game.WaitForClientMessage("U2GS_BattleLearn", mark), Host.DescribeScreens() + m_game.GameErrors);
            // Back to the town map and level 1, as the other facts expect.
            ChangeMap(1);
            m_game.Server.Command("GS2U_PlayerLevelUp m_code=" + Player.code + " m_level=1");
            Assert.True(Host.RunUntil(() => Player.GetProp_Level() == 1, 5));
        }

        [Fact]
        public void AcceptADuel()
        {
            // Marked before the request arrives, so the acceptance message is read from this point
            // on.
            int mark = m_game.Mark();
            // A duel request from code 77 named Rival, which shows a message box naming the
            // challenger.
            m_game.Server.Command("GS2U_BattleLearnRequest m_code=77 m_name=Rival");
            // ?? "" keeps Contains from throwing while the box's label does not exist yet.
            Assert.True(Host.RunUntil(() => (m_game.Label("MessageBoxPanel/Anchor/Offset/Label") ?? "").Contains("Rival"), 5), Host.DescribeScreens() + m_game.GameErrors);
            Assert.True(ConfirmMessageBox(), Host.DescribeScreens() + m_game.GameErrors);
            Assert.True(m_game.WaitForClientMessage("U2GS_BattleLearnAck", mark), m_game.GameErrors);
            // The acceptance must name the challenger's code, 77.
            Assert.Contains("m_code=77", m_game.ServerLog.Substring(mark));
            // The server starts the duel's countdown, then tells its outcome: result 1 with the
            // player as m_code means Rival (the target) won, a loss for the player.
            const string result = "CountDownPanel/Anchor/Offset/Result";
            // Starts the duel's countdown panel, which also shows the result.
            m_game.Server.Command("GS2U_IsTriggerCountDown m_isTrigger=1 m_flag=1");
            Assert.True(Host.RunUntil(() => m_game.IsOpen("CountDownPanel"), 5), Host.DescribeScreens() + m_game.GameErrors);
            m_game.Server.Command("GS2U_BattleLearnResult m_code=" + Player.code + " m_targetCode=77 m_result=1");
            // The result label is waited for until it both exists and is active in the hierarchy.
            Assert.True(Host.RunUntil(() => Host.Find(result) != null && Host.Find(result).activeInHierarchy, 5), Host.DescribeScreens() + m_game.GameErrors);
            Assert.Equal("Defeat", m_game.Label(result));
            // Result 0 is a draw.
            m_game.Server.Command("GS2U_BattleLearnResult m_code=" + Player.code + " m_targetCode=77 m_result=0");
            // A later result replaces the shown text on the same label.
            Assert.True(Host.RunUntil(() => m_game.Label(result) == "Draw", 5), "result reads " + m_game.Label(result) + m_game.GameErrors);
            // The result shows for five seconds, then the panel closes; the duel is over.
            Host.Seconds(6);
            // After the 6 units waited, the panel must close within another 5.
            Assert.True(Host.RunUntil(() => !m_game.IsOpen("CountDownPanel"), 5), Host.DescribeScreens());
            // Called on the player's props after the panel has closed, at the very end of the
            // fact.
            Player.props.CanelDuelCode();
        }

        [Fact]
        public void InviteToADoubleMount()
        {
            // The player rides the White Horse, which seats two (the server's answer to mounting).
            m_game.Server.Command("GS2U_OnMountPetAck m_ownerCode=" + Player.code + " m_guestCode=0 m_petCode=0 m_petId=1");
            // The acknowledgement with the player as owner and no guest must leave the player
            // mounted.
            Assert.True(Host.RunUntil(() => Player.mounted, 5), m_game.GameErrors);
            OpenRivalMenu();
            int mark = m_game.Mark();
            // Invite to mount must send a request with the rival's role id 2001.
            Assert.True(Host.Click("RoleLookInfo/Offset/BtnInfo/InviteMount"), Host.DescribeScreens());
            Assert.True(m_game.WaitForClientMessage("U2GS_DoublePetMountInvite", mark), m_game.GameErrors);
            Assert.Contains("m_tarRoleID=2001", m_game.ServerLog.Substring(mark));
            // Rival accepts: the server seats Rival behind the player; then the player gets off.
            m_game.Server.Command("GS2U_OnMountPetAck m_ownerCode=" + Player.code + " m_guestCode=2001 m_petCode=0 m_petId=1");
            // The rival is looked up after the seat message so that the wait below reads its
            // current entity.
            Player rival = PelnoTra.WorldState.activeScene.Find<Player>(2001);
            // The seat message with guest 2001 must mark the rival as a passenger.
            Assert.True(Host.RunUntil(() => rival.mountedAsPassenger, 5), m_game.GameErrors);
            m_game.Server.Command("GS2U_OffMountPetAck m_code=" + Player.code + " m_x=20 m_y=20");
            // When the owner dismounts, the player is no longer mounted and the passenger must go
            // back to Idle.
            Assert.True(Host.RunUntil(() => !Player.mounted && rival.IsXState(UniScene.EntityState.Idle), 5), m_game.GameErrors);
            m_game.Server.Broadcast(new GS2U_BroadcastDisapear { m_code = new List<ulong> { 2001 } }); // Rival leaves, no longer selected
            // The result of the cleanup wait is ignored, as in the other cleanups.
            Host.RunUntil(() => PelnoTra.WorldState.activeScene.FindEntity(2001) == null, 3);
        }

        [Fact]
        public void AcceptADoubleMount()
        {
            int mark = m_game.Mark();
            // The invite uses the first pet id from the pet table; the expected text names that
            // pet.
            m_game.Server.Command("GS2U_DoublePetMountInvite m_srcRoleID=1001 m_srcName=Rival m_petID=" + FirstPetId());
            Assert.True(Host.RunUntil(() => m_game.Label("MessageBoxPanel/Anchor/Offset/Label") == "Rival invites you to ride White Horse together. Accept?", 5), Host.DescribeScreens() + m_game.GameErrors);
            Assert.True(ConfirmMessageBox(), Host.DescribeScreens() + m_game.GameErrors);
            // Confirming the box must send the acceptance to the invite.
            Assert.True(m_game.WaitForClientMessage("U2GS_DoublePetMountInviteAck", mark), m_game.GameErrors);
        }

        [Fact]
        public void SkipACutscene()
        {
            // Animation 1 opens the cinema panel, and the UI camera object is switched off while
            // it plays.
            m_game.Server.Command("GS2U_CopyMapSchedulePlayAnimation m_animationID=1");
            Assert.True(Host.RunUntil(() => m_game.IsOpen("CinemaPanel"), 5), Host.DescribeScreens() + m_game.GameErrors);
            Assert.False(Common.UIManager.Instance.camera.gameObject.activeSelf);
            // The words next to the skip sprite.
            Assert.Equal("Skip", m_game.Label("CinemaPanel/TopRight/SpriteLabel")); // the words beside the skip button
            int mark = m_game.Mark();
            Assert.True(Host.Click("CinemaPanel/TopRight/Sprite"));
            // Skipping must tell the server that animation 1 is over.
            Assert.True(m_game.WaitForClientMessage("U2GS_CopyMapSchedulePlayAnimationOver", mark), m_game.GameErrors);
            Assert.Contains("m_animationID=1", m_game.ServerLog.Substring(mark));
            Assert.True(Host.RunUntil(() => !m_game.IsOpen("CinemaPanel"), 5));
            // Once the panel closes, the UI camera object is active again.
            Assert.True(Common.UIManager.Instance.camera.gameObject.activeSelf);
        }

        /// <summary>Sets the weapon the player wears (0: none), as the server's property sync does.</summary>
        private void WearWeapon(int equipId)
        {
            // The weapon is set as a property sync on the first equipment id attribute, for the
            // player's own code.
            var sync = new Network.Messages.GS2U_PropSync { m_code = Player.code };
            sync.m_props.Add(new Network.Messages.PropSyncItem { m_type = (int)RolebaseAttribute.__EquipmentIDBegin, m_value = equipId });
            m_game.Server.Broadcast(sync);
            // Waits until the player's props hold the id, so that the caller sees the weapon set,
            // or cleared when the id is 0.
            Assert.True(Host.RunUntil(() => Player.props.GetBaseProp<int>(RolebaseAttribute.__EquipmentIDBegin) == equipId, 5));
        }

        [Fact]
        public void UseASpecialEventSkill()
        {
            // The goddess skill button inside the event panel.
            const string skill = "SpecificEventPanel/UIAchor/Skill_Goddess/Button";
            // No weapon, so the skill button opens with its lock over it.
            WearWeapon(0);
            // m_initOrSettle true opens event 2's panel, and false closes it.
            m_game.Server.Command("GS2U_SpecificEvent_Sync m_eventID=2 m_initOrSettle=true m_scheduleID=1");
            Assert.True(Host.RunUntil(() => Host.Find(skill) != null && Host.Find(skill).activeInHierarchy, 5), Host.DescribeScreens() + m_game.GameErrors);
            // The weapon event's own button stays hidden for event 2.
            Assert.False(Host.Find("SpecificEventPanel/UIAchor/WeaponSkill").activeSelf); // the weapon event's button stays hidden
            // Without a weapon the lock covers the button and tells why.
            Assert.True(Host.Click(skill + "/Lock"));
            Assert.True(Host.RunUntil(() => m_game.Label("SystemPromptPanel/Anchor/Label") == "Put on a weapon to use this skill.", 5), Host.DescribeScreens());
            // The event panel is closed before the weapon is put on, so that it opens again with
            // the new weapon state.
            m_game.Server.Command("GS2U_SpecificEvent_Sync m_eventID=2 m_initOrSettle=false m_scheduleID=1");
            Assert.True(Host.RunUntil(() => !m_game.IsOpen("SpecificEventPanel"), 5));

            // Weapon 40101 is put on, and the lock must then be hidden.
            WearWeapon(40101);
            m_game.Server.Command("GS2U_SpecificEvent_Sync m_eventID=2 m_initOrSettle=true m_scheduleID=1");
            Assert.True(Host.RunUntil(() => Host.Find(skill) != null && Host.Find(skill).activeInHierarchy, 5), Host.DescribeScreens() + m_game.GameErrors);
            Assert.False(Host.Find(skill + "/Lock").activeSelf);
            Assert.True(Host.Click(skill));
            // The skill is spent (its mask full) and the goddess fights on by herself: auto-fight is on.
            Assert.Equal(1f, Host.Find(skill + "/Foreground").GetComponent<UISprite>().fillAmount);
            Assert.True(Host.RunUntil(() => Player.IsAutoFightOn(), 2));
            // Auto-fight is switched off so that later facts do not start with it on.
            Host.Click("MainPanel/BottomRight/SkillOffset/OtherBtns/HangUp");
            Assert.True(Host.RunUntil(() => !Player.IsAutoFightOn(), 2));
            m_game.Server.Command("GS2U_SpecificEvent_Sync m_eventID=2 m_initOrSettle=false m_scheduleID=1");
            Assert.True(Host.RunUntil(() => !m_game.IsOpen("SpecificEventPanel"), 5));
            // The weapon is taken off again, as the fact found the player.
            WearWeapon(0);
        }

        [Fact]
        public void GatherAMissionObject()
        {
            // The herbs are placed from the player's current position.
            UnityEngine.Vector2 at = Player.position2d;
            // Two herbs, 3001 at (+2, +4) and 3002 at (+6, +4), four units apart.
            m_game.Server.Broadcast(new Network.Messages.GS2U_MissionObjectList { m_missionObj_list = new List<Network.Messages.MissionObjInfo> {
                new Network.Messages.MissionObjInfo { m_code = 3001, m_id = 1, m_x = at.x + 2, m_y = at.y + 4 },
                new Network.Messages.MissionObjInfo { m_code = 3002, m_id = 2, m_x = at.x + 6, m_y = at.y + 4 } } });
            // Gatherable objects use "Collection_" plus the code in their entity paths.
            string herb = "[Scene]" + PelnoTra.WorldState.activeScene.name + "/[Entities]/Collection_3001";
            Assert.True(Host.RunUntil(() => Host.Find(herb) != null && Host.Find("[Scene]" + PelnoTra.WorldState.activeScene.name + "/[Entities]/Collection_3002") != null, 5), m_game.GameErrors);
            int mark = m_game.Mark();
            Assert.True(Host.Click(herb));
            // Touching the herb must send a collect request naming 3001.
            Assert.True(m_game.WaitForClientMessage("U2GS_CollectObj", mark), m_game.GameErrors);
            Assert.Contains("m_code=3001", m_game.ServerLog.Substring(mark));
            // The player must have walked to within 3 of the herb before the request is sent.
            Assert.True((Player.position2d - new UnityEngine.Vector2(at.x + 2, at.y + 4)).magnitude <= 3f, "gathered from afar: " + Player.position2d);
            // A click on the other herb waits while the first is gathered; someone else takes that herb meanwhile,
            // then the first goes (gathered): the waiting click is dropped, not made on the herb that is gone.
            int errors = m_game.GameErrors.Length;
            // The entity path prefix for the active scene, used for the herbs that follow.
            string scene = "[Scene]" + PelnoTra.WorldState.activeScene.name + "/[Entities]/";
            mark = m_game.Mark();
            Assert.True(Host.Click(scene + "Collection_3002"));
            // The timeout of 1 makes this wait return false when no collect request was sent while
            // the first herb is still being gathered.
            Assert.False(m_game.WaitForClientMessage("U2GS_CollectObj", mark, 1));
            m_game.Server.Broadcast(new GS2U_BroadcastDisapear { m_code = new List<ulong> { 3002 } });
            // 3002 is gone before the first herb, so the waiting click has no target left.
            Assert.True(Host.RunUntil(() => PelnoTra.WorldState.activeScene.FindEntity(3002) == null, 3));
            m_game.Server.Broadcast(new GS2U_BroadcastDisapear { m_code = new List<ulong> { 3001 } });
            Assert.True(Host.RunUntil(() => PelnoTra.WorldState.activeScene.FindEntity(3001) == null, 3));
            // Runs one more unit of time so that a click still waiting would show up as an error
            // or a request.
            Host.RunUntil(() => false, 1);
            // ErrorsSince counts only errors logged after the length recorded before the second
            // click, so errors from earlier steps do not fail this check.
            Assert.Equal("", m_game.ErrorsSince(errors));
            // Clicks select again: a new herb is gathered.
            m_game.Server.Broadcast(new Network.Messages.GS2U_MissionObjectList { m_missionObj_list = new List<Network.Messages.MissionObjInfo> {
                new Network.Messages.MissionObjInfo { m_code = 3003, m_id = 1, m_x = at.x + 6, m_y = at.y + 4 } } });
            // The new herb, 3003, stands where 3002 was.
            Assert.True(Host.RunUntil(() => Host.Find(scene + "Collection_3003") != null, 5), m_game.GameErrors);
            mark = m_game.Mark();
            Assert.True(Host.Click(scene + "Collection_3003"));
            // A new click after the dropped one must gather as normal, showing that the dropped
            // click left nothing blocking.
            Assert.True(m_game.WaitForClientMessage("U2GS_CollectObj", mark), m_game.ServerLog.Substring(mark) + m_game.GameErrors);
            Assert.Contains("m_code=3003", m_game.ServerLog.Substring(mark));
            m_game.Server.Broadcast(new GS2U_BroadcastDisapear { m_code = new List<ulong> { 3003 } });
            Assert.True(Host.RunUntil(() => PelnoTra.WorldState.activeScene.FindEntity(3003) == null, 3));
            // Compared against the same recorded length, so it covers the whole fact after the
            // first gather.
            Assert.Equal("", m_game.ErrorsSince(errors));
        }

        [Fact]
        public void FlyToTheTreasureMap()
        {
            // A friend on the other map, then one back here: each flight lands and walks the hero up to the friend.
            int here = WorldState.activeScene.mapId;
            // First the other map, then the current one. For example, if here is 1 the maps are 2
            // then 1, and if here is 2 they are 1 then 2.
            foreach (int map in new[] { here == 2 ? 1 : 2, here })
            {
                int mark = m_game.Mark();
                // The friend's position: the map plus (40, 30).
                m_game.Server.Command("GS2U_returnFriendPos m_mapID=" + map + " m_x=40 m_y=30");
                Assert.True(m_game.WaitForClientMessage("U2GS_DigTransferMap", mark), m_game.ServerLog.Substring(mark) + m_game.GameErrors);
                // The map transfer request must name the friend's map.
                Assert.Contains("U2GS_DigTransferMap m_mapId=" + map, m_game.ServerLog.Substring(mark));
                // The server's map change lands the player at (20, 20), which is about 22.4 from
                // (40, 30).
                m_game.Server.Command("Any_ChangeMap m_mapId=" + map + " m_lineID=1 m_x=20 m_y=20");
                // Within 5.5 of (40, 30) means the player walked from the landing point to the
                // friend after the transfer; 30 is allowed for the load and the walk.
                Assert.True(Host.RunUntil(() => m_game.InWorld && WorldState.activeScene.mapId == map && (Player.position2d - new UnityEngine.Vector2(40, 30)).magnitude <= 5.5f, 30), m_game.GameErrors);
            }
        }

        [Fact]
        public void QuickUseANewItem()
        {
            var props = PelnoTra.LPersistentData.props; // at the level cap, 50 exp short of the most
            // Level, exp and max exp are saved so that the fact can put them back at its end.
            int[] was = { props.GetBaseProp<int>(RolebaseAttribute.Level), props.GetBaseProp<int>(RolebaseAttribute.Exp), props.GetBaseProp<int>(RolebaseAttribute.MaxExp) };
            // The player is set to level 100 with 950 of 1000 exp.
            SetLevelAndExp(100, 950, 1000);
            // Item 10001 in bag container 1, index 0, three of it; adding it to the bag brings up
            // the quick-use box.
            var item = new Network.Messages.NormalItemInfo { m_itemUID = 9001, m_itemID = 10001, m_number = 3, m_containerType = 1, m_index = 0 };
            m_game.Server.Broadcast(new Network.Messages.GS2U_AddNormalItemToBag { m_itemInfo = item });
            Assert.True(Host.RunUntil(() => Host.DescribeScreens().Contains("TopRight/itemQuickUse/name \"Small Health Potion\""), 5), Host.DescribeScreens());
            int mark = m_game.Mark();
            // The quick-use button must send a use request for this item's uid.
            Assert.True(Host.Click("MainPanel/TopRight/itemQuickUse/useBtn"), Host.DescribeScreens());
            Assert.True(m_game.WaitForClientMessage("U2GS_UseItem", mark), m_game.GameErrors);
            Assert.Contains("m_itemUID=9001", m_game.ServerLog.Substring(mark));
            // A mana potion too: the server's answer to its use keeps the player in the world (no log-out, as a rename card's).
            item = new Network.Messages.NormalItemInfo { m_itemUID = 9002, m_itemID = 10002, m_number = 2, m_containerType = 1, m_index = 1 };
            m_game.Server.Broadcast(new Network.Messages.GS2U_AddNormalItemToBag { m_itemInfo = item });
            Assert.True(Host.RunUntil(() => Host.DescribeScreens().Contains("TopRight/itemQuickUse/name \"Small Mana Potion\""), 5), Host.DescribeScreens());
            // The quick-use box is at scale one again for the mana potion.
            Assert.Equal(UnityEngine.Vector3.one, Host.Find("MainPanel/TopRight/itemQuickUse").transform.localScale); // shown again after the first ran out
            mark = m_game.Mark();
            Assert.True(Host.Click("MainPanel/TopRight/itemQuickUse/useBtn"), Host.DescribeScreens());
            Assert.True(m_game.WaitForClientMessage("U2GS_UseItem", mark), m_game.GameErrors);
            Assert.Contains("m_itemUID=9002", m_game.ServerLog.Substring(mark));
            // The use results for both potions; the check after them requires that neither ends
            // the session.
            m_game.Server.Command("GS2U_UseItemResult m_itemID=10001 m_itemNum=3 m_result=300");
            m_game.Server.Command("GS2U_UseItemResult m_itemID=10002 m_itemNum=2 m_result=0");
            // After a second, the main panel must still be open with no server list shown, and the
            // game must still be in the world.
            Host.Seconds(1);
            Assert.True(m_game.IsOpen("MainPanel") && !m_game.IsOpen("ServerListPanel"), Host.DescribeScreens());
            Assert.True(m_game.InWorld);
            // An experience elixir: after the server's result its buff shows by the head, and a touch lists it.
            item = new Network.Messages.NormalItemInfo { m_itemUID = 9004, m_itemID = 10031, m_number = 1, m_containerType = 1, m_index = 3 };
            m_game.Server.Broadcast(new Network.Messages.GS2U_AddNormalItemToBag { m_itemInfo = item });
            Assert.True(Host.RunUntil(() => Host.DescribeScreens().Contains("TopRight/itemQuickUse/name \"Experience Elixir\""), 5), Host.DescribeScreens());
            mark = m_game.Mark();
            Assert.True(Host.Click("MainPanel/TopRight/itemQuickUse/useBtn"), Host.DescribeScreens());
            Assert.True(m_game.WaitForClientMessage("U2GS_UseItem", mark), m_game.GameErrors);
            // The elixir is deleted from the bag, then its result gives a remaining time and a
            // type.
            m_game.Server.Command("GS2U_DeleteGoods m_itemUID=9004");
            m_game.Server.Command("GS2U_UseItemExpInDanResult m_remainTime=3600 m_expInDanType=150");
            const string icon = "MainPanel/TopLeft/MyHeadOffset/buff/Grid/0";
            // The buff grid's first icon must show once the elixir's result arrives.
            Assert.True(Host.RunUntil(() => Host.Find(icon).transform.localScale == UnityEngine.Vector3.one, 5), m_game.GameErrors);
            Assert.True(Host.Click(icon));
            // The touched icon's list must describe the elixir's buff.
            Assert.True(Host.RunUntil(() => Host.DescribeScreens().Contains("Buff(Clone)/describe \"Experience raised by 50%\""), 5), Host.DescribeScreens() + m_game.GameErrors);
            // Remaining time 0 ends the elixir's buff so that later facts see no extra buff.
            m_game.Server.Command("GS2U_UseItemExpInDanResult m_remainTime=0 m_expInDanType=150");
            // An experience book would take the hero past the cap: the game refuses it with its tip.
            item = new Network.Messages.NormalItemInfo { m_itemUID = 9003, m_itemID = 10003, m_number = 1, m_containerType = 1, m_index = 2 };
            m_game.Server.Broadcast(new Network.Messages.GS2U_AddNormalItemToBag { m_itemInfo = item });
            Assert.True(Host.RunUntil(() => Host.DescribeScreens().Contains("TopRight/itemQuickUse/name \"Experience Book\""), 5), Host.DescribeScreens());
            mark = m_game.Mark();
            Assert.True(Host.Click("MainPanel/TopRight/itemQuickUse/useBtn"), Host.DescribeScreens());
            // The book is refused on the client with a tip.
            Assert.True(Host.RunUntil(() => m_game.Label("SystemPromptPanel/Anchor/Label") == "You are at the level cap; this exp book would take you past the maximum exp.", 5), Host.DescribeScreens());
            // No use request may follow within 1 of the click.
            Assert.False(m_game.WaitForClientMessage("U2GS_UseItem", mark, 1));
            // The book is removed, and the player's level and exp are put back as they were found.
            m_game.Server.Command("GS2U_DeleteGoods m_itemUID=9003");
            SetLevelAndExp(was[0], was[1], was[2]);
        }

        /// <summary>
        /// Sends level, exp and max exp in one property sync for the player.
        /// </summary>
        private void SetLevelAndExp(int level, int exp, int maxExp)
        {
            var sync = new GS2U_PropSync { m_code = Player.code };
            sync.m_props.Add(new PropSyncItem { m_type = (int)RolebaseAttribute.Level, m_value = level });
            sync.m_props.Add(new PropSyncItem { m_type = (int)RolebaseAttribute.Exp, m_value = exp });
            sync.m_props.Add(new PropSyncItem { m_type = (int)RolebaseAttribute.MaxExp, m_value = maxExp });
            m_game.Server.Broadcast(sync);
            // Only max exp is waited for, the last of the three in the sync, read from
            // LPersistentData.props, the same store QuickUseANewItem reads.
            Assert.True(Host.RunUntil(() => PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.MaxExp) == maxExp, 5));
        }

        /// <summary>
        /// Returns the id of the first entry in the pet table, or 0 when the table is empty.
        /// </summary>
        private static int FirstPetId()
        {
            foreach (var pet in Database.Cfgpet.GetAll()) return pet.id;
            return 0;
        }
    }
}
