namespace Closet.Model
{
    /// <summary>Called when the closet's selected fashion type changes.</summary>
    public delegate void SelectFashionTypeChange(eFashionType type);
}
