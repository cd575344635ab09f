/// <summary>
/// The square-dance colours of the time-limited dance event. The value is the index of the
/// dance id in the server's dance list (0 Green, 1 Yellow, 2 Red, 3 Blue); Undefine means the
/// id is not in the list.
/// </summary>
public enum eDanceType
{
    Undefine = -1,
    Green = 0,
    Yellow = 1,
    Red = 2,
    Blue = 3,
}
