namespace Welfare
{
    /// <summary>
    /// How a welfare entry shows in the welfare screen.
    /// </summary>
    public enum WelfareShowType
    {
        NoShow = 0,
        GrayShow,
        ShowNoVfx,
        ShowAndVfx,
    }
}
