using Network.Messages;
using Xunit;

namespace Game.Tests
{
    /// <summary>Welfare jobs (JOBS.md 189-198), from the top-right activity menu's Welfare.</summary>
    [Collection("game")]
    public class WelfareTests
    {
        private const string Menu = "MainPanel/TopRight/ActivityOffset/TopRightFUNCUI/ActivityClip/";
        private readonly GameFixture m_game;

        public WelfareTests(GameFixture game)
        {
            m_game = game;
            m_game.EnterWorld();
        }

        private void Click(string path)
        {
            m_game.Host.RunUntil(() => m_game.Host.Find(path) != null && m_game.Host.Find(path).activeInHierarchy, 3);
            Assert.True(m_game.Host.Click(path), "no active " + path + "; screens:\n" + m_game.Host.DescribeScreens() + JobsF.Errors(m_game));
        }

        private void Sends(string message, string path)
        {
            int mark = m_game.Mark();
            Click(path);
            Assert.True(m_game.WaitForClientMessage(message, mark, 5f), message + " not sent; screens:\n" + m_game.Host.DescribeScreens() + JobsF.Errors(m_game));
        }

        private void See(string path, string text)
        {
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(path) == text, 5),
                path + " shows \"" + m_game.Label(path) + "\", not \"" + text + "\"; screens:\n" + m_game.Host.DescribeScreens() + JobsF.Errors(m_game));
        }

        /// <summary>Welfare from the top-right menu, then the tab of a page.</summary>
        private void OpenPage(string tab)
        {
            Click(Menu + "MenuOne/2");
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("NewWelfarePanel"), 5), m_game.Host.DescribeScreens() + JobsF.Errors(m_game));
            Click("NewWelfarePanel/Anchor/Tabs/" + tab);
        }

        private void SetProp(RolebaseAttribute prop, int value)
        {
            GS2U_PropSync sync = new GS2U_PropSync { m_code = GameUtil.GetLocalPlayer().code };
            sync.m_props.Add(new PropSyncItem { m_type = (int)prop, m_value = value });
            m_game.Server.Broadcast(sync);
            Assert.True(m_game.Host.RunUntil(() => PelnoTra.LPersistentData.props.GetBaseProp<int>(prop) == value, 5));
        }

        private void Shows(string text)
        {
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.DescribeScreens().Contains(text), 5), "no \"" + text + "\"; screens:\n" + m_game.Host.DescribeScreens() + JobsF.Errors(m_game));
        }

        [Fact]
        public void Job189_DailySignIn()
        {
            // Today's sign-in is open (bits 12-17 the first open day, today; none signed yet).
            SetProp(RolebaseAttribute.PriProp_DailySignIn, GameTime.GetCurDateTime.Day << 12);
            GS2U_SignIn sign = new GS2U_SignIn();
            SignInInfo every = new SignInInfo { m_signType = (byte)CheckType.EveryDay, m_signState = (byte)CheckState.Check };
            every.m_itemList.Add(new SignItem { m_itemID = 10001, m_itemNumber = 2 });
            every.m_itemList.Add(new SignItem { m_itemID = 10002, m_itemNumber = 3 });
            sign.m_info_list.Add(every);
            m_game.Server.Broadcast(sign);
            OpenPage("EveryDay");
            See("NewEveryDayPanel/TittleInfo/SignInfo", "Signed in 0 days this month, 0 days to make up.");
            Shows("SignReward/Goods/Item(Clone)/Num \"3\"");
            Sends("U2GS_SignIn", "NewEveryDayPanel/SignButton");
            m_game.Server.Command("EveryDaySignIn");
            Shows("Signed in.");
            SetProp(RolebaseAttribute.PriProp_DailySignIn, (GameTime.GetCurDateTime.Day << 12) | (1 << 6) | 1);
            See("NewEveryDayPanel/TittleInfo/SignInfo", "Signed in 1 days this month, 0 days to make up.");
            Assert.True(m_game.Host.Find("NewEveryDayPanel/SignEd").activeInHierarchy);
            Click("NewWelfarePanel/Anchor/BtnClose");
        }

        [Fact]
        public void Job190_OnlineReward()
        {
            OpenPage("OnlineReward");
            Shows("Rewards/List/2/LeftInfo/Text");
            Sends("GetPlayerOnlineReward", "OnlineRewardPanel/Rewards/List/1/LeftInfo/NotGet");
            Click("NewWelfarePanel/Anchor/BtnClose");
        }

        [Fact]
        public void Job191_MoneyTree()
        {
            OpenPage("MoneyTree");
            m_game.Host.Seconds(1.5f);
            Sends("U2GS_MoneyTree", "MoneyTreePanel/Buttons/ButtonThree");
            m_game.Server.Command("GS2U_MoneyTreeAck m_totalMoney=500 m_rate=2 m_boxMoney=50");
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("ItemShowPanel"), 5), m_game.Host.DescribeScreens() + JobsF.Errors(m_game));
            Shows("\"500\"");
            Shows("\"50\"");
            Click("NewWelfarePanel/Anchor/BtnClose");
        }
    }
}
