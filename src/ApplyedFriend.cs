/// <summary>
/// Pairs a player id with an integer time value for one entry.
/// </summary>
public class ApplyedFriend
{
	public ulong id;

	public int time;
}
