namespace HUDSys
{
    /// <summary>What a HUD shows.</summary>
    public enum eHUDElement
    {
        String,
        Name,
        Title,
        HP,
        MP,
        Level,
        Guild,
        Sprite,
    }
}
