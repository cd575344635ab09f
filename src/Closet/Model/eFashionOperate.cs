namespace Closet.Model
{
    /// <summary>What a fashion operation does: put the piece on or take it off.</summary>
    public enum eFashionOperate
    {
        Dress = 0,
        Undress = 1,
    }
}
