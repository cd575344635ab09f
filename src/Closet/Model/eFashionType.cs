namespace Closet.Model
{
    /// <summary>Fashion slot as the wardrobe names it (Cfgfashion.SubType); None is no slot (every slot).</summary>
    public enum eFashionType
    {
        None = -1,
        NONE = None,
        Hand = 0,
        Helmat = 1,
        Emoticon = 2,
        Breastplate = 3,
        Back = 4,
        Spirit = 5,
    }
}
