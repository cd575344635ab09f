namespace Closet.UI
{
    /// <summary>
    /// The areas of the closet screen. Each area registers itself under its type in
    /// ClosetUIBase's table; None leaves an area unregistered.
    /// </summary>
    public enum eClosetUIType
    {
        None = 0,
        CpLeft,
        CpCenter,
        CpRight,
        CpPreview,
        CpLevelUp,
    }

    /// <summary>
    /// Look of a fashion-type tab in the closet's left column: unselected tabs use the "_0"
    /// sprites, the selected tab the "_1" sprites.
    /// </summary>
    public enum eLabelState
    {
        UnLock = 0,
        Selected = 1,
    }
}
