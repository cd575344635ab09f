namespace Database
{
	/// <summary>
	/// One property bonus: property id and value.
	/// </summary>
	public class TProperty
	{
		public int id;
		public int value;
	}
}
