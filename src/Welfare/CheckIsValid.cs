namespace Welfare
{
    /// <summary>How a welfare entry shows now (claimable, claimed, hidden), for its kind and parameter.</summary>
    public delegate WelfareShowType CheckIsValid(WelfareType type, int param);
}
