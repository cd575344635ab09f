namespace Welfare
{
    /// <summary>The lucky coins of the friend lottery: how many the player holds (the coin item, setup "lucky_coin_item").</summary>
    public class LuckyCoinLogic : Singleton<LuckyCoinLogic>
    {
        public int luckyCoinNum
        {
            get
            {
                int itemId = Database.Cfgglobalsetup.GetInt("lucky_coin_item");
                return itemId <= 0 ? 0 : Goods.BackpackInfoManager.GetItemNum(0, itemId);
            }
        }
    }
}
