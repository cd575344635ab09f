/// <summary>
/// Which atlas set an icon or sprite name is looked up in (UIResourPath.SetAllIcon and
/// SetAllSprite).
/// </summary>
public enum ResourceType
{
    Public = 0,
    Item = 1,
    Equip = 2,
    Skill = 3,
    Rune = 4,
    Monster = 5,
    MainMenu = 6,
    Expression = 7,
    BubbleExpression = 8,
    Tittle = 9,
    Guild = 10,
    Login = 11,
    Num = 12,
}

/// <summary>
/// Currencies and other wealth a player holds; ItemSet.GetWealthyItemId gives the item that
/// shows each. Item ids written as negative numbers in configs stand for these values.
/// BindingDiamond is another name of BindDiamond.
/// </summary>
public enum WealthType
{
    ITEM = 0,
    Gold = 1,
    BindGold = 2,
    Diamond = 3,
    BindDiamond = 4,
    BindingDiamond = BindDiamond,
    Prestige = 5,
    Honor = 6,
    PurpleEssence = 7,
    GoldenEssence = 8,
    MagicCrystal = 9,
    Exploit = 10,
    Integral = 11,
    GuildContribution = 12,
    GroupBuyFreezeDiamond = 13,
}

/// <summary>
/// Kinds of things a tips panel shows (BaseTips); Count stands for all of them.
/// </summary>
public enum ItemType
{
    Item = 0,
    Equipment = 1,
    Fashion = 2,
    Fashion_Special = 3,
    Rune = 4,
    Furniture = 5,
    Collection = 6,
    ExpBook = 7,
    Item_Material = 8,
    Item_RoleDebris = 9,
    EPT_Pet_Piece = 10,
    PIECE = 11,
    UseableObj = 12,
    ITEMTYPE_PROPERTY = 13,
    Monster = 14,
    Npc = 15,
    text = 16,
    Count = 17,
}

/// <summary>
/// Equipment quality grades, lowest first.
/// </summary>
public enum GoodsQuality
{
    normal = 1,
    fix = 2,
    purple = 3,
    gold = 4,
}

/// <summary>
/// Kind of a property line in a tips panel.
/// </summary>
public enum ItemPropType
{
    Basic = 0,
    Skill = 1,
}

/// <summary>
/// Bitmap font styles of UIResourPath; None uses the dynamic font.
/// </summary>
public enum TBoldFontType
{
    None = 0,
    Default = 1,
    Button = 2,
    Corner = 3,
    Icon = 4,
    Num = 5,
    Title = 6,
    Yellow = 7,
}
