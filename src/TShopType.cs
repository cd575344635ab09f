/// <summary>
/// Shop sub-pages a jump route (menu TMenuType.SHOP, second value) can name: the regular
/// shop (ShopPanel, opened at a tab and item) and the mystery shop (SecretShop). The values
/// follow NewShopPanel.ShopPanelType.
/// </summary>
public enum TShopType
{
    SHOP_ZHOUBIAN = 1,
    SHOP_MISSTERY = 2,
}
