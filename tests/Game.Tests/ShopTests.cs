using Network.Messages;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Shop jobs (JOBS.md rows 168-172).</summary>
    [Collection("game")]
    public class ShopTests
    {
        private readonly GameFixture m_game;

        public ShopTests(GameFixture game)
        {
            m_game = game;
            JobsE.EnterWorld(game);
            NewShopPanel open = game.Host.Screen<NewShopPanel>();
            if (open != null) Common.UIManager.Instance.CloseScene(open);
            game.Host.RunUntil(() => game.Host.Screen<NewShopPanel>() == null, 2);
        }

        [Fact]
        public void BuyInTheMall()
        {
            JobsE.Sends(m_game, "U2GS_MallInfo", () => JobsE.Open<NewShopPanel>(m_game, () => NewShopPanel.Open()));
        }

        [Fact]
        public void ViewTheSecretShop()
        {
            JobsE.Open<NewShopPanel>(m_game, () => NewShopPanel.Open(NewShopPanel.ShopPanelType.SecretShop));
            Assert.True(m_game.WaitForClientMessage("U2GS_RequestMysteriousShop", 0), JobsE.Errors(m_game));
            m_game.Server.Broadcast(new GS2U_MysteriousShop { m_residueTime = 3600 });
            Assert.True(m_game.Host.RunUntil(() => Shop.ShopManager.Instance.secretShopResidueTime == 3600, 5), JobsE.Errors(m_game));
        }

        [Fact]
        public void ExchangeResources()
        {
            JobsE.Open<NewShopPanel>(m_game, () => NewShopPanel.Open(NewShopPanel.ShopPanelType.ResExchangePanel));
            Assert.True(m_game.WaitForClientMessage("U2GS_RequestExchangeResource", 0), JobsE.Errors(m_game));
        }

        [Fact]
        public void BuyAPushedOffer()
        {
            GS2U_PropSync sync = new GS2U_PropSync { m_code = GameUtil.GetLocalPlayer().code };
            sync.m_props.Add(new PropSyncItem { m_type = (int)RolebaseAttribute.Level, m_value = 20 });
            m_game.Server.Broadcast(sync);
            Any_UpdateBitVariant on = new Any_UpdateBitVariant();
            on.m_updateVariantList.Add(new BitVariantInfo { m_bitIndex = (uint)TMElementType.Recommend, m_bitValue = true });
            m_game.Server.Broadcast(on);
            Assert.True(m_game.Host.RunUntil(() => GameUtil.GetLocalPlayer().GetProp_Level() == 20
                && Singleton<GameSettingData>.Instance.TryGetEnumIndexedServerDataFromDict_Bool((uint)TMElementType.Recommend), 5));
            JobsE.Sends(m_game, "U2GS_RequesForeverLimitID", () => PreferentialPushPanel.QueryPushPayData());
            JobsE.Sends(m_game, "U2GS_MallInfo2", () => m_game.Server.Broadcast(new GS2U_RequestForeverLimitIDAck { m_type = (byte)TRechargeType.props }));
        }
    }
}
