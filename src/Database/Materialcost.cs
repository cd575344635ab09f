namespace Database
{
	/// <summary>
	/// A material a recipe or upgrade needs: item (or wealth) id and count.
	/// </summary>
	public class Materialcost
	{
		public int id;
		public int needNum;
	}
}
