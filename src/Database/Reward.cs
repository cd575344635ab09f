namespace Database
{
	/// <summary>
	/// One reward entry parsed from a table's item column: [id, param, carrer, effect].
	/// </summary>
	public class Reward
	{
		public int id;
		public int param;
		public int carrer;
		public bool effect;
	}
}
