using PlayerInfo_Panel;
using Xunit;

namespace Game.Tests
{
    /// <summary>Character and equipment jobs (JOBS.md rows 118-133).</summary>
    [Collection("game")]
    public class CharacterTests
    {
        private readonly GameFixture m_game;

        public CharacterTests(GameFixture game)
        {
            m_game = game;
            JobsD.EnterWorld(game);
        }

        private PlayerInfoPanel OpenInfo(PlayerInfoPanel.PageType page)
        {
            return JobsD.Open<PlayerInfoPanel>(m_game, () => PlayerInfoPanel.Open(page));
        }

        [Fact]
        public void ViewAttributes()
        {
            OpenInfo(PlayerInfoPanel.PageType.Attribute);
            Assert.True(m_game.Host.Find("PlayerInfoPanel/PublicUI/TogglesOffset/Toggles/Attribute").GetComponent<UIToggle>().value, JobsD.Errors(m_game));
        }

        [Fact]
        public void SortTheBag()
        {
            OpenInfo(PlayerInfoPanel.PageType.Package);
            m_game.Host.RunUntil(() => UnityEngine.Time.time > 6f, 10); // a bag sorts at most once in 5 s
            JobsD.Sends(m_game, "U2GS_SortItem", () => JobsD.Click(m_game, "PlayerInfoPanel/PanelOffset/Right/Package/Sort"));
        }

        [Fact]
        public void SetTheAutoResolveFilter()
        {
            JobsD.Open<ResolveSettingPanel>(m_game, () => ResolveSettingPanel.Open());
            bool before = UnityEngine.PlayerPrefs.GetInt(ResolveSettingPanel.ResolveHigthPowerEquip, 0) == 1;
            JobsD.Click(m_game, "ResolveSettingPanel/HightPower");
            JobsD.Click(m_game, "ResolveSettingPanel/OK");
            Assert.Equal(before ? 0 : 1, UnityEngine.PlayerPrefs.GetInt(ResolveSettingPanel.ResolveHigthPowerEquip, 0));
        }

        [Fact]
        public void ChangeCareer()
        {
            JobsD.Open<TransferPanel>(m_game, () => TransferPanel.Open());
            JobsD.Click(m_game, "TransferPanel/Trans/CareerDesc/Right/Transfer");
            m_game.Host.RunUntil(() => m_game.Host.Find("MessageBoxPanel/Anchor/Offset/Button") != null, 5);
            JobsD.Sends(m_game, "U2GS_ChangeCarrer", () => JobsD.Click(m_game, "MessageBoxPanel/Anchor/Offset/Button"));
        }
    }
}
