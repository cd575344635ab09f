using System;
using Xunit;

namespace Game.Tests
{
    [Collection("game")]
    public class JobsDExplore
    {
        private readonly GameFixture m_game;
        public JobsDExplore(GameFixture game) { m_game = game; }

        [Fact]
        public void Explore()
        {
            var h = m_game.Host;
            JobsD.EnterWorld(m_game);
            System.IO.File.WriteAllText("/tmp/jobsD/open.txt", "enter: " + h.DescribeScreens() + "\n" + m_game.GameErrors + "\n");
            int e0 = m_game.GameErrors.Length;
            var opens = new (string, Action)[] {
                ("Attr", () => PlayerInfo_Panel.PlayerInfoPanel.Open(PlayerInfo_Panel.PlayerInfoPanel.PageType.Attribute)),
                ("Pack", () => PlayerInfo_Panel.PlayerInfoPanel.Open(PlayerInfo_Panel.PlayerInfoPanel.PageType.Package)),
                ("Intens", () => PlayerInfo_Panel.PlayerInfoPanel.Open(PlayerInfo_Panel.PlayerInfoPanel.PageType.Intensify)),
                ("Skill", () => PlayerInfo_Panel.PlayerInfoPanel.Open(PlayerInfo_Panel.PlayerInfoPanel.PageType.Skill)),
                ("Title", () => PlayerInfo_Panel.PlayerInfoPanel.Open(PlayerInfo_Panel.PlayerInfoPanel.PageType.Title)),
                ("Carry", () => CarryStorePanel.Open()),
                ("Transfer", () => TransferPanel.Open()),
                ("Wing", () => Game.GlobalUI.sharedInstance.Get<WingPanel>()),
                ("Weapon", () => Game.GlobalUI.sharedInstance.Get<WeaponImprovePanel>()),
                ("Transform", () => TransformPanel.Open()),
                ("Marriage", () => NewMarriagePanel.Open()),
                ("ResolveSet", () => ResolveSettingPanel.Open()),
                ("Rune", () => Rune.RunePanel.Open()),
                ("RidePet", () => MountAndPet.RidePetPanel.Open()),
                ("BuyPower", () => MountAndPet.MAndPBuyPowerPanel.Open()),
                ("Territory", () => MountAndPet.PetTerritoryPanel.Open()),
            };
            foreach (var (name, open) in opens)
            {
                string ex = "";
                try { open(); } catch (Exception x) { ex = x.ToString(); }
                h.Frames(5);
                string errs = m_game.GameErrors.Substring(e0);
                e0 = m_game.GameErrors.Length;
                System.IO.File.AppendAllText("/tmp/jobsD/open.txt", "==== " + name + "\n" + ex + "\n" + errs + "\n" + h.DescribeScreens() + "\n");
            }
            System.IO.File.AppendAllText("/tmp/jobsD/open.txt", "---- server\n" + m_game.ServerLog);
        }
    }
}
