/// <summary>
/// The four dance moves of the time-limited square dance. The value is the index into the
/// dance id list the server sends (GS2U message m_danceIDs: Green, Yellow, Red, Blue), so
/// Undefine, one past the last move, maps to no id.
/// </summary>
public enum eDanceType
{
    Green = 0,
    Yellow = 1,
    Red = 2,
    Blue = 3,
    Undefine = 4,
}
